/*
 * Shows the contents of one category as a list, with its subcategories first and then its media
 * items. OnCreate reads CategoryID, shows a loading dialog and starts a worker thread. Run loads
 * both lists into categoryItems and posts message 0 on success or 1 on failure; the handler then
 * fills the list on the UI thread or shows a lost-connection dialog. Tapping a row opens a nested
 * category, a video, audio, exam or series screen, or sends type-3 media to an external viewer.
 * When that viewer returns, the screen logs the close and may ask for acceptance.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Telephony;
using Android.Views;
using Android.Views.InputMethods;

using Java.Lang;


using com.fenrevio.android.objects;
using com.fenrevio.android.objects.MediaAPI;

namespace com.fenrevio.android.tablet
{
    [Activity(Label = "FenreVio", Icon = "@drawable/Icon", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CategoryActivity : Activity, IRunnable
    {
        TextView txtHeaderText;
        ListView lstCategory;
        
        /// <summary>
        /// Row positions in the list are indexes into this list, because ItemClick reads
        /// categoryItems[e.Position]; Run replaces the list before LoadList builds an adapter over
        /// it.
        /// </summary>
        List<CCategoryItem> categoryItems = new List<CCategoryItem>();
        private LinearLayout parentLayout;
        private TextView txtViewText;
        private View hrBar;
        private TextView txtTitle;
        
        private string categoryID = "";
        private string categoryType = "";
        /// <summary>
        /// MediaGID of the last media handed to an external viewer; OnActivityResult reads it
        /// because the returned result does not carry the ID.
        /// </summary>
        private string currentMedia = "";
        private string documnetID = "";
        
        CDatabase _db;

        CategoryAdapter _categoryAdapter;

        ProgressDialog pbarDialog;
        Handler handler;

        private AlertDialog dlgAccept;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.CategoryView);
            try
            {
                string appVersionName = PackageManager.GetPackageInfo(PackageName, 0).VersionName;
                string appVersionCode = PackageManager.GetPackageInfo(PackageName, 0).VersionCode.ToString();
                Title = "FenreVio " + appVersionName + "." + appVersionCode;
            }
            catch { }

            parentLayout = FindViewById<LinearLayout>(Resource.Id.parentLayout);
            txtHeaderText = FindViewById<TextView>(Resource.Id.txtHeaderText);
            txtViewText = FindViewById<TextView>(Resource.Id.txtViewText);
            hrBar = FindViewById<View>(Resource.Id.hrBar);

            // Passed to both database queries in Run; each nested CategoryActivity receives its
            // child's CategoryGID here.
            categoryID = Intent.Extras.GetString("CategoryID");

            CGlobals.GetSkin("Category", ref parentLayout, ref txtHeaderText, ref txtViewText, ref hrBar, ref txtTitle);

            lstCategory = FindViewById<ListView>(Resource.Id.lstCategory);
            lstCategory.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(lstCategory_ItemClick);

            handler = new Handler(HandlerHandleMessage);

            pbarDialog = ProgressDialog.Show(this, "", "Loading...", true, true);

            Java.Lang.Thread thread = new Java.Lang.Thread(this);
            thread.Start();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Finish();
        }

        void lstCategory_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {

            CCategoryItem _item = categoryItems[e.Position];

            // Run sets either Category or Media on each item, never both, and Category is checked
            // first.
            if (_item.Category != null)
            {
                Intent intent = new Intent(this, typeof(CategoryActivity));
                Bundle extras = new Bundle();

                extras.PutString("CategoryID", _item.Category.CategoryGID);

                intent.PutExtras(extras);
                StartActivity(intent);
            }
            else if (_item.Media != null)
            {
                // Media types route as follows: 1 opens video, 2 audio, 3 an external viewer, 4 an
                // exam, 5 a series; any other value does nothing.
                if (_item.Media.MediaType == 1)
                {
                    Intent intent = new Intent(this, typeof(VideoActivity));
                    Bundle extras = new Bundle();

                    extras.PutString("videoID", _item.Media.MediaGID);
                    // The relative path is storage + "/" + GID + "_" + file name, e.g. "Lib",
                    // "ab12" and "talk.mp3" give "Lib/ab12_talk.mp3".
                    extras.PutString("videoURI", _item.Media.MediaStorage + "/" + _item.Media.MediaGID + "_" + _item.Media.MediaFileName);
                    // bool.ToString() gives "True" or "False", the form the receiving activity
                    // parses back with Boolean.Parse.
                    extras.PutString("RequireAccept", _item.Media.IsRequiredAccept.ToString());

                    intent.PutExtras(extras);
                    StartActivity(intent);
                }
                else if (_item.Media.MediaType == 2)
                {
                    Intent intent = new Intent(this, typeof(AudioActivity));

                    Bundle extras = new Bundle();

                    extras.PutString("audioTitle", _item.Media.MediaTitle);
                    extras.PutString("audioID", _item.Media.MediaGID);
                    extras.PutString("audioURI", _item.Media.MediaStorage + "/" + _item.Media.MediaGID + "_" + _item.Media.MediaFileName);
                    extras.PutString("RequireAccept", _item.Media.IsRequiredAccept.ToString());

                    intent.PutExtras(extras);

                    StartActivity(intent);
                }
                else if (_item.Media.MediaType == 3)
                {
                    // The full URL is built here because an outside app opens it directly.
                    string _medialink = CGlobals.mainURI + "Medias/" + CGlobals.User.AccountID + "/" + _item.Media.MediaStorage + "/" + _item.Media.MediaGID + "_" + _item.Media.MediaFileName;
                    _medialink = _medialink.Replace(" ", "%20");

                    currentMedia = _item.Media.MediaGID;

                    CDatabase _db = new CDatabase();
                    
                    _db.LogMediaAction(currentMedia, "OpenMedia");

                    var intent = new Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(_medialink));
                    // The request code records whether acceptance is required (1) or not (0), and
                    // OnActivityResult shows the dialog only for 1.
                    StartActivityForResult(intent, (_item.Media.IsRequiredAccept == true ? 1 : 0));
                }
                else if (_item.Media.MediaType == 4)
                {
                    Intent intent = new Intent(this, typeof(ExamQuestionsActivity));
                    Bundle extras = new Bundle();

                    extras.PutString("examQuestionMediaID", _item.Media.MediaGID);
                    extras.PutString("examName", _item.Media.MediaTitle);

                    intent.PutExtras(extras);
                    StartActivity(intent);
                }
                else if (_item.Media.MediaType == 5)
                {
                    Intent intent = new Intent(this, typeof(SeriesActivity));
                    Bundle extras = new Bundle();

                    extras.PutString("seriesMediaID", _item.Media.MediaGID);

                    intent.PutExtras(extras);
                    StartActivity(intent);
                }
            }
        }

        /// <summary>
        /// Runs when the external viewer returns; it logs CloseMedia, and if logging fails it posts
        /// message 1 and asks nothing.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            // Copied into a local so the dialog buttons log the media that was opened, even if
            // currentMedia changes before a button is pressed.
            var mediaID = currentMedia;
            CDatabase _db = new CDatabase();
            try
            {
                _db.LogMediaAction(currentMedia, "CloseMedia");
            }
            catch
            {
                handler.SendEmptyMessage(1);
                return;
            }


            if (requestCode == 1)
            {
                string title = "";
                string message = "";

                CGlobals.GetSkinMessage("Main", "Accept", ref title, ref message);

                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                alert.SetMessage(message);

                alert.SetPositiveButton("Accept", (sender, args) =>
                {
                    AcceptView(mediaID);
                });
                alert.SetNegativeButton("Decline", (sender, args) =>
                {
                    DeclineView(mediaID);
                });
                dlgAccept = alert.Create();
                dlgAccept.Show();
            }
        }

        /// <summary>
        /// Records acceptance as true; a logging failure posts message 1 for the lost-connection
        /// dialog, and the accept dialog is dismissed either way.
        /// </summary>
        private void AcceptView(string mediaID)
        {
            try
            {
                _db = new CDatabase();
                _db.LogMediaAcceptance(mediaID, true);
            }
            catch
            {
                handler.SendEmptyMessage(1);
            }

            dlgAccept.Dismiss();
        }
        /// <summary>
        /// Same as AcceptView, but records acceptance as false.
        /// </summary>
        private void DeclineView(string mediaID)
        {
            try
            {
                _db = new CDatabase();
                _db.LogMediaAcceptance(mediaID, false);
            }
            catch
            {
                handler.SendEmptyMessage(1);
            }

            dlgAccept.Dismiss();
        }

        /// <summary>
        /// Runs on the worker thread and never touches views; results reach the UI thread only
        /// through the handler messages.
        /// </summary>
        public void Run()
        {
            _db = new CDatabase();

            List<CMedia> Medias = new List<CMedia>();


            try
            {
                List<CCategory> _categories = _db.GetCategories(CGlobals.User, categoryID);

                Medias = _db.GetMediaByCategory(categoryID);

                // A new list is built with subcategories first, then media, e.g. 2 subcategories
                // and 3 media fill positions 0–1 and 2–4.
                categoryItems = new List<CCategoryItem>();

                foreach (CCategory _c in _categories)
                {
                    CCategoryItem _item = new CCategoryItem();
                    _item.Category = _c;

                    categoryItems.Add(_item);
                }

                foreach (CMedia _m in Medias)
                {
                    CCategoryItem _item = new CCategoryItem();
                    _item.Media = _m;

                    categoryItems.Add(_item);
                }

                handler.SendEmptyMessage(0);
            }
            catch
            {
                handler.SendEmptyMessage(1);
            }
        }

        /// <summary>
        /// The handler is created in OnCreate on the UI thread, so these steps run there; What 0
        /// fills the list, 1 shows the error, and any other value is ignored.
        /// </summary>
        protected void HandlerHandleMessage(Message msg)
        {
            if (msg.What == 0)
            {
                LoadList();

                pbarDialog.Dismiss();
            }
            else if (msg.What == 1)
            {
                pbarDialog.Dismiss();

                string title = "";
                string message = "";
                CGlobals.GetSkinMessage("General", "LostConnection", ref title, ref message);

                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                alert.SetMessage(message);
                alert.SetPositiveButton("OK", (sender, args) =>
                {
                    OKPressed();
                });
                Dialog dlg = alert.Create();
                dlg.Show();
            }
        }

        private void OKPressed()
        {
        }

        private void LoadList()
        {
            // A new adapter is made on every load and gets the handler and the current item list.
            _categoryAdapter = new CategoryAdapter(this, handler, categoryItems);
            _categoryAdapter.ItemSelected += new EventHandler(_categoryAdapter_ItemSelected);
            lstCategory.Adapter = _categoryAdapter;
        }

        private void _categoryAdapter_ItemSelected(object sender, System.EventArgs e)
        {
            // The adapter raises ItemSelected with the row position boxed in sender; it must be an
            // int, and it is wrapped in ItemClickEventArgs so the normal click routing handles it.
            AdapterView.ItemClickEventArgs obj = new AdapterView.ItemClickEventArgs(null, null, (int)sender, 0);
            lstCategory_ItemClick(sender, obj);
        }
    }
}
