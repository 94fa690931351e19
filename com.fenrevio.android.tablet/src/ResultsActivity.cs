/*
 * Shows the media items whose title matches the "Title" extra from the launching intent, and opens
 * whichever one is tapped. OnCreate builds and skins the views, shows a progress dialog and starts
 * a Java thread that calls Run. Run queries the database off the UI thread and posts message 0 on
 * success or 1 on failure to the Handler, which binds the list or shows a lost-connection alert. A
 * tap branches on MediaType: types 1, 2, 4 and 5 start in-app screens with extras, and type 3
 * opens a URL in an external viewer. For type 3, OnActivityResult logs the close and, when
 * acceptance is required, records the user's Accept or Decline.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Locations;
using Android.Views.InputMethods;
using Android.Net;

using Java.Lang;
using com.fenrevio.android.objects;
using com.fenrevio.android.tablet;
using MediaAPI = com.fenrevio.android.objects.MediaAPI;

namespace com.fenrevio.android.tablet
{
    [Activity(Label = "FenreVio", Icon = "@drawable/Icon", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class ResultsActivity : Activity, IRunnable
	{
        /// <summary>
        /// View references filled in OnCreate; txtTitle is not looked up with FindViewById, so it
        /// reaches GetSkin by ref holding whatever value it has.
        /// </summary>
        private ListView lstResults;
        private LinearLayout parentLayout;
        private TextView txtHeaderText;
        private TextView txtViewText;
        private TextView txtTitle;
        private View hrBar;

        /// <summary>
        /// Replaced by Run on the worker thread and read on the UI thread only after message 0, so
        /// list positions index straight into it.
        /// </summary>
        List<MediaAPI.CMedia> results = new List<MediaAPI.CMedia>();

        private ResultsAdapter _resultsAdapter;
        private CDatabase _db;
        /// <summary>
        /// Id of the last item opened in the external viewer, kept so OnActivityResult can log its
        /// close.
        /// </summary>
        private string currentMedia = "";
        /// <summary>
        /// Search text passed to GetResults.
        /// </summary>
        private string title = "";

        /// <summary>
        /// Shown in OnCreate and dismissed by HandlerHandleMessage on either outcome.
        /// </summary>
        private ProgressDialog pbarDialog;
        /// <summary>
        /// Created on the UI thread, so messages posted from Run are handled there and may touch
        /// views.
        /// </summary>
        private Handler handler;

        protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			
            SetContentView(Resource.Layout.ResultsView);

            try
            {
                // Window title becomes the label plus version name and version code joined by a
                // dot, e.g. name "2.1" and code 7 give "... 2.1.7"; any failure keeps the default
                // title.
                string version = PackageManager.GetPackageInfo(PackageName, 0).VersionName;
                string versionCode = PackageManager.GetPackageInfo(PackageName, 0).VersionCode.ToString();
                this.Title = "FenreVio " + version + "." + versionCode;
            }
            catch
            {
            }
            
            parentLayout = FindViewById<LinearLayout>(Resource.Id.parentLayout);
            txtHeaderText = FindViewById<TextView>(Resource.Id.txtHeaderText);
            txtViewText = FindViewById<TextView>(Resource.Id.txtViewText);
            hrBar = FindViewById<View>(Resource.Id.hrBar);

            // Applies the "ResultsView" skin to the views passed by ref.
            CGlobals.GetSkin("ResultsView", ref parentLayout, ref txtHeaderText, ref txtViewText, ref hrBar, ref txtTitle);

            // Needs the "Title" extra, which SearchActivity always puts in its intent.
            title = Intent.Extras.GetString("Title");


            lstResults = FindViewById<ListView>(Resource.Id.lstResults);
            
            lstResults.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(lstResults_ItemClick);

            // Must exist before the thread starts, because Run posts to it.
            handler = new Handler(HandlerHandleMessage);
            pbarDialog = ProgressDialog.Show(this, "", "Loading...", true, true);
            // The thread calls this class's Run, since the class implements IRunnable.
            new Java.Lang.Thread(this).Start();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Finish();
        }

        public void Run()
        {
            try
            {
                _db = new CDatabase();
                // Any exception here, from creating the database object or from the query, is
                // reported as message 1.
                results = _db.GetResults(title);
                handler.SendEmptyMessage(0);
            }
            catch
            {
                handler.SendEmptyMessage(1); //fire an error msg
            }
        }

        protected void HandlerHandleMessage(Message msg)
        {
            if (msg.What == 0)
            {
                // Binds the list before dismissing the dialog, so the results are in place when it
                // closes.
                LoadResults();
                pbarDialog.Dismiss();
            }
            else if (msg.What == 1)
            {
                pbarDialog.Dismiss();
                // This local hides the field of the same name; only messageText is shown in the
                // alert.
                string title = "";
                string messageText = "";
                CGlobals.GetSkinMessage("General", "LostConnection", ref title, ref messageText);
                
                AlertDialog.Builder message = new AlertDialog.Builder(this);

                message.SetMessage(messageText);
                message.SetPositiveButton("OK", (sender, args) => { OKPressed(); });
                message.Create().Show();
            }
        }

        /// <summary>
        /// Same alert as the error branch of the handler, for failures in UI-thread callbacks.
        /// </summary>
        private void LostConnection()
        {
            string title = "";
            string messageText = "";
            CGlobals.GetSkinMessage("General", "LostConnection", ref title, ref messageText);

            AlertDialog.Builder message = new AlertDialog.Builder(this);

            message.SetMessage(messageText);
            message.SetPositiveButton("OK", (sender, args) => { OKPressed(); });
            message.Create().Show();
        }
        /// <summary>
        /// The empty body means OK only closes the dialog and the screen stays open.
        /// </summary>
        private void OKPressed()
        {
        }

		private void LoadResults()
		{
            // The adapter gets the same list instance that the click handler indexes.
            _resultsAdapter = new ResultsAdapter(this, handler, results);
			lstResults.Adapter = _resultsAdapter;
		}
		
		private void lstResults_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{

            // Assumes that the adapter rows line up one-to-one with results.
            MediaAPI.CMedia result = results[e.Position];
            
            // Any MediaType outside 1 to 5 makes the tap do nothing.
            if (result.MediaType == 1)
            {
                Intent tvscreen = new Intent(this, typeof(VideoActivity));
                //input variables for next screen
                Bundle extras = new Bundle();
                extras.PutString("videoID", result.MediaGID);
                // Relative path is storage, slash, id, underscore, file name; e.g. storage "s1",
                // id "ab", file "c.mp4" give "s1/ab_c.mp4".
                extras.PutString("videoURI", result.MediaStorage + "/" + result.MediaGID + "_" + result.MediaFileName);
                // The bool is passed as its string form, "True" or "False".
                extras.PutString("RequireAccept", result.IsRequiredAccept.ToString());
                tvscreen.PutExtras(extras);
                // Started without a request code, so OnActivityResult logs nothing when this
                // screen returns.
                StartActivity(tvscreen);
            }
            else if (result.MediaType == 2)
            {
                Intent audioscreen = new Intent(this, typeof(AudioActivity));
                //input variables for next screen
                Bundle extras = new Bundle();
                extras.PutString("audioTitle", result.MediaTitle);
                extras.PutString("audioID", result.MediaGID);
                extras.PutString("audioURI", result.MediaStorage + "/" + result.MediaGID + "_" + result.MediaFileName);
                extras.PutString("RequireAccept", result.IsRequiredAccept.ToString());
                audioscreen.PutExtras(extras);
                StartActivity(audioscreen);
            }
            else if (result.MediaType == 3)
            {
                // Full URL is mainURI, then "Medias/", the account id, the storage path and
                // id_filename.
                string url = CGlobals.mainURI + "Medias/" + CGlobals.User.AccountID + "/" + result.MediaStorage + "/" + result.MediaGID + "_" + result.MediaFileName;
                // Only spaces are escaped; other characters go into the URI unchanged.
                url = url.Replace(" ", "%20");
                // Stored before launch so OnActivityResult logs the close against this item.
                currentMedia = result.MediaGID;
                try
                {
                    CDatabase _db = new CDatabase();
                    // If logging throws, the viewer is not started and the lost-connection alert
                    // is shown.
                    _db.LogMediaAction(currentMedia, "OpenMedia");
                    Intent viewermedia = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                    // Request code 1 marks that acceptance is required, and OnActivityResult then
                    // shows the prompt; otherwise the code is 0.
                    StartActivityForResult(viewermedia, result.IsRequiredAccept ? 1 : 0);
                }
                catch
                {
                    LostConnection();
                }
            }
            else if (result.MediaType == 4)
            {
                Intent examQuestionsScreen = new Intent(this, typeof(ExamQuestionsActivity));
                //input variables for next screen
                Bundle extras = new Bundle();

                extras.PutString("examQuestionMediaID", result.MediaGID);
                extras.PutString("examName", result.MediaTitle);

                examQuestionsScreen.PutExtras(extras);
                StartActivity(examQuestionsScreen);
            }
            else if (result.MediaType == 5)
            {
                Intent seriesScreen = new Intent(this, typeof(SeriesActivity));
                //input variables for next screen
                Bundle extras = new Bundle();

                // SeriesActivity reads this id to load the series.
                extras.PutString("seriesMediaID", result.MediaGID);

                seriesScreen.PutExtras(extras);
                StartActivity(seriesScreen);
            }
        }

        /// <summary>
        /// Only the type 3 viewer is started for a result here; resultCode and data are not used.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Copied into a local so the dialog buttons log the id as it is now, even if
            // currentMedia changes before a button is pressed.
            string mediaID = currentMedia;
            CDatabase _db = new CDatabase();
            try
            {
                // A logging failure shows the alert and returns before any acceptance prompt.
                _db.LogMediaAction(currentMedia, "CloseMedia");
            }
            catch
            {
                LostConnection();
                return;
            }
            if (requestCode == 1)
            {
                string title = "";
                string messageText = "";
                CGlobals.GetSkinMessage("Main", "Accept", ref title, ref messageText);
                AlertDialog.Builder message = new AlertDialog.Builder(this);

                message.SetMessage(messageText);
                message.SetPositiveButton("Accept", (sender, args) => { AcceptView(mediaID); });
                message.SetNegativeButton("Decline", (sender, args) => { DeclineView(mediaID); });
                // Kept in a field so AcceptView and DeclineView can dismiss it.
                dlgAccept = message.Create();
                dlgAccept.Show();
            }

        }
        /// <summary>
        /// Logs acceptance as true; the dialog is dismissed even if logging failed.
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
                LostConnection();
            }
            dlgAccept.Dismiss();
        }
        /// <summary>
        /// Same as AcceptView but logs false.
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
                LostConnection();
            }
            dlgAccept.Dismiss();
        }
        /// <summary>
        /// Set in OnActivityResult before its buttons can call AcceptView or DeclineView.
        /// </summary>
        AlertDialog dlgAccept;
    }
}
