/*
 * Binds a list of CCategoryItem rows to an Android list view: each row gets the CategoryRow
 * layout, an icon and text taken from the row's category or media, and a tap raises ItemSelected
 * with that row's position. GetView stores the position in the row view's Tag, and row_Click reads
 * it back, so both must use the same boxed int.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

namespace com.fenrevio.android.objects
{
    public class CategoryAdapter : BaseAdapter<CCategoryItem>
    {
        Activity activity;
        Handler handler;
        /// <summary>
        /// Only a reference to the caller's list is kept, so Count and the indexer show later
        /// changes to that list.
        /// </summary>
        List<CCategoryItem> items;
        public event EventHandler ItemSelected;

        public CategoryAdapter(Activity _activity, Handler _handler, List<CCategoryItem> objects)
        {
            this.activity = _activity;
            this.handler = _handler;
            this.items = objects;
        }

        public override CCategoryItem this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// The id is just the position, so it does not stay with an item when the list changes.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = activity.GetSystemService(Context.LayoutInflaterService).JavaCast<LayoutInflater>().Inflate(Resource.Layout.CategoryRow, parent, false);
            view.Tag = position;
            view.Click += row_Click;

            
            LinearLayout rowLayout = view.FindViewById<LinearLayout>(Resource.Id.rowLayout);
            TextView txtText = view.FindViewById<TextView>(Resource.Id.txtText);
            ImageView imgItem = view.FindViewById<ImageView>(Resource.Id.imgItem);

            // The views are passed by ref, so the code below works on whatever views GetSkin
            // leaves in them.
            CGlobals.GetSkin("CategoryRow", ref rowLayout, ref txtText);
 
            txtText.Tag = position;
            imgItem.Tag = position;

            CCategoryItem item = items[position];
            // A category takes priority when both are set. For example, AccountID 7 and icon a.png
            // give mainURI + "Images/7/a.png", and the loading drawable shows until the image
            // arrives.
            if (item.Category != null)
            {
                UrlImageViewHelper.SetUrlDrawable(imgItem, CGlobals.mainURI + "Images/" + CGlobals.User.AccountID + "/" + item.Category.CategoryIcon, Resource.Drawable.thumb_loading_small);

            }
            else if (item.Media != null)
            {
                UrlImageViewHelper.SetUrlDrawable(imgItem, CGlobals.mainURI + "Images/" + CGlobals.User.AccountID + "/" + item.Media.MediaIcon, Resource.Drawable.thumb_loading_small);
            }

            if (item.Category != null)
                txtText.Text = item.Category.CategoryName;
            else if (item.Media != null)
                txtText.Text = item.Media.MediaTitle;

            return view;
        }

        void row_Click(object sender, EventArgs e)
        {
            int position = (int)((View)sender).Tag;

            // Subscribers receive the position, boxed as an int, in the sender argument, and null
            // event args.
            if (ItemSelected != null)
                ItemSelected(position, null);
        }
    }
}
