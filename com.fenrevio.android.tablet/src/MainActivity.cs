/*
 * Main launcher screen that registers a screen on/off receiver, makes sure settings and a login
 * are in place, then shows a menu of categories fetched from the database. When settings cannot be
 * read or have no server address, it opens the settings screen and resumes in OnActivityResult
 * with request code 1. Otherwise it validates the login and builds the menu at once. ValidLogin
 * creates the CDatabase that LoadScreen then queries, so it has to run first. Tapping a menu entry
 * opens search, the required-view list or a category screen, according to the entry's category ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Net;
using Android.Provider;

using com.fenrevio.android.objects;
using com.fenrevio.android.objects.MediaAPI;

namespace com.fenrevio.android.tablet
{
	[Activity(Label = "FenreVio", MainLauncher = true, Icon = "@drawable/Icon", ScreenOrientation = Android.Content.PM.ScreenOrientation.Landscape)]
	public class MainActivity : Activity
	{
        /// <summary>
        /// Menu entries in display order; LoadScreen clears and rebuilds it, and the adapter reads
        /// from it.
        /// </summary>
        List<CMenuItem> menu = new List<CMenuItem>();

		/// <summary>
		/// Created by ValidLogin and queried by LoadScreen; it stays null until a login check has
		/// run.
		/// </summary>
		private CDatabase _db;
		
	
		private ProgressDialog pbarDialog;

		private LinearLayout parentLayout;
		private ImageView imgLogo;
		private TextView txtHeaderText;
        private TextView txtViewText;
        private View hrBar;
        private TextView txtTitle;
        private TextView txtFenreVio;

        private ListView lstMenu;
        private MenuAdapter menuAdapter;
	
		protected override void OnDestroy()
		{
			// The receiver lives in the shared CGlobals field set in OnCreate; the null check
			// skips unregistering when none was registered.
			if (CGlobals.mReceiver != null)
				UnregisterReceiver(CGlobals.mReceiver);

			base.OnDestroy();

			this.Finish();
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// Listens for the screen turning on and off, through a ScreenReceiver kept in CGlobals
			// so that OnDestroy can unregister it.
			IntentFilter filter = new IntentFilter(Intent.ActionScreenOn);
			filter.AddAction(Intent.ActionScreenOff);
			CGlobals.mReceiver = new ScreenReceiver();
			RegisterReceiver(CGlobals.mReceiver, filter);

			
			// Set our view from the "main" layout resource
			SetContentView (Resource.Layout.Main);

            // Set the titlebar
            try
            {
                // The title joins version name and version code, e.g. name 2.1 and code 7 give
                // "FenreVio 2.1.7"; any failure leaves the default title in place.
                string version = this.PackageManager.GetPackageInfo(this.PackageName, 0).VersionName;
                string revision = this.PackageManager.GetPackageInfo(this.PackageName, 0).VersionCode.ToString();

                this.Title = "FenreVio " + version + "." + revision;
            }
            catch { }

			lstMenu = FindViewById<ListView>(Resource.Id.lstMenu);
            parentLayout = FindViewById<LinearLayout>(Resource.Id.parentLayout);
			imgLogo = FindViewById<ImageView>(Resource.Id.imgLogo);
            txtHeaderText = FindViewById<TextView>(Resource.Id.txtHeaderText);
            txtViewText = FindViewById<TextView>(Resource.Id.txtViewText);
            hrBar = FindViewById<View>(Resource.Id.hrBar);

            lstMenu.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(lstMenu_ItemClick);

			// Load The Settings

			if (!CSettings.ReadSettings(this) || CGlobals.Settings.ServerIP == "")
			{
				// Load The Settings
				Intent settingsActivity = new Intent(this, typeof (SettingsActivity));
				// OnActivityResult waits for request code 1 to resume the login check and menu
				// load after the settings screen closes.
				StartActivityForResult(settingsActivity, 1);
			}
			else
			{
				// On a failed login the menu is never loaded, and the user only sees the invalid
				// login alert.
				if (!ValidLogin())
				{
					InvalidLogin();
					return;
				}

				LoadScreen();
			}
		}

        private void LoadScreen()
        {
            CGlobals.LoadSkin();
            CGlobals.GetSkin("Main", ref parentLayout, ref txtHeaderText, ref txtViewText, ref hrBar, ref txtTitle, ref imgLogo);

            menu.Clear();

            CMenuItem newMenu = null;

            try
            {
                // Any exception here, including an empty category list making categories[0] throw,
                // is caught below and reported as a lost connection.
                List<CCategory> categories = _db.GetCategories(CGlobals.User, "");

                // Category 5, which item clicks route to the required-view list, is pinned to the
                // top only when the server returns it first.
                if (categories[0].CategoryGID == "5")
                {
                    newMenu = new CMenuItem();

                    newMenu.CategoryID = categories[0].CategoryGID;
                    newMenu.Image = categories[0].CategoryIcon;
                    newMenu.Text = categories[0].CategoryName;

                    menu.Add(newMenu);
                }

                foreach (CCategory category in categories)
                {
                    // IDs 5 and 4 are skipped in the loop: 5 was already placed above when it came
                    // first, and 4 can only come from the step after the loop.
                    if (category.CategoryGID == "5") continue;
                    if (category.CategoryGID == "4") continue;

                    newMenu = new CMenuItem();

                    newMenu.CategoryID = category.CategoryGID;
                    newMenu.Image = category.CategoryIcon;
                    newMenu.Text = category.CategoryName;

                    menu.Add(newMenu);
                }

                // The last category is appended whatever its ID, so IDs [5, 1, 2, 4] give the menu
                // 5, 1, 2, 4; ID 4, which opens search, appears only when it is last.
                CCategory lastCategory = categories[categories.Count - 1];

                newMenu = new CMenuItem();

                newMenu.CategoryID = lastCategory.CategoryGID;
                newMenu.Image = lastCategory.CategoryIcon;
                newMenu.Text = lastCategory.CategoryName;

                menu.Add(newMenu);

                menuAdapter = new MenuAdapter(this, menu);
                lstMenu.Adapter = menuAdapter;
            }
            catch
            {
                string okText = "";
                string okMsg = "";

                CGlobals.GetSkinMessage("General", "LostConnection", ref okText, ref okMsg);

                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                builder.SetMessage(okMsg);
                builder.SetPositiveButton("OK", (object sender, DialogClickEventArgs args) => OKPressed());
                builder.Create().Show();
            }
        }

        private void OKPressed()
        {
        }

        /// <summary>
        /// Routing depends only on the tapped entry's category ID: 4 opens search, 5 the
        /// required-view list, and anything else a category screen given that ID.
        /// </summary>
        private void lstMenu_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            CMenuItem item = menuAdapter[e.Position];

            if (item.CategoryID == "4")
            {
                Intent intent = new Intent(this, typeof(SearchActivity));
                StartActivity(intent);
                return;
            }

            if (item.CategoryID == "5")
            {
                Intent intent = new Intent(this, typeof(RequiredViewActivity));
                StartActivity(intent);
                return;
            }

            Intent intentCategory = new Intent(this, typeof(CategoryActivity));

            Bundle bundle = new Bundle();

            bundle.PutString("CategoryID", item.CategoryID);
            intentCategory.PutExtras(bundle);

            StartActivity(intentCategory);
        }

        /// <summary>
        /// Opens the category screen with a Type of 2 in place of a category ID.
        /// </summary>
        private void btnDocuments_Click(object sender, System.EventArgs e)
        {
            Intent intent = new Intent(this, typeof(CategoryActivity));

            Bundle bundle = new Bundle();

            bundle.PutString("Type", "2");
            intent.PutExtras(bundle);

            StartActivity(intent);
        }

        /// <summary>
        /// Replaces _db with a fresh CDatabase before validating. A connection error shows an
        /// alert, but the result still comes from whether CGlobals.User has a non-empty UserGID.
        /// </summary>
        private bool ValidLogin()
        {
            _db = new CDatabase();

            try
            {
                _db.ValidateLogin();
            }
            catch
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                alert.SetMessage("Lost Connection To Server");
                alert.Show();
            }

            return CGlobals.User.UserGID != "";
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == 1)
            {
				// Because of short-circuit evaluation, settings are reread only when login is not
				// required. If that reread fails the activity closes; otherwise the same login
				// check and menu load as in OnCreate follow.
				if (!CGlobals.Settings.RequireLogin && !CSettings.ReadSettings(this))
                {
                    Finish();
                    return;
                }  
                if (!ValidLogin())
                {
                    InvalidLogin();
                    return;
                }

                LoadScreen();
            }
        }

		/// <summary>
		/// Shows an alert only; the screen stays open with no menu loaded.
		/// </summary>
		public void InvalidLogin()
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this);

            alert.SetTitle("Invalid Login");
            alert.SetMessage("Please Check the Settings");
            alert.Show();
        }
	}
}
