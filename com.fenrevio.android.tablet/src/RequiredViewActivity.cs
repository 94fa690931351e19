/*
 * Lists the media the user is required to view and opens each item in the viewer that matches its
 * media type. The list is fetched on a background Java thread started from OnCreate. That thread
 * posts message 0 on success or 1 on failure to a Handler created on the UI thread, which binds
 * the adapter or shows a lost-connection alert and dismisses the progress dialog. Documents open
 * in an external viewer started for a result, and their open and close actions are logged. When
 * acceptance is required, the returning result brings up an Accept/Decline prompt whose choice is
 * logged.
 */
using System;
using System.Collections.Generic;
using System.IO;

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

using Uri = Android.Net.Uri;

namespace com.fenrevio.android.tablet
{
	[Activity(Label = "FenreVio", Icon = "@drawable/Icon", ScreenOrientation = Android.Content.PM.ScreenOrientation.Landscape)]

    public class RequiredViewActivity : Activity, Java.Lang.IRunnable
    {
        private ListView lstResults;

        private LinearLayout parentLayout;
        private TextView txtHeaderText;
        private TextView txtViewText;
        private TextView txtTitle;
        private View hrBar;

        private ResultsAdapter _resultsAdapter;

        /// <summary>
        /// Accept/Decline prompt built in OnActivityResult; AcceptView and DeclineView dismiss it.
        /// </summary>
        private AlertDialog dlgAccept;

        /// <summary>
        /// GID of the last document opened from the list; OnActivityResult logs its close and asks
        /// for acceptance against it.
        /// </summary>
        string currentMedia = "";

		/// <summary>
		/// Replaced by Run and again by AcceptView and DeclineView, so each of those calls works on
		/// a new instance.
		/// </summary>
		private CDatabase _db;
		
	
		private ProgressDialog pbarDialog;

        private Handler handler;

        /// <summary>
        /// Written by Run on the background thread and read on the UI thread once message 0
        /// arrives. Item clicks index into it by list position, so it has to match the adapter's
        /// rows.
        /// </summary>
        List<CMedia> results = new List<CMedia>();

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.RequiredView);

            // Set the titlebar
            try
            {
                string version = this.PackageManager.GetPackageInfo(this.PackageName, 0).VersionName;
                string revision = this.PackageManager.GetPackageInfo(this.PackageName, 0).VersionCode.ToString();

                this.Title = "FenreVio " + version + "." + revision;
            }
            catch { }

            parentLayout = FindViewById<LinearLayout>(Resource.Id.parentLayout);
            txtHeaderText = FindViewById<TextView>(Resource.Id.txtHeaderText);
            txtViewText = FindViewById<TextView>(Resource.Id.txtViewText);
            hrBar = FindViewById<View>(Resource.Id.hrBar);

            lstResults = FindViewById<ListView>(Resource.Id.lstResults);

            CGlobals.GetSkin("RequiredView", ref parentLayout, ref txtHeaderText, ref txtViewText, ref hrBar, ref txtTitle, ref lstResults);

            lstResults.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(lstResults_ItemClick);

            // The Handler is built on the UI thread here, so messages posted from Run are handled
            // on that thread and LoadResults may touch the views. It must exist before the thread
            // starts.
            handler = new Handler(HandlerHandleMessage);
            // Indeterminate and cancelable: the user can dismiss it before loading ends, while the
            // background thread keeps running.
            pbarDialog = ProgressDialog.Show(this, "", "Loading...", true, true);
            new Java.Lang.Thread(this).Start();
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();

