/*
 * A single-method interface lets implementers react to a finished image load without referencing
 * any loader type.
 */
using Android.Widget;
using Android.Graphics.Drawables;

namespace com.fenrevio.android.objects
{
    public interface IUrlImageViewCallback
    {
        // This function gets executed when the requested image is loaded
        void OnLoaded(ImageView imageView, Drawable loadedDrawable, string url, bool loadedFromCache);
    }
}
