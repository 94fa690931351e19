/*
 * Fills the rows of a search-result list. Each CMedia becomes a row from the ResultRow layout,
 * styled by CGlobals.GetSkin under the "ResultRow" key. The row is titled with MediaTitle and
 * shows its MediaIcon image loaded from the server for the current user's account. The indexer and
 * Count read straight from the list passed in at construction, which is kept without copying.
 */
using System.Collections.Generic;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.OS;
using com.fenrevio.android.objects.MediaAPI;

using com.fenrevio.android.objects;

namespace com.fenrevio.android.objects
{ 
    public class ResultsAdapter : BaseAdapter<CMedia> 
    {
        private Activity activity;
        private Handler handler;
        private List<CMedia> items;
        
        public ResultsAdapter(Activity _activity, Handler _handler, List<CMedia> objects)
        {
            activity = _activity;
            handler = _handler;
            items = objects;
        }
        
        public override CMedia this[int position] 
        {
            get { return items[position];  }
        }
        
        public override int Count
        {
            get { return items.Count; }
        }
        
        public override long GetItemId(int position) 
        {
            return position;
        }
        
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = activity.GetSystemService(Context.LayoutInflaterService).JavaCast<LayoutInflater>().Inflate(Resource.Layout.ResultRow, parent, false);
            CMedia media = items[position];
            LinearLayout rowLayout = row.FindViewById<LinearLayout>(Resource.Id.rowLayout);
            TextView txtText = row.FindViewById<TextView>(Resource.Id.txtText);
            ImageView imgItem = row.FindViewById<ImageView>(Resource.Id.imgItem);
            // rowLayout and txtText are passed by ref, so the text is set on whichever TextView
            // reference GetSkin leaves in the variable.
            CGlobals.GetSkin("ResultRow", ref rowLayout, ref txtText);
            // The image URL is mainURI + "Images/" + AccountID + "/" + MediaIcon, and the small
            // loading thumbnail shows until the image arrives.
            UrlImageViewHelper.SetUrlDrawable(imgItem, CGlobals.mainURI + "Images/" + CGlobals.User.AccountID + "/" + media.MediaIcon, Resource.Drawable.thumb_loading_small);
            txtText.Text = media.MediaTitle;
            
            return row;
        }
    }
}
