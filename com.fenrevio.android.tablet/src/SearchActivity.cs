/*
 * Reads a title from the text box and, when the button is tapped, starts ResultsActivity with that
 * text as its "Title" extra. The lookup and the list are both handled by ResultsActivity. OnCreate
 * sets the layout, applies the "SearchView" skin and field-label skin, and wires the button.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Locations;
using Android.Graphics;
using Android.Net;
using Android.Views.InputMethods;

using Java.Lang;
using com.fenrevio.android.objects;
using com.fenrevio.android.tablet;
using MediaAPI = com.fenrevio.android.objects.MediaAPI;

namespace com.fenrevio.android.tablet
{
    [Activity(Label = "FenreVio", Icon = "@drawable/Icon", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class SearchActivity : Activity
    {
        Button btnSearch;
        EditText txtSearch;
        LinearLayout parentLayout;
        TextView txtHeaderText;
        TextView txtViewText;
        TextView txtTitle;
        View hrBar;
        TextView txtFieldLabel2;
        private int threadType = 1;
        List<MediaAPI.CCategory> categories = new List<MediaAPI.CCategory>();
        List<CCategorySelectItem> items = new List<CCategorySelectItem>();
        private CDatabase _db;

        private ProgressDialog pbarDialog;
        private Handler handler;
        private CCategorySelectItem selectedItem;

        protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			
            SetContentView(Resource.Layout.SearchView);

            try
            {
                // Version name and code are appended to the window title; any failure keeps the
                // default title.
                string version = PackageManager.GetPackageInfo(PackageName, 0).VersionName;
                string versionCode = PackageManager.GetPackageInfo(PackageName, 0).VersionCode.ToString();
                this.Title = "FenreVio " + version + "." + versionCode;
            }
            catch
            {
            }

            // The search box uses the txtSearchTitle id.
            txtSearch = FindViewById<EditText>(Resource.Id.txtSearchTitle);
            btnSearch = FindViewById<Button>(Resource.Id.btnSearch);

            parentLayout = FindViewById<LinearLayout>(Resource.Id.parentLayout);
            txtHeaderText = FindViewById<TextView>(Resource.Id.txtHeaderText);
            txtViewText = FindViewById<TextView>(Resource.Id.txtViewText);
            hrBar = FindViewById<View>(Resource.Id.hrBar);

            // Applies the "SearchView" skin to the header views passed by ref.
            CGlobals.GetSkin("SearchView", ref parentLayout, ref txtHeaderText, ref txtViewText, ref hrBar, ref txtTitle);

            txtFieldLabel2 = FindViewById<TextView>(Resource.Id.txtFieldLabel2);
            // The field label gets its own skin call, separate from the header views.
            CGlobals.GetFieldLabelSkin("SearchView", ref txtFieldLabel2);
            
            // All search work starts from this click.
            btnSearch.Click += new EventHandler(btnSearch_Click);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Finish();
        }

        /// <summary>
        /// An empty box is passed on as an empty title; nothing is checked here.
        /// </summary>
        private void btnSearch_Click(object sender, EventArgs e)
        {
            // Specify the title of the file you want to find
            string searchTitle = txtSearch.Text;

            // Create an intent to launch the results screen
            Intent myActivity = new Intent(this, typeof(ResultsActivity));

            // Pass the search title to the results screen
            Bundle extras = new Bundle();
            // The key must match the one ResultsActivity reads in OnCreate.
            extras.PutString("Title", searchTitle);

            myActivity.PutExtras(extras);

            // Launch the results screen
            StartActivity(myActivity);
        }
    }
}
