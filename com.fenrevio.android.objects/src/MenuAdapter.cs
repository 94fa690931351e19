/*
 * Supplies the rows of a menu list. Each CMenuItem in the list given at construction becomes a row
 * inflated from the MenuItemRow layout and styled through CGlobals.GetSkin. The row shows the
 * item's text and an image fetched from the server under the signed-in user's account. The list is
 * stored, not copied, so rows reflect the caller's list as it stands when they are drawn.
 */
using System.Collections.Generic;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.OS;
using com.fenrevio.android.objects.MediaAPI;

namespace com.fenrevio.android.objects
{      
    public class MenuAdapter : BaseAdapter<CMenuItem> 
    {
		private Activity activity;
		private List<CMenuItem> items;    
		
		public MenuAdapter(Activity _activity, List<CMenuItem> objects) 
        {
			activity = _activity;
            items = objects; 
		} 
		
        public override CMenuItem this[int position] 
        { 
            get { return items[position]; }  
        }
        
        public override int Count 
        { 
            get { return items.Count; }  
        }

        /// <summary>
        /// The position doubles as the id, so an id keeps its meaning only while the list order is
        /// unchanged.
        /// </summary>
        public override long GetItemId(int position) 
        {
			return position;
		} 

        public override View GetView(int position, View convertView, ViewGroup parent) 
        {     
			View row = activity.GetSystemService(Context.LayoutInflaterService).JavaCast<LayoutInflater>().Inflate(Resource.Layout.MenuItemRow, parent, false);
            CMenuItem currItem = items[position];
            LinearLayout rowLayout = row.FindViewById<LinearLayout>(Resource.Id.rowLayout);
            TextView txtText = row.FindViewById<TextView>(Resource.Id.txtText);
            ImageView imgMenuItem = row.FindViewById<ImageView>(Resource.Id.imgMenuItem);
            CGlobals.GetSkin("MenuItemRow", ref rowLayout, ref txtText);
            // The image URL is mainURI + "Images/" + AccountID + "/" + Image, and
            // thumb_loading_small is shown until the download completes.
            UrlImageViewHelper.SetUrlDrawable(imgMenuItem, CGlobals.mainURI + "Images/" + CGlobals.User.AccountID + "/" + currItem.Image, Resource.Drawable.thumb_loading_small);
            txtText.Text = items[position].Text;
			
			return row;			
		}                          
	}	
}
