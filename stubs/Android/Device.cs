/*
 * Stand-in for an Android device (not the real platform): loads the app assembly, starts the
 * activity marked MainLauncher, runs one UI thread, and takes commands on stdin, printing the
 * screen after each. Usage: mono Mono.Android.exe path/to/app.dll
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Telephony;
using Android.Views;
using Android.Widget;

namespace Android.Runtime
{
    public static class Device
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static System.Threading.Thread uiThread;
        static int liveThreads;
        internal static readonly List<Activity> Stack = new List<Activity>();
        internal static readonly List<Dialog> Dialogs = new List<Dialog>();
        internal static readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> Receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();
        internal static readonly List<MediaPlayer> Players = new List<MediaPlayer>();
        internal static string AppDir;
        internal static Type AppResource;
        internal static XmlDocument Manifest = new XmlDocument();
        internal static long ReceivedBytes;

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: mono Mono.Android.exe APP.dll");
                return 2;
            }
            uiThread = System.Threading.Thread.CurrentThread;
            string appPath = Path.GetFullPath(args[0]);
            AppDir = Path.GetDirectoryName(appPath);
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string file = Path.Combine(AppDir, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            Assembly app = Assembly.LoadFrom(appPath);
            Manifest.Load(Path.Combine(AppDir, "AndroidManifest.xml"));
            AppResource = app.GetTypes().First(t => t.Name == "Resource" && t.GetMethod("UpdateIdValues") != null);
            ResourceIdManager.UpdateIdValues();
            Type launcher = app.GetTypes().First(t => typeof(Activity).IsAssignableFrom(t)
                && t.GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().Any(a => a.MainLauncher));
            Start(null, new Intent(Application.Context, launcher), -1);
            Settle();
            Print();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "" || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                if (line == "quit") break;
                try { Command(line); }
                catch (Exception e) { Console.WriteLine("error: " + e.Message); }
                Settle();
                Print();
            }
            Console.WriteLine("app closed");
            return 0;
        }

        static void Command(string line)
        {
            string[] w = line.Split(new[] { ' ' }, 3);
            string arg = w.Length > 1 ? w[1] : "";
            switch (w[0])
            {
                case "screen": break;
                case "type": Find<TextView>(arg).Text = w.Length > 2 ? w[2] : ""; break;
                case "click":
                    View v = Find<View>(arg);
                    if (!v.Enabled || v.Visibility != ViewStates.Visible) throw new Exception(arg + " is not enabled");
                    Run(() => v.PerformClick());
                    break;
                case "item":
                    ListView list = Find<ListView>(arg);
                    int position = int.Parse(w[2]);
                    View row = list.Row(position);
                    Run(() => list.Tap(row, position));
                    break;
                case "check":
                    RadioButton[] radios = Find<RadioGroup>(arg).Children.OfType<RadioButton>().ToArray();
                    RadioButton radio = radios[int.Parse(w[2])];
                    Run(() => radio.Checked = true);
                    break;
                case "press":
                    Dialog top = TopDialog;
                    if (top == null) throw new Exception("no dialog");
                    Run(top.Button(line.Substring(6)));
                    break;
                case "back":
                    Dialog shown = TopDialog;
                    if (shown != null) { if (shown.Cancelable) shown.Dismiss(); }
                    else Run(Top.OnBackPressed);
                    break;
                case "complete":
                    MediaPlayer mp = Players.LastOrDefault(p => p.Context == Top && p.IsPlaying);
                    if (mp == null) throw new Exception("nothing is playing");
                    Run(mp.Complete);
                    break;
                case "call":
                    CallState state = (CallState)Enum.Parse(typeof(CallState), arg, true);
                    Run(() => TelephonyManager.Instance.Ring(state));
                    break;
                case "power":
                    Intent intent = new Intent(arg == "off" ? Intent.ActionScreenOff : Intent.ActionScreenOn);
                    foreach (var r in Receivers.ToArray())
                        if (r.Value.Actions.Contains(intent.Action))
                        {
                            Console.WriteLine("broadcast " + intent.Action + " to " + r.Key.GetType().Name);
                            Run(() => r.Key.OnReceive(Application.Context, intent));
                        }
                    break;
                default: throw new Exception("unknown command: " + w[0]);
            }
        }

        internal static Activity Top { get { return Stack.LastOrDefault(); } }

        static Dialog TopDialog { get { return Dialogs.LastOrDefault(d => d.Owner == Top); } }

        static T Find<T>(string idName) where T : View
        {
            if (Top == null || Top.Content == null) throw new Exception("no screen");
            int id = IdOf(idName);
            T view = Top.Content.FindViewById<T>(id);
            if (view == null) throw new Exception("no view " + idName);
            return view;
        }

        internal static int IdOf(string name)
        {
            FieldInfo f = AppResource.GetNestedType("Id").GetField(name);
            if (f == null) throw new Exception("unknown id " + name);
            return (int)f.GetValue(null);
        }

        internal static string NameOf(string kind, int value)
        {
            Type t = AppResource.GetNestedType(kind);
            FieldInfo f = t == null ? null : t.GetFields().FirstOrDefault(x => x.FieldType == typeof(int) && (int)x.GetValue(null) == value);
            return f == null ? value.ToString() : f.Name;
        }

        public static bool OnUiThread { get { return System.Threading.Thread.CurrentThread == uiThread; } }

        public static void Post(Action action) { queue.Add(action); }

        public static void Run(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                Console.WriteLine("CRASH: " + e);
                Console.Out.Flush();
                Environment.Exit(1);
            }
        }

        public static void StartThread(Action run)
        {
            Interlocked.Increment(ref liveThreads);
            new System.Threading.Thread(() =>
            {
                try { run(); }
                catch (Exception e) { Post(() => { throw new Exception("background thread failed", e); }); }
                finally { Interlocked.Decrement(ref liveThreads); }
            }) { IsBackground = true }.Start();
        }

        // Runs posted work until nothing is queued and no background thread is left; a thread that
        // keeps running (a polling loop) is waited on for three quiet seconds only.
        static void RunUntilIdle()
        {
            Stopwatch quiet = Stopwatch.StartNew();
            while (true)
            {
                Action action;
                if (queue.TryTake(out action, 20)) { Run(action); quiet.Restart(); continue; }
                if ((Volatile.Read(ref liveThreads) == 0 && queue.Count == 0) || quiet.ElapsedMilliseconds > 3000) return;
            }
        }

        static void Settle()
        {
            RunUntilIdle();
            if (Top != null && Top.Content != null && Top.Content.Layout()) RunUntilIdle();
        }

        internal static void Start(Activity caller, Intent intent, int requestCode)
        {
            Post(() =>
            {
                // Any intent without a component class opens ViewerActivity here, whatever its
                // action. Android resolves the action and data to a matching activity and throws
                // ActivityNotFoundException when none matches.
                Activity activity = intent.Component != null
                    ? (Activity)Activator.CreateInstance(intent.Component)
                    : new ViewerActivity();
                activity.Intent = intent;
                activity.Caller = caller;
                activity.RequestCode = requestCode;
                var label = activity.GetType().GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().FirstOrDefault();
                activity.Title = label != null ? label.Label : "";
                Stack.Add(activity);
                // OnCreate always gets a null bundle and OnResume follows at once. There is no
                // OnStart, and saved state is never restored as it can be on Android.
                activity.OnCreate(null);
                activity.OnResume();
            });
        }

        internal static void Finish(Activity activity)
        {
            if (activity.Finishing) return;
            activity.Finishing = true;
            Post(() =>
            {
                Stack.Remove(activity);
                Dialogs.RemoveAll(d => d.Owner == activity);
                Players.RemoveAll(p => p.Context == activity);
                // OnDestroy runs here before the caller's OnActivityResult and OnResume. On
                // Android the returning activity resumes first, and the finished one is destroyed
                // afterwards.
                activity.OnDestroy();
                Activity caller = activity.Caller;
                // The data argument is always null, since SetResult in this stub takes no Intent.
                if (caller != null && !caller.Finishing && activity.RequestCode >= 0)
                    caller.OnActivityResult(activity.RequestCode, activity.ResultCode, null);
                if (caller != null && caller == Top) caller.OnResume();
                // Finishing the last activity exits the process in this stub; on Android the
                // process outlives its last activity.
                if (Stack.Count == 0)
                {
                    Console.WriteLine("app closed");
                    Console.Out.Flush();
                    Environment.Exit(0);
                }
            });
        }

        public static byte[] Fetch(string url, out string contentType)
        {
            using (WebClient client = new WebClient())
            {
                byte[] data = client.DownloadData(url);
                contentType = client.ResponseHeaders[HttpResponseHeader.ContentType] ?? "";
                Interlocked.Add(ref ReceivedBytes, data.Length);
                return data;
            }
        }

        static void Print()
        {
            StringBuilder sb = new StringBuilder();
            Activity top = Top;
            sb.AppendLine("=== " + (top == null ? "(no screen)" : top.Title + " [" + top.GetType().Name + "]"));
            if (top != null && top.Content != null) top.Content.Describe(sb, "");
            foreach (MediaPlayer mp in Players.Where(p => p.Context == top))
                sb.AppendLine("[media] " + (mp.IsPlaying ? "playing" : "not playing") + " at " + mp.CurrentPosition + " of " + mp.Duration + " ms");
            foreach (Dialog d in Dialogs.Where(x => x.Owner == top)) d.Describe(sb);
            Console.Write(sb.ToString());
            Console.Out.Flush();
        }
    }

    // The viewer that an Intent with ActionView and a URI opens: fetches the URI and shows its size.
    class ViewerActivity : Activity
    {
        protected internal override void OnCreate(Android.OS.Bundle bundle)
        {
            Title = "Viewer";
            LinearLayout layout = new LinearLayout(this);
            TextView text = new TextView(this);
            string type;
            try { text.Text = Intent.Data + ": " + Device.Fetch(Intent.Data.ToString(), out type).Length + " bytes, " + type; }
            catch (Exception e) { text.Text = Intent.Data + ": cannot open (" + e.Message + ")"; }
            layout.AddView(text);
            Content = layout;
        }
    }
}
