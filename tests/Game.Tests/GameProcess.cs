/*
 * Starts Game.exe under mono with XDG_DATA_HOME set to a fresh temporary Home folder; StoragePath
 * names the GameStorage folder inside it where tests look for the game's files. A test constructs
 * the object, calls Start once, then polls with WaitFor or HasExited. Both of these need Start to
 * have run, because process stays null until then. Dispose kills a process that is still running,
 * waits for it to exit and removes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Game.Tests
{
    /// <summary>
    /// Runs Game.exe under Mono as its own process, with its storage in a temporary folder.
    /// </summary>
    internal sealed class GameProcess : IDisposable
    {
        /// <summary>
        /// A GUID without hyphens makes every instance's folder unique, so tests never share files.
        /// </summary>
        public readonly string Home = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        private Process process;

        public GameProcess()
        {
            Directory.CreateDirectory(Home);
        }

        public string StoragePath => Path.Combine(Home, "GameStorage");

        public void Start(params string[] args)
        {
            string exe = new Uri(typeof(App.Launcher.Config).Assembly.CodeBase).LocalPath; // not the shadow copy
            // Only the executable path is quoted; the test arguments are joined with plain spaces,
            // so an argument containing a space would reach the game split in two.
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args)) { UseShellExecute = false };
            info.EnvironmentVariables["XDG_DATA_HOME"] = Home;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            process = Process.Start(info);
        }

        public bool HasExited => process.HasExited;

        /// <summary>
        /// Waits until the condition holds or the process ends.
        /// </summary>
        public bool WaitFor(Func<bool> condition, int milliseconds = 30000)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                if (condition()) return true;
                // Once the process has ended, one last check catches a condition that became true
                // as it exited.
                if (process.HasExited) return condition();
                Thread.Sleep(100);
            }
            return condition();
        }

        public void Dispose()
        {
            if (process != null && !process.HasExited) process.Kill();
            process?.WaitForExit();
            // An IOException, for example a file still held open, leaves the folder behind instead
            // of failing the test.
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }
}
