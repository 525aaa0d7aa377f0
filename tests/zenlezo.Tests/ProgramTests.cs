using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using zenlezo;

namespace zenlezo.Tests
{
    /// <summary>One running copy unless -multiuser (Program.MultiStartCheck, called first in Main).</summary>
    public class ProgramTests
    {
        [Theory]
        [InlineData(new string[0], false, true)]                  // the first copy runs and holds the mutex
        [InlineData(new[] { "-user" }, true, false)]              // a second copy ends
        [InlineData(new[] { "-x", "-multiuser" }, true, true)]    // -multiuser: each copy runs
        public void SecondStartEndsUnlessMultiUser(string[] args, bool running, bool runs)
        {
            // the running copy's mutex (Mono shares a named mutex only inside one process)
            Mutex first = running ? new Mutex(true, Commons.GetAppTitle()) : null;
            try
            {
                Assert.Equal(runs, Program.MultiStartCheck(args));
                Assert.Equal(args.Length == 2, Program.blnMultiUser);
                Assert.Equal(runs && !Program.blnMultiUser, Program.mutex != null);
            }
            finally
            {
                if (Program.mutex != null) { Program.mutex.ReleaseMutex(); Program.mutex.Close(); }
                Program.mutex = null;
                Program.blnMultiUser = false;
                if (first != null) { first.ReleaseMutex(); first.Close(); }
            }
        }

        [Fact]
        public void LoggingGoesOnWhenTheLogFileCannotBeWritten()
        {
            // logs is a file here, so the log folder can't be made
            var dir = Path.Combine(Path.GetTempPath(), "zenlezo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "logs"), "");
            var previous = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            try
            {
                Assert.True(Task.Run(() => Log4e.err("書込み不可")).Wait(TimeSpan.FromSeconds(20)));
            }
            finally
            {
                Environment.CurrentDirectory = previous;
                Directory.Delete(dir, true);
            }
        }
    }
}
