using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Game.Tests
{
    /// <summary>
    /// Runs the licence server stand-in (LicenseServer.exe, built beside the tests) under Mono on a
    /// free loopback port, and counts the requests it refused.
    /// </summary>
    internal sealed class LicenseServerProcess : IDisposable
    {
        private readonly Process process;
        private int refused;

        public readonly string Url;

        public LicenseServerProcess()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";

            string exe = Path.Combine(Path.GetDirectoryName(new Uri(typeof(LicenseServerProcess).Assembly.CodeBase).LocalPath), "LicenseServer.exe");
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + port) { UseShellExecute = false, RedirectStandardOutput = true };
            var listening = new ManualResetEventSlim();
            process = Process.Start(info);
            process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data == null) return;
                if (e.Data.EndsWith("refused")) Interlocked.Increment(ref refused);
                else listening.Set();
            };
            process.BeginOutputReadLine();
            if (!listening.Wait(30000)) throw new TimeoutException("The licence server stand-in did not start.");
        }

        /// <summary>
        /// The requests refused so far, after waiting briefly for the output of one in flight.
        /// </summary>
        public int Refused(int expected)
        {
            SpinWait.SpinUntil(() => refused >= expected, 5000);
            return refused;
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
            process.WaitForExit();
        }
    }
}
