// Stand-in for Android.Content of Mono.Android: context, intents, receivers and the package manager.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Telephony;
using Android.Views;

namespace Android.Content
{
    public class Context
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string TelephonyService = "phone";

        public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();
        public Android.Content.PM.PackageManager PackageManager { get; } = new Android.Content.PM.PackageManager();
        public string PackageName { get { return Device.Manifest.DocumentElement.GetAttribute("package"); } }

        public object GetSystemService(string name)
        {
            if (name == LayoutInflaterService) return LayoutInflater.Instance;
            if (name == TelephonyService) return TelephonyManager.Instance;
            // This stub has only these two services, and every other name gives null; Android
            // returns the named system service.
            return null;
        }

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Device.Receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
            // This stub always returns null. Android returns the current sticky broadcast that
            // matches the filter, or null when there is none.
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            Device.Receivers.RemoveAll(r => r.Key == receiver);
        }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionScreenOn = "android.intent.action.SCREEN_ON";
        public const string ActionScreenOff = "android.intent.action.SCREEN_OFF";

        internal Type Component;

        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public Bundle Extras { get; private set; }

        public Intent PutExtras(Bundle extras)
        {
            if (Extras == null) Extras = new Bundle();
            Extras.PutAll(extras);
            return this;
        }
    }

    public class IntentFilter
    {
        internal readonly List<string> Actions = new List<string>();

        public IntentFilter(string action) { Actions.Add(action); }

        public void AddAction(string action) { Actions.Add(action); }
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; private set; }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    public class PackageInfo
    {
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
    }

    public class PackageManager
    {
        const string AndroidNs = "http://schemas.android.com/apk/res/android";

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            var root = Device.Manifest.DocumentElement;
            // This stub throws a plain Exception and ignores flags; Android throws
            // PackageManager.NameNotFoundException.
            if (root.GetAttribute("package") != packageName) throw new Exception("NameNotFoundException: " + packageName);
            return new PackageInfo
            {
                VersionName = root.GetAttribute("versionName", AndroidNs),
                VersionCode = int.Parse(root.GetAttribute("versionCode", AndroidNs))
            };
        }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}
