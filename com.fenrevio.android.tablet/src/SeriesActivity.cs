/*
 * Plays the items of one series in order and stores how far the user has got. OnCreate reads the
 * "seriesMediaID" extra, logs the opening on a fresh start, and starts a thread whose Run loads
 * the series record, its progress info and its item list. The Handler then binds the list and
 * calls LoadMedia, which launches the item at mediaSeriesIndex for a result. A result other than
 * Canceled moves the index forward, saves any new furthest point and sets bNextSlide, so OnResume
 * launches the next item. Once the index passes the last item, the series is marked complete and
 * either a completion message is shown or the index goes back to 0. Back logs the close before
 * finishing.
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
	public class SeriesActivity : Activity, IRunnable
	{
        private LinearLayout parentLayout;
        private TextView txtHeaderText;
        private TextView txtViewText;
        private TextView txtTitle;
        private View hrBar;

        /// <summary>
        /// Rows match mediaSeries positions one-to-one.
        /// </summary>
        private ListView lstSeries;
        private AlertDialog dlgAccept;

        private SeriesAdapter seriesAdapter;
        private CDatabase _db;
        private ProgressDialog pbarDialog;
        private Handler handler;
        /// <summary>
        /// The series record itself; its MediaGID is the key for UpdateMediaSeriesInfo and
        /// SeriesCompleted.
        /// </summary>
        private MediaAPI.CMedia media;
        /// <summary>
        /// FurthestSeriesIndex is the highest index reached so far; CanContinuePast decides whether
        /// taps may jump beyond it.
        /// </summary>
        private MediaAPI.CMediaSeries seriesInfo;
        /// <summary>
        /// Ordered items of the series, loaded by Run.
        /// </summary>
        private List<MediaAPI.CMedia> mediaSeries = new List<MediaAPI.CMedia>();
        /// <summary>
        /// Index of the current item; it starts at FurthestSeriesIndex and can reach
        /// mediaSeries.Count, which LoadMedia treats as past the end.
        /// </summary>
        private int mediaSeriesIndex;
        /// <summary>
        /// Series id from the intent, used for the open, close and complete logging.
        /// </summary>
        string mediaID = "";
        /// <summary>
        /// Id of the item last opened in the external viewer.
        /// </summary>
        string currentMedia = "";

        /// <summary>
        /// Set by OnActivityResult and cleared by OnResume, so the next item launches once this
        /// screen is back in front.
        /// </summary>
        private bool bNextSlide;
        protected override void OnCreate(Bundle bundle)
		{
            base.OnCreate(bundle);
            // Runs only when a saved-state bundle exists and seriesInfo is already set on this
            // instance.
            if ((bundle != null) && (seriesInfo != null))
            {
                seriesAdapter = new SeriesAdapter(this, handler, mediaSeries, seriesInfo);
                lstSeries.Adapter = seriesAdapter;
            }
            SetContentView(Resource.Layout.SeriesView);

            try
            {
                string version = PackageManager.GetPackageInfo(PackageName, 0).VersionName;
                string versionCode = PackageManager.GetPackageInfo(PackageName, 0).VersionCode.ToString();
                // Version name and code are added to the title; any failure keeps the default.
                this.Title = "FenreVio " + version + "." + versionCode;
            }
            catch
            {
            }

            parentLayout = FindViewById<LinearLayout>(Resource.Id.parentLayout);
            txtHeaderText = FindViewById<TextView>(Resource.Id.txtHeaderText);
            txtViewText = FindViewById<TextView>(Resource.Id.txtViewText);
            hrBar = FindViewById<View>(Resource.Id.hrBar);
            lstSeries = FindViewById<ListView>(Resource.Id.lstSeries);

            CGlobals.GetSkin("SeriesView", ref parentLayout, ref txtHeaderText, ref txtViewText, ref hrBar, ref txtTitle);

            lstSeries.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(lstSeries_ItemClick);
            
            // The "seriesMediaID" extra is required; ResultsActivity supplies it.
            mediaID = Intent.Extras.GetString("seriesMediaID");
            // Only a fresh start logs OpenSeries, so re-creation from saved state does not log it
            // again.
            if (bundle == null)
            {
                try
                {
                    _db = new CDatabase();
                    _db.LogMediaAction(mediaID, "OpenSeries");
                }
                catch
                {
                    // The alert's OK finishes the screen, but loading below still starts.
                    string title = "";
                    string messageText = "";
                    CGlobals.GetSkinMessage("General", "LostConnection", ref title, ref messageText);

                    AlertDialog.Builder message = new AlertDialog.Builder(this);

                    message.SetMessage(messageText);
                    message.SetPositiveButton("OK", (sender, args) => { OKPressed(); });
                    message.Create().Show();
                }
            }

            // Created before the thread starts, because Run posts to it.
            handler = new Handler(HandlerHandleMessage);
            pbarDialog = ProgressDialog.Show(this, "", "Loading...", true, true);
            new Java.Lang.Thread(this).Start();
        }

        /// <summary>
        /// Every lost-connection alert in this class routes here, so dismissing one closes the
        /// series screen.
        /// </summary>
        private void OKPressed()
        {
            Finish();

        }


        /// <summary>
        /// Android calls OnActivityResult before OnResume when a launched item returns, so the flag
        /// set there is seen here; it is cleared first so that each result launches only one item.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (bNextSlide)
            {
                bNextSlide = false;
                LoadMedia();
            }
        }
        /// <summary>
        /// Finish runs only after CloseSeries is logged; if logging fails, the alert's OK finishes
        /// instead.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                _db = new CDatabase();
                _db.LogMediaAction(mediaID, "CloseSeries");
                Finish();
            }
            catch
            {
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
        /// Loads the series record, its progress and its items, in that order, then starts at the
        /// furthest index; any exception is posted as message 1.
        /// </summary>
        public void Run()
        {
            try
            {
                _db = new CDatabase();
                media = _db.GetMediaById(mediaID);
                seriesInfo = _db.GetMediaSeriesInfo(mediaID);
                mediaSeries = _db.GetMediaSeries(mediaID);
                mediaSeriesIndex = seriesInfo.FurthestSeriesIndex;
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
                LoadSeriesList();
                // The null check lets the dialog be dismissed and disposed only once.
                if (pbarDialog != null)
                {
                    pbarDialog.Dismiss();
                    pbarDialog.Dispose();
                    pbarDialog = null;
                }
                // Launches the item at the furthest index straight away, so opening a series
                // resumes playback without a tap.
                LoadMedia();
            }
            else if (msg.What == 1)
            {
                pbarDialog.Dismiss();
                string title = "";
                string messageText = "";
                CGlobals.GetSkinMessage("General", "LostConnection", ref title, ref messageText);

                AlertDialog.Builder message = new AlertDialog.Builder(this);

                message.SetMessage(messageText);
                message.SetPositiveButton("OK", (sender, args) => { OKPressed(); });
                message.Create().Show();
            }

        }
        private void LoadSeriesList()
		{
            seriesAdapter = new SeriesAdapter(this, handler, mediaSeries, seriesInfo);
			lstSeries.Adapter = seriesAdapter;
		}
		
		/// <summary>
		/// With CanContinuePast false, only rows up to FurthestSeriesIndex respond; e.g. with
		/// furthest 2, tapping row 4 is ignored and tapping row 1 replays item 1. With it true, any
		/// row launches.
		/// </summary>
		private void lstSeries_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{

            int position = e.Position;
            if (!seriesInfo.CanContinuePast)
            {
                if (position <= seriesInfo.FurthestSeriesIndex)
                {
                    mediaSeriesIndex = e.Position;
                    LoadMedia();
                }
            }
            else
            {
                mediaSeriesIndex = e.Position;
                LoadMedia();
            }

		}

        /// <summary>
        /// Saves progress first, then handles the past-the-end case, rebinds the list and launches
        /// the current item by type; any exception shows the lost-connection alert.
        /// </summary>
        private void LoadMedia()
        {
            try
            {
                _db = new CDatabase();
                // A jump beyond the stored furthest point is saved to the database and copied into
                // the in-memory info.
                if (mediaSeriesIndex > seriesInfo.FurthestSeriesIndex)
                {
                    _db.UpdateMediaSeriesInfo(media.MediaGID, mediaSeriesIndex);
                    seriesInfo.FurthestSeriesIndex = mediaSeriesIndex;
                }

                // Past the end means no item at this index; e.g. with 5 items, index 5 reaches
                // here.
                if (mediaSeriesIndex > mediaSeries.Count - 1)
                {
                    // After recording completion, SeriesCompleted decides between the completion
                    // message and resetting to the start.
                    _db.CompleteSeries(mediaID);
                    //show complete message
                    if (_db.SeriesCompleted(media.MediaGID))
                    {
                        string title = "";
                        string messageText = "";
                        // This overload also takes the series record by ref when building the
                        // message.
                        CGlobals.GetSkinMessage("SeriesView", "Completed", ref title, ref messageText, ref media);
						
                        AlertDialog.Builder message = new AlertDialog.Builder(this);

                        message.SetMessage(messageText);
                         // OK goes through OnBackPressed, so CloseSeries is logged and the screen
                         // finishes.
                         message.SetPositiveButton("OK", (sender, args) => { OnBackPressed(); });
                        dlgAccept = message.Create();
                        dlgAccept.Show();
                        return;
                    }
                    else
                    {
                        // Stores 0 as the saved position and rebinds the list without launching
                        // anything.
                        mediaSeriesIndex = 0;
                        _db.UpdateMediaSeriesInfo(media.MediaGID, mediaSeriesIndex);
                        seriesAdapter = new SeriesAdapter(this, handler, mediaSeries, seriesInfo);
                        lstSeries.Adapter = seriesAdapter;
                        return;
                    }

                }
                else
                {
                    // Rebinding makes the list show the current progress before the item starts.
                    seriesAdapter = new SeriesAdapter(this, handler, mediaSeries, seriesInfo);
                    lstSeries.Adapter = seriesAdapter;
                }

                // Only types 1 to 4 are handled below; any other type launches nothing and leaves
                // the index unchanged.
                MediaAPI.CMedia result = mediaSeries[mediaSeriesIndex];

                if (result.MediaType == 1)
                {
                    Intent tvscreen = new Intent(this, typeof(VideoActivity));
                    //input variables for next screen
                    Bundle extras = new Bundle();
                    extras.PutString("videoID", result.MediaGID);
                    extras.PutString("videoURI", result.MediaStorage + "/" + result.MediaGID + "_" + result.MediaFileName);
                    extras.PutString("RequireAccept", result.IsRequiredAccept.ToString());
                    tvscreen.PutExtras(extras);
                    // Each type has its own request code, from 1 to 4, but OnActivityResult checks
                    // only the result code.
                    StartActivityForResult(tvscreen, 1);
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
                    StartActivityForResult(audioscreen, 2);
                }
                else if (result.MediaType == 3)
                {
                    // Same URL layout as in ResultsActivity: mainURI, "Medias/", account id,
                    // storage path and id_filename, with spaces escaped below.
                    string url = CGlobals.mainURI + "Medias/" + CGlobals.User.AccountID + "/" + result.MediaStorage + "/" + result.MediaGID + "_" + result.MediaFileName;
                    url = url.Replace(" ", "%20");
                    currentMedia = result.MediaGID;
                    try
                    {
                        new CDatabase().LogMediaAction(currentMedia, "OpenMedia");
                        Intent viewermedia = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                        // What the external viewer returns decides whether the series advances.
                        StartActivityForResult(viewermedia, 3);
                    }
                    catch
                    {
                        string title = "";
                        string messageText = "";
                        CGlobals.GetSkinMessage("General", "LostConnection", ref title, ref messageText);

                        AlertDialog.Builder message = new AlertDialog.Builder(this);

                        message.SetMessage(messageText);
                        message.SetPositiveButton("OK", (sender, args) => { OKPressed(); });
                        message.Create().Show();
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
                    StartActivityForResult(examQuestionsScreen, 4);
                }
            }
            catch
            {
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
        /// Only a result other than Canceled advances; a cancelled item leaves the index where it
        /// was, so nothing relaunches on resume.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (resultCode != Result.Canceled)
            {
                try
                {

                    // e.g. finishing item 2 with furthest 2 moves the index to 3 and saves 3 as
                    // the new furthest.
                    mediaSeriesIndex++;
                    bNextSlide = true;
                    if (mediaSeriesIndex > seriesInfo.FurthestSeriesIndex)
                    {
                        _db = new CDatabase();
                        _db.UpdateMediaSeriesInfo(media.MediaGID, mediaSeriesIndex);
                        seriesInfo.FurthestSeriesIndex = mediaSeriesIndex;
                    }
                    // Rebuilt so the list shows the new progress.
                    seriesAdapter = new SeriesAdapter(this, handler, mediaSeries, seriesInfo);
                    lstSeries.Adapter = seriesAdapter;
                    // Blocks the UI thread for half a second before returning, and OnResume then
                    // launches the next item.
                    System.Threading.Thread.Sleep(500);
                }
                catch
                {
                    string title = "";
                    string messageText = "";
                    CGlobals.GetSkinMessage("General", "LostConnection", ref title, ref messageText);

                    AlertDialog.Builder message = new AlertDialog.Builder(this);

                    message.SetMessage(messageText);
                    message.SetPositiveButton("OK", (sender, args) => { OKPressed(); });
                    message.Create().Show();
                }
            }
        }
    }
}
