/*
 * Drives the time-series chart window through its real UI and checks what it shows. OpenChart
 * answers the instrument dialog, clicks the new-chart menu item and detaches the chart from live
 * quote events, so the tests feed ticks themselves. Panel, Candles, Month and History let
 * assertions compare the candle series and axes with the bar lists that DataStorage keeps under
 * keys made of instrument code, six-character month and bar kind. The tests cover the drawn
 * history and date labels, live tick handling, period changes, the scale dialog's input checks and
 * the data list copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Steema.TeeChart;
using Steema.TeeChart.Styles;
using Xunit;
using zenlezo;
using static zenlezo.Tests.WindowScenario;

namespace zenlezo.Tests
{
    /// <summary>
    /// The time-series chart (menu "new_chart"): ChartFrm opened from the main window on a
    /// month of GOLD, with the stand-in server's history.
    /// </summary>
    public class ChartTests
    {
        /// <summary>Menu "new_chart": the instrument dialog picks the first listed month of GOLD (or the one pick names).</summary>
        internal static ChartFrm OpenChart(mdiParent main, Ui ui, Predicate<Master.KeyValue<string, string>> pick = null)
        {
            // The dialog handler is registered before the menu click so it is in place when the
            // dialog opens. Without pick, it takes the first key made of exactly six digits, so
            // keys of any other form are passed over.
            ui.On<StockSelectFrm>(f =>
            {
                var month = Ui.Find<ComboBox>(f, "cbDataTypeGen");
                var items = (List<Master.KeyValue<string, string>>)month.DataSource;
                // FindIndex returns -1 when nothing matches, and setting SelectedIndex to -1
                // leaves the combo with no selection.
                month.SelectedIndex = items.FindIndex(pick ?? (x => x.Key.Length == 6 && x.Key.All(char.IsDigit)));
                Ui.Click(f, "btnOk");
            });
            main.menuCtrl.GetMenuItem("new_chart").PerformClick();
            // When several ChartFrm children are open, the one just created is taken to be the
            // last.
            var chart = main.MdiChildren.OfType<ChartFrm>().Last();
            // 相場の更新はテストが渡す
            Program.mctrl.msgEventChartHandler -= chart.OnMsgEventChart;
            return chart;
        }

        internal static TChart Panel(ChartFrm chart) { return Ui.Find<TChart>(chart, "chartPnl"); }

        internal static Candle Candles(ChartFrm chart) { return (Candle)Panel(chart).Series.WithTitle("candle"); }

        /// <summary>The month of the chart's history as DataStorage keeps it (refcd + month + bar kind).</summary>
        internal static string Month(string kind)
        {
            // The key is four characters of code, six of month, then the kind; for example, kind
            // "D" needs length 11, and Substring(4, 6) returns the month part. Single throws
            // unless exactly one GOLD history of that kind exists.
            return Program.dataStorage.dicQtcht.Keys.Single(k => k.StartsWith("GOLD") && k.EndsWith(kind) && k.Length == 4 + 6 + kind.Length).Substring(4, 6);
        }

        internal static List<DataStorage.CHART_DATA> History(string kind)
        {
            // Builds the key from Month again, so it carries the same one-match requirement.
            return Program.dataStorage.dicQtcht["GOLD" + Month(kind) + kind];
        }

        /// <summary>A tick of an instrument's month as the data server sends it: only the price.</summary>
        internal static DataStorage.QUOTE_DATA Tick(string refcd, string dlvm, string tdate, long price)
        {
            // Only close and sett carry the price; the other price fields, volume and open
            // interest hold VALUE_7F, which EditPrice prints as empty in CommonsTests. The same
            // tdate is used as ddate.
            return new DataStorage.QUOTE_DATA
            {
                refcd = refcd, dlvm = dlvm, qflag = "T", tdate = tdate, ddate = tdate, dtime = "100000", excseq = 1,
                close = price, sett = price, open = Commons.VALUE_7F, high = Commons.VALUE_7F, low = Commons.VALUE_7F,
                volume = Commons.VALUE_7F, openint = Commons.VALUE_7F,
            };
        }

        [Fact]
        public void NewChartShowsTheHistoryWithDateLabelsAndEachScale()
        {
            // Checks every daily bar against the candle series, then the 100-bar view, its month
            // labels and the two price scales.
            Run((main, ui) =>
            {
                var chart = OpenChart(main, ui);
                var bars = History("D");
                var candle = Candles(chart);
                Assert.Equal(bars.Count, candle.Count);
                Assert.Equal(bars.Select(b => b.open), candle.OpenValues.Value);
                Assert.Equal(bars.Select(b => b.high), candle.HighValues.Value);
                Assert.Equal(bars.Select(b => b.low), candle.LowValues.Value);
                Assert.Equal(bars.Select(b => b.close), candle.CloseValues.Value);
                Assert.EndsWith("[日足]", chart.Text);

                // 表示は最新の100本、日付は月が替わる足に「MM月」
                var panel = Panel(chart);
                panel.Draw();
                // Indices of the newest 100 bars. With 250 bars these are 150 to 249, and the
                // first is compared with bar 149 below, so the history must hold more than 100
                // bars.
                var shown = Enumerable.Range(bars.Count - 100, 100).ToList();
                var monthStarts = shown.Where(i => bars[i].datedisp.Substring(4, 2) != bars[i - 1].datedisp.Substring(4, 2)).ToList();
                var bottom = panel.Axes.Bottom;
                // Labels beyond the bottom axis range are dropped, so only labels over visible
                // bars are matched by their bar index.
                var inView = bottom.Labels.Items.Where(x => x.Value >= bottom.Minimum && x.Value <= bottom.Maximum).ToList();
                Assert.Equal(monthStarts.Select(i => (double)i), inView.Select(x => x.Value));
                // A label's value is a bar index, and its text must begin with that bar's month;
                // datedisp 20240305 gives "03月".
                Assert.All(inView, x => Assert.StartsWith(bars[(int)x.Value].datedisp.Substring(4, 2) + "月", x.Text));

                // 画面に合わせる：表示中の足の高安が入る
                var left = panel.Axes.Left;
                // Screen fit only has to enclose the visible bars' lows and highs, not equal them.
                Assert.True(left.Minimum <= shown.Min(i => bars[i].low) && shown.Max(i => bars[i].high) <= left.Maximum);

                // データ全体に合わせる
                chart.SetScale(new List<Master.ScaleParam> { new Master.ScaleParam { scaleCnf = "rbAllData" } });
                Assert.Equal(bars.Min(b => b.low), left.Minimum);
                Assert.Equal(bars.Max(b => b.high), left.Maximum);
            });
        }

        [Fact]
        public void NewChartOfAnInstrumentWithoutMonthsTakesTheServerSpanAndDrawsPrices()
        {
            // For an instrument without months, the history key uses six blanks where the month
            // goes. The first bar must start on the dialog's default start date.
            Run((main, ui) =>
            {
                Menu(main, m => m.menutyp == "Q" && m.refcd == "USDJPY");   // 相場表（比べる値）
                DateTime start = DateTime.MaxValue;
                ui.On<StockSelectFrm>(f =>
                {
                    // Setting the value in code does not raise SelectionChangeCommitted, so the
                    // handler is called directly to refill ListStock before USDJPY is chosen.
                    Ui.Find<ComboBox>(f, "StockType").SelectedValue = "5";
                    Call(f, "StockType_SelectionChangeCommitted", null, EventArgs.Empty);
                    Ui.Find<ListBox>(f, "ListStock").SelectedValue = "USDJPY";
                    // The default start date is read before OK, for comparison with the first bar.
                    start = Ui.Find<DateTimePicker>(f, "dateStart").Value;
                    Ui.Click(f, "btnOk");
                });
                main.menuCtrl.GetMenuItem("new_chart").PerformClick();
                var bars = Program.dataStorage.dicQtcht["USDJPY" + "      " + "D"];
                Assert.Equal(Commons.StrToDateTime(bars[0].ddate), start);
                // 価格は小数2桁の表示単位（相場表の値を 100 で割ったもの）
                double board = Program.dataStorage.dicQuote["USDJPY"][0].close / 100.0;
                // The last close must lie within 5% of the board value; a board value of 150.25
                // gives 142.74 to 157.76.
                Assert.InRange(Candles(main.MdiChildren.OfType<ChartFrm>().Last()).CloseValues.Last, board * 0.95, board * 1.05);
            });
        }

        [Fact]
        public void TicksUpdateTheLastBarAndStartANewOneOnTheNextTradingDay()
        {
            // A same-day tick updates the last bar and the header grid, and a next-day tick
            // appends a bar. A later tick dated on the earlier day must change nothing.
            Run((main, ui) =>
            {
                var chart = OpenChart(main, ui);
                var candle = Candles(chart);
                int count = candle.Count;
                var last = History("D").Last();

                // Pricing the tick 100 above the last high means the new high can only come from
                // the tick.
                long up = (long)last.high + 100;
                chart.OnMsgEventChart(null, new MainCtrl.MsgEventRealTickArgs(Tick("GOLD", Month("D"), last.tdate, up)));
                // The close is polled through Ui.Pump instead of being read at once.
                Assert.True(Ui.Pump(() => candle.CloseValues.Last == up));
                Assert.Equal(count, candle.Count);
                Assert.Equal(up, candle.HighValues.Last);
                Assert.Equal(last.open, candle.OpenValues.Last);
                var grid = Ui.Find<DataGridView>(chart, "dataGridView1");
                // Row 0 of the grid holds labelled values: cell 5 shows the close after 終, and
                // cell 3 shows the high after 高.
                Assert.Equal("終 " + up, grid.Rows[0].Cells[5].Value);
                Assert.Equal("高 " + up, grid.Rows[0].Cells[3].Value);

                // The next calendar day; for example, 20240305 becomes 20240306.
                string next = Commons.StrToDateTime(last.tdate).AddDays(1).ToString("yyyyMMdd");
                chart.OnMsgEventChart(null, new MainCtrl.MsgEventRealTickArgs(Tick("GOLD", Month("D"), next, up - 50)));
                Assert.True(Ui.Pump(() => candle.Count == count + 1));
                Assert.Equal(up - 50, candle.CloseValues.Last);
                // The new bar both opens and closes at this tick's price, 50 below the earlier
                // tick.
                Assert.Equal(up - 50, candle.OpenValues.Last);
                Assert.Equal("終 " + (up - 50), grid.Rows[0].Cells[5].Value);

                // 過去の取引日の相場は足にしない
                chart.OnMsgEventChart(null, new MainCtrl.MsgEventRealTickArgs(Tick("GOLD", Month("D"), last.tdate, up + 500)));
                // The condition never holds, so the call only waits out its limit before the
                // checks that nothing changed.
                Ui.Pump(() => false, 1);
                Assert.Equal(count + 1, candle.Count);
                Assert.Equal(up - 50, candle.CloseValues.Last);
            });
        }

        [Fact]
        public void PeriodChangeLoadsWeeklyBars()
        {
            Run((main, ui) =>
            {
                var chart = OpenChart(main, ui);
                var dist = Ui.Find<ComboBox>(chart, "cbChartDist");
                dist.SelectedValue = "W";
                // The commit handler is invoked directly because setting SelectedValue does not
                // raise it; the title and candle count are then polled until the weekly history is
                // in.
                Call(chart, "CbChartDist_SelectionChangeCommitted", dist, EventArgs.Empty);
                Assert.True(Ui.Pump(() => chart.Text.EndsWith("[週足]")));
                var weeks = History("W");
                var candle = Candles(chart);
                Assert.True(Ui.Pump(() => candle.Count == weeks.Count));
                Assert.Equal(weeks.Select(b => b.close), candle.CloseValues.Value);
                Assert.Equal("W", dist.SelectedValue);
            });
        }

        [Fact]
        public void MonthBarsShowTheYearLabelsOnlyAndNoRowNumbers()
        {
            Run((main, ui) =>
            {
                // Picks the month keyed DLVM_TUNAGI, switches to monthly bars and shows 10 at a
                // time. The bottom axis should then draw a year label only when the 10 bars
                // include a January.
                var chart = OpenChart(main, ui, x => x.Key == Commons.DLVM_TUNAGI);
                var dist = Ui.Find<ComboBox>(chart, "cbChartDist");
                dist.SelectedValue = "M";
                Call(chart, "CbChartDist_SelectionChangeCommitted", dist, EventArgs.Empty);
                Assert.True(Ui.Pump(() => chart.Text.EndsWith("[月足]")));
                // Single requires exactly one monthly GOLD history.
                var months = Program.dataStorage.dicQtcht.Single(k => k.Key.StartsWith("GOLD") && k.Key.EndsWith("M")).Value;
                // The test also waits for the private setFlg to clear before changing the display
                // count.
                Assert.True(Ui.Pump(() => Candles(chart).Count == months.Count && !Field<bool>(chart, "setFlg")));
                // 本数 10 を一覧から選ぶ
                var count = Ui.Find<ComboBox>(chart, "cbDispCount");
                // The DropDown handler runs before the item is selected, the same order a user
                // would follow.
                Call(chart, "CbDispCount_DropDown", count, EventArgs.Empty);
                count.SelectedItem = "10";
                Call(chart, "CbDispCount_SelectionChangeCommitted", count, EventArgs.Empty);

                var panel = Panel(chart);
                var drawn = new List<string>();
                panel.Axes.Bottom.GetAxisDrawLabel += (s, e) => drawn.Add(e.Text);
                // 2月から11月の10本（年の替わり目なし）には何も出ず、1月からの10本には年が出る
                int feb = Enumerable.Range(1, months.Count - 10).Last(i => months[i].datedisp.Substring(4, 2) == "02");
                foreach (int first in new[] { feb, feb - 1 })
                {
                    // ScrollEventArgs takes the old value before the new one, so this scrolls from
                    // first+1 to first.
                    Call(chart, "HScrollBar1_Scroll", null, new ScrollEventArgs(ScrollEventType.ThumbPosition, first + 1, first));
                    drawn.Clear();
                    panel.Draw();
                    // From feb, no label is drawn; from feb-1 the window starts in January, and
                    // exactly one label appears, that bar's year followed by 年.
                    Assert.Equal(first == feb ? new string[0] : new[] { months[first].datedisp.Substring(0, 4) + "年" }, drawn);
                }
            });
        }

        [Theory]
        [InlineData("9000", "10000", false, "", "範囲チェック")]
        [InlineData("", "9000", false, "", "必須チェック")]
        [InlineData("11000", "9000", true, "3000", "範囲チェック")]
        [InlineData("11000", "9000", true, "500", null)]
        public void ScaleDialogChecksTheUserRange(string max, string min, bool scale, string step, string error)
        {
            Run((main, ui) =>
            {
                var chart = OpenChart(main, ui);
                string shown = null;
                ui.On<ScaleSubFrm>(f =>
                {
                    Ui.Find<RadioButton>(f, "rbUserCnf").Checked = true;
                    Ui.Find<TextBox>(f, "txtMax").Text = max;
                    Ui.Find<TextBox>(f, "txtMin").Text = min;
                    Ui.Find<CheckBox>(f, "cbScale").Checked = scale;
                    Ui.Find<TextBox>(f, "txtScale").Text = step;
                    Ui.Click(f, "btnOk");
                });
                if (error != null)
                {
                    // On error, the message form's title is captured and the form is closed with
                    // OK, and the scale dialog is then cancelled.
                    ui.On<Form>(f => { shown = f.Text; f.DialogResult = DialogResult.OK; });
                    ui.On<ScaleSubFrm>(f => f.DialogResult = DialogResult.Cancel);
                }
                var left = Panel(chart).Axes.Left;
                double oldMax = left.Maximum;
                Ui.Click(chart, "btnScale");
                if (error != null)
                {
                    Assert.Equal(error, shown);
                    // Refused input must leave the left axis maximum as it was.
                    Assert.Equal(oldMax, left.Maximum);
                }
                else
                {
                    // Accepted input sets the left axis bounds and increment exactly as typed.
                    Assert.Equal(11000, left.Maximum);
                    Assert.Equal(9000, left.Minimum);
                    Assert.Equal(500, left.Increment);
                }
            });
        }

        [Fact]
        public void ScaleDialogCancelKeepsTheChartFittingItsPrices()
        {
            Run((main, ui) =>
            {
                // After a cancelled scale dialog the axis still follows the visible bars.
                // Reopening the dialog must show the default choice and accept OK without raising
                // any other form.
                var chart = OpenChart(main, ui);
                ui.On<ScaleSubFrm>(f => Ui.Click(f, "btnCancel"));
                Ui.Click(chart, "btnScale");

                // スクロールした先の足の高安に合わせる
                var bars = History("D");
                var bar = Ui.Find<HScrollBar>(chart, "hScrollBar1");
                // The new value is 0, so the view starts at the first bar and spans AsiCount bars,
                // which Take selects from the history.
                Call(chart, "HScrollBar1_Scroll", bar, new ScrollEventArgs(ScrollEventType.ThumbPosition, bar.Value, 0));
                var shown = bars.Take(Field<Chartinf>(chart, "frmInf").AsiCount).ToList();
                var left = Panel(chart).Axes.Left;
                Assert.True(left.Visible);
                Assert.True(left.Minimum <= shown.Min(b => b.low) && shown.Max(b => b.high) <= left.Maximum);

                // 開き直すと既定値（画面に合わせる）のまま OK できる
                ui.On<ScaleSubFrm>(f =>
                {
                    Assert.True(Ui.Find<RadioButton>(f, "rbScreenDisp").Checked);
                    Ui.Click(f, "btnOk");
                    // If OK leaves the dialog open, it is cancelled so the click returns;
                    // Unexpected then shows whether any unhandled form appeared.
                    if (f.Visible) f.DialogResult = DialogResult.Cancel;
                });
                Ui.Click(chart, "btnScale");
                Assert.Empty(ui.Unexpected);
            });
        }

        [Fact]
        public void DataListShowsTheBarsAndCopiesThem()
        {
            Run((main, ui) =>
            {
                var chart = OpenChart(main, ui);
                var bars = History("D");
                string copied = null;
                ui.On<DataListSubFrm>(f =>
                {
                    var grid = Ui.Find<DataGridView>(f, "dgvDataList");
                    Assert.Equal(bars.Count, grid.Rows.Count);
                    // The last grid row holds the last bar, and its 終値 cell must equal that bar's
                    // close.
                    Assert.Equal(bars.Last().close, Convert.ToDouble(grid.Rows[grid.Rows.Count - 1].Cells["終値"].Value));
                    Ui.Click(f, "btnCopy");
                    copied = Clipboard.GetText();
                    Ui.Click(f, "btnClose");
                });
                Ui.Click(chart, "btnDataList");
                var lines = copied.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                // The first copied line must start with the same word as the chart title.
                Assert.Equal(chart.Text.Split(' ')[0], lines[0].Split(' ')[0]);
                Assert.StartsWith("日付,始値,高値,安値,終値,出来高,移動平均 短期", lines[1]);
                // The count is one line per bar plus the title and header lines; empty lines are
                // dropped by the split.
                Assert.Equal(bars.Count + 2, lines.Length);
            });
        }
    }
}
