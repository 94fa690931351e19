/*
 * Plays a streamed video full screen in landscape. The URL is built from CGlobals.mainURI, the
 * user's account ID and the "videoURI" intent extra. On a fresh launch, a worker thread posts
 * PlayMovie to the UI thread, then polls the view every 100 ms and records the playback position
 * in seek and previousPosition on every 500th pass until bDone is set. MediaPlayer callbacks close
 * the loading dialog, keep the player, and pull a seek back to previousPosition. Leaving the
 * activity by pressing back or by reaching the end logs CloseMedia. When acceptance is required,
 * it then asks the user to Accept or Decline and logs the choice before finishing.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Media;
using Android.Net;
using Android.Widget;
using System.Timers;
using System.Threading;
using com.fenrevio.android.objects;

namespace com.fenrevio.android.tablet
{
	[Activity (Label = "Playing...", ScreenOrientation=ScreenOrientation.Landscape)]
    public class VideoActivity : Activity, Java.Lang.IRunnable, MediaPlayer.IOnPreparedListener, MediaPlayer.IOnCompletionListener, MediaPlayer.IOnBufferingUpdateListener, MediaPlayer.IOnSeekCompleteListener
    {
        VideoView videoView1;
        ListView lstSeries;
        Java.Lang.Thread thread;
        ProgressDialog pbarDialog;
        /// <summary>
        /// The media ID from the "videoID" extra; it is sent with every open, close and acceptance
        /// log call.
        /// </summary>
        string mediaID = "";
        string videoURI;
        VideoActivity _context;
        ArrayAdapter seriesAdapter;
        CDatabase _db;
        /// <summary>
        /// The first player passed to OnPrepared; it is stopped before the acceptance prompt
        /// appears.
        /// </summary>
        MediaPlayer mp;
        AlertDialog dlgAccept;
        bool bRequireAccept;
        /// <summary>
        /// True only on a fresh launch; PlayMovie starts playback only when it is set.
        /// </summary>
        bool bLoading;
        /// <summary>
        /// Holds the last recorded playback position in milliseconds, updated by the polling loop.
        /// </summary>
        public int seek;
        public BroadcastReceiver mReceiver;
        /// <summary>
        /// Stop flag for the polling loop in Run; it is set by OnBackPressed and OnDestroy.
        /// </summary>
        bool bDone = false;
        /// <summary>
        /// The position that OnSeekComplete returns to; it is updated together with seek.
        /// </summary>
        public int previousPosition;
        /// <summary>
        /// Set while OnSeekComplete's own corrective seek is in progress, so the completion of that
        /// seek is not corrected again.
        /// </summary>
        public bool bSeeked;


        protected override void OnCreate(Bundle bundle)
        {
            // A null bundle means a fresh launch, which resets seek and allows auto-start. On a
            // restore, seek keeps its value and bLoading is false, so playback is not started
            // automatically.
            if (bundle == null)
            {
                seek = 0;
                bLoading = true;
            }
            else
            {
                bLoading = false;
            }
            base.OnCreate(bundle);
            this.RequestWindowFeature(WindowFeatures.NoTitle);
            this.Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);

            SetContentView (Resource.Layout.VideoView);
            _context = this;
            string location = Intent.Extras.GetString("videoURI");
            mediaID = Intent.Extras.GetString("videoID");
            // bool.Parse accepts only "true" or "false" in any case. A missing extra or any other
            // text throws here, during OnCreate.
            bRequireAccept = bool.Parse(Intent.Extras.GetString("RequireAccept"));
            videoURI = CGlobals.mainURI + "Medias/" + CGlobals.User.AccountID + "/" + location;
            videoView1 = FindViewById<VideoView>(Resource.Id.videoView1);
            // Only a fresh launch shows the loading dialog and starts the worker thread. A
            // restored instance calls PlayMovie directly, so no polling loop runs for it.
            if (bundle == null)
            {
                try
                {
                    pbarDialog = ProgressDialog.Show(this, "", "Loading Video...", true, true);
                }
                catch
                {
                }
                thread = new Java.Lang.Thread(this);
                thread.Start();
            }
            else
            {
                PlayMovie();
            }
        }

        private void OKPressed()
        {
            this.Finish();
        }

        protected override void OnDestroy()
        {
            bDone = true;
            base.OnDestroy();
        }

        /// <summary>
        /// Sets bDone first, so that the polling loop ends whichever branch follows. The local _db
        /// here is separate from the field. If logging or building the prompt throws, a
        /// lost-connection alert appears, and its OK button finishes the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            bDone = true;
            try
            {
                //Log Media Action
                CDatabase _db = new CDatabase();
                _db.LogMediaAction(mediaID, "CloseMedia");
                if (bRequireAccept)
                {
                    // The player is stopped so that the video does not keep playing behind the
                    // Accept/Decline prompt; mp is null if OnPrepared has not run yet.
                    if (mp != null)
                        mp.Stop();
                    string title = "";
                    string msg = "";
                    CGlobals.GetSkinMessage("Video", "Accept", ref title, ref msg);
                    AlertDialog.Builder ab;
                    ab = new AlertDialog.Builder(this);
                    ab.SetMessage(msg);
                    ab.SetPositiveButton("Accept", delegate(object sender, DialogClickEventArgs args)
                    {
                        this.AcceptView();
                    });
                    ab.SetNegativeButton("Decline", delegate(object sender, DialogClickEventArgs args)
                    {
                        this.DeclineView();
                    });
                    dlgAccept = ab.Create();
                    dlgAccept.Show();
                }
                else
                {
                    this.Finish();
                }
            }
            catch
            {
                if (pbarDialog != null)
                {
                    pbarDialog.Dismiss();
                }
                string title = "";
                string msg = "";
                CGlobals.GetSkinMessage("General", "LostConnection", ref title, ref msg);
                AlertDialog.Builder ab;
                ab = new AlertDialog.Builder(this);
                ab.SetMessage(msg);
                ab.SetPositiveButton("OK", delegate(object sender, DialogClickEventArgs args)
                {
                    OKPressed();
                });
                ab.Create().Show();
            }
        }
        /// <summary>
        /// Logs acceptance as true, closes the prompt, and returns Result.FirstUser to the caller.
        /// A failure in logging shows the lost-connection alert instead of finishing.
        /// </summary>
        private void AcceptView()
        {
            try
            {
                _db = new CDatabase();
                _db.LogMediaAcceptance(mediaID, true);
                dlgAccept.Dismiss();
                SetResult(Result.FirstUser);
                this.Finish();
            }
            catch
            {
                if (pbarDialog != null)
                {
                    pbarDialog.Dismiss();
                }
                string title = "";
                string msg = "";
                CGlobals.GetSkinMessage("General", "LostConnection", ref title, ref msg);
                AlertDialog.Builder ab;
                ab = new AlertDialog.Builder(this);
                ab.SetMessage(msg);
                ab.SetPositiveButton("OK", delegate(object sender, DialogClickEventArgs args)
                {
                    OKPressed();
                });
                ab.Create().Show();
            }
        }
        /// <summary>
        /// Logs acceptance as false and finishes without setting a result here. When it is reached
        /// through OnCompletion, FirstUser was already set there.
        /// </summary>
        private void DeclineView()
        {
            try
            {
                _db = new CDatabase();
                _db.LogMediaAcceptance(mediaID, false);
                dlgAccept.Dismiss();
                this.Finish();
            }
            catch
            {
                if (pbarDialog != null)
                {
                    pbarDialog.Dismiss();
                }
                string title = "";
                string msg = "";
                CGlobals.GetSkinMessage("General", "LostConnection", ref title, ref msg);
                AlertDialog.Builder ab;
                ab = new AlertDialog.Builder(this);
                ab.SetMessage(msg);
                ab.SetPositiveButton("OK", delegate(object sender, DialogClickEventArgs args)
                {
                    OKPressed();
                });
                ab.Create().Show();
            }
        }

        private void PlayMovie()
        {
            try
            {
                //Log opening of Media.
                CDatabase _db = new CDatabase();
                _db.LogMediaAction(mediaID, "OpenMedia");

                // Only spaces are encoded, so "a b.mp4" becomes "a%20b.mp4"; other characters are
                // passed to Uri.Parse unchanged.
                videoURI = videoURI.Replace(" ", "%20");

                Android.Util.Log.Verbose("Video URL: ", videoURI);

                videoView1.KeepScreenOn = true;
                // Only the prepared and completion listeners are registered on the view. The seek
                // listener is attached to the player later, in OnPrepared.
                videoView1.SetOnPreparedListener(this);
                videoView1.SetOnCompletionListener(this);
                videoView1.SetVideoURI(Android.Net.Uri.Parse(videoURI));
                videoView1.SetMediaController(new MediaController(this));
                videoView1.RequestFocus();
                // Playback is started only on a fresh launch. A restored instance sets up the view
                // but waits for the user to start it through the media controller.
                if (bLoading)
                {

                    videoView1.Start();

                }
            }
            catch
            {
                if (pbarDialog != null)
                {
                    pbarDialog.Dismiss();
                }
                string title = "";
                string msg = "";
                CGlobals.GetSkinMessage("General", "LostConnection", ref title, ref msg);
                AlertDialog.Builder ab;
                ab = new AlertDialog.Builder(this);
                ab.SetMessage(msg);
                ab.SetPositiveButton("OK", delegate(object sender, DialogClickEventArgs args)
                {
                    OKPressed();
                });
                ab.Create().Show();
            }

        }
        /// <summary>
        /// PlayMovie is posted to the UI thread because it works with views and dialogs, while this
        /// loop keeps running on the worker thread. Each pass sleeps 100 ms, so a position is
        /// recorded about every 50 seconds (500 passes). It is recorded only when
        /// ScreenReceiver.wasScreenOn is set and the duration is above -1. If anything throws, the
        /// loading dialog is dismissed and released, and errors from that cleanup are ignored.
        /// </summary>
        public void Run()
        {
            try
            {

                RunOnUiThread(() =>
                {
                    PlayMovie();
                });
                int count = 0;
                do
                {
                    count++;
                    int currentPos = videoView1.CurrentPosition;
                    int duration = videoView1.Duration;
                    if (count == 500)
                    {
                        count = 0;
                        if (ScreenReceiver.wasScreenOn)
                        {
                            if (duration > -1)
                            {
                                previousPosition = currentPos;
                                seek = currentPos;
                            }
                        }
                    }                    
                    Thread.Sleep(100);
                }
                while (bDone != true);
            }
            catch (Exception ex)
            {
                try
                {
                    pbarDialog.Dismiss();
                    pbarDialog.Dispose();
                    pbarDialog = null;
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Runs when the video is ready. It removes the loading dialog, keeps only the first
        /// player, and attaches the seek listener to that player once.
        /// </summary>
        public void OnPrepared(MediaPlayer mediaplayer)
        {
            if (pbarDialog != null)
            {
                pbarDialog.Dismiss();
                pbarDialog.Dispose();
                pbarDialog = null;
            }

            if (mp == null)
            {
                mp = mediaplayer;
                mp.SetOnSeekCompleteListener(this);
            }
        }

        /// <summary>
        /// Sets FirstUser and then goes through the same path as a back press, so the acceptance
        /// prompt still appears when required.
        /// </summary>
        public void OnCompletion(MediaPlayer arg0)
        {
            SetResult(Result.FirstUser);
            OnBackPressed();
        }

        /// <summary>
        /// These are static, so the baseline is shared by all instances and kept between launches.
        /// A _startByte of 0 means no baseline has been taken yet.
        /// </summary>
        private static long _startByte = 0;
        private static DateTime _dtStart = DateTime.Now;

        public void OnBufferingUpdate(MediaPlayer mp, int percent)
        {
            //Get the current number of total received bytes
            long rxBytes = TrafficStats.TotalRxBytes;
            //Check if this is the first time this method has been called.
            if (_startByte == 0)
            {
                //When this is the first time this method is called,
                //record the starting point so that the 
                //progress can be measured from this point.
                _startByte = rxBytes;
                _dtStart = DateTime.Now;
            }
            else
            {
                //Get the number of bytes downloaded after the start measurement
                long bytesSinceStart = (rxBytes - _startByte);
                //Get the time that has passed
                TimeSpan dtsSinceStart = DateTime.Now - _dtStart;
                //Calculate kilobyte per second
                if (dtsSinceStart.Seconds > 0)
                {
                    decimal bpsSinceStart = ((decimal)bytesSinceStart / dtsSinceStart.Seconds);
                    decimal kbpsSinceStart = bpsSinceStart / 1024;
                    Math.Round(bpsSinceStart, 2);
                    Math.Round(kbpsSinceStart, 2);
                }
            }
        }

        /// <summary>
        /// If a user seek ends away from previousPosition (for example, at 120000 when
        /// previousPosition is 60000), bSeeked is set and the player seeks back to 60000. When that
        /// seek completes, bSeeked is found set and is cleared, which stops the cycle. The
        /// parameter mp hides the field of the same name, and exceptions are ignored.
        /// </summary>
        public void OnSeekComplete(MediaPlayer mp)
        {
            try
            {
                if (mp != null)
                {
                    if (!bSeeked)
                    {
                        if (mp.CurrentPosition != previousPosition)
                        {
                            bSeeked = true;
                            mp.SeekTo(previousPosition);
                        }
                    }
                    else
                    {
                        bSeeked = false;
                    }
                }
            }
            catch
            {
            }
        }
             
    }
}
