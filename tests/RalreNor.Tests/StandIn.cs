using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace RalreNor.Tests
{
    /// <summary>One stand-in device process (stubs/device) and the lines it prints.</summary>
    sealed class StandIn : IDisposable
    {
        static readonly string Exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "../../../../../stubs/device/bin/Debug/net48/Device.exe"));

        readonly Process process;
        readonly List<string> lines = new List<string>();

        public string Ip { get; }

        public StandIn(int host, string options = "")
        {
            Ip = "127.0.0." + host;
            var start = new ProcessStartInfo("mono", $"{Exe} --ip {Ip} --mac 00:A0:B0:00:00:{host:X2} --serial SN-{host:D4} {options}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            process = Process.Start(start);
            // A thread of its own reads the output: under Mono an asynchronous read holds a pool
            // thread, and the discover code's processing loop needs one.
            new System.Threading.Thread(() =>
            {
                string line;
                while ((line = process.StandardOutput.ReadLine()) != null)
                    lock (lines) lines.Add(line);
            }) { IsBackground = true }.Start();
            if (!Ui.WaitUntil(() => Lines.Any(l => l.Contains(" at " + Ip))))
                throw new TimeoutException("the stand-in did not start");
        }

        public string[] Lines
        {
            get { lock (lines) return lines.ToArray(); }
        }

        /// <summary>Waits for a printed line holding every part, and returns its index.</summary>
        public int WaitFor(string part, int after = 0, int milliseconds = 10000)
        {
            int found = -1;
            Ui.WaitUntil(() => (found = Array.FindIndex(Lines, after, l => l.Contains(part))) >= 0, milliseconds);
            return found;
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit(5000);
        }
    }
}
