using System.Threading;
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
    }
}
