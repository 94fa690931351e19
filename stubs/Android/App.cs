// Stand-in for Android.App of Mono.Android: activities, dialogs and the application context.
using System;
using System.Collections.Generic;
using System.Text;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application
    {
        public static Context Context { get; } = new Context();
    }

    public class Activity : Context
    {
        internal ViewGroup Content;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal bool Finishing;

        public Intent Intent { get; set; }
        public string Title { get; set; }
        public Window Window { get; } = new Window();

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnDestroy() { }
        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnBackPressed() { Finish(); }

        public void SetContentView(int layoutResID)
        {
            Content = (ViewGroup)LayoutInflater.Instance.Inflate(this, layoutResID);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return Content == null ? null : Content.FindViewById<T>(id);
        }

        public void StartActivity(Intent intent) { Device.Start(this, intent, -1); }
        public void StartActivityForResult(Intent intent, int requestCode) { Device.Start(this, intent, requestCode); }
        public void Finish() { Device.Finish(this); }
        public void SetResult(Result resultCode) { ResultCode = resultCode; }

        public void RunOnUiThread(Action action)
        {
            if (Device.OnUiThread) action();
            else Device.Post(action);
        }

        /// <summary>
        /// This stub always returns true and changes nothing. Android applies the feature, can
        /// return false when it is unsupported, and throws if this is called after SetContentView.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId) { return true; }
    }

    public class Dialog
    {
        internal Context Owner;
        internal bool Cancelable = true;
        internal string Title = "", Message = "";
        internal readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> Buttons = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

        public bool IsShowing { get { return Device.Dialogs.Contains(this); } }

        public void Show()
        {
            if (!IsShowing) Device.Dialogs.Add(this);
        }

        public void Dismiss() { Device.Dialogs.Remove(this); }

        public void Dispose() { }

        // The button's handler, which also dismisses the dialog; an error when it has no such button.
        internal Action Button(string text)
        {
            int which = Buttons.FindIndex(b => string.Equals(b.Key, text, StringComparison.OrdinalIgnoreCase));
            if (which < 0) throw new Exception("no button " + text);
            return () =>
            {
                if (Buttons[which].Value != null) Buttons[which].Value(this, new DialogClickEventArgs(which));
                Dismiss();
            };
        }

        internal void Describe(StringBuilder sb)
        {
            sb.Append("[dialog]");
            if (Title != "") sb.Append(" title=\"" + Title + "\"");
            sb.Append(" \"" + Message + "\"");
            foreach (var b in Buttons) sb.Append(" [" + b.Key + "]");
            sb.AppendLine();
        }
    }

    public class AlertDialog : Dialog
    {
        public class Builder
        {
            readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context) { dialog.Owner = context; }

            public Builder SetTitle(string title) { dialog.Title = title ?? ""; return this; }
            public Builder SetMessage(string message) { dialog.Message = message ?? ""; return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler));
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                // This stub adds another button rather than filling a separate negative slot, so
                // buttons keep call order and Which is the index in that list. Android keeps one
                // positive and one negative button and reports them as -1 and -2.
                return SetPositiveButton(text, handler);
            }

            public AlertDialog Create() { return dialog; }

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        /// <summary>
        /// The indeterminate argument is ignored, and no progress is shown.
        /// </summary>
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
        {
            ProgressDialog dialog = new ProgressDialog { Owner = context, Title = title ?? "", Message = message ?? "", Cancelable = cancelable };
            dialog.Show();
            return dialog;
        }
    }
}
