/*
 * Runs the Python server script as a child process for one test, with its own copy of the data
 * folder, its own ports and a work folder for the program. Start finds the repository root from
 * the calling source file's path. Launch then copies the data, picks two ports, writes
 * ServerInfo.ini with them, starts python3 and waits for its ready line. Use and SignIn point the
 * process-wide current directory and Program's static storage at this instance. Dispose kills the
 * process, restores the directory and removes the temp folder, so callers wrap the instance in
 * using.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using zenlezo;

namespace zenlezo.Tests
{
    /// <summary>
    /// Test helper: the stand-in servers (stubs/server/server.py) on free ports with a fresh copy of
    /// stubs/server/data, and a work folder whose info/ServerInfo.ini points at them.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        // The account of stubs/server/data/master/account.json (README).
        public const string UserId = "demo";
        public const string Password = "demo1234";

        public int HttpPort { get; private set; }
        public int TcpPort { get; private set; }
        public string DataDir { get; private set; }
        public string WorkDir { get; private set; }
        public string Root { get; private set; }

        /// <summary>
        /// One folder per instance, holding data and work, under the system temp path; Dispose
        /// deletes it.
        /// </summary>
        private readonly string tempDir;
        private Process process;
        /// <summary>
        /// output is locked because the output and error handlers run on other threads.
        /// </summary>
        private readonly StringBuilder output = new StringBuilder();
        /// <summary>
        /// Set only by the first Use, so repeated Use or SignIn calls still restore the directory
        /// from before the first.
        /// </summary>
        private string previousDir;

        private StandInServer(string root)
        {
            Root = root;
            tempDir = Path.Combine(Path.GetTempPath(), "zenlezo-" + Guid.NewGuid().ToString("N"));
            DataDir = Path.Combine(tempDir, "data");
            WorkDir = Path.Combine(tempDir, "work");
        }

        public static StandInServer Start([CallerFilePath] string callerFile = "")
        {
            // CallerFilePath gives the calling test file's path at compile time. Two levels up
            // from its folder, tests/zenlezo.Tests, is the repository root.
            var root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(callerFile), "..", ".."));
            var srv = new StandInServer(root);
            srv.Launch();
            return srv;
        }

        private void Launch()
        {
            CopyDir(Path.Combine(Root, "stubs", "server", "data"), DataDir);
            // Listening on port 0 makes the system choose a free port. Both listeners stay open
            // together, so the two ports differ, and both are stopped before python3 binds them.
            var l1 = new TcpListener(IPAddress.Loopback, 0);
            var l2 = new TcpListener(IPAddress.Loopback, 0);
            l1.Start(); l2.Start();
            HttpPort = ((IPEndPoint)l1.LocalEndpoint).Port;
            TcpPort = ((IPEndPoint)l2.LocalEndpoint).Port;
            l1.Stop(); l2.Stop();

            Directory.CreateDirectory(Path.Combine(WorkDir, "info"));
            Directory.CreateDirectory(Path.Combine(WorkDir, "logs"));
            // The template's ports 18080 and 18081 are replaced by the HTTP and TCP ports chosen
            // above.
            var ini = File.ReadAllText(Path.Combine(Root, "src", "info", "ServerInfo.ini"))
                .Replace("18080", HttpPort.ToString()).Replace("18081", TcpPort.ToString());
            File.WriteAllText(Path.Combine(WorkDir, "info", "ServerInfo.ini"), ini);

            var psi = new ProcessStartInfo("python3",
                $"\"{Path.Combine(Root, "stubs", "server", "server.py")}\" --data \"{DataDir}\" --http-port {HttpPort} --tcp-port {TcpPort}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            process = Process.Start(psi);
            var ready = new ManualResetEventSlim();
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); if (e.Data != null && e.Data.StartsWith("stand-in server:")) ready.Set(); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // The server gets 20 seconds to report ready; otherwise the process and folder are
            // cleaned up and the exception carries everything it wrote.
            if (!ready.Wait(TimeSpan.FromSeconds(20)))
            {
                Dispose();
                throw new InvalidOperationException("stand-in server did not start:\n" + Output);
            }
        }

        /// <summary>What the server wrote (its request log and errors).</summary>
        public string Output { get { lock (output) return output.ToString(); } }

        /// <summary>Makes WorkDir the current directory (the program reads info\ServerInfo.ini from there).</summary>
        public void Use()
        {
            if (previousDir == null) previousDir = Environment.CurrentDirectory;
            Environment.CurrentDirectory = WorkDir;
        }

        /// <summary>
        /// Signs the README account in through the program's own path: Program.masterStorage and
        /// Program.loginDlg as Program.Main makes them, then LoginDlg.SignIn (sign-in and
        /// MasterStorage.Initial).
        /// </summary>
        public void SignIn()
        {
            Use();
            Program.masterStorage = new MasterStorage();
            // initError means the new MasterStorage could not read info\ServerInfo.ini from
            // WorkDir.
            if (Program.masterStorage.initError) throw new InvalidOperationException("ServerInfo.ini was not read");
            Program.loginDlg = new LoginDlg();
            string message;
            if (!Program.loginDlg.SignIn(UserId, Password, out message))
                throw new InvalidOperationException("sign-in failed: " + message + "\n" + Output);
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException if the process exits first, which is ignored;
            // WaitForExit then waits at most 5 seconds.
            try { if (process != null && !process.HasExited) process.Kill(); } catch (InvalidOperationException) { }
            process?.WaitForExit(5000);
            if (previousDir != null) Environment.CurrentDirectory = previousDir;
            // A folder that cannot be deleted is left in place instead of failing the test.
            try { Directory.Delete(tempDir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        private static void CopyDir(string from, string to)
        {
            Directory.CreateDirectory(to);
            // Copies files, then subfolders recursively, into a freshly made folder, so File.Copy
            // never meets an existing file.
            foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (var d in Directory.GetDirectories(from)) CopyDir(d, Path.Combine(to, Path.GetFileName(d)));
        }
    }
}
