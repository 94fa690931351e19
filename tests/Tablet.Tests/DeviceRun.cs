using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Tablet.Tests
{
    // Runs the app on the device stand-in in its own process, with its own HOME (where the
    // settings file lives), feeding it commands; returns the screen printed after each.
    public class DeviceRun
    {
        public readonly string Home = Path.Combine(Path.GetTempPath(), "tablet-test-" + Guid.NewGuid().ToString("N"));
        public string ControllerUrl = "http://127.0.0.1:9/Controller.asmx";

        public DeviceRun() { Directory.CreateDirectory(Home); }

        // A tablet registered to this server, as the Settings screen saves it.
        public DeviceRun(ServerRun server, string user = "alice", string password = "secret") : this()
        {
            ControllerUrl = server.ControllerUrl;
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
                p.ErrorDataReceived += (s, e) => { };
                p.BeginErrorReadLine();
                foreach (string c in commands) p.StandardInput.WriteLine(c);
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd();
                if (!p.WaitForExit(120000)) p.Kill();
                return output.Split(new[] { "\n> " }, StringSplitOptions.None).ToList();
            }
        }
    }
}