            this.Finish();
        }

        /// <summary>
        /// Runs on the Java thread started in OnCreate, so it only fetches data and signals the
        /// outcome. Message 0 means results holds the new list; message 1 means the fetch threw.
        /// </summary>
        public void Run()
        {
            _db = new CDatabase();

            try
            {
                results = _db.GetRequiredViewMedia();
                handler.SendEmptyMessage(0);
            }
            catch
            {
                handler.SendEmptyMessage(1);
            }

        }

        /// <summary>
        /// Message 0 binds the list before dismissing the progress dialog. Message 1 dismisses it
        /// and then shows the same alert as LostConnection. Other codes are ignored.
        /// </summary>
        protected void HandlerHandleMessage(Message msg)
        {
            if (msg.What == 0)
            {
                LoadResults();
                pbarDialog.Dismiss();
            }
            else if (msg.What == 1)
            {
                pbarDialog.Dismiss();

                string okText = "";
                string okMsg = "";

                CGlobals.GetSkinMessage("General", "LostConnection", ref okText, ref okMsg);

                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                builder.SetMessage(okMsg);
                builder.SetPositiveButton("OK", (object sender, DialogClickEventArgs args) => OKPressed());
                builder.Create().Show();
            }
        }

        private void LostConnection()
        {
            string okText = "";
            string okMsg = "";

            CGlobals.GetSkinMessage("General", "LostConnection", ref okText, ref okMsg);

            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetMessage(okMsg);
            builder.SetPositiveButton("OK", (object sender, DialogClickEventArgs args) => OKPressed());
            builder.Create().Show();
        }

        private void OKPressed()
        {
        }

        private void LoadResults()
        {
            // Binds the list fetched by Run to the view, replacing any earlier adapter.
            _resultsAdapter = new ResultsAdapter(this, handler, results);
            lstResults.Adapter = _resultsAdapter;
        }

        private void lstResults_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The media type picks the target: 1 video, 2 audio, 3 document in an external viewer,
            // 4 exam, 5 series; any other type does nothing. Only documents are started for a
            // result.
            CMedia media = results[e.Position];

            if (media.MediaType == 1)
            {
                Intent viewVideo = new Intent(this, typeof(VideoActivity));

                Bundle videoData = new Bundle();

                videoData.PutString("videoID", media.MediaGID);
                // The media location is the storage folder, then the GID and file name joined by
                // an underscore, e.g. "clips/ab12_intro.mp4". RequireAccept is passed as the
                // bool's text, "True" or "False".
                videoData.PutString("videoURI", media.MediaStorage + "/" + media.MediaGID + "_" + media.MediaFileName);
				videoData.PutString("RequireAccept", media.IsRequiredAccept.ToString());
                viewVideo.PutExtras(videoData);

                StartActivity(viewVideo);
            }
            else if (media.MediaType == 2)
            {
                Intent viewAudio = new Intent(this, typeof(AudioActivity));

                Bundle audioData = new Bundle();

                audioData.PutString("audioTitle", media.MediaTitle);
                audioData.PutString("audioID", media.MediaGID);
                audioData.PutString("audioURI", media.MediaStorage + "/" + media.MediaGID + "_" + media.MediaFileName);
				audioData.PutString("RequireAccept", media.IsRequiredAccept.ToString());
                // Caption lines are joined with newlines, e.g. ["Hi", "Bye"] gives "Hi\nBye". A
                // null or empty array gives an empty caption, so the extra is always present.
                if (media.ClosedCaptions != null)
                {
                    if (media.ClosedCaptions.Length > 0)
                    {
                        string ccTitle = "";
                        string ccDivider = "";

                        for (int i = 0; i < media.ClosedCaptions.Length; i++)
                        {
                            ccTitle += ccDivider + media.ClosedCaptions[i];
                            ccDivider = "\n";
                        }

                        audioData.PutString("audioCaption", ccTitle);
                    }
                    else
                        audioData.PutString("audioCaption", "");
                }
                else
                    audioData.PutString("audioCaption", "");

                viewAudio.PutExtras(audioData);

                StartActivity(viewAudio);
            }
            else if (media.MediaType == 3)
            {
                // Documents are fetched by full URL: base URI, "Medias/", account ID, storage
                // folder and the GID_filename name, with spaces then encoded as %20.
                string mediaURI = CGlobals.mainURI + "Medias/" + CGlobals.User.AccountID + "/" + media.MediaStorage + "/" + media.MediaGID + "_" + media.MediaFileName;

                // Format URL
                mediaURI = mediaURI.Replace(" ", "%20");

                // Stored before the viewer starts so that OnActivityResult knows which media
                // closed.
                currentMedia = media.MediaGID;

                try
                {
                    CDatabase db = new CDatabase();
                    db.LogMediaAction(currentMedia, "OpenMedia");
                    Intent viewDoc = new Intent(Intent.ActionView, Uri.Parse(mediaURI));

                    // Request code 1 marks a document that needs acceptance. Code 0 still returns
                    // to OnActivityResult, which logs the close but skips the prompt.
                    this.StartActivityForResult(viewDoc, media.IsRequiredAccept ? 1 : 0);
                }
                catch
                {
                    // Any failure, whether in logging or in starting the viewer, shows the
                    // lost-connection alert.
                    LostConnection();
                }
            }
            else if (media.MediaType == 4)
            {
                Intent startExam = new Intent(this, typeof(ExamQuestionsActivity));

                Bundle examData = new Bundle();

                examData.PutString("examQuestionMediaID", media.MediaGID);
                examData.PutString("examName", media.MediaTitle);

                startExam.PutExtras(examData);

                StartActivity(startExam);
            }
            else if (media.MediaType == 5)
            {
                Intent viewSeries = new Intent(this, typeof(SeriesActivity));

                Bundle seriesData = new Bundle();

                seriesData.PutString("seriesMediaID", media.MediaGID);

                viewSeries.PutExtras(seriesData);

                StartActivity(viewSeries);
            }
        }


        /// <summary>
        /// Every returning activity result logs CloseMedia for the current document; if that log
        /// fails, the acceptance prompt is not shown.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Copied into a local so the Accept and Decline callbacks use the media that just
            // closed, even if currentMedia changes before a button is tapped.
            string mediaID = currentMedia;

            CDatabase db = new CDatabase();
            try
            {
                db.LogMediaAction(currentMedia, "CloseMedia");
            }
            catch
            {
                LostConnection();
                return;
            }

            if (requestCode == 1)
            {
                string title = "";
                string message = "";

                CGlobals.GetSkinMessage("Main", "Accept", ref title, ref message);

                AlertDialog.Builder alert = new AlertDialog.Builder(this);

                alert.SetMessage(message);
                alert.SetPositiveButton("Accept", (object sender, DialogClickEventArgs args) => AcceptView(mediaID));
                alert.SetNegativeButton("Decline", (object sender, DialogClickEventArgs args) => DeclineView(mediaID));

                this.dlgAccept = alert.Create();
                this.dlgAccept.Show();
            }
        }

        /// <summary>
        /// Logs acceptance as true. The prompt is dismissed even when the log call fails and the
        /// lost-connection alert appears.
        /// </summary>
        private void AcceptView(string mediaID)
        {
            try
            {
                this._db = new CDatabase();
                this._db.LogMediaAcceptance(mediaID, true);
            }
            catch
            {
                LostConnection();
            }

            this.dlgAccept.Dismiss();
        }

        /// <summary>
        /// Works like AcceptView but logs the acceptance as false.
        /// </summary>
        private void DeclineView(string mediaID)
        {
            try
            {
                this._db = new CDatabase();
                this._db.LogMediaAcceptance(mediaID, false);
            }
            catch
            {
                LostConnection();
            }

            this.dlgAccept.Dismiss();
        }
    }
}
