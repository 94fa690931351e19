// Stand-in for the smaller parts of Mono.Android the app calls: Android.OS, Graphics, Util, Net,
// Telephony, Runtime and Java.Lang, plus the namespaces the app imports without using.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Android.Runtime;

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void PutString(string key, string value) { values[key] = value; }

        public string GetString(string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : null;
        }

        internal void PutAll(Bundle other)
        {
            foreach (var pair in other.values) values[pair.Key] = pair.Value;
        }
    }

    public class Message
    {
        public int What { get; set; }
    }

    // Delivers messages on the UI thread, in order.
    public class Handler
    {
        readonly Action<Message> handle;

        public Handler(Action<Message> handler) { handle = handler; }

        public bool SendEmptyMessage(int what)
        {
            Device.Post(() => handle(new Message { What = what }));
            return true;
        }
    }

    public static class TrafficStats
    {
        public static long TotalRxBytes { get { return System.Threading.Interlocked.Read(ref Device.ReceivedBytes); } }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        readonly uint argb;

        public Color(uint argb) { this.argb = argb; }

        public static Color Gray { get { return new Color(0xFF888888); } }

        // "#RRGGBB" or "#AARRGGBB", as Android parses them.
        public static Color ParseColor(string colorString)
        {
            // Only hex forms are accepted here. Android's parseColor also takes color names such
            // as "red" or "gray", which this stub rejects with ArgumentException.
            if (colorString == null || !colorString.StartsWith("#") || (colorString.Length != 7 && colorString.Length != 9))
                throw new ArgumentException("Unknown color: " + colorString);
            uint value = uint.Parse(colorString.Substring(1), NumberStyles.HexNumber);
            return new Color(colorString.Length == 7 ? value | 0xFF000000 : value);
        }

        public override string ToString()
        {
            return (argb >> 24) == 0xFF ? "#" + (argb & 0xFFFFFF).ToString("X6") : "#" + argb.ToString("X8");
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
        internal string Source;

        // Null when the stream holds nothing, as Android answers for data it cannot decode.
        public static Drawable CreateFromStream(Stream stream, string srcName)
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            // Any non-empty bytes give a Drawable here, whether or not they are an image, and
            // nothing is decoded. Android returns null for data that is not an image.
            return copy.Length == 0 ? null : new Drawable { Source = srcName };
        }
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1 }

    public class DisplayMetrics
    {
        /// <summary>
        /// Fixed at 1 in this stub, so dip and px sizes come out equal. Android reports the
        /// screen's real density, which is often 2 or more on phones.
        /// </summary>
        public float Density { get; } = 1f;
    }

    public static class Log
    {
        public static int Debug(string tag, string msg) { Console.Error.WriteLine("D/" + tag + ": " + msg); return 0; }
        public static int Verbose(string tag, string msg) { Console.Error.WriteLine("V/" + tag + ": " + msg); return 0; }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text) { this.text = text; }

        public static Uri Parse(string uriString) { return new Uri(uriString); }

        public override string ToString() { return text; }
    }
}

namespace Android.Telephony
{
    public enum CallState { Idle = 0, Ringing = 1, Offhook = 2 }

    [Flags]
    public enum PhoneStateListenerFlags { None = 0, CallState = 32 }

    public class PhoneStateListener
    {
        public virtual void OnCallStateChanged(CallState state, string incomingNumber) { }
    }

    public class TelephonyManager
    {
        internal static readonly TelephonyManager Instance = new TelephonyManager();
        readonly List<PhoneStateListener> listeners = new List<PhoneStateListener>();

        public void Listen(PhoneStateListener listener, PhoneStateListenerFlags events)
        {
            listeners.Remove(listener);
            if ((events & PhoneStateListenerFlags.CallState) != 0) listeners.Add(listener);
        }

        internal void Ring(CallState state)
        {
            foreach (PhoneStateListener listener in listeners.ToArray()) listener.OnCallStateChanged(state, "");
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        static bool done;

        // Calls the app designer's UpdateIdValues once, which hands the library its ids.
        public static void UpdateIdValues()
        {
            if (done || Device.AppResource == null) return;
            done = true;
            Device.AppResource.GetMethod("UpdateIdValues").Invoke(null, null);
        }
    }

    public static class Extensions
    {
        public static T JavaCast<T>(this object instance) where T : class { return (T)instance; }
    }
}

namespace Java.Lang
{
    public interface IRunnable
    {
        void Run();
    }

    public class Thread
    {
        readonly Action run;

        public Thread(IRunnable runnable) { run = runnable.Run; }
        public Thread(Action runHandler) { run = runHandler; }

        public void Start() { Device.StartThread(run); }
    }
}

// Namespaces that the app imports and does not use; each holds one type so the import resolves.
namespace Android.Preferences { public class PreferenceManager { } }
namespace Android.Provider { public class Settings { } }
namespace Android.Webkit { public class WebView { } }
namespace Android.Locations { public class Location { } }
namespace Android.Views.InputMethods { public class InputMethodManager { } }
