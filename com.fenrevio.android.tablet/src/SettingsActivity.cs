/*
 * Lets the user enter an email and key, looks up the matching device settings on a background
 * thread, and applies them on the UI thread. The Save click shows a progress dialog and starts a
 * Java thread that runs Run. Run stores the lookup result in the shared info field and then posts
 * message 0, or posts 1 if the lookup throws. HandlerHandleMessage reads info, fills the server,
 * port and user values in CGlobals, builds the service URLs, may persist them, and closes the
 * activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.IO;
using com.fenrevio.android.objects;
using com.fenrevio.android.objects.MediaAPI;

namespace com.fenrevio.android.tablet
{
    [Activity (Label = "FenreVio Settings", ScreenOrientation=ScreenOrientation.Portrait)]
    public class SettingsActivity : Activity, Java.Lang.IRunnable
    {
        Button btnSave;
        EditText txtEmail;
        EditText txtKey;
        ProgressDialog pbarDialog;
        Android.OS.Handler handler;
        CDeviceInfo info;
        
        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);
            SetContentView (Resource.Layout.Settings);
            // Created here on the UI thread so that messages sent from the worker thread in Run
            // are handled on the UI thread; it must exist before Save can be clicked.
            handler = new Handler(HandlerHandleMessage);
            try
            {
                // The title joins the version name and code, so name "1.2" and code 5 give a title
                // ending in "1.2.5"; if either lookup throws, the empty catch keeps the label from
                // the Activity attribute.
                string version = this.PackageManager.GetPackageInfo(PackageName, 0).VersionName;
                string versionCode = this.PackageManager.GetPackageInfo(PackageName, 0).VersionCode.ToString();
                Title = "FenreVio " + version + "." + versionCode;
            }
            catch
            {
            }
            btnSave = FindViewById<Button>(Resource.Id.btnSave);
            txtEmail = FindViewById<EditText>(Resource.Id.txtEmail);
            txtKey = FindViewById<EditText>(Resource.Id.txtKey);
            btnSave.Click += new EventHandler(this.btnSave_Click);
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            this.Finish();
        }

        void btnSave_Click(object sender, EventArgs e)
        {
            // The dialog is indeterminate and cancelable, and HandlerHandleMessage dismisses it
            // once the worker reports back.
            pbarDialog = ProgressDialog.Show(this, "", "Logging In...", true, true);
            Java.Lang.Thread thread = new Java.Lang.Thread(this);
            thread.Start();
        }

        /// <summary>
        /// Runs on the worker thread. info is assigned before message 0 is sent, so the handler
        /// sees the result. Any exception from the lookup becomes message 1.
        /// </summary>
        public void Run()
        {
            try
            {
                info = CDatabase.GetDeviceInfo(this,txtEmail.Text, txtKey.Text, "aPhone");
                handler.SendEmptyMessage(0);
            }
            catch
            {
                handler.SendEmptyMessage(1);
            }
        }

        private void OKPressed()
        {
        }

        protected void HandlerHandleMessage(Message msg)
        {
            // Dismissed first so that the dialog closes for both outcomes.
            pbarDialog.Dismiss();
            if (msg.What == 1)
            {
                AlertDialog.Builder ab;
                ab = new AlertDialog.Builder(this);
                ab.SetMessage("Lost Connection To Server");
                ab.SetPositiveButton("OK", delegate(object sender, DialogClickEventArgs args)
                {
                    OKPressed();
                });
                ab.Create().Show();
            }
            else if (msg.What == 0)
            {
                // An empty server in the result is treated as a rejected entry: an alert is shown,
                // nothing is stored, and the activity stays open so the user can retry.
                if (info.Server == "")
                {
                    AlertDialog.Builder abLog = new AlertDialog.Builder(this);
                    abLog.SetTitle("Invalid Information");
                    abLog.SetMessage("Please Check Your Entry");
                    abLog.Show();
                }
                else
                {
                    CGlobals.Settings.ServerIP = info.Server;
                    CGlobals.Settings.Port = info.Port;
                    CGlobals.User.UserName = info.UserName;
                    CGlobals.User.Password = info.UserPass;
                    CGlobals.User.Device = "aPhone";
                    CGlobals.mainDBURL = "http://" + CGlobals.Settings.ServerIP + ":" + CGlobals.Settings.Port + "/MediaService.asmx";
                    CGlobals.mainURI = "http://" + CGlobals.Settings.ServerIP + ":" + CGlobals.Settings.Port + "/";
                    // Settings are written only when the result says no login is required;
                    // otherwise the values are held only in CGlobals.
                    if (!info.RequireLogin)
                    {
                        CSettings.WriteSettings(this, CGlobals.Settings.ServerIP, CGlobals.Settings.Port, CGlobals.User.UserName, CGlobals.User.Password);
                    }
                    this.Finish();
                }

            }
        }

    }
}
