/*
 * These tests open quote boards, their other tables and the portfolio and snapshot windows from
 * the main MDI window, using the WindowScenario helpers (Run, Menu, Field, Call and the Ui dialog
 * handlers). They read each window back as the CSV lines of its copy command and compare them with
 * Program.dataStorage. Program.commManage.listNeedRequest shows which symbols an open window has
 * registered and which a closed or switched one has released. OwnTicks takes a window off
 * Program.mctrl's tick event so that only the ticks a test passes in reach it. Ui.Pump waits out
 * the server's running data wherever a check races it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using zenlezo;
using static zenlezo.Tests.WindowScenario;

namespace zenlezo.Tests
{
    /// <summary>
    /// The quote boards (menu rows "Q"): QuoteForm, the other tables of QuoteOtherForm and the
    /// snapshot windows, opened from the main window against the stand-in server (GOLD: futures
    /// with months and a totals row; GSPOT: a spot; portfolios of portfolio.tsv).
    /// </summary>
    public class QuoteTests
    {
        private static QuoteForm OpenBoard(mdiParent main, string refcd)
        {
            // Clicks the first menu row of type "Q" whose refcd matches, which opens a new
            // QuoteForm as an MDI child.
            Menu(main, m => m.menutyp == "Q" && m.refcd == refcd);
            // The newest child is taken as the board just opened, so this relies on MdiChildren
            // listing the new board last.
            return main.MdiChildren.OfType<QuoteForm>().Last();
        }

        /// <summary>Clicks an entry of the window's context menu by its name.</summary>
        private static void Context(Form f, string name)
        {
            // First throws if no item has that name, so a renamed or missing menu entry fails the
            // test here rather than doing nothing.
            AllItems(f.ContextMenuStrip.Items).First(i => i.Name == name).PerformClick();
        }

        /// <summary>Edit → copy of the window: the CSV lines put on the clipboard.</summary>
        private static string[] Csv(QuoteFormIf f)
        {
            f.CopyCSVText();
            // TrimEnd drops the final line break so that Split yields no empty last entry:
            // "a\nb\n" gives ["a", "b"], not ["a", "b", ""].
            return Clipboard.GetText().TrimEnd('\n').Split('\n');
        }

        private static List<DataStorage.QUOTE_DATA> Months(string refcd)
        {
            return Program.dataStorage.dicQuote[refcd].Where(q => q.dlvm != Commons.DLVM_SUM).ToList();
        }

        /// <summary>
        /// The default long format has no group separators, so the result matches the plain numbers
        /// in the CSV cells.
        /// </summary>
        private static string N(long v) { return v.ToString(); }

        /// <summary>Ticks come from the test only: the window is taken off the feed of the server.</summary>
        private static void OwnTicks(EpForm f)
        {
            // Removing a handler that was never added leaves the event unchanged, so this is
            // harmless on a window that never subscribed.
            Program.mctrl.msgEventRealTickHandler -= f.OnMsgEventRealTick;
        }

        [Theory]
        [InlineData("GOLD")]
        [InlineData("GSPOT")]
        public void BoardShowsEveryMonthOfTheSnapshotWithTheVolumeTotalAndReleasesItsSymbolsOnClose(string refcd)
        {
            Run((main, ui) =>
            {
                var board = OpenBoard(main, refcd);
                var mst = Program.masterStorage.GetRefMst(refcd);
                Assert.Equal("相場表 - " + mst.refname, board.Text);
                var rows = Months(refcd);
                var csv = Csv(board);

                // The first line begins with the board's data date followed by a space, and then
                // carries the instrument name and the dollar-yen cell.
                Assert.StartsWith(Commons.DateFormatYMD("{0}年{1}月{2}日", board.currDataDate) + " ", csv[0]);
                Assert.Contains("," + mst.refname.Trim() + ",ドル円 ", csv[0]);
                // A table type other than '1' is treated as a futures board, which has month
                // labels and a volume totals line.
                bool future = mst.tbltyp != '1';
                // header, one line per month, and for futures the volume totals line
                Assert.Equal(2 + rows.Count + (future ? 1 : 0), csv.Length);
                for (int i = 0; i < rows.Count; i++)
                {
                    var cells = csv[2 + i].Split(',');
                    // The column is located by its header text, so a change in column order does
                    // not break the test.
                    int latest = Array.IndexOf(csv[1].Split(','), "最新値");
                    Assert.Equal(N(rows[i].close), cells[latest]);
                    // Month labels may be padded, so the first cell is trimmed before it is
                    // compared with the formatted month.
                    if (future) Assert.Equal(Commons.DlvmFormatYYMM("{0}/{1}", rows[i].dlvm), cells[0].Trim());
                }
                if (future)
                {
                    // Single also checks that the snapshot holds exactly one totals row for the
                    // instrument.
                    var sum = Program.dataStorage.dicQuote[refcd].Single(q => q.dlvm == Commons.DLVM_SUM);
                    var total = csv.Last().Split(',');
                    Assert.Equal("出来高", total[0]);
                    Assert.Contains(N(sum.volume), total);
                    Assert.Contains(N(sum.pvol), total);
                }
                // Opening the board registers its instrument, and closing it must remove every
                // entry with that refcd.
                Assert.Contains(Program.commManage.listNeedRequest, s => s.refcd == refcd);

                board.Close();
                Assert.DoesNotContain(Program.commManage.listNeedRequest, s => s.refcd == refcd);
            });
        }

        [Fact]
        public void BoardOfAUserWithThreeMonthsShowsAndRegistersThoseMonthsAndEachOpensItsDetail()
        {
            Run((srv, main, ui) =>
            {
                var board = OpenBoard(main, "GOLD");
                // With the account limited by ThreeMonths, OpenDlvm with true gives the months
                // this user is shown.
                var mine = Program.masterStorage.OpenDlvm("GOLD", board.currTradeDate, true).Select(d => d.dlvm).ToList();
                Assert.Equal(3, mine.Count);
                // header, the user's months, the volume totals line
                var csv = Csv(board);
                // Skip(2) passes the two header lines and Take(Length - 3) leaves out the totals
                // line, so only month lines remain, in the user's order.
                Assert.Equal(mine.Select(m => Commons.DlvmFormatYYMM("{0}/{1}", m)), csv.Skip(2).Take(csv.Length - 3).Select(l => l.Split(',')[0].Trim()));
                // Each of the user's months must be registered as its own symbol, found by
                // equality of refcd and dlvm.
                Assert.All(mine, m => Assert.Contains(new CommManage.SYMBOLS { refcd = "GOLD", dlvm = m }, Program.commManage.listNeedRequest));

                // the last month's label opens the detail of that month
                string shown = null;
                // The handler is queued before the click, because the click opens the detail
                // window and the handler reads its label and closes it.
                ui.On<DlvmInfoFrm>(f => { shown = Ui.Find<Label>(f, "lblValue1").Text; f.Close(); });
                var panel = Field<Panel>(board, "pnlQuote");
                var label = Field<List<System.Drawing.RectangleF>>(board, "dlvmRectangle").Last();
                // dlvmRectangle holds label positions in scrolled-content coordinates, and
                // AutoScrollPosition is negative when the panel is scrolled. Adding it gives the
                // client point: a label centred at Y 300 with the panel scrolled by 100 is clicked
                // at Y 200.
                Call(board, "pnlQuote_MouseClick", panel, new MouseEventArgs(MouseButtons.Left, 1,
                    (int)(label.X + label.Width / 2) + panel.AutoScrollPosition.X, (int)(label.Y + label.Height / 2) + panel.AutoScrollPosition.Y, 0));
                Assert.Equal(Commons.DlvmFormatYYMM("{0}/{1}", mine.Last()), shown);

                // the portfolio's month of GOLD (the centre month, out of the user's months) is live too
                main.menuCtrl.GetMenuItem("", "1").PerformClick();
                // Menu item "1" opens portfolio 1. Its GOLD month is the active month of the trade
                // date, which must lie outside the user's three months, yet it is still registered
                // for the portfolio window.
                string centre = Commons.GetActDlvm("GOLD", Program.masterStorage.GetTradeDate("GOLD"), true);
                Assert.DoesNotContain(centre, mine);
                Assert.Contains(new CommManage.SYMBOLS { refcd = "GOLD", dlvm = centre }, Program.commManage.listNeedRequest);
            }, ThreeMonths);
        }

        /// <summary>The stand-in account shows 3 months (表示する限月数 3).</summary>
        private static void ThreeMonths(StandInServer srv)
        {
            // Runs before the program starts, so the account read at login already has the smaller
            // month count.
            var account = System.IO.Path.Combine(srv.DataDir, "master", "account.json");
            // The replacement needs the exact text, including the space after the colon, and
            // otherwise leaves the file as it was, so the count check in the three-month tests
            // would fail.
            System.IO.File.WriteAllText(account, System.IO.File.ReadAllText(account).Replace("\"dlvmumax\": 12", "\"dlvmumax\": 3"));
        }

        [Fact]
        public void TablesOfAUserWithThreeMonthsIgnoreOtherMonthsAndTotalTheirOwn()
        {
            Run((srv, main, ui) =>
            {
                var board = OpenBoard(main, "GOLD");
                var saya = OpenOther(main, board, "saya_block");
                var openint = OpenOther(main, board, "openint");
                // a tick of the portfolio's centre month (out of the user's months) changes no cell
                string centre = Commons.GetActDlvm("GOLD", Program.masterStorage.GetTradeDate("GOLD"), true);
                // The first month's values are reused as a tick that is labelled with the
                // portfolio's centre month, with changed close and open interest.
                var tick = Months("GOLD")[0];
                tick.dlvm = centre;
                tick.close += 5;
                tick.openint += 5;
                foreach (var t in new[] { saya, openint })
                {
                    OwnTicks(t);
                    var cells = Field<List<TDraw.DrawInfo>>(t, "lstDrawInfo");
                    // Waits until no flash cells are left from loading, so that an empty list
                    // after the tick shows the tick drew nothing.
                    Assert.True(Ui.Pump(() => cells.Count == 0, 10));
                    t.OnMsgEventRealTick(null, new MainCtrl.MsgEventRealTickArgs(tick));
                    Assert.Empty(cells);
                }

                // the totals rows are the sums of the months shown, on the board too
                Program.mctrl.msgEventRealTickHandler += openint.OnMsgEventRealTick;
                Assert.True(Ui.Pump(() =>
                {
                    var csv = Csv(openint);
                    // The first three month lines are summed in column 1 and compared with the
                    // totals line: 10, 20 and 30 must give a total of "60". Only the user's months
                    // count.
                    return csv.Skip(2).Take(3).Sum(l => long.Parse(l.Split(',')[1])).ToString() == csv.Last().Split(',')[1];
                }), string.Join(";", Csv(openint)));
                var mine = Program.masterStorage.OpenDlvm("GOLD", board.currTradeDate, true).Select(d => d.dlvm).ToList();
                // The board's totals line must carry the volume summed over the user's months
                // only.
                Assert.True(Ui.Pump(() => Csv(board).Last().Split(',').Contains(N(Months("GOLD").Where(q => mine.Contains(q.dlvm)).Sum(q => q.volume)))), Csv(board).Last());
            }, ThreeMonths);
        }

        [Fact]
        public void LiveTickRedrawsAndFlashesOnlyTheCellsOfItsMonth()
        {
            Run((main, ui) =>
            {
                var board = OpenBoard(main, "GOLD");
                OwnTicks(board);
                var before = Csv(board);
                // Index 2 is the third month. Its flash row is 3, and its CSV line is 4, after the
                // two header lines.
                var month = Field<List<DataStorage.QUOTE_DATA>>(board, "listQuoteData")[2];
                var tick = month;
                tick.close = month.close + 7;
                tick.dtime = "235959";
                // as CommManage hands a tick on: stored, then the event
                Program.dataStorage.SetRealTick(tick);
                board.OnMsgEventRealTick(null, new MainCtrl.MsgEventRealTickArgs(tick));

                // lstDrawInfo holds the cells currently drawn as changed, and it empties again
                // once the flash has run out.
                var flashing = Field<List<TDraw.DrawInfo>>(board, "lstDrawInfo");
                Assert.True(Ui.Pump(() => flashing.Count > 0), "no flash");
                // 3rd month = 3rd line of the table: latest and change, nothing else
                Assert.All(flashing, d => Assert.Equal(3, d.row));
                // Only the latest-price and change cells of that month may flash. Any other item
                // in the list fails the sequence check.
                Assert.Equal(new[] { (int)QuoteForm.QUOTE_ITEMS.LATEST, (int)QuoteForm.QUOTE_ITEMS.CHG }, flashing.Select(d => d.item).OrderBy(x => x));
                Assert.Equal(month.close + 7, flashing.Single(d => d.item == (int)QuoteForm.QUOTE_ITEMS.LATEST).value);

                var after = Csv(board);
                // A tick redraws values in place and adds or removes no line.
                Assert.Equal(before.Length, after.Length);
                Assert.Contains(N(month.close + 7), after[4].Split(','));
                // the flash ends after REVERSESEC
                Assert.True(Ui.Pump(() => flashing.Count == 0, 10), "flash stays " + string.Join(";", flashing.Select(d => d.row + "/" + d.item)));
            });
        }

        /// <summary>An open day whose day before is closed (a Monday after a weekend).</summary>
        private static DateTime OpenAfterHoliday(string calrefcd, string from)
        {
            var d = Commons.StrToDateTime(from);
            // Steps back one day at a time until it finds an open day whose day before is closed.
            // From a Wednesday with Monday to Friday open it goes Wednesday, Tuesday, Monday, and
            // returns Monday because Sunday is closed.
            while (!(Program.masterStorage.IsOpenDate(calrefcd, d.ToString("yyyyMMdd")) && !Program.masterStorage.IsOpenDate(calrefcd, d.AddDays(-1).ToString("yyyyMMdd"))))
            {
                d = d.AddDays(-1);
            }
            return d;
        }

        private static void PickDate(Ui ui, DateTime day)
        {
            // The handler is queued before the calendar opens. It sets the day on the calendar and
            // confirms with OK.
            ui.On<DateTimeSelectForm>(f =>
            {
                Ui.Find<MonthCalendar>(f, "calendar").SetDate(day);
                Ui.Click(f, "btnOk");
            });
        }

        [Fact]
        public void DayNavigationStepsOverClosedDaysAndTheCalendarRefusesAHoliday()
        {
            Run((main, ui) =>
            {
                var board = OpenBoard(main, "GOLD");
                string cal = board.mstRefcd.calrefcd;
                // The search starts from the open day before the current trade date, so the chosen
                // day is earlier than the latest one and next_day can move forward from it.
                var monday = OpenAfterHoliday(cal, Program.masterStorage.NextOpenDate(cal, board.currTradeDate, -1));
                string day = monday.ToString("yyyyMMdd");
                string prev = Program.masterStorage.NextOpenDate(cal, day, -1);
                // The previous open day lies more than one calendar day back, so prev_day must
                // skip the closed days in between.
                Assert.True((monday - Commons.StrToDateTime(prev)).Days > 1);

                // the date label opens the calendar
                PickDate(ui, monday);
                board.Calendar();
                // The board reloads for the picked date, so the test waits until currTradeDate has
                // changed.
                Assert.True(Ui.Pump(() => board.currTradeDate == day), "picked " + board.currTradeDate);
                Assert.Equal(Commons.DateFormatYMD("{0}年{1}月{2}日", day), Csv(board)[0].Split(',')[0]);

                Context(board, "prev_day");
                Assert.True(Ui.Pump(() => board.currTradeDate == prev), "prev " + board.currTradeDate);
                Context(board, "next_day");
                Assert.True(Ui.Pump(() => board.currTradeDate == day), "next " + board.currTradeDate);

                // a holiday is refused with the message, and the board stays on its day
                PickDate(ui, monday.AddDays(-1));
                // The day before the chosen Monday is closed by construction. The queued OK
                // answers the message the board shows for it.
                ui.Answer(DialogResult.OK);
                board.Calendar();
                // The queued date pick and the OK answer are both expected to have been used up by
                // this call.
                Assert.Equal(0, ui.Pending);
                Assert.Equal(day, board.currTradeDate);

                // latest returns the board to the instrument's current trade date.
                Context(board, "latest");
                Assert.True(Ui.Pump(() => board.currTradeDate == Program.masterStorage.GetTradeDate("GOLD")), "latest " + board.currTradeDate);
            });
        }

        [Fact]
        public void InstrumentChangesThroughTheNameLabelAndTheContextMenu()
        {
            Run((main, ui) =>
            {
                var board = OpenBoard(main, "GOLD");
                ui.On<QuoteBrandSelect>(f =>
                {
                    Ui.Find<ListBox>(f, "lstBrand").SelectedValue = "PLAT";
                    Ui.Click(f, "btnOk");
                });
                // The name label opens the instrument chooser. The instrument the board showed
                // before, GOLD, must no longer be registered.
                Call(board, "lblRefname_Click", null, EventArgs.Empty);
                Assert.Equal("PLAT", board.mstRefcd.refcd);
                Assert.DoesNotContain(Program.commManage.listNeedRequest, s => s.refcd == "GOLD");

                // 銘柄変更: the rows of the 相場 menu
                var seq = main.menuCtrl.dicMenuItem.Values.First(m => m.menutyp == "Q" && m.refcd == "GSPOT").menuseq.ToString();
                Context(board, seq);
                Assert.Equal("GSPOT", board.mstRefcd.refcd);
                // A spot board has the two header lines and a single price line, with no totals
                // line.
                Assert.Equal(2 + 1, Csv(board).Length);
                Assert.DoesNotContain(Program.commManage.listNeedRequest, s => s.refcd == "PLAT");
            });
        }

        [Fact]
        public void ViewChartOfAnInstrumentWithoutMonthsDrawsItsDayAtTheBoardPrice()
        {
            Run((main, ui) =>
            {
                var board = OpenBoard(main, "JPIDX");
                Context(board, "view_chart_000000");
                var line = Field<Steema.TeeChart.TChart>(main.MdiChildren.OfType<ViewChartFrm>().Single(), "chartPnl").Series[0];
                // The stored close is a scaled integer, divided by 10 to the power of the display
                // decimals: 123450 with 2 decimals gives 1234.5. dispdecp is parsed from its text
                // form.
                double price = Months("JPIDX")[0].close / Math.Pow(10, int.Parse(board.mstRefcd.dispdecp.ToString()));
                Assert.True(line.Count > 0);
                // The last charted value must lie within 1 percent of the board price.
                Assert.InRange(line.YValues.Last, price * 0.99, price * 1.01);
            });
        }

        /// <summary>Opens a table from the window's context menu and waits until it has loaded.</summary>
        private static QuoteOtherForm OpenOther(mdiParent main, Form from, string name)
        {
            Context(from, name);
            var table = main.MdiChildren.OfType<QuoteOtherForm>().Last();
            // Waits until the table reports itself prepared, because the checks read its rows
            // straight after it opens.
            Assert.True(Ui.Pump(() => Field<bool>(table, "blnPrepare")));
            return table;
        }

        [Fact]
        public void OtherTablesListTheMonthsOfTheBoard()
        {
            Run((main, ui) =>
            {
                var board = OpenBoard(main, "GOLD");
                var rows = Months("GOLD");
                var four = OpenOther(main, board, "four_price");
                var csv = Csv(four);
                // The header line ends with a comma, so splitting it yields a last empty field.
                Assert.Equal(new[] { "限月", "始値", "高値", "安値", "最新値", "前日比", "約定高値", "日付", "約定安値", "日付", "" }, csv[1].Split(','));
                Assert.Equal(rows.Select(q => Commons.DlvmFormatYYMM("{0}/{1}", q.dlvm)), csv.Skip(2).Select(l => l.Split(',')[0].Trim()));
                Assert.Equal(rows.Select(q => N(q.open)), csv.Skip(2).Select(l => l.Split(',')[1]));

                // volume and open interest: one line per month and the totals of the sum row
                foreach (var kind in new[] { "volume", "openint" })
                {
                    // Volume and open interest are opened from the four-price table, so the
                    // tables' own context menu is exercised too.
                    var t = OpenOther(main, four, kind);
                    csv = Csv(t);
                    // The count is the two header lines, one line per month and the totals line.
                    Assert.Equal(2 + rows.Count + 1, csv.Length);
                    // the walk moves volumes on: the table and the data meet once the window has drawn the last tick
                    Func<DataStorage.QUOTE_DATA, string> value = q => N(kind == "volume" ? q.volume : q.openint);
                    Assert.True(Ui.Pump(() =>
                    {
                        var now = Csv(t);
                        var all = Program.dataStorage.dicQuote["GOLD"];
                        // Compares against the data as it stands on each pump, because the running
                        // data keeps changing volumes while the table catches up.
                        return Months("GOLD").Select(value).SequenceEqual(now.Skip(2).Take(rows.Count).Select(l => l.Split(',')[1]))
                            && value(all.Single(q => q.dlvm == Commons.DLVM_SUM)) == now.Last().Split(',')[1];
                    }), string.Join(";", Csv(t)));
                }

                // spread block: each month against the nearer ones
                var saya = OpenOther(main, board, "saya_block");
                // the walk may move on while the windows open: a table shows the months as the data holds them then
                Assert.True(Ui.Pump(() => Csv(saya).Skip(2).SelectMany(l => l.Split(',')).Contains("+" + N(Months("GOLD")[1].close - Months("GOLD")[0].close))),
                    string.Join(";", Csv(saya)));

                // per-month information of the 2nd month (from the other table): its values in the 6×10 grid
                var dlvm = OpenOther(main, four, "dlvm_" + rows[1].dlvm);
                // The per-month table for the second month is opened from the four-price table,
                // not from the board.
                csv = Csv(dlvm);
                // A title line and six grid rows. Each row splits into 11 fields because, as in
                // the four-price header, a row ends with a comma.
                Assert.Equal(1 + 6, csv.Length);
                Assert.All(csv.Skip(1), l => Assert.Equal(11, l.Split(',').Length));
                Assert.True(Ui.Pump(() => Csv(dlvm)[1].Split(',').Take(4).SequenceEqual(new[] { "始値", N(rows[1].open), "売気配", N(Months("GOLD")[1].ask) })),
                    Csv(dlvm)[1]);
                // Open interest sits in field 9 of the first grid row.
                Assert.Equal(N(rows[1].openint), csv[1].Split(',')[9]);
                // opened once: one subscription of each board to the ticks
                Assert.Single(Program.mctrl.msgEventRealTickHandler.GetInvocationList(), d => d.Target == dlvm);
            });
        }

        [Fact]
        public void PerMonthTickPutsNewOpenInterestHighsAndNewLowsInTheirOwnCells()
        {
            Run((main, ui) =>
            {
                var board = OpenBoard(main, "GOLD");
                var info = OpenOther(main, board, "dlvm_" + Months("GOLD")[0].dlvm);
                OwnTicks(info);
                // The table's own copy of the month is the base, so the tick's new values are
                // judged against the highs and lows the table holds.
                var month = Field<List<DataStorage.QUOTE_DATA>>(info, "listQuoteData")[0];

                var tick = month;
                // Open interest 100 above the stored maximum makes this tick a new open-interest
                // high.
                tick.openint = month.maxoi + 100;
                tick.high = Commons.VALUE_7F;           // no high in this tick
                // A low 5 below the stored minimum price makes this tick a new deal low.
                tick.low = month.minprice - 5;
                tick.dtime = "235959";
                info.OnMsgEventRealTick(null, new MainCtrl.MsgEventRealTickArgs(tick));

                var cells = Field<List<TDraw.DrawInfo>>(info, "lstDrawInfo");
                // The deal-low cell arrives last among the checks, so its presence means the tick
                // has been drawn.
                Assert.True(Ui.Pump(() => cells.Any(d => d.item == (int)QuoteOtherForm.OTHER_ITEMS.DEAL_LOW)));
                var oiMax = cells.Single(d => d.item == (int)QuoteOtherForm.OTHER_ITEMS.OI_MAX);
                var oiDate = cells.Single(d => d.item == (int)QuoteOtherForm.OTHER_ITEMS.OI_MAX_DATE);
                // The new open-interest high goes to grid row 2, column 9, and its date goes to
                // the row below in the same column.
                Assert.Equal(new[] { 2, 9 }, new[] { oiMax.prow, oiMax.pcol });
                Assert.Equal(new[] { 3, 9 }, new[] { oiDate.prow, oiDate.pcol });
                Assert.Equal(Commons.DateFormatYMD("{0}/{1}/{2}", tick.tdate), oiDate.text);
                Assert.Equal(tick.low, cells.Single(d => d.item == (int)QuoteOtherForm.OTHER_ITEMS.DEAL_LOW).value);
                // With VALUE_7F given as the high, no cell may be drawn at row 2, column 7.
                Assert.DoesNotContain(cells, d => d.pcol == 7 && d.prow == 2);
            });
        }

        [Fact]
        public void OtherTableChangeBrandReleasesTheOldInstrumentAndShowsTheNewOne()
        {
            Run((main, ui) =>
            {
                var board = OpenBoard(main, "GOLD");
                var four = OpenOther(main, board, "four_price");
                // Closing the board must not release GOLD, because the four-price table still
                // shows it.
                board.Close();
                Assert.Contains(Program.commManage.listNeedRequest, s => s.refcd == "GOLD");

                // Switching the table to PLAT releases GOLD, now held by no window, and registers
                // PLAT.
                four.ChangeBrand("PLAT");
                Assert.True(Ui.Pump(() => four.Text.EndsWith(Program.masterStorage.GetRefMst("PLAT").refname)));
                Assert.DoesNotContain(Program.commManage.listNeedRequest, s => s.refcd == "GOLD");
                Assert.Contains(Program.commManage.listNeedRequest, s => s.refcd == "PLAT");
            });
        }

        [Fact]
        public void CurrencyToggleShowsADollarBoardInYenAtTheUsdJpyRate()
        {
            Run((main, ui) =>
            {
                // GOLDUSD: dollars per ounce (1 decimal), djerefcd GOLD (yen per gram, no decimals)
                Assert.True(Program.dataStorage.requestForexInfo());    // as the program does at its start
                var board = OpenBoard(main, "GOLDUSD");
                var chk = Field<CheckBox>(board, "chkExchange");
                Assert.True(chk.Visible);
                chk.Checked = true;
                int latest = Array.IndexOf(Csv(board)[1].Split(','), "最新値");
                // The close carries one decimal, so it is multiplied by 0.1, then by the rate and
                // by 0.0321507, and rounded half away from zero. A close of 20000 at a rate of 150
                // gives 2000.0 × 150 × 0.0321507 ≈ 9645.2, shown as "9645".
                Func<string> yen = () => N((long)Math.Round(Months("GOLDUSD")[0].close * 0.1m
                    * Convert.ToDecimal((double)Program.dataStorage.fltQuoteUsdJpy) * 0.0321507m, MidpointRounding.AwayFromZero));
                // The float rate is widened to double before Convert.ToDecimal, so the expected
                // value is recomputed on each pump and the rate is read as it stands then.
                Assert.True(Ui.Pump(() => Csv(board)[2].Split(',')[latest] == yen()), Csv(board)[2] + " / " + yen());
            });
        }

        [Fact]
        public void OtherTableMenuOfACmUserHidesTheSameItemsAsTheBoard()
        {
            Run((main, ui) =>
            {
                var board = OpenBoard(main, "GOLD");
                var four = OpenOther(main, board, "four_price");
                // The user level is changed after both windows are open. Each menu rechecks it
                // when it opens, so calling the opening handler directly is enough.
                Program.masterStorage.userlevel = "CM";
                foreach (Form f in new Form[] { board, four })
                {
                    // Items 4, 5 and 6 of each context menu must be unavailable to this level, on
                    // the board and on the other table alike.
                    Call(f, "cmsQuote_Opening", null, new System.ComponentModel.CancelEventArgs());
                    // 市況, チャート, ビューチャート
                    Assert.All(new[] { 4, 5, 6 }, i => Assert.False(f.ContextMenuStrip.Items[i].Available));
                }
            });
        }

        [Fact]
        public void PortfolioAndSnapshotWindowsListTheirInstrumentsLiveAndReloadOnAPortfolioChange()
        {
            Run((main, ui) =>
            {
                main.menuCtrl.GetMenuItem("", "1").PerformClick();
                var pf = main.MdiChildren.OfType<SnapshotForm>().Last();
                OwnTicks(pf);
                // Portfolio 1's definition gives the window title and the instruments in its row
                // order.
                var def = Program.masterStorage.lstMyportfolio.Find(p => p.portfNo == 1);
                var csv = Csv(pf);
                Assert.Equal(def.snapName, csv[0]);
                Assert.Equal(def.refCds.Select(r => Program.masterStorage.GetRefMst(r).refshort.Trim()), csv.Skip(2).Select(l => l.Split(',')[0]));
                // The portfolio window has no ask column. The snapshot for portfolio 2 later does
                // have one.
                Assert.DoesNotContain("売気配", csv[1].Split(','));

                // a tick of the shown month changes its row only
                var gold = Program.dataStorage.dicSnapshot["GOLD" + Commons.GetActDlvm("GOLD", Program.masterStorage.GetTradeDate("GOLD"), true)];
                var tick = gold;
                tick.close = gold.close + 3;
                pf.OnMsgEventRealTick(null, new MainCtrl.MsgEventRealTickArgs(tick));
                Assert.True(Ui.Pump(() => Csv(pf)[2].Split(',')[2] == N(gold.close + 3)));
                // The second instrument's line must be exactly as it was before the tick.
                Assert.Equal(csv[3], Csv(pf)[3]);

                // the portfolio is changed elsewhere: the window reads it again
                def.refCd = "{GSPOT}";
                // After refCd is replaced with the single GSPOT entry, raising the portfolio event
                // makes the window read its definition again: two header lines and one instrument
                // line.
                Program.mctrl.RaiseMsgEventMyPortfolio(null);
                Assert.True(Ui.Pump(() => Csv(pf).Length == 3));
                Assert.Equal(Program.masterStorage.GetRefMst("GSPOT").refshort.Trim(), Csv(pf)[2].Split(',')[0]);

                // the snapshot list of the menu row "S", with asks and bids for portfolio 2
                Menu(main, m => m.menutyp == "S");
                // The "S" menu row opens a snapshot window whose line count follows the snapshot
                // list stored under its code.
                var snap = main.MdiChildren.OfType<SnapshotForm>().Last();
                var list = Program.dataStorage.dicSnapshotList[snap.snapshotCode];
                Assert.Equal(2 + list.Count, Csv(snap).Length);
                main.menuCtrl.GetMenuItem("", "2").PerformClick();
                Assert.Contains("売気配", Csv(main.MdiChildren.OfType<SnapshotForm>().Last())[1].Split(','));
            });
        }
    }
}
