/*
 * Plays one audio item streamed from the server, with play, pause and stop buttons and a progress
 * bar. OnCreate reads the title, media ID, storage path and accept flag from the intent extras,
 * builds the stream URL, shows a loading dialog and starts a worker thread whose Run calls
 * PlaySong. PlaySong logs an open action, creates and starts the MediaPlayer, and hands it to a
 * phone-state listener that pauses playback during calls. On back, a close action is logged, and
 * when acceptance is required an Accept/Decline dialog records the choice before the screen
 * closes.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Telephony;
using Android.Views;
using Android.Widget;


using com.fenrevio.android.objects;
using com.fenrevio.android.objects.MediaAPI;
using Java.Lang;
using Android.Net;

namespace com.fenrevio.android.tablet
{
	[Activity(Label = "FenreVio", Icon = "@drawable/Icon", ScreenOrientation = ScreenOrientation.Portrait)]
	public class AudioActivity : Activity, IRunnable, MediaPlayer.IOnPreparedListener, MediaPlayer.IOnCompletionListener, MediaPlayer.IOnBufferingUpdateListener
	{
		TextView txtTitle;
		ImageButton btnPlay, btnPause, btnStop;
		SeekBar musicProgress;
		TextView txtCaption;
		/// <summary>
		/// Stays empty until OnCreate sets it to mainURI + "Medias/" + account ID + "/" + the
		/// audioURI extra.
		/// </summary>
		private string audioURL = "";
		private string mediaID = "";
		 
		private LinearLayout parentLayout;
		private TextView txtHeaderText;
		private TextView txtViewText;
		private View hrBar;
		
		CDatabase _db;

		ProgressDialog pbarDialog;
		MediaPlayer mediaPlayer;
		/// <summary>
		/// Set to this activity in OnCreate; PlaySong, which runs on the worker thread, passes it
		/// to MediaPlayer.Create and to the listener setters.
		/// </summary>
		AudioActivity _context;

		#region Test

		private MyPhoneStateListener phoneStateListener;
		private TelephonyManager mgr;
		private Handler handler;

		private AlertDialog dlgAccept;
		/// <summary>
		/// Parsed from the "RequireAccept" extra; when true, back press stops playback and shows
		/// the Accept/Decline dialog instead of closing at once.
		/// </summary>
		private bool bRequireAccept;

		/// <summary>
		/// Pauses playback when a call rings or is answered, and resumes on idle only if this
		/// listener did the pausing.
		/// </summary>
		private class MyPhoneStateListener : PhoneStateListener
		{
			private MediaPlayer _mediaPlayer;
			/// <summary>
			/// True only while this listener holds playback paused, so an idle state does not
			/// restart audio the user paused by hand.
			/// </summary>
			private bool paused;
			public void SetMediaPlayer(MediaPlayer mp)
			{
				this._mediaPlayer = mp;
			}

			public override void OnCallStateChanged(Android.Telephony.CallState state, string incomingNumber)
			{
				base.OnCallStateChanged(state, incomingNumber);
				// Call-state changes that arrive before PlaySong hands over a player are ignored.
				if (_mediaPlayer != null)
				{
					if (state == CallState.Ringing)
					{
						if (_mediaPlayer.IsPlaying)
						{
							_mediaPlayer.Pause();
							paused = true;
						}
					}
					else if (state == CallState.Idle)
					{
						if (paused)
							_mediaPlayer.Start();
						// Cleared on every idle state, so a later idle does not start playback
						// again.
						paused = false;
					}
					else if (state == CallState.Offhook)
					{
						if (_mediaPlayer.IsPlaying)
						{
							_mediaPlayer.Pause();
							paused = true;
						}
					}

				}
			}
		}

		#endregion 

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.AudioView);
			try
			{
				string appVersionName = PackageManager.GetPackageInfo(PackageName, 0).VersionName;
				string appVersionCode = PackageManager.GetPackageInfo(PackageName, 0).VersionCode.ToString();
				// Title becomes "FenreVio <version name>.<version code>"; if the package lookup
				// fails, the activity keeps its default label.
				Title = "FenreVio " + appVersionName + "." + appVersionCode;
			}
			catch { }

			parentLayout = FindViewById<LinearLayout>(Resource.Id.parentLayout);
			txtHeaderText = FindViewById<TextView>(Resource.Id.txtHeaderText);
			txtViewText = FindViewById<TextView>(Resource.Id.txtViewText);
			hrBar = FindViewById<View>(Resource.Id.hrBar);

			// Our controls from the UI
			txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);

			musicProgress = FindViewById<SeekBar>(Resource.Id.audioProgress);
			// The bar is for display only; it changes only in OnBufferingUpdate.
			musicProgress.Enabled = false;

			btnPlay = FindViewById<ImageButton>(Resource.Id.btnPlay);
			btnPause = FindViewById<ImageButton>(Resource.Id.btnPause);
			btnStop = FindViewById<ImageButton>(Resource.Id.btnStop);

			txtCaption = FindViewById<TextView>(Resource.Id.txtCaption);

			_db = new CDatabase();

			// Each button image URL is the account's Images folder plus a file name that
			// _db.GetAudioImage looks up by the button's key.
			com.fenrevio.android.objects.UrlImageViewHelper.SetUrlDrawable(btnPlay, CGlobals.mainURI + "Images/" + CGlobals.User.AccountID + "/" + _db.GetAudioImage("Default Play Button"), Resource.Drawable.puaseButton);
			com.fenrevio.android.objects.UrlImageViewHelper.SetUrlDrawable(btnPause, CGlobals.mainURI + "Images/" + CGlobals.User.AccountID + "/" + _db.GetAudioImage("Default Pause Button"), Resource.Drawable.puaseButton);
			com.fenrevio.android.objects.UrlImageViewHelper.SetUrlDrawable(btnStop, CGlobals.mainURI + "Images/" + CGlobals.User.AccountID + "/" + _db.GetAudioImage("Default Stop Button"), Resource.Drawable.puaseButton);



			btnPlay.Click += new EventHandler(btnPlay_Click);
			btnPause.Click += new EventHandler(btnPause_Click);
			btnStop.Click += new EventHandler(btnStop_Click);

			CGlobals.GetSkin("Audio", ref parentLayout, ref txtHeaderText, ref txtViewText, ref hrBar, ref txtTitle);

			_context = this;

			mediaPlayer = new MediaPlayer();
			handler = new Handler(HandlerHandleMessage);

			// Added for MediaPlayer to stop playback and resume playback at correct point.
			phoneStateListener = new MyPhoneStateListener();
			// Call-state listening is optional: a missing service or a failed registration leaves
			// playback working without call handling.
			mgr = (TelephonyManager)GetSystemService(TelephonyService);

			if (mgr != null)
			{
				try
				{
					mgr.Listen(phoneStateListener, PhoneStateListenerFlags.CallState);
				}
				catch { }
			}
			// End

			string title = Intent.Extras.GetString("audioTitle");
			mediaID = Intent.Extras.GetString("audioID");
			string location = Intent.Extras.GetString("audioURI");
			// Boolean.Parse accepts only "True" or "False" (ignoring case and surrounding
			// whitespace), which is what CategoryActivity writes with bool.ToString(); any other
			// value throws here.
			bRequireAccept = System.Boolean.Parse(Intent.Extras.GetString("RequireAccept"));

			txtCaption.Text = Intent.Extras.GetString("audioCaption");
			// An empty caption hides the caption view so it takes no space.
			if (txtCaption.Text.Length == 0)
			{
				txtCaption.Visibility = ViewStates.Gone;
			}

			audioURL = CGlobals.mainURI + "Medias/" + CGlobals.User.AccountID + "/" + location;

			txtTitle.Text = title;

			// Indeterminate and cancelable; it is dismissed by OnPrepared, by the first buffering
			// update, by Run's catch, or by PlaySong's failure path.
			pbarDialog = ProgressDialog.Show(this, "", "Loading...", true, true);

			// Playback setup runs off the UI thread because PlaySong makes database and network
			// calls; it returns to the UI thread through RunOnUiThread.
			Java.Lang.Thread thread = new Java.Lang.Thread(this);
			thread.Start();
		}

		protected override void OnDestroy()
		{

			if (mgr != null)
			{
				try
				{
					// Registering again with None stops call-state callbacks before the player
					// they point to is released.
					mgr.Listen(phoneStateListener, PhoneStateListenerFlags.None);
				}
				catch { }
			}
			if (mediaPlayer != null)
				mediaPlayer.Release();

			base.OnDestroy();
			Finish();
		}

		private void OKPressed()
		{
			Finish();
		}

		public override void OnBackPressed()
		{
			try
			{
				// CloseMedia is logged first; if logging throws, the catch shows the
				// lost-connection dialog, and its OK closes the screen.
				_db = new CDatabase();
				_db.LogMediaAction(mediaID, "CloseMedia");

				if (bRequireAccept)
				{
					// Stopped so the audio does not keep playing behind the dialog.
					if (mediaPlayer != null)
						mediaPlayer.Stop();

					string title = "";
					string message = "";
					CGlobals.GetSkinMessage("Audio", "Accept", ref title, ref message);

					AlertDialog.Builder alert = new AlertDialog.Builder(this);
					alert.SetMessage(message);

					alert.SetPositiveButton("Accept", (sender, args) =>
					{
						AcceptView();
					});
					alert.SetNegativeButton("Decline", (sender, args) =>
					{
						DeclineView();
					});
					// Kept in a field so AcceptView and DeclineView can dismiss it.
					dlgAccept = alert.Create();
					dlgAccept.Show();
				}
				else
				{
					Finish();
				}
			}
			catch
			{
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

		/// <summary>
		/// Logs acceptance as true, then closes; on failure it shows the lost-connection dialog,
		/// whose OK closes the screen.
		/// </summary>
		private void AcceptView()
		{
			try
			{
				_db = new CDatabase();
				_db.LogMediaAcceptance(mediaID, true);

				dlgAccept.Dismiss();
				Finish();
			}
			catch
			{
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
		/// <summary>
		/// Same as AcceptView, but logs acceptance as false.
		/// </summary>
		private void DeclineView()
		{
			try
			{
				_db = new CDatabase();
				_db.LogMediaAcceptance(mediaID, false);

				dlgAccept.Dismiss();
				Finish();
			}
			catch
			{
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

		/// <summary>
		/// Entry point of the worker thread started in OnCreate; any exception escaping PlaySong
		/// just dismisses the loading dialog.
		/// </summary>
		public void Run()
		{
			try
			{
				PlaySong(audioURL);
			}
			catch (System.Exception)
			{
				pbarDialog.Dismiss();
			}
		}

		protected void HandlerHandleMessage(Message msg)
		{
		}

		/// <summary>
		/// Stop is a pause plus a rewind to the start, so the next Play begins from the beginning;
		/// only Play stays enabled.
		/// </summary>
		void btnStop_Click(object sender, EventArgs e)
		{
			btnPlay.Enabled = true;
			btnPause.Enabled = false;
			btnStop.Enabled = false;

			mediaPlayer.Pause();
			mediaPlayer.SeekTo(0);
		}
		void btnPause_Click(object sender, EventArgs e)
		{
			btnPlay.Enabled = true;
			btnPause.Enabled = false;
			btnStop.Enabled = true;

			mediaPlayer.Pause();
		}
		/// <summary>
		/// Resumes the existing player; with no player, PlaySong builds one and sets the button
		/// states itself.
		/// </summary>
		void btnPlay_Click(object sender, EventArgs e)
		{
			if (mediaPlayer != null)
			{
				mediaPlayer.Start();
			}
			else
			{
				PlaySong(audioURL);
				return;
			}
			btnPlay.Enabled = false;
			btnPause.Enabled = true;
			btnStop.Enabled = true;
		}

		/// <summary>
		/// Any buffering update proves the stream is arriving, so the loading dialog is closed.
		/// </summary>
		public void OnBufferingUpdate(MediaPlayer mp, int percent)
		{
			if (pbarDialog.IsShowing)
			{
				pbarDialog.Dismiss();
			}

			if (mp != null && (percent <= 100))
			{
				musicProgress.Max = 100;
				// Playback position as a percentage of the duration, e.g. 30000 ms of 120000 ms
				// gives 25; the secondary bar shows the buffered percentage.
				musicProgress.Progress = (int)(((float)mp.CurrentPosition / mp.Duration) * 100);
				musicProgress.SecondaryProgress = percent;
			}
		}

		/// <summary>
		/// Called from the worker thread, so every view change goes through RunOnUiThread.
		/// </summary>
		private void PlaySong(string _url)
		{
			try
			{
				_db = new CDatabase();
				// Log Access
				_db.LogMediaAction(mediaID, "OpenMedia");

				if (mediaPlayer == null)
					mediaPlayer = new MediaPlayer();
				else
				{
					mediaPlayer.Stop();
					mediaPlayer.Reset();
				}
				// Spaces in the stored path are escaped, e.g. "My Talk.mp3" becomes
				// "My%20Talk.mp3".
				Android.Net.Uri _uri = Android.Net.Uri.Parse(_url.Replace(" ", "%20"));

				// MediaPlayer.Create returns an already prepared player, so Start can follow at
				// once; if it returns null, the next call throws and the catch shows the
				// lost-connection dialog.
				mediaPlayer = MediaPlayer.Create(_context, _uri);
				mediaPlayer.SetOnPreparedListener(_context);
				mediaPlayer.SetOnCompletionListener(_context);
				mediaPlayer.SetAudioStreamType(Android.Media.Stream.Music);
				mediaPlayer.SetOnBufferingUpdateListener(_context);
				mediaPlayer.Start();
				mediaPlayer.SetScreenOnWhilePlaying(true);
				// The listener gets the new instance so call handling pauses the player that is
				// actually playing.
				phoneStateListener.SetMediaPlayer(mediaPlayer);
			}
			catch
			{
				// On failure, Pause and Stop are disabled, the loader is closed, and the
				// lost-connection dialog's OK finishes the activity.
				RunOnUiThread(() =>
				{
					btnPause.Enabled = false;
					btnStop.Enabled = false;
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
				});
				return;
			}

			RunOnUiThread(() =>
			{
				btnPlay.Enabled = false;
				btnPause.Enabled = true;
				btnStop.Enabled = true;
			});
		}

		public void OnPrepared(MediaPlayer arg0)
		{
			if (pbarDialog.IsShowing)
			{
				pbarDialog.Dismiss();
			}
		}

		public void OnCompletion(MediaPlayer arg0)
		{
		}
	}
}
