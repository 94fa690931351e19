/*
 * Runs the MediaServer build as a child process for one test on a free loopback port and collects
 * its stdout and stderr lines into a shared buffer. The constructor returns only once a TCP
 * connect succeeds, so tests can send requests right away. Log waits briefly before reading the
 * buffer, and Stop or Dispose kills the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tablet.Tests
{
    // Starts the server stand-in on a free port of 127.0.0.1 for one test; keeps what it prints.
    public class ServerRun : IDisposable
    {
        readonly Process process;
        readonly StringBuilder log = new StringBuilder();
        public readonly int Port;

        public ServerRun()
        {
            // Binding to port 0 lets the OS pick a free port, and the listener is closed again so
            // the server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // If the base directory is .../bin/Debug/net10.0/, configuration is "Debug", and the
            // five ".." steps climb from net10.0 past tests to the folder above it.
            string configuration = new DirectoryInfo(bin).Parent.Name;
            string dll = Path.GetFullPath(Path.Combine(bin, "..", "..", "..", "..", "..", "stubs", "MediaServer", "bin", configuration, "net10.0", "MediaServer.dll"));
            var info = new ProcessStartInfo("dotnet", "\"" + dll + "\" --urls http://127.0.0.1:" + Port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            process = Process.Start(info);
            // The handlers run on other threads, so each append locks the same builder that Log
            // reads.
            process.OutputDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Polls up to 100 times at 100 ms, about 10 seconds, and then fails with whatever the
            // server printed.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", Port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new Exception("server did not start: " + Log);
        }

        public string ControllerUrl { get { return "http://127.0.0.1:" + Port + "/Controller.asmx"; } }

        public string Log
        {
            get
            {
                // Gives the asynchronous output handlers time to append lines that are still
                // pending. Carriage returns are stripped so tests can match plain "\n" text.
                Thread.Sleep(200);
                lock (log) return log.ToString().Replace("\r", "");
            }
        }

        // The connection drops: the server ends, and every later call to it is refused.
        public void Stop()
        {
            // Dispose calls this again after a test's own Stop, and any InvalidOperationException
            // from Kill or WaitForExit is swallowed.
            try { process.Kill(); process.WaitForExit(); } catch (InvalidOperationException) { }
        }

        public void Dispose()
        {
            Stop();
            process.Dispose();
        }
    }
}
