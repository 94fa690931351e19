/*
 * Lists the episodes of a series, one CategoryRow per CMedia, and applies the progress rule held
 * in seriesInfo. When CanContinuePast is false, rows whose position is past FurthestSeriesIndex
 * are disabled and greyed. Otherwise every row is enabled. Each row and its text and image views
 * carry their position in Tag, and each shows the episode's title and an icon loaded from the
 * server for the user's account.
 */
using System;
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
    public class SeriesAdapter : BaseAdapter<CMedia> 
    {
		private Activity activity;
		private Handler handler;
        private List<CMedia> items;
        private CMediaSeries seriesInfo;
        
        public event EventHandler ItemSelected;

        public SeriesAdapter(Activity _activity, Handler _handler, List<CMedia> objects, CMediaSeries _seriesInfo)
        {
            activity = _activity;
            handler = _handler;
            items = objects;
            seriesInfo = _seriesInfo;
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
			View row = activity.GetSystemService(Context.LayoutInflaterService).JavaCast<LayoutInflater>().Inflate(Resource.Layout.CategoryRow, parent, false);
			row.Tag = position;
            LinearLayout rowLayout = row.FindViewById<LinearLayout>(Resource.Id.rowLayout);
            TextView txtText = row.FindViewById<TextView>(Resource.Id.txtText);
            ImageView imgItem = row.FindViewById<ImageView>(Resource.Id.imgItem);
            CGlobals.GetSkin("CategoryRow", ref rowLayout, ref txtText);
            // For example, with CanContinuePast false and FurthestSeriesIndex 2, positions 0 to 2
            // stay enabled and position 3 onward is disabled. With CanContinuePast true, every
            // position is enabled whatever FurthestSeriesIndex holds.
            if (!seriesInfo.CanContinuePast)
            {
                if (seriesInfo.FurthestSeriesIndex < position)
                {
                    imgItem.Enabled = false;
                    txtText.Enabled = false;
                    // Only locked rows get an explicit background colour, which is applied after
                    // GetSkin so the grey overrides the skin. Enabled rows keep whatever the skin
                    // set.
                    rowLayout.SetBackgroundColor(Android.Graphics.Color.Gray);
                }
                else
                {
                    imgItem.Enabled = true;
                    txtText.Enabled = true;
                }
            }
            else
            {
                imgItem.Enabled = true;
                txtText.Enabled = true;
            }
            txtText.Tag = position;
            imgItem.Tag = position;
            
            CMedia media = items[position];
            // The icon URL follows the same mainURI + "Images/" + AccountID + "/" + MediaIcon
            // pattern, with the loading thumbnail shown meanwhile.
            UrlImageViewHelper.SetUrlDrawable(imgItem, CGlobals.mainURI + "Images/" + CGlobals.User.AccountID + "/" + media.MediaIcon, Resource.Drawable.thumb_loading_small);
            txtText.Text = media.MediaTitle;
			
			return row;			
		}     
                
	}	
}
