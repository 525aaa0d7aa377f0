/*
 * Drives the main MDI window through its menu, tab control, toolbar and notification handler, and
 * checks the resulting menu tree, child windows and workspace state. Each test runs inside Run
 * from WindowScenario, which passes the server object, the main window and a ui helper. In the
 * menu test a second lambda rewrites server data files, and the assertions depend on the edited
 * values. Menu picks a row by predicate or by item name. Ui.Pump keeps processing messages until a
 * condition holds, and ui.On and ui.Answer queue responses for the dialogs an action shows.
 * TabTexts, Layout and Center turn tabs and windows into plain values for comparison.
 */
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
    /// The main window (mdiParent, MenuCtrl, TabControlEx, EpForm) against the stand-in server:
    /// the menu of the GMI rows, workspaces, the end-of-session layout, notifications, reconnect.
    /// </summary>
    public class MainWindowTests
    {
        /// <summary>
        /// Tab captions can carry padding, as the " 為替 " caption set in the layout test shows, so
        /// they are trimmed before comparison.
        /// </summary>
        private static string[] TabTexts(mdiParent main)
        {
            return main.tabWorkSpace.TabPages.Cast<TabPage>().Select(p => p.Text.Trim()).ToArray();
        }

        /// <summary>
        /// Runs once with level AA and once with FX; the compliance top item must appear only in
        /// the FX case.
        /// </summary>
        [Theory]
        [InlineData("AA", false)]
        [InlineData("FX", true)]
        public void MenuIsBuiltFromTheServerRowsWithTheComplianceRowsOnlyForOtherLevels(string level, bool compliance)
        {
            Run((srv, main, ui) =>
            {
                var strip = main.menuCtrl.mspMainMenu;
                // Confirms that the account.json edit in the setup lambda reached the signed-in
                // master data before the menu is checked.
                Assert.Equal(level, Program.masterStorage.userlevel);
                var tops = strip.Items.Cast<ToolStripItem>().Select(i => i.Name).ToList();
                var expected = new List<string> { "file", "edit", "quote", "chart", "news", "indicative", "view", "settings", "window", "help" };
                // For FX the compliance item sits at index 6, after indicative, which moves view,
                // settings, window and help down by one.
                if (compliance) expected.Insert(6, "compliance");
                Assert.Equal(expected, tops);

                // level 2 in menuseq order, "Z" rows as separators, level 3 under the row before it
                var file = (ToolStripMenuItem)strip.Items["file"];
                // Separators are mapped to "-" so the expected sequence shows where the Z rows
                // fell.
                var rows = file.DropDownItems.Cast<ToolStripItem>().Select(i => i is ToolStripSeparator ? "-" : i.Name).ToArray();
                Assert.Equal(new[] { "ws_new", "ws_open", "ws_exit_open", "ws_close", "ws_update", "ws_saveas", "ws_all_update", "ws_all_close",
                    "-", "ws_server", "-", "page_setting", "print_preview", "print", "regist_print", "-", "exit" }, rows);
                // ws_server holds a level 3 submenu of its own, built from the rows that follow
                // it.
                var server = (ToolStripMenuItem)file.DropDownItems["ws_server"];
                Assert.Equal(new[] { "ws_server_open", "ws_server_save" }, server.DropDownItems.Cast<ToolStripItem>().Select(i => i.Name));

                // sc1 modifiers + first letter of sc2
                Assert.Equal(Keys.Control | Keys.N, main.menuCtrl.GetMenuItem("ws_new").ShortcutKeys);
                // Shift and Control combine into a single shortcut together with S.
                Assert.Equal(Keys.Shift | Keys.Control | Keys.S, main.menuCtrl.GetMenuItem("ws_all_update").ShortcutKeys);
                // ws_close gets Keys.None, so a row without shortcut data adds no key binding.
                Assert.Equal(Keys.None, main.menuCtrl.GetMenuItem("ws_close").ShortcutKeys);

                // quote rows of unknown symbols are left out; the "window" row lists the windows
                var commodities = AllItems(strip.Items).Single(i => i.Name == "quote_cm");
                // The 未登録銘柄 row appended to menu.csv in the setup lambda does not appear; only the
                // five known names remain, in menu order.
                Assert.Equal(new[] { "金標準先物", "白金標準先物", "とうもろこし", "金現物", "ドル建て金先物" }, commodities.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
                // MdiWindowListItem makes WinForms list the open MDI children under the window
                // item.
                Assert.Same(strip.Items["window"], strip.MdiWindowListItem);
            }, srv =>
            {
                // Sets userlevel by plain text replacement, so it depends on the exact spacing of
                // the field in account.json; for AA the replace changes nothing.
                var account = Path.Combine(srv.DataDir, "master", "account.json");
                File.WriteAllText(account, File.ReadAllText(account).Replace("\"userlevel\": \"AA\"", "\"userlevel\": \"" + level + "\""));
                // a quote row whose symbol the master does not know
                File.AppendAllText(Path.Combine(srv.DataDir, "master", "menu.csv"), "30150,ZZ,Q,3,未登録銘柄,NOSUCH,,CM,GLD,,,,,\n");
            });
        }

        /// <summary>
        /// Builds one string per child, ordered by nStartupNo, holding the form ident, the
        /// workspace index, the quote code (or the caption for a non-quote window) and the bounds,
        /// so two sessions can be compared as lists.
        /// </summary>
        private static List<string> Layout(mdiParent main)
        {
            return main.MdiChildren.Cast<EpForm>().OrderBy(f => f.nStartupNo)
                .Select(f => f.formIdent + "/" + f.nWorkSpace + "/" + ((f as QuoteForm)?.mstRefcd.refcd ?? f.Text) + "/" + f.Bounds).ToList();
        }

        [Fact]
        public void EndOfSessionLayoutIsSavedAtExitAndRestoredFromTheMenu()
        {
            Run((main, ui) =>
            {
                // Opens a board and a headline window in workspace 0, then a second workspace with
                // a USDJPY board, and switches to small toolbar icons so intTbDisp can be checked
                // after the restart.
                Menu(main, m => m.menutyp == "Q" && m.refcd == "JPIDX");
                Menu(main, m => m.menutyp == "H");
                Menu(main, "ws_new");
                Menu(main, m => m.menutyp == "Q" && m.refcd == "USDJPY");
                Menu(main, "tb_icon_small");
                Assert.True(Ui.Pump(() => main.MdiChildren.Length == 3));
                // Renames the second tab with padding so the round trip has to keep the name and
                // still show it trimmed.
                main.tabWorkSpace.TabPages[1].Text = " 為替 ";
                var before = Layout(main);

                // exit: the layout goes to workspace/window.json
                main.Close();
                // The layout file must exist once Close returns, before the second window starts.
                Assert.True(File.Exists(Commons.GetWorkspacePath() + Commons.WINDOW_SAVE_FILE));
                // the next start signs in again
                Program.commManage = new CommManage("CON");

                // This second mdiParent plays the next start and uses the CommManage assigned just
                // above.
                var next = new mdiParent();
                try
                {
                    next.Show();
                    Assert.True(Ui.Pump(() => next.Visible));
                    // the main window settings come back at start, the windows from the menu
                    Assert.Equal(1, next.intTbDisp);
                    Assert.Empty(next.MdiChildren);
                    Menu(next, "ws_exit_open");
                    Assert.True(Ui.Pump(() => next.MdiChildren.Length == 3));
                    Assert.Equal(new[] { "ワークスペース : 1", "為替" }, TabTexts(next));
                    // The tab that was selected at exit, the second one, is selected again.
                    Assert.Equal(1, next.tabWorkSpace.SelectedIndex);
                    // Ident, workspace, instrument and bounds all match, so positions come back
                    // pixel for pixel.
                    Assert.Equal(before, Layout(next));
                    // only the selected workspace is on screen
                    Assert.All(next.MdiChildren.Cast<EpForm>(), f => Assert.Equal(f.nWorkSpace == 1, f.Visible));
                }
                finally { next.blnExitFlag = true; next.Dispose(); }
            });
        }

        [Fact]
        public void DraggingATabSwapsTheWorkspacesWithTheirWindows()
        {
            Run((main, ui) =>
            {
                // Two ws_new calls give three workspaces; JPIDX stays in workspace 0 and USDJPY
                // opens in workspace 2, the one selected after the second ws_new.
                Menu(main, m => m.menutyp == "Q" && m.refcd == "JPIDX");
                Menu(main, "ws_new");
                Menu(main, "ws_new");
                Menu(main, m => m.menutyp == "Q" && m.refcd == "USDJPY");
                var jpidx = main.MdiChildren.Cast<EpForm>().Single(f => f.nWorkSpace == 0);
                var usdjpy = main.MdiChildren.Cast<EpForm>().Single(f => f.nWorkSpace == 2);
                // Lets pending messages run so the tab geometry read by GetTabRect is settled.
                Application.DoEvents();

                // the third tab dragged over the first
                var tab = main.tabWorkSpace;
                var page = tab.TabPages[2];
                var over = tab.PointToScreen(Center(tab.GetTabRect(0)));
                // Call invokes the protected OnDragOver with the third page as drag data and a
                // screen point at the centre of the first tab.
                Call(tab, "OnDragOver", new DragEventArgs(new DataObject(page), 0, over.X, over.Y, DragDropEffects.All, DragDropEffects.None));

                // The first and third workspaces swap while the second stays where it is.
                Assert.Equal(new[] { "ワークスペース : 3", "ワークスペース : 2", "ワークスペース : 1" }, TabTexts(main));
                // lstWorkSpaceInfo is reordered in step with the tab pages.
                Assert.Equal(TabTexts(main), main.lstWorkSpaceInfo.Select(w => w.wsname));
                Assert.Same(page, tab.SelectedTab);
                // Windows move with their workspace: USDJPY now belongs to index 0 and is shown as
                // the selected tab, while JPIDX moves to index 2 and is hidden.
                Assert.Equal(0, usdjpy.nWorkSpace);
                Assert.Equal(2, jpidx.nWorkSpace);
                Assert.True(usdjpy.Visible);
                Assert.False(jpidx.Visible);
            });
        }

        [Fact]
        public void ServerWorkspaceOpensUnderItsServerNameWithoutTheLocalFile()
        {
            Run((main, ui) =>
            {
                Menu(main, m => m.menutyp == "Q" && m.refcd == "JPIDX");
                // a tab last saved to a local file
                main.tabWorkSpace.TabPages[0].Text = " ws1main ";
                // Gives the tab a local file name, which the later server open must not carry
                // over.
                main.lstWorkSpaceInfo[0].filename = Path.Combine(Path.GetFullPath(Commons.GetWorkspacePath()), "ws1main.json");
                // The dialog action is registered before the menu call because WsSelectFrm is
                // shown during ws_server_save.
                ui.On<WsSelectFrm>(d =>
                {
                    Ui.Find<TextBox>(d, "txtWsName").Text = "SrvWS1";
                    Ui.Click(d, "btnAction");
                });
                Menu(main, "ws_server_save");
                // Queues Yes for the message box that follows the save dialog.
                ui.Answer(DialogResult.Yes);
                // Closing the workspace disposes the JPIDX window, so the server open below starts
                // with no children.
                Menu(main, "ws_close");

                // opened from the server: a tab of the server name; again: asked, and reopened in place
                ui.On<WsSelectFrm>(d => Ui.Click(d, "btnAction"));
                Menu(main, "ws_server_open");
                Assert.True(Ui.Pump(() => main.MdiChildren.Length == 1));
                // The second open asks first; Yes reopens the same workspace in place instead of
                // adding another tab.
                ui.On<WsSelectFrm>(d => Ui.Click(d, "btnAction")).Answer(DialogResult.Yes);
                Menu(main, "ws_server_open");
                // A Pending of 0 shows that both queued responses were used up.
                Assert.Equal(0, ui.Pending);
                // Counts only undisposed children, because the replaced window may still be listed
                // while it is being disposed.
                Assert.True(Ui.Pump(() => main.MdiChildren.Count(f => !f.IsDisposed) == 1));
                Assert.Equal(new[] { "ワークスペース : 2", "SrvWS1" }, TabTexts(main));
                // it lives on the server: 上書き保存 asks for a file
                Assert.Null(main.lstWorkSpaceInfo[1].filename);
            });
        }

        [Fact]
        public void TilingKeepsAViewChartShownWhenTheOtherWindowsAreMinimized()
        {
            Run((main, ui) =>
            {
                Menu(main, m => m.menutyp == "Q" && m.refcd == "JPIDX");
                var board = main.MdiChildren.OfType<QuoteForm>().Single();
                // The view_chart_000000 item of the board's context menu opens a ViewChartFrm.
                AllItems(board.ContextMenuStrip.Items).First(i => i.Name == "view_chart_000000").PerformClick();
                var view = main.MdiChildren.OfType<ViewChartFrm>().Single();
                // Minimising the board leaves the view chart as the only normal window when tile
                // runs.
                board.WindowState = FormWindowState.Minimized;
                Menu(main, "tile");
                Assert.True(view.Visible);
            });
        }

        [Fact]
        public void FontSettingWithNoWindowOpenDoesNothing()
        {
            Run((main, ui) =>
            {
                // With no child open, font_setting must neither open a window nor fail.
                Menu(main, "font_setting");
                Assert.Empty(main.MdiChildren);
            });
        }

        [Fact]
        public void ArrowButtonsTurnTheBoardToTheMastersNeighbouringInstrument()
        {
            Run((main, ui) =>
            {
                Menu(main, m => m.menutyp == "Q" && m.refcd == "GOLD");
                var board = main.MdiChildren.OfType<QuoteForm>().Single();
                Assert.True(Ui.Pump(() => main.ActiveMdiChild == board));
                // 同一取引所他銘柄次/前 follow brdnext/brdprev; GOLD has no other exchange (excnext empty)
                Field<ToolStripButton>(main, "tlsArrowDown32").PerformClick();
                Assert.Equal("PLAT", board.mstRefcd.refcd);
                // The right arrow leaves the board on PLAT, so with no other-exchange entry the
                // board does not change.
                Field<ToolStripButton>(main, "tlsArrowRight32").PerformClick();
                Assert.Equal("PLAT", board.mstRefcd.refcd);
                Field<ToolStripButton>(main, "tlsArrowUp32").PerformClick();
                Assert.Equal("GOLD", board.mstRefcd.refcd);
            });
        }

        /// <summary>
        /// Integer division rounds down, so a rectangle at (10, 0) sized 80 by 21 gives (50, 10).
        /// </summary>
        private static System.Drawing.Point Center(System.Drawing.Rectangle r)
        {
            return new System.Drawing.Point(r.X + r.Width / 2, r.Y + r.Height / 2);
        }

        [Theory]
        [InlineData("E113", false, false)]   // ignored
        [InlineData("M004", true, false)]    // notices, the program goes on
        [InlineData("E114", true, false)]    // the active window closes
        [InlineData("E203", true, true)]     // signed in elsewhere
        [InlineData("X999", true, true)]     // unknown codes end the program too
        public void ServerNotificationsShowTheirMessageAndTheExitCodesCloseTheProgram(string code, bool message, bool exit)
        {
            Run((main, ui) =>
            {
                Menu(main, m => m.menutyp == "Q" && m.refcd == "JPIDX");
                var board = main.MdiChildren.Single();
                Assert.True(Ui.Pump(() => main.ActiveMdiChild == board));
                // An OK answer is queued only for codes that are expected to show a message.
                if (message) ui.Answer(DialogResult.OK);

                // Calls the handler directly on the UI thread, as if MainCtrl had raised the
                // notification.
                main.OnMsgEventNotification(Program.commManage, new MainCtrl.MsgEventNotificationArgs(code, ""));
                // m_exitFlag is already set when the handler returns, before any message is
                // answered.
                Assert.Equal(exit, Program.commManage.m_exitFlag);
                // The wait gets a longer limit when a message is expected. Its result is not
                // checked here; the asserts that follow report the state.
                Ui.Pump(() => ui.Pending == 0 && (!exit || main.IsDisposed), message ? 20 : 4);
                Assert.Equal(0, ui.Pending);
                Assert.Equal(exit, main.IsDisposed);
                // The board closes for E114, which closes the active window, and for every exit
                // code.
                Assert.Equal(code == "E114" || exit, board.IsDisposed);
            });
        }

        [Fact]
        public void ReconnectFromTheMenuReplacesTheLinkAndReopensTheWindows()
        {
            Run((main, ui) =>
            {
                Menu(main, m => m.menutyp == "Q" && m.refcd == "JPIDX");
                var old = Program.commManage;
                Menu(main, "reconnect");
                // Reconnect puts a new, connected CommManage in Program.commManage in place of the
                // old one.
                Assert.True(Ui.Pump(() => Program.commManage != old && Program.commManage.m_connectFlag));
                // the forced sign-in of the new link must not look like a second login
                Ui.Pump(() => false, 3);
                Assert.False(main.IsDisposed);
                Assert.False(Program.commManage.m_exitFlag);
                var board = main.MdiChildren.OfType<QuoteForm>().Single();
                // The board is reopened for the same instrument on the new link.
                Assert.Equal("JPIDX", board.mstRefcd.refcd);
            });
        }

        [Fact]
        public void AutoAdjustSnapsAMovedWindowToItsNeighbourAndDrawsTheGuideLine()
        {
            Run((main, ui) =>
            {
                Menu(main, m => m.menutyp == "Q" && m.refcd == "JPIDX");
                Menu(main, m => m.menutyp == "Q" && m.refcd == "USDJPY");
                Menu(main, "win_auto_adjust");
                Assert.True(main.blnWindowAutoAdjust);
                var fixedOne = (EpForm)main.MdiChildren[0];
                var moving = (EpForm)main.MdiChildren[1];
                // The fixed window covers x 0 to 300, and the moving one starts at x 400, well
                // clear of it.
                fixedOne.Bounds = new System.Drawing.Rectangle(0, 0, 300, 200);
                moving.Bounds = new System.Drawing.Rectangle(400, 250, 300, 200);

                // dragged to 10 px right of the neighbour's right edge
                moving.ResizeStart(moving.Bounds, main);
                moving.Location = new System.Drawing.Point(310, 250);
                moving.Moving();
                // A left edge at 310 is near the fixed window's right edge at 300, so a vertical
                // guide line is drawn at x 300 from the top down to the client height.
                Assert.Equal(new System.Drawing.Point(300, 0), main.point[0]);
                Assert.Equal(new System.Drawing.Point(300, main.ClientSize.Height), main.point[1]);
                moving.ResizeFinish();
                // Finishing the move snaps x from 310 to 300 and leaves y at 250.
                Assert.Equal(new System.Drawing.Point(300, 250), moving.Location);
                // point[1] goes back to (-1, -1) once the guide line is cleared.
                Assert.Equal(new System.Drawing.Point(-1, -1), main.point[1]);
            });
        }
    }
}
