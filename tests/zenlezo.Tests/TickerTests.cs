/*
 * Opens the ticker window from the main menu and drives it with real-time tick events raised
 * through Program.mctrl and with its settings dialogs. A tick is made by editing the cached quote
 * in Program.dataStorage.dicQuote in place and passing that object to RaiseMsgEventRealTick.
 * Results are read from the ItemLabel controls of the pnlBrand and pnlNews panels. Months are
 * named by their position among the open delivery months on the current trade date, as the ticker
 * settings store them. The tests cover the alert colour, the scroll button's cycle, saving to and
 * restoring from the server's tickerset.tsv, and the month rollover.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using zenlezo;
using static zenlezo.Tests.WindowScenario;

namespace zenlezo.Tests
{
    /// <summary>
    /// The ticker (menu "ticker"): TickerForm with its settings dialogs, against the stand-in
    /// server (stubs/server/data/master/tickerset.tsv: GOLD 1st month, GOLD 6th month with an
    /// upper alert at 16,000, USDJPY; news on).
    /// </summary>
    public class TickerTests
    {
        /// <summary>Opens the ticker from the menu and waits for the band and the headlines.</summary>
        private static TickerForm Open(mdiParent main)
        {
            // The ticker form is then taken from the static MenuCtrl._tickerForm.
            Menu(main, "ticker");
            var ticker = MenuCtrl._tickerForm;
            // Both panels must have labels before a test reads them.
            Assert.True(Ui.Pump(() => Labels(ticker, "pnlBrand").Count > 0 && Labels(ticker, "pnlNews").Count > 0), "band and headlines filled");
            return ticker;
        }

        private static List<ItemLabel> Labels(Form ticker, string panel)
        {
            return Ui.Find<Panel>(ticker, panel).Controls.OfType<ItemLabel>().ToList();
        }

        private static string Month(string refcd, int n)
        {
            var ms = Program.masterStorage;
            // n is 1-based: Month("GOLD", 1) is the front month and index 0 of the open months.
            return ms.OpenDlvm(refcd, ms.GetTradeDate(refcd))[n - 1].dlvm;
        }

        private static DataStorage.QUOTE_DATA Tick(string refcd, string dlvm, long close, string qflag = "")
        {
            // Takes the first cached quote of that month and edits it in place. close and sett
            // both become the price, and dtime 093000 is what shows as (09:30:00). qflag "" is a
            // normal tick, "M" a month change.
            var last = Program.dataStorage.dicQuote[refcd].First(q => q.dlvm == dlvm);
            last.close = close;
            last.sett = close;
            last.qflag = qflag;
            last.dtime = "093000";
            return last;
        }

        /// <summary>
        /// The 6th month has an upper alert at 16,000: 15999 stays normal, and 16000 already counts
        /// as past it.
        /// </summary>
        [Theory]
        [InlineData(15999, false)]
        [InlineData(16000, true)]
        public void BandShowsLiveTicksInTheAlertColourOncePastTheAlert(long close, bool alert)
        {
            Run((srv, main, ui) =>
            {
                var ticker = Open(main);
                var far = Month("GOLD", 6);
                var farName = "金標準先物(" + Commons.DlvmFormatYYMM("{0}/{1}", far) + ")";
                // The GOLD quotes must be cached before Tick reads them, or dicQuote throws
                // KeyNotFoundException.
                Assert.True(Ui.Pump(() => Program.dataStorage.dicQuote.ContainsKey("GOLD")));

                // a tick of the 6th month, as the data server sends it
                Program.mctrl.RaiseMsgEventRealTick(null, new MainCtrl.MsgEventRealTickArgs(Tick("GOLD", far, close)));
                // N0 adds group separators to the price, e.g. 16000 gives "16,000" in a culture
                // with a comma separator.
                var text = farName + " " + close.ToString("N0");
                Assert.True(Ui.Pump(() => Labels(ticker, "pnlBrand").Any(l => l.Text.StartsWith(text) && l.Text.EndsWith("(09:30:00)"))),
                    string.Join(" / ", Labels(ticker, "pnlBrand").Select(l => l.Text)));
                // Every 6th-month label, however many there are, must share one colour.
                var colours = Labels(ticker, "pnlBrand").Where(l => l.Text.StartsWith(farName)).Select(l => l.ForeColor).Distinct().ToList();
                // The USDJPY label (米ドル/円) has no alert, so its colour serves as the normal one.
                var normal = Labels(ticker, "pnlBrand").First(l => l.Text.StartsWith("米ドル/円")).ForeColor;
                Assert.Single(colours);
                Assert.Equal(alert, colours[0] != normal);

                // the 1st month has no alert and keeps the normal colour at the same price
                var front = Month("GOLD", 1);
                // The same price on the front month must not take the alert colour, because that
                // row has no alert.
                Program.mctrl.RaiseMsgEventRealTick(null, new MainCtrl.MsgEventRealTickArgs(Tick("GOLD", front, close)));
                var frontText = "金標準先物(" + Commons.DlvmFormatYYMM("{0}/{1}", front) + ") " + close.ToString("N0");
                Assert.True(Ui.Pump(() => Labels(ticker, "pnlBrand").Any(l => l.Text.StartsWith(frontText))));
                Assert.All(Labels(ticker, "pnlBrand").Where(l => l.Text.StartsWith(frontText)), l => Assert.Equal(normal, l.ForeColor));
                ticker.Close();
            });
        }

        [Fact]
        public void ScrollButtonCyclesSpeedsAndDirections()
        {
            Run((srv, main, ui) =>
            {
                var ticker = Open(main);
                var texts = new List<string>();
                var moves = new List<int>();
                for (int i = 0; i < 5; i++)
                {
                    Ui.Click(ticker, "btnBrand");
                    texts.Add(Ui.Find<Button>(ticker, "btnBrand").Text);
                    // The label nearest x = 300 is followed; its Left before and after half a
                    // second gives the direction.
                    var label = Labels(ticker, "pnlBrand").OrderBy(l => Math.Abs(l.Left - 300)).First();
                    int left = label.Left;
                    // The predicate is always false, so this only runs the message loop for 0.5
                    // seconds and lets the band move.
                    Ui.Pump(() => false, 0.5);
                    moves.Add(Math.Sign(label.Left - left));
                }
                // Five clicks cycle <<, >, >>, || and back to <. The moves are left, right, right,
                // none and left, so the button starts at < and the cycle is five states long.
                Assert.Equal(new[] { "<<", ">", ">>", "||", "<" }, texts);
                Assert.Equal(new[] { -1, 1, 1, 0, -1 }, moves);
                ticker.Close();
            });
        }

        [Fact]
        public void SettingsAreSavedToTheServerAndRestoredAtTheNextOpen()
        {
            Run((srv, main, ui) =>
            {
                var ticker = Open(main);
                ui.On<TickerSettingForm>(f =>
                {
                    var grid = Ui.Find<DataGridView>(f, "dgvBrand");
                    // delete the 1st row (GOLD 1st month)
                    grid.CurrentCell = grid[0, 0];
                    ui.Answer(DialogResult.Yes);
                    Ui.Click(f, "btnDelete");
                    // the USDJPY row (now 2nd) moves up, and gets a lower alert of 150.50
                    grid.CurrentCell = grid[0, 1];
                    // Row 1 is USDJPY; moving it up gives USDJPY, GOLD 6th month.
                    Ui.Click(f, "btnUp");
                    // 150.5 is saved as alertValue 15050, a hundredth-unit integer, and the Lower
                    // type as alertType 2.
                    Ui.Find<TextBox>(f, "txtPrice").Text = "150.5";
                    Ui.Find<ComboBox>(f, "cmbAlert").SelectedValue = TickerAlertTypes.Lower;
                    // add PLAT 2nd month through the brand picker
                    ui.On<TickerBrandForm>(b =>
                    {
                        Ui.Find<ListBox>(b, "lstBrand").SelectedValue = "PLAT";
                        // Index 1 of the months list is the 2nd month, saved as dlvmNum 2.
                        Ui.Find<ListBox>(b, "lstDlvm").SelectedIndex = 1;
                        Ui.Click(b, "btnOk");
                    });
                    Ui.Click(f, "btnAdd");
                    // headlines: market
                    Ui.Find<RadioButton>(f, "optMarket").Checked = true;
                    // "No" to the confirmation keeps the dialog open
                    var closed = false;
                    // The handler detects a close: after "No" the dialog must stay open, and "Yes"
                    // then saves.
                    f.FormClosing += (s, e) => closed = true;
                    ui.Answer(DialogResult.No);
                    Ui.Click(f, "btnOk");
                    Assert.False(closed);
                    ui.Answer(DialogResult.Yes);
                    Ui.Click(f, "btnOk");
                });
                // The first item of the ticker's context menu opens TickerSettingForm.
                ticker.ContextMenuStrip.Items[0].PerformClick();
                Assert.Equal(0, ui.Pending);
                Assert.True(Ui.Pump(() => Labels(ticker, "pnlBrand").Any(l => l.Text.StartsWith("白金標準先物"))));

                // saved to the server in the new order
                var saved = File.ReadAllLines(Path.Combine(srv.DataDir, "master", "tickerset.tsv"));
                Assert.Equal(4, saved.Length);
                Assert.Contains("\"refCd\":\"USDJPY\"", saved[0]);
                Assert.Contains("\"alertValue\":15050", saved[0]);
                Assert.Contains("\"alertType\":2", saved[0]);
                Assert.Contains("\"dlvmNum\":6", saved[1]);
                Assert.Contains("\"refCd\":\"PLAT\"", saved[2]);
                Assert.Contains("\"dlvmNum\":2", saved[2]);
                Assert.Contains("\"newsType\":2", saved[3]);

                // 終了 releases the instruments; the next ticker restores the settings
                ticker.ContextMenuStrip.Items[1].PerformClick();
                Assert.True(ticker.IsDisposed);
                Assert.Empty(Program.commManage.listNeedRequest);
                var again = Open(main);
                List<TickerBrand> rows = null;
                bool market = false;
                ui.On<TickerSettingForm>(f =>
                {
                    // Rows with an empty RefCode are left out, so only the three saved brands are
                    // compared.
                    rows = Ui.Find<DataGridView>(f, "dgvBrand").Rows.Cast<DataGridViewRow>()
                        .Select(r => (TickerBrand)r.DataBoundItem).Where(b => !string.IsNullOrEmpty(b.RefCode)).ToList();
                    market = Ui.Find<RadioButton>(f, "optMarket").Checked;
                    Ui.Click(f, "btnCancel");
                });
                again.ContextMenuStrip.Items[0].PerformClick();
                Assert.Equal(new[] { "USDJPY", "GOLD", "PLAT" }, rows.Select(b => b.RefCode));
                // The saved 15050 reads back as "150.50", and type 2 as 以下.
                Assert.Equal("150.50", rows[0].AlertPrice);
                Assert.Equal("以下", rows[0].AlertTypeName);
                Assert.Equal("白金標準先物 2番限(" + Month("PLAT", 2) + ")", rows[2].DispDetailName);
                Assert.True(market);
                again.Close();
            });
        }

        [Fact]
        public void MonthRolloverRepicksTheMonthByItsNumber()
        {
            Run((srv, main, ui) =>
            {
                var ticker = Open(main);
                var ms = Program.masterStorage;
                var old = Month("GOLD", 1);
                var next = Month("GOLD", 2);
                Assert.True(Ui.Pump(() => Program.dataStorage.dicQuote.ContainsKey("GOLD")));

                // the 1st month expires: the trade date moves past its last trading day
                var last = ms.OpenDlvm("GOLD", ms.GetTradeDate("GOLD"))[0].lasttrade;
                var day = DateTime.ParseExact(last, "yyyyMMdd", null).AddDays(1);
                while (!ms.IsOpenDate("GOLD", day.ToString("yyyyMMdd"))) day = day.AddDays(1);
                ms.UpdateTradeDate("GOLD", day.ToString("yyyyMMdd"));
                Assert.Equal(next, Month("GOLD", 1));

                // the month-change tick ("M") re-picks the 1st month
                Program.mctrl.RaiseMsgEventRealTick(null, new MainCtrl.MsgEventRealTickArgs(Tick("GOLD", old, 10000, "M")));
                var nextName = "金標準先物(" + Commons.DlvmFormatYYMM("{0}/{1}", next) + ")";
                var oldName = "金標準先物(" + Commons.DlvmFormatYYMM("{0}/{1}", old) + ")";
                Assert.True(Ui.Pump(() => Labels(ticker, "pnlBrand").Any(l => l.Text.StartsWith(nextName))),
                    string.Join(" / ", Labels(ticker, "pnlBrand").Select(l => l.Text)));
                Assert.DoesNotContain(Labels(ticker, "pnlBrand"), l => l.Text.StartsWith(oldName));
                ticker.Close();
            });
        }
    }
}
