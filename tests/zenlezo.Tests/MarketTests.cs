/*
 * Exercises the data link without a main window. Each test calls Connect to sign in against the
 * server, then works directly with Program.commManage, Program.mctrl and Program.dataStorage.
 * CommManage sends requests through SendText and keeps the current registrations in
 * listNeedRequest. MainCtrl raises the snapshot, tick, information, notification and disconnect
 * events, which the tests collect into concurrent queues or an interlocked counter. DataStorage
 * requests quotes, chart bars, literals and workspaces and caches them in its dictionaries, where
 * the assertions read them. Results are polled with WaitFor rather than by pumping a UI.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using Xunit;
using zenlezo;
using static zenlezo.Tests.WindowScenario;

namespace zenlezo.Tests
{
    /// <summary>
    /// The data distribution link (CommManage, MainCtrl, DataStorage) against the stand-in server.
    /// </summary>
    public class MarketTests
    {
        // The stand-in's walk moves every step_seconds (5, data/market/market.json).
        private static readonly TimeSpan TickWait = TimeSpan.FromSeconds(12);

        /// <summary>
        /// Polls every 50 ms until done returns true and returns false once the limit has passed.
        /// done is checked at least once, even with a zero limit.
        /// </summary>
        private static bool WaitFor(Func<bool> done, TimeSpan limit)
        {
            var end = DateTime.Now + limit;
            while (!done())
            {
                if (end < DateTime.Now) return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// Builds one SYMBOLS entry per month string, all for the same code; a six-space month is
        /// used below for all months.
        /// </summary>
        private static List<CommManage.SYMBOLS> Symbols(string refcd, params string[] dlvms)
        {
            return dlvms.Select(d => new CommManage.SYMBOLS { refcd = refcd, dlvm = d }).ToList();
        }

        [Fact]
        public void SnapshotAndTicksOfARegisteredInstrument()
        {
            using (var srv = Connect())
            {
                var cm = Program.commManage;
                Assert.True(cm.m_connectFlag);
                Assert.Equal("OK", cm.ConnCode);
                var snaps = new ConcurrentQueue<List<DataStorage.QUOTE_DATA>>();
                var ticks = new ConcurrentQueue<DataStorage.QUOTE_DATA>();
                Program.mctrl.msgEventSnapshotHandler += (s, e) => snaps.Enqueue(e.Snapshot);
                Program.mctrl.msgEventRealTickHandler += (s, e) => ticks.Enqueue(e.RealTick);

                // GPS for all months: the board of the live day, months in order, then the totals row
                Assert.True(cm.SendText("GPS", Symbols("GOLD", "      ")));
                Assert.True(WaitFor(() => snaps.Count == 1, TickWait));
                var ms = Program.masterStorage;
                // The expected rows are the master's open months for today's trade date, followed
                // by Commons.DLVM_SUM as the totals row.
                var months = ms.OpenDlvm("GOLD", ms.GetTradeDate("GOLD")).Select(d => d.dlvm).ToList();
                Assert.Equal(months.Concat(new[] { Commons.DLVM_SUM }), Program.dataStorage.dicQuote["GOLD"].Select(q => q.dlvm));
                // The snapshot event carries a list equal, element by element, to the one the
                // storage holds.
                Assert.Equal(snaps.Single(), Program.dataStorage.dicQuote["GOLD"]);

                // Two windows register the front month: its ticks arrive and update the board
                var front = Symbols("GOLD", months[0]);
                // Sending ADS twice for the same month makes two registrations, which the two DLS
                // steps below count down.
                Assert.True(cm.SendText("ADS", front));
                Assert.True(cm.SendText("ADS", front));
                Assert.True(WaitFor(() => ticks.Any(t => t.dlvm == months[0]), TickWait));
                // Waits until a received tick equals the stored front-month row, which shows that
                // the board row is updated from ticks.
                Assert.True(WaitFor(() => ticks.Contains(Program.dataStorage.dicQuote["GOLD"][0]), TickWait));
                Assert.Equal(ms.GetTradeDate("GOLD"), ticks.First().tdate);

                // One window stops: the other keeps its ticks
                Assert.True(cm.SendText("DLS", front));
                // After one DLS the entry stays in listNeedRequest because one registration
                // remains.
                Assert.Single(cm.listNeedRequest);
                int n = ticks.Count;
                Assert.True(WaitFor(() => ticks.Count > n, TickWait));

                // The last one stops: no more ticks
                Assert.True(cm.SendText("DLS", front));
                // The second DLS removes the last registration and with it the entry.
                Assert.Empty(cm.listNeedRequest);
                // Lets ticks already on the way arrive, then expects none over seven seconds, more
                // than one 5-second step.
                Thread.Sleep(500);
                n = ticks.Count;
                Thread.Sleep(TimeSpan.FromSeconds(7));
                Assert.Equal(n, ticks.Count);
            }
        }

        [Fact]
        public void AccountSignedInElsewhereGetsE3AndCnfTakesOver()
        {
            using (var srv = Connect())
            {
                var first = Program.commManage;
                var notices = new ConcurrentQueue<string>();
                Program.mctrl.msgEventNotificationHandler += (s, e) => notices.Enqueue(e.NotificationCode);

                // While the first link is connected, a second CON sign-in for the same account is
                // refused with E3 and no error text.
                var second = new CommManage("CON");
                Assert.False(second.m_connectFlag);
                Assert.Equal("E3", second.ConnCode);
                Assert.Equal("", second.ConnError);

                // CNF signs in anyway; the first link then gets E203 and drops its connection.
                var forced = new CommManage("CNF");
                Assert.True(forced.m_connectFlag);
                Assert.True(WaitFor(() => notices.Contains("E203") && !first.m_connectFlag, TickWait));
                // Closes the extra link before the server is disposed.
                forced.Destruction();
            }
        }

        [Fact]
        public void RefusedSignInsLeadProgramToItsMessages()
        {
            using (var srv = Connect())
            {
                // Closes the link opened by Connect so each CON below is a fresh sign-in.
                Program.commManage.Destruction();
                var ms = Program.masterStorage;

                // Wrong password: no version text, so Program asks MNT for the reason
                string password = ms.encrypt_password;
                // A password encrypted the way LoginDlg does is refused with E1.
                ms.encrypt_password = LoginDlg.Encrypt("wrong");
                var cm = new CommManage("CON");
                Assert.False(cm.m_connectFlag);
                Assert.Equal("E1", cm.ConnCode);
                Assert.Equal("", cm.ConnError);
                // Restores the password so the next refusal can only be caused by the version.
                ms.encrypt_password = password;

                // Version too old: the server's text is shown
                var file = Path.Combine(srv.DataDir, "market", "market.json");
                // Raising min_version in market.json makes the server refuse with E2 and put the
                // required version in ConnError.
                File.WriteAllText(file, File.ReadAllText(file).Replace("\"min_version\": \"1.0.0\"", "\"min_version\": \"9.0.0\""));
                cm = new CommManage("CON");
                Assert.False(cm.m_connectFlag);
                Assert.Equal("E2", cm.ConnCode);
                Assert.Contains("9.0.0", cm.ConnError);
            }
        }

        [Fact]
        public void RegistrationPastRealumaxIsRefused()
        {
            using (var srv = Connect())
            {
                var cm = Program.commManage;
                int max = Program.masterStorage.mstUsrId.realumax;
                // Builds max + 1 distinct months starting at 900000, one more than realumax
                // allows; with realumax 3 they are 900000 to 900003.
                var syms = Symbols("GOLD", Enumerable.Range(0, max + 1).Select(i => (900000 + i).ToString()).ToArray());

                Assert.True(cm.SendText("ADS", syms.Take(max).ToList()));
                var extra = syms.Skip(max).ToList();
                // The request past the limit returns false.
                Assert.False(cm.SendText("ADS", extra));

                // As QuoteForm does after a refusal: the refused symbol is taken off the count
                int count = 0;
                // Starting from 0, count ends equal to max, the number of accepted registrations.
                cm.NeedForRequest("DLS", extra, ref count);
                Assert.Equal(max, count);

                // A freed place can be used again
                Assert.True(cm.SendText("DLS", syms.Take(1).ToList()));
                Assert.True(cm.SendText("ADS", extra));
            }
        }

        [Fact]
        public void StoppedServerRaisesDisconnectButDestructionDoesNot()
        {
            using (var srv = Connect())
            {
                int disconnects = 0;
                Program.mctrl.msgEventDisconnectHandler += () => Interlocked.Increment(ref disconnects);

                // Destruction is a deliberate close and must not raise the disconnect event; the
                // zero count is checked after a new CNF link is open.
                Program.commManage.Destruction();
                Assert.False(Program.commManage.m_connectFlag);
                Program.commManage = new CommManage("CNF");
                Assert.True(Program.commManage.m_connectFlag);
                Assert.Equal(0, disconnects);

                // Disposing the server drops the link from the other end; WaitFor expects the
                // disconnect count to reach 1.
                srv.Dispose();
                Assert.True(WaitFor(() => disconnects == 1, TickWait));
                Assert.False(Program.commManage.m_connectFlag);
                // Once the link is down, SendText returns false instead of sending.
                Assert.False(Program.commManage.SendText("GPS", Symbols("GOLD", "      ")));
            }
        }

        [Fact]
        public void NoticesArriveAsInformationAndNotification()
        {
            using (var srv = Connect())
            {
                var infos = new ConcurrentQueue<MainCtrl.MsgEventInformationArgs>();
                var notices = new ConcurrentQueue<string>();
                Program.mctrl.msgEventInformationHandler += (s, e) => infos.Enqueue(e);
                Program.mctrl.msgEventNotificationHandler += (s, e) => notices.Enqueue(e.NotificationCode);

                string now = DateTime.Now.ToString("yyyyMMddHHmmss"), today = now.Substring(0, 8);
                var file = Path.Combine(srv.DataDir, "market", "notices.json");
                // Appends two entries by trimming the closing bracket of the JSON array: an INF
                // notice for 9001 dated today and a bare M004 code, both stamped with the current
                // time.
                var text = File.ReadAllText(file).TrimEnd().TrimEnd(']')
                    + ",{\"at\":\"" + now + "\",\"code\":\"INF\",\"refcd\":\"9001\",\"ddate\":\"" + today + "\",\"head\":\"臨時のお知らせ\",\"body\":\"本日は臨時のお知らせがあります。\"}"
                    + ",{\"at\":\"" + now + "\",\"code\":\"M004\"}]";
                File.WriteAllText(file, text);

                // The INF entry arrives as one information event and M004 as a notification.
                Assert.True(WaitFor(() => infos.Count == 1 && notices.Contains("M004"), TickWait));
                // mdiParent: the body of refcd+ddate goes to the Information dialog
                string refcd = infos.Single().refcd, ddate = infos.Single().ddate;
                // With H and E, requestLtct fetches the body for the refcd and ddate taken from
                // the event and stores it under refcd + ddate.
                Assert.True(Program.dataStorage.requestLtct(ref refcd, ref ddate, "", "H", "E", ""));
                Assert.Equal("本日は臨時のお知らせがあります。", Program.dataStorage.dicLtrlBody["9001" + today]);
                // M004: the list of notices
                var sb = new StringBuilder();
                // CheckInformation writes the list of notices into sb, and the new heading is in
                // it.
                Assert.True(Program.dataStorage.CheckInformation(ref sb));
                Assert.Contains("臨時のお知らせ", sb.ToString());
            }
        }

        [Fact]
        public void QuoteBoardOfAPastDay()
        {
            using (var srv = Connect())
            {
                var ds = Program.dataStorage;
                var ms = Program.masterStorage;
                string today = ms.GetTradeDate("GOLD");
                // prev is the open day before today on GOLD's calendar.
                string prev = ms.NextOpenDate(ms.GetRefMst("GOLD").calrefcd, today, -1);

                // Asking for "L" + today returns the date actually served, the previous open day,
                // and stores the board under the code + that date.
                Assert.Equal(prev, ds.requestQuote("Q1", "GOLD", "L" + today).Result);
                var board = ds.dicQuote["GOLD" + prev];
                Assert.All(board, q => Assert.Equal(prev, q.tdate));
                // On a past day the settlement of the first row equals its close.
                Assert.Equal(board[0].close, board[0].sett);

                // The live day is kept under the code alone
                Assert.Equal("", ds.requestQuote("Q1", "GOLD", today).Result);
                Assert.Equal(Commons.VALUE_7F, ds.dicQuote["GOLD"][0].sett);
                // No data before the server's history
                Assert.Equal("", ds.requestQuote("Q1", "GOLD", "20000104").Result);
            }
        }

        /// <summary>
        /// Chart type D gives an 8-character datedisp and type 5 a 14-character one.
        /// </summary>
        [Theory]
        [InlineData("D", 8)]
        [InlineData("5", 14)]
        public void ChartHistoryIsKeptInTheHistoricalTables(string chttyp, int datedisp)
        {
            using (var srv = Connect())
            {
                var ds = Program.dataStorage;
                var ms = Program.masterStorage;
                string dlvm = ms.OpenDlvm("GOLD", ms.GetTradeDate("GOLD")).Last().dlvm;
                // Bars are cached under code + month + chart type, for example GOLD + month + "D".
                string key = "GOLD" + dlvm + chttyp;

                Assert.True(ds.requestQtcht("GOLD", dlvm, chttyp));
                var bars = ds.dicQtcht[key];
                Assert.NotEmpty(bars);
                Assert.Equal(ms.GetTradeDate("GOLD"), bars.Last().tdate);
                // Bars are held in ascending ddate + dtime order.
                Assert.Equal(bars.OrderBy(b => b.ddate + b.dtime).Select(b => b.ddate + b.dtime), bars.Select(b => b.ddate + b.dtime));
                Assert.All(bars, b => Assert.Equal(datedisp, b.datedisp.Length));

                // A second load asks from the last bar on and keeps one row a bar
                Assert.True(ds.requestQtcht("GOLD", dlvm, chttyp));
                var again = ds.dicQtcht[key];
                // The reload may add at most one bar and must not duplicate the bar it restarts
                // from.
                Assert.InRange(again.Count, bars.Count, bars.Count + 1);
                Assert.Equal(again.Count, again.Select(b => b.ddate + b.dtime).Distinct().Count());

                // The stored min and max dates are the trade dates of the first and last bars.
                Assert.True(ds.requestChartMinMaxDate("GOLD", dlvm, chttyp));
                Assert.Equal(bars.First().tdate, ds.dicChartDate[key].min_date);
                Assert.Equal(bars.Last().tdate, ds.dicChartDate[key].max_date);
            }
        }

        [Fact]
        public void HeadlinesAndTheirBodies()
        {
            using (var srv = Connect())
            {
                var ds = Program.dataStorage;
                // Stores under the key "news" the headlines matched by hlitem16='1', all three of
                // them for 1001.
                Assert.True(ds.requestLthd("news", "hlitem16='1'", "", "5", "N"));
                var heads = ds.dicLtrlHeader["news"];
                Assert.Equal(3, heads.Count);
                Assert.All(heads, h => Assert.Equal("1001", h.refcd));

                string refcd = heads[0].refcd, ddate = heads[0].ddate;
                // refcd and ddate are passed by ref; with E the body of that very article is
                // stored under refcd + ddate.
                Assert.True(ds.requestLtct(ref refcd, ref ddate, "hlitem16='1'", "N", "E", ""));
                Assert.StartsWith("本日の国内貴金属市場", ds.dicLtrlBody[refcd + ddate]);

                // P: the previous (older) article of the same filter
                Assert.True(ds.requestLtct(ref refcd, ref ddate, "hlitem16='1'", "N", "P", ""));
                Assert.Equal(heads[1].ddate, ddate);
                Assert.True(ds.dicLtrlBody.ContainsKey(refcd + heads[1].ddate));
            }
        }

        [Fact]
        public void ServerWorkspacesAreSavedListedAndDeleted()
        {
            using (var srv = Connect())
            {
                var ds = Program.dataStorage;
                var wsi = new mdiParent.WORK_SPACE_INFO { wsname = "商品", wsno = 1, openform = 2 };
                // A seqno of "-1" uploads a new entry.
                Assert.True(ds.UploadWorkspace("-1", "商品", wsi));
                Assert.True(ds.DownloadWorkspace());
                var ws = Assert.Single(ds.serverWorkspace);
                Assert.Equal("商品", ws.wsname);
                // ws.data holds the WORK_SPACE_INFO as JSON and is read back with
                // DataContractJsonSerializer.
                using (var mem = new MemoryStream(Encoding.UTF8.GetBytes(ws.data)))
                {
                    // as MenuCtrl reads it
                    var back = (mdiParent.WORK_SPACE_INFO)new DataContractJsonSerializer(typeof(mdiParent.WORK_SPACE_INFO)).ReadObject(mem);
                    Assert.Equal(2, back.openform);
                }

                // Overwrite keeps one entry
                Assert.True(ds.UploadWorkspace(ws.seqno, "商品2", wsi));
                Assert.True(ds.DownloadWorkspace());
                Assert.Equal("商品2", Assert.Single(ds.serverWorkspace).wsname);

                // Deleting by seqno leaves the server list empty.
                Assert.True(ds.DeleteServerWorkspace(ws.seqno));
                Assert.True(ds.DownloadWorkspace());
                Assert.Empty(ds.serverWorkspace);
            }
        }
    }
}
