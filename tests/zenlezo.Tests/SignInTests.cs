/*
 * Checks sign-in and the storage under it. The tests cover the masters a signed-in MasterStorage
 * holds, the refusal of a wrong password with the server's own message, and a second sign-in that
 * adds no duplicate rows. They also cover how HttpRequest.CheckHeader judges and splits a header
 * line, and how LocalStorage keeps update stamps and user settings in databases opened from a
 * fresh current directory.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using zenlezo;

namespace zenlezo.Tests
{
    public class SignInTests
    {
        [Fact]
        public void SignInLoadsTheStandInMasters()
        {
            using (var srv = StandInServer.Start())
            {
                srv.SignIn();
                var ms = Program.masterStorage;

                // UPGRSV carries the HTTP port picked at start, which shows that the rewritten
                // ServerInfo.ini was the one read.
                Assert.Equal("http://127.0.0.1:" + srv.HttpPort, ms.serverInfo.UPGRSV);
                Assert.Equal("00001001", ms.mstUsrId.colorid);
                Assert.Equal(new[] { "TCE", "ODE", "IDX", "FXS" }, ms.lstMstExc.Select(e => e.exccd));
                Assert.Equal(new[] { "GOLD", "PLAT", "CORN", "GSPOT", "JPIDX", "USDJPY", "GOLDUSD" }, ms.GetRefMst().Select(r => r.refcd));
                // GOLD's trade date must be an open day with six delivery months open on it.
                var tdate = ms.GetTradeDate("GOLD");
                Assert.True(ms.IsOpenDate("GOLD", tdate));
                Assert.Equal(6, ms.OpenDlvm("GOLD", tdate).Count);
                Assert.NotEmpty(ms.GetUserRgbTrgData(ms.mstUsrId.colorid, "Q"));
                Assert.Equal(new[] { "USDJPY", "JPIDX" }, ms.mstUsrAlt.Select(a => a.refcd));
                // The third argument compares to 6 decimal places.
                Assert.Equal(150.0, ms.mstUsrAlt[0].alertprc, 6);
                Assert.Equal(new[] { "CX", "FX" }, ms.dicTickerBrand.Keys.OrderBy(k => k));
                Assert.Equal(new[] { "CX-HEADER", "FX-HEADER", "FX-HEADER-R" }, ms.dicTickerHeader.Keys.OrderBy(k => k));
            }
        }

        [Fact]
        public void WrongPasswordIsRefusedWithTheServersMessage()
        {
            using (var srv = StandInServer.Start())
            {
                // Use only switches the directory; the two objects are built by hand, as SignIn
                // does, so that the failed sign-in returns false here instead of throwing.
                srv.Use();
                Program.masterStorage = new MasterStorage();
                Program.loginDlg = new LoginDlg();
                string message;
                Assert.False(Program.loginDlg.SignIn(StandInServer.UserId, "wrong", out message));
                Assert.Equal("ユーザーIDまたはパスワードが違います。", message);
                // After the refusal, userid is still the empty string.
                Assert.Equal("", Program.masterStorage.userid);
            }
        }

        [Fact]
        public void SecondSignInKeepsOneCopyOfEachMaster()
        {
            // Program shows the dialog again after a failed connection; the months of the second
            // sign-in come from the local store (the server sends none newer than its LastUpdate).
            using (var srv = StandInServer.Start())
            {
                // The second SignIn runs on the same LoginDlg and MasterStorage; the counts must
                // equal those of the first sign-in (4 exchanges, 2 alerts, 6 months).
                srv.SignIn();
                string message;
                Assert.True(Program.loginDlg.SignIn(StandInServer.UserId, StandInServer.Password, out message));
                var ms = Program.masterStorage;
                Assert.Equal(4, ms.lstMstExc.Count);
                Assert.Equal(2, ms.mstUsrAlt.Count);
                Assert.Equal(6, ms.OpenDlvm("GOLD", ms.GetTradeDate("GOLD")).Count);
            }
        }

        /// <summary>
        /// "RCL,OK" with the expected code RCL is accepted. "RCL,NG" is refused, but its fields are
        /// still split out, so f[3] is the error code and f[4] the message. A DMI header is refused
        /// against RCL even with OK. An empty line is refused, yet f[3] and f[4] still exist as "".
        /// </summary>
        [Theory]
        [InlineData("RCL,OK,ALL,6", true, "6", "")]
        [InlineData("RCL,NG,GRL,E001,ユーザーIDまたはパスワードが違います。", false, "E001", "ユーザーIDまたはパスワードが違います。")]
        [InlineData("DMI,OK,ALL,0,72", false, "0", "72")]
        [InlineData("", false, "", "")]
        public void CheckHeaderAcceptsOnlyTheExpectedCodeWithOk(string line, bool ok, string f3, string f4)
        {
            // f starts as null; CheckHeader must assign it, or the indexing below throws.
            string[] f = null;
            Assert.Equal(ok, new HttpRequest().CheckHeader(line, "RCL", ref f));
            Assert.Equal(f3, f[3]);
            Assert.Equal(f4, f[4]);
        }

        [Fact]
        public void LocalStorageUpdatesRowsAndReportsTheLastUpdate()
        {
            // Each run switches the current directory to a new folder under temp and restores it
            // in finally. GetLastUpdate giving "0" right away shows that the store starts empty.
            var dir = Path.Combine(Path.GetTempPath(), "zenlezo-ls-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var prev = System.Environment.CurrentDirectory;
            System.Environment.CurrentDirectory = dir;
            try
            {
                var ls = new LocalStorage();
                var db = LocalStorage.GetDbPath(LocalStorage.SelectDB.MASTER);
                // "0" is what GetLastUpdate gives when there are no rows.
                Assert.Equal("0", LocalStorage.GetLastUpdate(db, "mst_dlvm", ""));

                // Each batch starts with a DMI header whose last field matches the number of rows
                // that follow (2, then 1). The last field of each row is its update stamp.
                ls.UpdateMstDlvm(new List<string> { "DMI,OK,ALL,0,2", "GOLD,202702,20260124,20270125,20270125,20261201000000",
                                                    "PLAT,202702,20260124,20270125,20270125,20261202000000" });
                ls.UpdateMstDlvm(new List<string> { "DMI,OK,ALL,0,1", "GOLD,202702,20260124,20270126,20270126,20261203000000" });
                // The empty key spans all codes, so the later GOLD row makes 20261203000000 the
                // newest. PLAT keeps 20261202000000 from the first batch.
                Assert.Equal("20261203000000", LocalStorage.GetLastUpdate(db, "mst_dlvm", ""));
                Assert.Equal("20261202000000", LocalStorage.GetLastUpdate(db, "mst_dlvm", "PLAT"));

                // After the delete, the table reports "0" again.
                ls.DeleteMstDlvmData();
                Assert.Equal("0", LocalStorage.GetLastUpdate(db, "mst_dlvm", ""));

                // Settings are keyed by user and name; another user gets "" for the same name.
                LocalStorage.UpdateUserCfg("demo", "PRINT_SET", "{}");
                Assert.Equal("{}", LocalStorage.GetUserCfg("demo", "PRINT_SET"));
                Assert.Equal("", LocalStorage.GetUserCfg("other", "PRINT_SET"));
                // The historical database is separate and starts empty too.
                Assert.Equal("0", LocalStorage.GetLastUpdate(LocalStorage.GetDbPath(LocalStorage.SelectDB.HISTORICAL), "ttce60", ""));
            }
            finally
            {
                System.Environment.CurrentDirectory = prev;
            }
        }
    }
}
