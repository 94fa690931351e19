/*
 * Gives tests a tablet to drive. Each instance owns a fresh temporary HOME, and every Run call
 * starts a new mono process, writes the commands to its standard input one per line, and collects
 * its standard output. A background task reads that output while commands are still being sent,
 * which is what lets ServerStops wait for screens already printed. At the end the output is split
 * at each "\n> " into one string per screen.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Tablet.Tests
{
    // Runs the app on the device stand-in in its own process, with its own HOME (where the
    // settings file lives), feeding it commands; returns the screen printed after each.
    // ServerStops among the commands stops the server once the screens before it are printed.
    public class DeviceRun
    {
        public const string ServerStops = "# server stops";
        ServerRun server;
        /// <summary>
        /// A new GUID per instance keeps test runs apart; calling Run again on the same instance
        /// keeps the settings file from the earlier run.
        /// </summary>
        public readonly string Home = Path.Combine(Path.GetTempPath(), "tablet-test-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The parameterless constructor leaves this default in place; tests that register a device
        /// set it to their server's controller URL.
        /// </summary>
        public string ControllerUrl = "http://127.0.0.1:9/Controller.asmx";

        public DeviceRun() { Directory.CreateDirectory(Home); }

        // A tablet registered to this server, as the Settings screen saves it.
        public DeviceRun(ServerRun server, string user = "alice", string password = "secret") : this()
        {
            this.server = server;
            ControllerUrl = server.ControllerUrl;
            // Five lines: server address, port, user, password and device name. This is the same
            // layout LoginTests reads back after registering.
            File.WriteAllLines(Path.Combine(Home, "MediaAPI.dat"), new[] { "127.0.0.1", server.Port.ToString(), user, password, "aPhone" });
        }

        public List<string> Run(params string[] commands)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "Mono.Android.exe") + "\" \"" + Path.Combine(dir, "com.fenrevio.android.tablet.dll") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            info.EnvironmentVariables["HOME"] = Home;
            info.EnvironmentVariables["CONTROLLER_URL"] = ControllerUrl;
            using (Process p = Process.Start(info))
            {
                // Standard error is read and dropped so the app can never stall on a full error
                // pipe.
                p.ErrorDataReceived += (s, e) => { };
                p.BeginErrorReadLine();
                var output = new StringBuilder();
                // Output is read in chunks as it arrives. The lock is needed because the
                // ServerStops wait reads the same buffer at the same time.
                Task reading = Task.Run(() =>
                {
                    char[] buffer = new char[4096];
                    int n;
                    while ((n = p.StandardOutput.Read(buffer, 0, buffer.Length)) > 0)
                        lock (output) output.Append(buffer, 0, n);
                });
                // Counts only the commands actually written. ServerStops is never sent and takes
                // no screen index.
                int sent = 0;
                foreach (string c in commands)
                {
                    if (c == ServerStops)
                    {
                        Func<int> screens = () => { lock (output) return Regex.Matches(output.ToString(), "^=== ", RegexOptions.Multiline).Count; };
                        // Waits until there are more screen headers than commands sent, that is,
                        // the start screen plus one per command; after two commands it waits for
                        // three. It gives up after 600 checks 100 ms apart, and the server is
                        // stopped either way.
                        for (int i = 0; i < 600 && screens() <= sent; i++) Thread.Sleep(100);
                        // This needs the constructor that takes a server; the parameterless one
                        // leaves the field null.
                        server.Stop();
                        continue;
                    }
                    p.StandardInput.WriteLine(c);
                    sent++;
                }
                // Closing input tells the app that no more commands will come.
                p.StandardInput.Close();
                reading.Wait(120000);
                // Each wait allows two minutes; a process still running after that is killed.
                if (!p.WaitForExit(120000)) p.Kill();
                // Counting from 1, element k of the split is the text printed after the k-th
                // prompt, so tests index screens by command count.
                lock (output) return output.ToString().Split(new[] { "\n> " }, StringSplitOptions.None).ToList();
            }
        }
    }
}
