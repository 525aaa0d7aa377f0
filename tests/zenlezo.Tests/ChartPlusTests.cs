/*
 * Tests for the chart add-ons that run against prepared market data, the first group on hand-made
 * bars and the rest on live chart windows. The calculation tests build fixed bars, feed them to a
 * calculator object and compare what it writes into its series with hand-worked values. The window
 * tests start the application through Run and register the answers for each dialog through ui.On
 * before the click that opens it. They then check the drawn series, axes, tools or saved files.
 * Lines, ValueAt and Hist read series and history back for these checks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Steema.TeeChart;
using Steema.TeeChart.Drawing;
using Steema.TeeChart.Styles;
using Steema.TeeChart.Tools;
using Xunit;
using zenlezo;
using static zenlezo.Tests.WindowScenario;

namespace zenlezo.Tests
{
    /// <summary>
    /// Chart-plus overlays and indicators, non-time-series and spread charts, chart
    /// alerts, trend lines, comments and the commentary window, on GOLD (and PLAT) of the
    /// stand-in server.
    /// </summary>
    public class ChartPlusTests
    {
        /// <summary>The series of a chart-plus or indicator, in line order (series title = control name, Tag = line).</summary>
        private static List<Series> Lines(ChartFrm chart, string rbName)
        {
            // Keeps only the series whose Title is the control name and whose Tag is a
            // Master.RGBNo, sorted by that tag, so index 0 is the first line of the add-on; a name
            // with no series gives an empty list.
            return ChartTests.Panel(chart).Series.Where(s => s.Title == rbName && s.Tag is Master.RGBNo).OrderBy(s => (int)s.Tag).ToList();
        }

        private static double? ValueAt(Series s, int x)
        {
            // Looks up the point by its X value rather than by position, so a line that starts
            // late, such as a 3-period average with no points for x 0 and 1, still maps x to the
            // right bar.
            int i = s.XValues.IndexOf(x);
            // No point at that X gives null, which the tests read as the line being blank at that
            // bar.
            return i < 0 ? (double?)null : s.YValues[i];
        }

        /// <summary>The daily bars held for an instrument (refcd + month + "D").</summary>
        private static List<DataStorage.CHART_DATA> Hist(string refcd)
        {
            // The key must be the code plus exactly seven more characters and end in "D", so the
            // six characters between them are taken as the month. Single throws unless exactly one
            // such daily series is held.
            return Program.dataStorage.dicQtcht.Single(k => k.Key.Length == refcd.Length + 7 && k.Key.StartsWith(refcd) && k.Key.EndsWith("D")).Value;
        }

        #region calculations on known bars
        /// <summary>Closes 10 11 12 11 13 14 13 15; high = close + 1, low = close - 1; volumes below.</summary>
        private static List<DataStorage.CHART_DATA> KnownBars()
        {
            // Small integer closes keep the expected values in IndicatorValuesOnKnownBars
            // checkable by hand.
            double[] c = { 10, 11, 12, 11, 13, 14, 13, 15 };
            // Volumes feed OBV and VR; each bar's open interest is 1000 plus its index, which the
            // rbVolUp case reads on its second line.
            long[] v = { 100, 200, 150, 120, 300, 250, 100, 400 };
            // Each open is the previous close, so bars after the first open at the earlier close;
            // the date text is "202601" with 10 to 17 appended, one per bar.
            return c.Select((x, i) => new DataStorage.CHART_DATA
            {
                datedisp = "202601" + (i + 10), open = i == 0 ? x : c[i - 1], high = x + 1, low = x - 1, close = x, volume = v[i], openint = 1000 + i,
            }).ToList();
        }

        /// <summary>
        /// Each case gives the parameter text, the zero-based line to read and the eight expected
        /// values, with an empty entry where no point is expected. Worked examples on closes 10 11
        /// 12: SMA 3 gives (10+11+12)/3 = 11 at bar 2. EMA 3 uses 2/(3+1) = 0.5 from the first
        /// close, so 10, 10.5, 11.25. OBV adds 200 on the rise to 11, adds 150 on the rise to 12,
        /// then subtracts 120 on the fall, giving 230. The envelope's upper line is 11 × 1.10 =
        /// 12.1.
        /// </summary>
        [Theory]
        [InlineData("rbSMA", "3", 0, ",,11,11.3333,12,12.6667,13.3333,14")]
        [InlineData("rbEMA", "3", 0, "10,10.5,11.25,11.125,12.0625,13.0313,13.0156,14.0078")]
        [InlineData("rbHL", "3", 1, ",,10,10.3333,11,11.6667,12.3333,13")]
        [InlineData("rbEnv", "3,10", 1, ",,12.1,12.4667,13.2,13.9333,14.6667,15.4")]
        [InlineData("rbIchi", "3,5,2,6,2", 0, ",,11,11.5,12,12.5,13.5,14")]
        [InlineData("rbIchi", "3,5,2,6,2", 4, "11,12,11,13,14,13,15,")]
        [InlineData("rbPara", "0.02,0.2", 0, ",9,9,9.24,9.4656,9.8284,10.3455,10.811")]
        [InlineData("rbRSIUp", "3", 0, ",,,66.6667,75,75,75,75")]
        [InlineData("rbSTKDUp", "3,2", 0, ",,75,33.3333,75,80,33.3333,75")]
        [InlineData("rbMADUp", "3", 0, ",,9.0909,-2.9412,8.3333,10.5263,-2.5,7.1429")]
        [InlineData("rbRCIUp", "3", 0, ",,100,12.5,50,100,12.5,50")]
        [InlineData("rbVRUp", "3", 0, ",,,291.6667,375,458.3333,550,650")]
        [InlineData("rbOBVUp", "", 0, "0,200,350,230,530,780,680,1080")]
        [InlineData("rbVolUp", "", 1, "1000,1001,1002,1003,1004,1005,1006,1007")]
        public void IndicatorValuesOnKnownBars(string kind, string txts, int line, string expected)
        {
            // Padding with four commas makes Split give at least five entries, so t[0] to t[4]
            // always exist; "3" becomes "3", "", "", "", "".
            var t = (txts + ",,,,").Split(',');
            ChartCalc calc;
            if (kind.EndsWith("Up"))
            {
                // Kinds ending in "Up" are lower-panel indicators and take three parameter fields;
                // the rest are overlays and take five.
                var p = new Master.IndicatorParam(true, kind, t[0], t[1], t[2]);
                calc = kind == "rbRCIUp" ? new RCI(p) : kind == "rbVRUp" ? new VR(p) : kind == "rbOBVUp" ? new OBV()
                     : kind == "rbVolUp" ? (ChartCalc)new Dekidaka() : new Oscillator(p);
            }
            else
            {
                var p = new Master.ChartPlusParam(kind, t[0], t[1], t[2], t[3], t[4]);
                calc = kind == "rbIchi" ? new Itimoku(p) : kind == "rbPara" ? (ChartCalc)new Parabolic(p) : new MovingAverage(p);
            }
            // The calculator writes into the series already in its lines list, so the test adds
            // one series per line up to the one it reads; Parabolic gets point series, the others
            // fast lines.
            for (int k = 0; k <= line; k++) calc.lines.Add(kind == "rbPara" ? (Series)new Points() : new FastLine());
            calc.Calc(KnownBars());
            // Reads bars 0 to 7 by X value, so a missing point shows up as null rather than
            // shifting later values.
            var got = Enumerable.Range(0, 8).Select(x => ValueAt(calc.lines[line], x)).ToList();
            var want = expected.Split(',').Select(x => x == "" ? (double?)null : double.Parse(x)).ToList();
            // First checks that blanks fall on the same bars, then compares the present values
            // rounded to three decimals, the precision of the expected strings.
            Assert.Equal(want.Select(x => x.HasValue), got.Select(x => x.HasValue));
            for (int i = 0; i < 8; i++) if (want[i].HasValue) Assert.Equal(want[i].Value, got[i].Value, 3);
        }

        [Fact]
        public void ParabolicTurnsWhenThePriceCrossesTheStop()
        {
            // 上昇中に安値が停止値を割った足で下降に転じ、停止値はそれまでの最高値。次の足は直前２本の高値より下がらない
            var bars = KnownBars();
            // Lows rise steadily to 14 and then drop to 8 and 7, below the stop, to force a turn
            // at bar 6.
            double[] lows = { 9, 10, 11, 12, 13, 14, 8, 7 };
            // Each bar is copied out, changed and stored back, which works whether CHART_DATA is a
            // struct or a class. Raising the high to at least low + 2 keeps each bar's high above
            // its low. Worked highs: 11 12 13 14 15 16 14 16.
            for (int i = 0; i < bars.Count; i++) { var b = bars[i]; b.low = lows[i]; b.high = Math.Max(b.high, lows[i] + 2); bars[i] = b; }
            var calc = new Parabolic(new Master.ChartPlusParam("rbPara", "0.02", "0.2", "", "", ""));
            calc.lines.Add(new Points());
            calc.lines.Add(new Points());
            calc.Calc(bars);
            Assert.Null(ValueAt(calc.lines[0], 6));
            // After the turn the falling stop starts at the highest high before it, max(11..16) =
            // 16.
            Assert.Equal(bars.Take(6).Max(b => b.high), ValueAt(calc.lines[1], 6));
            // At bar 7 the stop stays at 16, which is also bar 7's own high.
            Assert.Equal(16, ValueAt(calc.lines[1], 7));
            Assert.Null(ValueAt(calc.lines[0], 7));
        }

        /// <summary>Closes 100 103 106 104 101 98 102 107 105.</summary>
        private static List<DataStorage.CHART_DATA> KnownCloses()
        {
            // A rise, a three-bar fall to 98 and a recovery to 107, enough to make
            // three-line-break bars reverse twice.
            double[] c = { 100, 103, 106, 104, 101, 98, 102, 107, 105 };
            // Open, high, low and close are all equal, so only the close matters to the line-break
            // count.
            return c.Select((x, i) => new DataStorage.CHART_DATA { datedisp = "202602" + (i + 10), open = x, high = x, low = x, close = x }).ToList();
        }

        [Fact]
        public void ShinneBarsOnKnownCloses()
        {
            // 新値足 3本：上げ2本、3本の安値割れで下げ、3本の高値抜けで上げ
            // （P&F・練行足・カギ足の計算は TeeChart の代わり（stubs/TeeChart）のもの）
            var shinne = new ShinneSet(KnownCloses(), 3);
            // Each bar is written as open>close, so the two up bars, the down bar from 103 to 98
            // and the up bar from 103 to 107 can be compared as text.
            Assert.Equal(new[] { "100>103", "103>106", "103>98", "103>107" }, shinne.bars.Select(b => b.open + ">" + b.close));
            // The third line-break bar carries the day of the sixth close (index 5, the 98), its
            // datedisp ending in 15.
            Assert.Equal(new DateTime(2026, 2, 15), shinne.ShinneList[2]);
        }
        #endregion

        #region chart-plus and indicator dialogs, live ticks, workspace
        [Fact]
        public void ChartPlusAndIndicatorDialogsSetTheLinesAndRefuseBadPeriods()
        {
            // The dialog handlers are registered before the click, in the order the dialogs and
            // the refusal box are expected to appear.
            Run((main, ui) =>
            {
                var chart = ChartTests.OpenChart(main, ui);
                var closes = ChartTests.History("D").Select(b => b.close).ToList();
                // Filled with the title of the refusal message box so the test can check that the
                // zero period was rejected.
                string refused = null;
                // 期間0は受け付けない
                ui.On<ChartPlusSubFrm>(f =>
                {
                    Ui.Find<ComboBox>(f, "cbKind").SelectedValue = "rbEMA";
                    Ui.Find<TextBox>(f, "txt1").Text = "0";
                    Ui.Click(f, "btnOk");
                });
                // Any form here is taken to be the refusal box; closing it with OK lets the same
                // dialog come back for the second answer.
                ui.On<Form>(f => { refused = f.Text; f.DialogResult = DialogResult.OK; });
                ui.On<ChartPlusSubFrm>(f =>
                {
                    Ui.Find<TextBox>(f, "txt1").Text = "5";
                    Ui.Find<TextBox>(f, "txt2").Text = "20";
                    Ui.Find<TextBox>(f, "txt3").Text = "60";
                    Ui.Click(f, "btnOk");
                });
                Ui.Click(chart, "btnChartPlus");
                // A refused entry must leave no overlay behind, so the default SMA lines are
                // checked to be gone after EMA is chosen.
                Assert.Equal("入力エラー", refused);
                Assert.Empty(Lines(chart, "rbSMA"));
                var ema = Lines(chart, "rbEMA");
                Assert.Equal(3, ema.Count);
                // Recomputes the 20-period EMA by hand, seeded with the first close and using
                // factor 2/(20+1), to match ema[1], the line for txt2.
                double e = closes[0];
                foreach (double c in closes) e += 2.0 / 21 * (c - e);
                Assert.Equal(e, ema[1].YValues.Last, 6);

                // 下段を入れただけでも、一覧の先頭（RSI）の初期値の期間で表示する
                ui.On<IndicatorSubFrm>(f => { Ui.Find<CheckBox>(f, "chkDn").Checked = true; Ui.Click(f, "btnOk"); });
                Ui.Click(chart, "btnIndicator");
                // With only the lower box ticked, a single RSI line appears with the list's first
                // entry's default period.
                Assert.Single(Lines(chart, "rbRSIDn"));

                // 上段 MACD、下段 出来高・取組高
                ui.On<IndicatorSubFrm>(f =>
                {
                    Ui.Find<ComboBox>(f, "cbKindUp").SelectedValue = "rbMACDUp";
                    Ui.Find<TextBox>(f, "txtUp1").Text = "12";
                    Ui.Find<TextBox>(f, "txtUp2").Text = "26";
                    Ui.Find<TextBox>(f, "txtUp3").Text = "9";
                    Ui.Find<CheckBox>(f, "chkDn").Checked = true;
                    Ui.Find<ComboBox>(f, "cbKindDn").SelectedValue = "rbVolDn";
                    Ui.Click(f, "btnOk");
                });
                Ui.Click(chart, "btnIndicator");
                var panel = ChartTests.Panel(chart);
                // Three custom axes are expected: one for the upper MACD and two for the lower
                // volume and open-interest pair.
                Assert.Equal(new[] { "rbMACDUp", "rbVolDn", "rbVolDn" }, panel.Axes.Custom.Select(a => a.Title.Text));
                Assert.Equal(2, Lines(chart, "rbMACDUp").Count);
                // The first line of the volume indicator must match the daily volumes exactly, bar
                // for bar.
                Assert.Equal(ChartTests.History("D").Select(b => (double)b.volume), Lines(chart, "rbVolDn")[0].YValues.Value);
                // Choosing MACD for the upper panel replaces the earlier upper RSI.
                Assert.Empty(Lines(chart, "rbRSIUp"));
            });
        }

        [Fact]
        public void MovingAverageRsiAndRciFollowLiveTicks()
        {
            Run((main, ui) =>
            {
                var chart = ChartTests.OpenChart(main, ui);
                // RSI 14 on top and RCI 9 below; the RCI's second period of 26 is set but not
                // checked here.
                chart.SetIndicatorParam(new Master.IndicatorParam(true, "rbRSIUp", "14", "", ""), new Master.IndicatorParam(true, "rbRCIDn", "9", "26", ""));
                var candle = ChartTests.Candles(chart);
                var last = ChartTests.History("D").Last();
                double up = last.close + 300;
                // A tick on the last bar's own trading day moves that bar's close by 300 instead
                // of adding a bar.
                chart.OnMsgEventChart(null, new MainCtrl.MsgEventRealTickArgs(ChartTests.Tick("GOLD", ChartTests.Month("D"), last.tdate, (long)up)));
                // Tick handling is asynchronous, so Pump processes messages until the candle shows
                // the new close.
                Assert.True(Ui.Pump(() => candle.CloseValues.Last == up));
                // Draws the panel before reading the lines so they match the updated candle.
                ChartTests.Panel(chart).Draw();
                var closes = candle.CloseValues.Value.ToList();
                int n = closes.Count;
                // The overlay already on a newly opened chart is read as a 5-bar SMA, so its last
                // value must be the mean of the last five closes.
                Assert.Equal(closes.Skip(n - 5).Average(), Lines(chart, "rbSMA")[0].YValues.Last, 6);
                // Compares against the static Rsi and Rci helpers on the same closes, so the live
                // lines and the batch calculation must agree at the last bar.
                Assert.Equal(ChartCalc.Rsi(closes, 14)[n - 1].Value, Lines(chart, "rbRSIUp")[0].YValues.Last, 6);
                Assert.Equal(ChartCalc.Rci(closes, 9)[n - 1].Value, Lines(chart, "rbRCIDn")[0].YValues.Last, 6);

                // 翌取引日の足が増えると線も１点増える
                string next = Commons.StrToDateTime(last.tdate).AddDays(1).ToString("yyyyMMdd");
                // A tick dated the next calendar day must open a new bar, so the candle count
                // grows by one.
                chart.OnMsgEventChart(null, new MainCtrl.MsgEventRealTickArgs(ChartTests.Tick("GOLD", ChartTests.Month("D"), next, (long)up - 100)));
                Assert.True(Ui.Pump(() => candle.Count == n + 1));
                ChartTests.Panel(chart).Draw();
                // Points are indexed from 0, so after n + 1 bars the newest X is n.
                Assert.Equal(n, Lines(chart, "rbSMA")[0].XValues.Last);
                Assert.Equal(n, Lines(chart, "rbRSIUp")[0].XValues.Last);
            });
        }

        [Fact]
        public void WorkspaceRestoresOverlayIndicatorsAndStyles()
        {
            Run((main, ui) =>
            {
                var chart = ChartTests.OpenChart(main, ui);
                // A Bollinger overlay, period 20 with bands at 1 and 2, plus stochastic and OBV
                // indicators, so overlays, indicators and the spread and point-and-figure styles
                // all go through the save.
                chart.SetChartPlus(new Master.ChartPlusParam("rbBB", "20", "1", "2", "", ""));
                chart.SetIndicatorParam(new Master.IndicatorParam(true, "rbSTKDUp", "9", "3", ""), new Master.IndicatorParam(true, "rbOBVDn", "", "", ""));
                var saya = OpenSaya(main, ui, "rbStyleComboSaya");
                var pnf = OpenNonTime(main, ui, "rbNonTimePAFAmt", "100");
                // Saves each window into a CHART_SAVE_INFO and rebuilds a new ChartFrm from it, so
                // the save and load paths must round-trip title and series.
                foreach (var frm in new[] { chart, saya, pnf })
                {
                    var csi = new mdiParent.CHART_SAVE_INFO();
                    frm.SaveChartInfo(ref csi);
                    var back = new ChartFrm(main, csi);
                    back.Show();
                    Assert.Equal(frm.Text, back.Text);
                    // 当日の足は読み直すと動いていることがある
                    Func<ChartFrm, List<string>> lines = c => ChartTests.Panel(c).Series.Where(s => s.Active && s.Count > 0).Select(s => s.Title + s.Tag + ":" + s.Count + ":" + s.YValues.First).ToList();
                    Assert.Equal(lines(frm), lines(back));
                    back.Close();
                }
                // Two of the band lines must be computed by TeeChart's Bollinger function rather
                // than drawn from fixed values.
                Assert.Equal(2, Lines(chart, "rbBB").Count(s => s.Function is Steema.TeeChart.Functions.Bollinger));
            });
        }
        #endregion

        #region non-time and spread charts
        /// <summary>Menu "not_time_series": GOLD's continuous series in the style given.</summary>
        internal static ChartFrm OpenNonTime(mdiParent main, Ui ui, string style, string box)
        {
            // Registers the dialog answer first, because the menu click below opens the dialog.
            ui.On<StockSelectNonTimeFrm>(f =>
            {
                Ui.Find<RadioButton>(f, style).Checked = true;
                // Each style has its own amount box; any style not named here is treated as Kagi.
                var txt = style == "rbNonTimePAFAmt" ? "txtPAFAmt" : style == "rbNonTimeShin" ? "txtShinCount" : style == "rbNonTimeRenko" ? "txtRenkoAmt" : "txtKagiAmt";
                Ui.Find<TextBox>(f, txt).Text = box;
                Ui.Click(f, "btnOk");
            });
            main.menuCtrl.GetMenuItem("not_time_series").PerformClick();
            // The newest MDI chart child is taken to be the one the menu just opened.
            return main.MdiChildren.OfType<ChartFrm>().Last();
        }

        /// <summary>
        /// Each case gives the style's radio button, the amount typed into its box and the TeeChart
        /// series type the main series must have.
        /// </summary>
        [Theory]
        [InlineData("rbNonTimePAFAmt", "100", typeof(PointFigure))]
        [InlineData("rbNonTimeRenko", "100", typeof(Renko))]
        [InlineData("rbNonTimeKagi", "200", typeof(Kagi))]
        [InlineData("rbNonTimeShin", "3", typeof(Candle))]
        public void NonTimeChartFromTheMenu(string style, string box, Type series)
        {
            Run((main, ui) =>
            {
                var chart = OpenNonTime(main, ui, style, box);
                var main1 = ChartTests.Panel(chart).Series.Single(s => s.Title == style);
                Assert.IsType(series, main1);
                var bars = Hist("GOLD");
                // Reads the private NONTIMEInf field; only the one branch below that matches its
                // runtime type runs.
                object set = Field<object>(chart, "NONTIMEInf");
                // Rebuilds the point-and-figure set from the same daily bars with box 100 and a
                // third argument of 3, and compares column counts.
                if (set is PnfSet p) Assert.Equal(new PnfSet(bars, 100, 3).pnfList.Count, p.pnfList.Count);
                if (set is RenkoSet r) Assert.Equal(new RenkoSet(bars, 100).bricks, r.bricks);
                if (set is KagiSet k) Assert.Equal(new KagiSet(bars, 200).GetPointListCnt(), k.GetPointListCnt());
                // For line-break bars the candle closes must equal the closes of a set rebuilt
                // with 3 lines.
                if (set is ShinneSet sh) Assert.Equal(new ShinneSet(bars, 3).bars.Select(b => b.close), ((Candle)main1).CloseValues.Value);
                Assert.NotNull(set);
                // Indicators are turned off on these charts.
                Assert.False(Ui.Find<Button>(chart, "btnIndicator").Enabled);
            });
        }

        /// <summary>Menu "saya_chart": GOLD against PLAT (continuous series) in the style given.</summary>
        internal static ChartFrm OpenSaya(mdiParent main, Ui ui, string style)
        {
            ui.On<StockSelectSayaFrm>(f =>
            {
                var sub = Ui.Find<ListBox>(f, "ListStockSub");
                // Selects PLAT as the second instrument by finding its index among the listed
                // codes.
                sub.SelectedIndex = sub.Items.Cast<MasterStorage.MstRefcd>().ToList().FindIndex(x => x.refcd == "PLAT");
                Ui.Find<RadioButton>(f, style).Checked = true;
                Ui.Click(f, "btnOk");
            });
            main.menuCtrl.GetMenuItem("saya_chart").PerformClick();
            var chart = main.MdiChildren.OfType<ChartFrm>().Last();
            // Unsubscribes the chart from the global tick event, so only ticks the tests pass to
            // OnMsgEventChart reach it.
            Program.mctrl.msgEventChartHandler -= chart.OnMsgEventChart;
            return chart;
        }

        [Theory]
        [InlineData("rbStyleSayaCandle")]
        [InlineData("rbStyleComboSaya")]
        public void SpreadChartShowsTheDifferenceAndFollowsTicks(string style)
        {
            Run((main, ui) =>
            {
                var chart = OpenSaya(main, ui, style);
                var panel = ChartTests.Panel(chart);
                // The spread is only defined on days both instruments traded, so GOLD bars are
                // joined with PLAT by datedisp.
                var plat = Hist("PLAT").ToDictionary(b => b.datedisp);
                var both = Hist("GOLD").Where(b => plat.ContainsKey(b.datedisp)).ToList();
                // Worked form: a GOLD close of 4000 against a PLAT close of 1000 gives 3000.
                var spread = both.Select(b => b.close - plat[b.datedisp].close).ToList();
                // The candle style keeps the spread in the main series' closes; the combined style
                // draws it in a separate series whose title ends in "bo".
                Series s = style == "rbStyleSayaCandle" ? (Series)(Candle)panel.Series.WithTitle(style) : panel.Series.WithTitle("rbStyleComboSayabo");
                var values = s is Candle c ? c.CloseValues.Value : s.YValues.Value;
                Assert.Equal(spread, values);
                if (style == "rbStyleComboSaya")
                {
                    // 下段のサヤ棒は主の価格軸の下、比較銘柄は右軸
                    Assert.True(s.CustomVertAxis.IStartPos > panel.Axes.Left.IEndPos);
                    // The main and second instruments share the same vertical span: left axis for
                    // GOLD, right axis for PLAT.
                    Assert.Equal(panel.Axes.Left.EndPosition, panel.Axes.Right.EndPosition);
                }

                // 比較銘柄の相場でサヤが変わる
                var lastPlat = plat[both.Last().datedisp];
                // The second stock-info entry is PLAT, and its delivery month must be used for the
                // tick to match.
                var req = Field<List<Master.StockSelectInfo>>(chart, "stockInfoList")[1].ReqSymbol;
                // Lowering PLAT's last close by 50 must raise the last spread by 50.
                chart.OnMsgEventChart(null, new MainCtrl.MsgEventRealTickArgs(ChartTests.Tick("PLAT", req.dlvm, lastPlat.tdate, (long)lastPlat.close - 50)));
                Assert.True(Ui.Pump(() =>
                {
                    // Looks the series up again inside the wait loop, in case the update replaces
                    // the series object.
                    var now = style == "rbStyleSayaCandle" ? (Series)(Candle)panel.Series.WithTitle(style) : panel.Series.WithTitle("rbStyleComboSayabo");
                    return (now is Candle nc ? nc.CloseValues.Last : now.YValues.Last) == spread.Last() + 50;
                }));
                // The axis checks below only apply to the combined style.
                if (style != "rbStyleComboSaya") return;
                // The spread bars must stay below the price axis after the tick redraws.
                Assert.True(panel.Series.WithTitle("rbStyleComboSayabo").CustomVertAxis.IStartPos > panel.Axes.Left.IEndPos);
                // ２軸の目盛設定：比較銘柄のタブでユーザー定義
                ui.On<ScaleSayaSubFrm>(f =>
                {
                    Ui.Find<RadioButton>(f, "rbUserCnfSub").Checked = true;
                    Ui.Find<TextBox>(f, "txtMaxSub").Text = "6000";
                    Ui.Find<TextBox>(f, "txtMinSub").Text = "3000";
                    Ui.Click(f, "btnOk");
                });
                Ui.Click(chart, "btnScale");
                // A user-defined scale for the second instrument sets the right axis to exactly
                // the typed range.
                Assert.Equal(3000, panel.Axes.Right.Minimum);
                Assert.Equal(6000, panel.Axes.Right.Maximum);
            });
        }

        [Theory]
        [InlineData("not_time_series")]
        [InlineData("saya_chart")]
        public void NonTimeAndSpreadDialogsRefuseABadAmount(string menu)
        {
            Run((main, ui) =>
            {
                string refused = null;
                // The first handler answers whichever selection dialog the menu opens, typing a
                // zero amount and pressing OK.
                ui.On<Form>(f => f is StockSelectNonTimeFrm || f is StockSelectSayaFrm, f =>
                {
                    if (f is StockSelectNonTimeFrm)
                    {
                        Ui.Find<RadioButton>(f, "rbNonTimeRenko").Checked = true;
                        Ui.Find<TextBox>(f, "txtRenkoAmt").Text = "0";
                    }
                    else Ui.Find<TextBox>(f, "txtMagSub").Text = "0";
                    Ui.Click(f, "btnOk");
                });
                // Matches the message box by the runtime class name of its form.
                ui.On<Form>(f => f.GetType().Name == "MessageBoxForm", f => { refused = f.Text; f.DialogResult = DialogResult.OK; });
                // Once the refusal box is closed, the dialog comes back and is cancelled, so no
                // chart should open.
                ui.On<Form>(f => f is StockSelectNonTimeFrm || f is StockSelectSayaFrm, f => Ui.Click(f, "btnCancel"));
                main.menuCtrl.GetMenuItem(menu).PerformClick();
                Assert.NotNull(refused);
                Assert.Empty(main.MdiChildren.OfType<ChartFrm>());
            });
        }
        #endregion

        #region alerts
        [Theory]
        [InlineData("到達で表示", "C")]
        [InlineData("到達で点滅", "D")]
        public void AlertSetFromTheChartFiresOnACrossingTick(string disp, string code)
        {
            // This overload also gives the server, used to read the saved alert file.
            Run((srv, main, ui) =>
            {
                var chart = ChartTests.OpenChart(main, ui);
                string month = ChartTests.Month("D");
                var last = ChartTests.History("D").Last();
                // 200 above the last close, so the last bar has not reached the target yet.
                double target = last.close + 200;
                string refused = null;
                // Pressing Add opens the stock picker, which is answered by the next handler.
                ui.On<ChartAlertSettingForm>(f => Ui.Click(f, "btnAdd"));
                ui.On<StockSelectAlertFrm>(f =>
                {
                    var list = Ui.Find<ListBox>(f, "ListStock");
                    list.SelectedIndex = list.Items.Cast<MasterStorage.MstRefcd>().ToList().FindIndex(x => x.refcd == "GOLD");
                    var m = Ui.Find<ComboBox>(f, "cbDataTypeGen");
                    // Picks the delivery month matching the chart's own, looked up by key in the
                    // combo's data source.
                    m.SelectedIndex = ((List<Master.KeyValue<string, string>>)m.DataSource).FindIndex(x => x.Key == month);
                    Ui.Click(f, "btnOk");
                });
                ui.On<ChartAlertSettingForm>(f =>
                {
                    var row = Ui.Find<DataGridView>(f, "dgvAlert").Rows.Cast<DataGridViewRow>().Last();
                    Assert.Equal("GOLD", row.Cells["refcd"].Value);
                    // A new row defaults to the "at or above" condition.
                    Assert.Equal("以上", row.Cells["setflg"].Value);
                    // A negative price must be refused, and the setting form comes back for the
                    // correct values.
                    row.Cells["alertprc"].Value = "-5";
                    Ui.Click(f, "btnOk");
                });
                ui.On<Form>(f => { refused = f.Text; f.DialogResult = DialogResult.OK; });
                ui.On<ChartAlertSettingForm>(f =>
                {
                    var row = Ui.Find<DataGridView>(f, "dgvAlert").Rows.Cast<DataGridViewRow>().Last();
                    row.Cells["alertprc"].Value = target.ToString();
                    row.Cells["dispflg"].Value = disp;
                    Ui.Click(f, "btnOk");
                });
                Ui.Click(chart, "btnAlert");
                Assert.Equal("入力エラー", refused);
                // Whitespace is stripped so the check does not depend on how the JSON is
                // formatted.
                var saved = string.Concat(File.ReadAllText(Path.Combine(srv.DataDir, "master", "alerts.json")).Where(ch => !char.IsWhiteSpace(ch)));
                // The saved row holds code, month, "U" for the at-or-above condition, the display
                // code and the price.
                Assert.Contains(string.Format("\"GOLD\",\"{0}\",\"U\",\"{1}\",\"{2}\"", month, code, target), saved);

                var tools = ChartTests.Panel(chart).Tools;
                // The alert appears on the chart as a ColorLine tool once the saved alerts are
                // applied.
                Assert.True(Ui.Pump(() => tools.OfType<ColorLine>().Any()));
                var line = tools.OfType<ColorLine>().Single();
                Assert.Equal(target, line.Value);
                // The show-on-reach line stays hidden until the price crosses it; the flashing
                // line is drawn from the start.
                Assert.Equal(code == "D", line.Active);
                // The line's color before any flashing, kept to check the inversion and the
                // restore.
                Color normal = line.Pen.Color;

                chart.OnMsgEventChart(null, new MainCtrl.MsgEventRealTickArgs(ChartTests.Tick("GOLD", month, last.tdate, (long)target + 10)));
                if (code == "C") Assert.True(Ui.Pump(() => line.Active));
                // 点滅：線の色が反転する
                else
                {
                    // Flashing draws the line in the RGB-inverted color, alpha kept, so seeing
                    // that color once shows a flash.
                    Assert.True(Ui.Pump(() => line.Pen.Color.ToArgb() == Color.FromArgb(normal.A, 255 - normal.R, 255 - normal.G, 255 - normal.B).ToArgb(), 5));
                    // 続けて下げて越え直しても、点滅は IMPRESS 回で止まり元の色に戻る
                    chart.OnMsgEventChart(null, new MainCtrl.MsgEventRealTickArgs(ChartTests.Tick("GOLD", month, last.tdate, (long)target - 10)));
                    chart.OnMsgEventChart(null, new MainCtrl.MsgEventRealTickArgs(ChartTests.Tick("GOLD", month, last.tdate, (long)target + 10)));
                    // Tracks the last color change; the loop below ends once the color has not
                    // changed for two seconds.
                    int argb = line.Pen.Color.ToArgb();
                    DateTime still = DateTime.Now;
                    Assert.True(Ui.Pump(() =>
                    {
                        if (line.Pen.Color.ToArgb() != argb) { argb = line.Pen.Color.ToArgb(); still = DateTime.Now; }
                        return DateTime.Now - still > TimeSpan.FromSeconds(2);
                    }, 30));
                    // After flashing stops, the line must be back in its normal color.
                    Assert.Equal(normal.ToArgb(), argb);
                }
            });
        }

        [Fact]
        public void AlertConditionAndDisplayPickedFromTheirDropDownsAreSaved()
        {
            Run((srv, main, ui) =>
            {
                // The finally block closes the form if an assertion fails, so a failed check does
                // not leave the dialog open.
                ui.On<ChartAlertSettingForm>(f =>
                {
                    try
                    {
                        var grid = Ui.Find<DataGridView>(f, "dgvAlert");
                        Assert.Equal("USDJPY", grid.Rows[0].Cells["refcd"].Value);
                        // Drop-down cells are changed through the editing combo, as a user would,
                        // so the grid's commit path is exercised.
                        Pick(grid, "setflg", "以下");
                        Pick(grid, "dispflg", "到達で表示");
                        Ui.Click(f, "btnOk");
                    }
                    finally { if (f.Visible) f.Close(); }
                });
                Menu(main, "alert_setting");
                var saved = string.Concat(File.ReadAllText(Path.Combine(srv.DataDir, "master", "alerts.json")).Where(ch => !char.IsWhiteSpace(ch)));
                // "L" stands for the at-or-below condition and "C" for show-on-reach; the month is
                // empty for this first row.
                Assert.Contains("\"USDJPY\",\"\",\"L\",\"C\"", saved);
            });
        }

        /// <summary>Opens the drop-down cell of the first row as a click does, picks an item and leaves the cell.</summary>
        private static void Pick(DataGridView grid, string column, string item)
        {
            // Setting CurrentCell first is needed because BeginEdit works on the current cell.
            grid.CurrentCell = grid.Rows[0].Cells[column];
            grid.BeginEdit(false);
            // The editing control must be a ComboBox and must start on the cell's current value.
            var combo = Assert.IsAssignableFrom<ComboBox>(grid.EditingControl);
            Assert.Equal(grid.CurrentCell.Value, combo.SelectedItem);
            combo.SelectedItem = item;
            // EndEdit commits the new item to the cell before the dialog's OK reads it.
            grid.EndEdit();
        }
        #endregion

        #region trend lines, comments, commentary
        [Fact]
        public void TrendLineCopyPasteDeleteAndCommentAddEdit()
        {
            Run((main, ui) =>
            {
                var chart = ChartTests.OpenChart(main, ui);
                var panel = ChartTests.Panel(chart);
                // Both drawing and comments are turned on so the context menu offers line and
                // comment actions.
                Ui.Find<CheckBox>(chart, "cbLine").Checked = true;
                Ui.Find<CheckBox>(chart, "cbComment").Checked = true;
                var draw = panel.Tools.OfType<DrawLine>().Single();
                // 引いた線を選んで右クリック
                var item = new DrawLineItem(draw) { StartPos = new PointDouble(10, 9000), EndPos = new PointDouble(40, 10000) };
                draw.Lines.Add(item);
                draw.Selected = item;
                // Calls the chart's private click and menu-opening handlers, as a real right-click
                // would, so the menu's enabled states reflect the click.
                Action<int, int> rightClick = (x, y) =>
                {
                    Call(chart, "Chart_Click", panel, new MouseEventArgs(MouseButtons.Right, 1, x, y, 0));
                    Call(chart, "ContextMenuStrip1_Opened", chart, EventArgs.Empty);
                };
                var menu = Field<ContextMenuStrip>(chart, "contextMenuStrip1");
                rightClick(100, 100);
                // With a line selected, item 0 is enabled; item 1 is disabled because nothing has
                // been copied yet.
                Assert.True(menu.Items[0].Enabled);
                Assert.False(menu.Items[1].Enabled);
                // Item 2 copies the selected line; the paste through item 1 below makes a second
                // line.
                menu.Items[2].PerformClick();
                draw.Selected = null;
                rightClick(200, 120);
                menu.Items[1].PerformClick();
                Assert.Equal(2, draw.Lines.Count);
                var pasted = draw.Lines.Last();
                // The pasted copy starts at the new click point but keeps the original's span of
                // 30 and 1000.
                Assert.Equal(30, pasted.EndPos.X - pasted.StartPos.X, 6);
                Assert.Equal(1000, pasted.EndPos.Y - pasted.StartPos.Y, 6);
                draw.Selected = item;
                rightClick(100, 100);
                // Item 0 on the selected original removes it, leaving the pasted copy as the only
                // line.
                menu.Items[0].PerformClick();
                Assert.Same(pasted, draw.Lines.Single());

                // コメント：空は受け付けない、入力して追加、選んで直す
                draw.Selected = null;
                string refused = null;
                ui.On<CommentSubFrm>(f => Ui.Click(f, "btnOk"));
                ui.On<Form>(f => { refused = f.Text; f.DialogResult = DialogResult.OK; });
                ui.On<CommentSubFrm>(f => { Ui.Find<TextBox>(f, "txtComment").Text = "押し目\r\n買い"; Ui.Click(f, "btnOk"); });
                rightClick(150, 150);
                // With nothing selected, item 3 is shown and opens the comment dialog.
                Assert.True(menu.Items[3].Available);
                menu.Items[3].PerformClick();
                Assert.Equal("入力エラー", refused);
                var comment = panel.Tools.OfType<RectangleTool>().Single();
                // The stored text has a space before the line break, while the dialog below gets
                // back the text as typed.
                Assert.Equal("押し目 \r\n買い", comment.Text);
                // The comment's top-left corner is placed at the right-click point.
                Assert.Equal(new Point(150, 150), new Point(comment.Left, comment.Top));
                ui.On<CommentSubFrm>(f =>
                {
                    Assert.Equal("押し目\r\n買い", Ui.Find<TextBox>(f, "txtComment").Text);
                    Ui.Find<TextBox>(f, "txtComment").Text = "戻り売り";
                    Ui.Click(f, "btnOk");
                });
                // Clicking just inside the comment selects it, so item 0 is enabled and item 3 now
                // edits it.
                rightClick(comment.Left + 2, comment.Top + 2);
                Assert.True(menu.Items[0].Enabled);
                menu.Items[3].PerformClick();
                Assert.Equal("戻り売り", panel.Tools.OfType<RectangleTool>().Single().Text);
                // Editing must not attach a second Click handler to the same comment tool.
                Assert.Single(Field<MouseEventHandler>(comment, "Click").GetInvocationList());
            });
        }

        [Fact]
        public void ClickedDayOpensItsCommentary()
        {
            Run((main, ui) =>
            {
                var chart = ChartTests.OpenChart(main, ui);
                var panel = ChartTests.Panel(chart);
                Ui.Find<CheckBox>(chart, "cbArticle").Checked = true;
                var bars = ChartTests.History("D");
                panel.Draw();
                // Converts the second-to-last bar's index into a screen X so the click lands on
                // that day.
                int x = panel.Axes.Bottom.CalcPosValue(bars.Count - 2);
                Call(chart, "Chart_Click", panel, new MouseEventArgs(MouseButtons.Left, 1, x, 100, 0));
                // The commentary opens as a window owned by the chart.
                var body = chart.OwnedForms.OfType<LiteralBodyFrm>().Single();
                Assert.True(Ui.Pump(() => body.Visible));
                // 見出しと本文はその日のもの
                var day = Commons.StrToDateTime(bars[bars.Count - 2].tdate);
                // The header must end in the clicked day in year-month-day kanji form, and the
                // body must contain it in slash form.
                Assert.EndsWith(day.ToString("yyyy年MM月dd日"), Field<Label>(body, "lblHeader").Text);
                Assert.Contains(day.ToString("yyyy/MM/dd"), Field<TextBox>(body, "txtBody").Text);
            });
        }
        #endregion
    }
}
