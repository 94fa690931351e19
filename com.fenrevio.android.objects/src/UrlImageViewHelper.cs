/*
 * Shows an image from a URL in an ImageView. The default drawable shows at once; the image is
 * downloaded off the UI thread, kept in a cache, and set on every view still waiting for that URL.
 * pendingViews holds the URL each view waits for, so a view reused for another URL ignores the
 * older download; pendingDownloads holds the views waiting on each URL being downloaded.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using Android.Graphics.Drawables;
using Android.Widget;

namespace com.fenrevio.android.objects
{
    public class UrlImageViewHelper
    {
        public static HashTable<ImageView, string> pendingViews = new HashTable<ImageView, string>();
        public static HashTable<string, List<ImageView>> pendingDownloads = new HashTable<string, List<ImageView>>();

        private static SoftReferenceHashTable<string, Drawable> cache = new SoftReferenceHashTable<string, Drawable>();

        public static void SetUrlDrawable(ImageView imageView, string url, int defaultResource)
        {
            Drawable drawable = cache.Get(url);
            if (drawable != null)
            {
                pendingViews.Remove(imageView);
                imageView.SetImageDrawable(drawable);
                return;
            }

            imageView.SetImageResource(defaultResource);
            pendingViews.Put(imageView, url);

            List<ImageView> waiting = pendingDownloads.Get(url);
            if (waiting != null)
            {
                waiting.Add(imageView);
                return;
            }
            waiting = new List<ImageView>();
            waiting.Add(imageView);
            pendingDownloads.Put(url, waiting);

            HashTable<ImageView, string> views = pendingViews;
            HashTable<string, List<ImageView>> downloads = pendingDownloads;
            new Java.Lang.Thread(() =>
            {
                Drawable loaded = null;
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        loaded = Drawable.CreateFromStream(new MemoryStream(client.DownloadData(url)), url);
                    }
                }
                catch (WebException)
                {
                }
                imageView.Post(() =>
                {
                    if (loaded != null)
                    {
                        cache.Put(url, loaded);
                    }
                    foreach (ImageView view in waiting)
                    {
                        if (views.Get(view) == url)
                        {
                            if (loaded != null)
                            {
                                view.SetImageDrawable(loaded);
                            }
                            views.Remove(view);
                        }
                    }
                    downloads.Remove(url);
                });
            }).Start();
        }
    }
}
