/*
 * Drives the colour, various-settings and portfolio dialogs through the menus of a signed-in main
 * window. Each modal dialog is answered by a handler registered with ui.On before the menu command
 * that opens it. Most tests check three things in turn: the value in Program.masterStorage after
 * OK, what the windows already open do with it, and that srv.SignIn, which builds a new
 * MasterStorage, reads the same value back. A refusal is checked by queueing a message-box answer
 * with ui.Answer, clicking OK and finding the form still visible. The brand-picker theory instead
 * builds PfBrandForm directly on a list of slots and checks its ShowDialog result.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using zenlezo;
using static zenlezo.Tests.WindowScenario;

namespace zenlezo.Tests
{
    /// <summary>
    /// The settings dialogs of the 設定 and 相場 menus (ColorCnfFrm, VariousSettingForm, PfSettingForm
    /// with PfBrandForm): what OK saves through MasterStorage, what the open windows do with it, and
    /// what is refused.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// Runs once with OK and once with Cancel. Cancel must leave the stored colour and the open
        /// window as they were, and must raise no setColorHandler event.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ColourEditedInTheDialogIsSavedAndRecoloursTheOpenWindowsOnlyOnOk(bool ok)
        {
            Run((srv, main, ui) =>
            {
                // ms is the storage from before the sign-in near the end; after srv.SignIn the
                // stored colour has to be read from Program.masterStorage, because SignIn replaces
                // that object.
                var ms = Program.masterStorage;
                var head = LiteralTests.OpenMarketHeadlines(main);
                var list = Ui.Find<ListView>(head, "lvHead");
                // 文字 1 (L, DETAIL1): slot 1 is the text colour of the headline and body windows
                int before = ms.GetUserRgbTrgDetail(ms.mstUsrId.colorid, "L", Master.DetailTypeNo.DETAIL1).rgb[0];
                // Counts setColorHandler events: OK must raise exactly one, Cancel none.
                int raised = 0;
                Program.mctrl.setColorHandler += (s, e) => raised++;
                // The handler is registered before the menu command that shows ColorCnfFrm;
                // ui.Pending being 0 after Menu proves the handler ran.
                ui.On<ColorCnfFrm>(f =>
                {
                    var grid = Ui.Find<DataGridView>(f, "dgvColor");
                    var row = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "文字 1");
                    // as the colour dialog of a double-click leaves it
                    row.Cells[1].Style.BackColor = Color.Red;
                    Ui.Click(f, ok ? "btnOk" : "btnCancel");
                });
                Menu(main, m => m.filelink == "color");
                Assert.Equal(0, ui.Pending);

                // The expected colour is Red's ARGB (-65536) on OK, and otherwise the value read
                // before the dialog opened.
                int expected = ok ? Color.Red.ToArgb() : before;
                Assert.Equal(expected, ms.GetUserRgbTrgDetail(ms.mstUsrId.colorid, "L", Master.DetailTypeNo.DETAIL1).rgb[0]);
                Assert.Equal(ok ? 1 : 0, raised);
                // Ui.Pump runs the message loop until the predicate holds, so a recolour that
                // arrives after the click through the loop still counts.
                Assert.True(Ui.Pump(() => list.ForeColor.ToArgb() == expected));

                // signing in again reads the colours the server keeps
                srv.SignIn();
                // Program.masterStorage here is the object the new sign-in built, so a match shows
                // the colour came back from the server.
                Assert.Equal(expected, Program.masterStorage.GetUserRgbTrgDetail(ms.mstUsrId.colorid, "L", Master.DetailTypeNo.DETAIL1).rgb[0]);
            });
        }

        /// <summary>
        /// The snapshot background (相場表 SNAP1) must reach SnapshotForm windows while the QuoteForm
        /// board for GOLD keeps its own background.
        /// </summary>
        [Fact]
        public void SnapshotBackgroundEditedInTheDialogRecoloursTheSnapshotWindowsAndNotTheBoards()
        {
            Run((srv, main, ui) =>
            {
                // menutyp "S" opens a SnapshotForm; Last() takes the newest one.
                Menu(main, m => m.menutyp == "S");
                var snap = main.MdiChildren.OfType<SnapshotForm>().Last();
                Menu(main, m => m.menutyp == "Q" && m.refcd == "GOLD");
                var board = main.MdiChildren.OfType<QuoteForm>().Last();
                // The board background is taken before the dialog so it can be compared after the
                // change.
                int boardBack = board.BackColor.ToArgb();
                ui.On<ColorCnfFrm>(f =>
                {
                    var grid = Ui.Find<DataGridView>(f, "dgvColor");
                    // 相場表 SNAP1 (Q, DETAIL5): slot 1 is the background of the snapshot windows
                    var row = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "相場表 SNAP1");
                    row.Cells[1].Style.BackColor = Color.Navy;
                    Ui.Click(f, "btnOk");
                });
                Menu(main, m => m.filelink == "color");
                Assert.Equal(0, ui.Pending);
                // On failure the message shows the colour the snapshot window actually has.
                Assert.True(Ui.Pump(() => snap.BackColor.ToArgb() == Color.Navy.ToArgb()), snap.BackColor.ToString());
                Assert.Equal(boardBack, board.BackColor.ToArgb());

                // after the next sign-in a snapshot window opens in the colour the server keeps
                srv.SignIn();
                // A snapshot window opened after the new sign-in must start out in Navy.
                Menu(main, m => m.menutyp == "S");
                Assert.Equal(Color.Navy.ToArgb(), main.MdiChildren.OfType<SnapshotForm>().Last().BackColor.ToArgb());
            });
        }

        /// <summary>
        /// A month count of 0 is refused with a message, leaving the dialog open and the stored
        /// count at 12; 6 is then accepted and saved along with both checkboxes.
        /// </summary>
        [Fact]
        public void VariousSettingsRefuseABadMonthCountThenSaveAndApply()
        {
            Run((srv, main, ui) =>
            {
                var ms = Program.masterStorage;
                // Precondition: the ws_server menu item is available while wspace is on; after the
                // save it must be gone.
                Assert.True(MenuItem(main, m => m.filelink == "ws_server").Available);
                var head = LiteralTests.OpenMarketHeadlines(main);
                bool stayed = false;
                ui.On<VariousSettingForm>(f =>
                {
                    // The dialog opens on the stored month count, 12 in the server's data.
                    Assert.Equal("12", Ui.Find<TextBox>(f, "txtDlvmumax").Text);
                    Ui.Find<CheckBox>(f, "chkWspace").Checked = false;
                    Ui.Find<CheckBox>(f, "chkAutonet").Checked = false;
                    Ui.Find<TextBox>(f, "txtDlvmumax").Text = "0";
                    // Queues the answer to the message box that refusing "0" brings up.
                    ui.Answer(DialogResult.OK);
                    Ui.Click(f, "btnOk");
                    // stayed is true only if the form is still visible and dlvmumax was not
                    // changed by the refused OK.
                    stayed = f.Visible && ms.mstUsrId.dlvmumax == 12;
                    Ui.Find<TextBox>(f, "txtDlvmumax").Text = "6";
                    // The second OK, with 6, saves the settings and closes the dialog.
                    Ui.Click(f, "btnOk");
                });
                Menu(main, m => m.filelink == "setting");
                Assert.Equal(0, ui.Pending);
                Assert.True(stayed);

                Assert.Equal(6, ms.mstUsrId.dlvmumax);
                Assert.False(ms.mstUsrId.wspace);
                Assert.False(ms.mstUsrId.autonet);
                // the server workspace menu goes; the month count rebuilt the windows (ReconnectProc)
                Assert.False(MenuItem(main, m => m.filelink == "ws_server").Available);
                // Exactly one headline window exists, and it is a new object with the same title,
                // so the old one was closed and reopened.
                var again = main.MdiChildren.OfType<LiteralHeadFrm>().Single();
                Assert.NotSame(head, again);
                Assert.Equal("商品市況", again.Text);

                // A new sign-in reads back 6 and both flags off.
                srv.SignIn();
                Assert.Equal(6, Program.masterStorage.mstUsrId.dlvmumax);
                Assert.False(Program.masterStorage.mstUsrId.wspace);
                Assert.False(Program.masterStorage.mstUsrId.autonet);
            });
        }

        /// <summary>Selects the brands of these codes in the picker (their category first).</summary>
        private static void Pick(PfBrandForm f, params string[] codes)
        {
            // Sets the category combo to the first code's reftyp, as a string, so the brand list
            // shows that category; every code must belong to it. Then the selection is cleared and
            // each code is selected by its index among the items. A code missing from the list
            // gives FindIndex -1, and SetSelected throws ArgumentOutOfRangeException for it. With
            // no codes the category is left as it is and nothing is selected.
            var category = Ui.Find<ComboBox>(f, "cmbCategory");
            var brands = Ui.Find<ListBox>(f, "lstBrand");
            if (codes.Length > 0) category.SelectedValue = Program.masterStorage.dicMstRefcd[codes[0]].reftyp.ToString();
            brands.ClearSelected();
            foreach (var code in codes)
            {
                brands.SetSelected(brands.Items.Cast<PfMstBase>().ToList().FindIndex(b => b.Code == code), true);
            }
        }

        /// <summary>
        /// Both PfSettingForm and PfBrandForm have a list named lstBrand; this returns it for
        /// either form.
        /// </summary>
        private static ListBox Rows(Form f) { return Ui.Find<ListBox>(f, "lstBrand"); }

        [Fact]
        public void PortfolioEditedAndSavedReloadsTheOpenPortfolioWindow()
        {
            Run((srv, main, ui) =>
            {
                // menutyp "1" opens the snapshot of portfolio 1; Single also checks that it is the
                // only MDI child.
                Menu(main, m => m.menutyp == "1");
                var snap = main.MdiChildren.OfType<SnapshotForm>().Single();
                Assert.Equal("スナップショット - マイポートフォリオ1", snap.Text);
                bool refused = false;
                ui.On<PfSettingForm>(f =>
                {
                    // portfolio 1: GOLD, PLAT, CORN
                    Assert.Equal(new[] { "金", "白金", "コーン" }, Rows(f).Items.Cast<PfBrand>().Where(b => b.RefCode != null).Select(b => b.Name));
                    // PLAT up, CORN deleted, USDJPY added at the end, GOLD changed to GSPOT
                    Rows(f).SelectedIndex = 1;
                    // Rows with a null RefCode are empty slots and are left out of the check
                    // above. Moving index 1 up turns GOLD, PLAT, CORN into PLAT, GOLD, CORN.
                    Ui.Click(f, "btnUp");
                    // Index 2 is now CORN; the queued Yes confirms its deletion.
                    Rows(f).SelectedIndex = 2;
                    ui.Answer(DialogResult.Yes);
                    Ui.Click(f, "btnDelete");
                    ui.On<PfBrandForm>(b => { Pick(b, "USDJPY"); Ui.Click(b, "btnOk"); });
                    // btnAdd opens the picker, and USDJPY is appended: PLAT, GOLD, USDJPY.
                    Ui.Click(f, "btnAdd");
                    // Index 1 is GOLD; btnChange replaces it with GSPOT, giving PLAT, GSPOT,
                    // USDJPY.
                    Rows(f).SelectedIndex = 1;
                    ui.On<PfBrandForm>(b => { Pick(b, "GSPOT"); Ui.Click(b, "btnOk"); });
                    Ui.Click(f, "btnChange");
                    Assert.Equal("GSPOT", ((PfBrand)Rows(f).Items[1]).RefCode);   // the list shows the change
                    // a portfolio without a name is refused
                    Ui.Find<TextBox>(f, "txtName").Text = " ";
                    // A name of only a space must be refused; OK answers the message it brings up.
                    ui.Answer(DialogResult.OK);
                    Ui.Click(f, "btnOk");
                    // refused is true only if the dialog is still open after that OK.
                    refused = f.Visible;
                    Ui.Find<TextBox>(f, "txtName").Text = "主力";
                    // The second OK, with the name 主力, saves and closes.
                    Ui.Click(f, "btnOk");
                });
                // menutyp "U" opens PfSettingForm for the portfolios.
                Menu(main, m => m.menutyp == "U");
                Assert.Equal(0, ui.Pending);
                Assert.True(refused);

                var saved = Program.masterStorage.lstMyportfolio.Single(p => p.portfNo == 1);
                Assert.Equal("主力", saved.snapName);
                Assert.Equal(new[] { "PLAT", "GSPOT", "USDJPY" }, saved.refCds);
                // tblCount is the number of brands kept, 3 after one delete and one add.
                Assert.Equal(3, saved.tblCount);
                // The open snapshot window takes the new portfolio name into its title.
                Assert.True(Ui.Pump(() => snap.Text == "スナップショット - 主力"));

                srv.SignIn();
                Assert.Equal(new[] { "PLAT", "GSPOT", "USDJPY" }, Program.masterStorage.lstMyportfolio.Single(p => p.portfNo == 1).refCds);
            });
        }

        /// <summary>
        /// slots gives the list: a null is a free slot, a code a filled one. Picking CORN and PLAT
        /// into GOLD, PLAT, free is refused because PLAT is already there. Picking two brands into
        /// GOLD, free is refused because only one slot is free. Picking CORN into GOLD, PLAT, free
        /// is accepted. A change of GOLD in the full list GOLD, PLAT is accepted, because the
        /// replaced slot is reused.
        /// </summary>
        [Theory]
        [InlineData("", new string[0], new string[0], false)]                                  // nothing selected
        [InlineData("", new[] { "GOLD", "PLAT", null }, new[] { "CORN", "PLAT" }, false)]      // PLAT is there already
        [InlineData("", new[] { "GOLD", null }, new[] { "PLAT", "CORN" }, false)]              // 1 + 2 > 2 slots
        [InlineData("", new[] { "GOLD", "PLAT", null }, new[] { "CORN" }, true)]
        [InlineData("GOLD", new[] { "GOLD", "PLAT" }, new[] { "CORN" }, true)]                 // change in a full list
        public void BrandPickerRefusesWhatTheListCannotTake(string change, string[] slots, string[] pick, bool accepted)
        {
            // Only masters are needed here, so the test signs in and runs the dialog on Ui.Run
            // without opening a main window.
            using (var srv = StandInServer.Start())
            {
                srv.SignIn();
                Ui.Run(() =>
                {
                    using (var ui = new Ui())
                    {
                        // A null code becomes an empty PfBrand (a free slot); any other code
                        // becomes a brand whose code doubles as its name.
                        var list = slots.Select(c => c == null ? new PfBrand() : new PfBrand(c, c)).ToList();
                        bool stayed = false;
                        ui.On<PfBrandForm>(f =>
                        {
                            Pick(f, pick);
                            // Only a refused pick shows a message, so an OK answer is queued only
                            // for that case.
                            if (!accepted) ui.Answer(DialogResult.OK);
                            Ui.Click(f, "btnOk");
                            if (accepted) return;
                            // refused after its message: still open for another choice
                            stayed = f.DialogResult == DialogResult.None && ui.Pending == 0;
                            // Cancel then closes the dialog, so ShowDialog returns Cancel for
                            // every refused case.
                            Ui.Click(f, "btnCancel");
                        });
                        // An empty change uses the add constructor; otherwise the second argument
                        // is the code of the slot being replaced.
                        using (var f = change == "" ? new PfBrandForm(list) : new PfBrandForm(list, change))
                        {
                            Assert.Equal(accepted ? DialogResult.OK : DialogResult.Cancel, f.ShowDialog());
                            Assert.Equal(!accepted, stayed);
                            // On OK, SelectedBrands must hold the picked codes in the order they
                            // were picked.
                            if (accepted) Assert.Equal(pick, f.SelectedBrands.Select(b => b.RefCode));
                        }
                        Assert.Equal(0, ui.Pending);
                        // Both asserts run after the dialog has closed: the queue must be empty
                        // and ui.Unexpected must hold nothing.
                        Assert.Empty(ui.Unexpected);
                    }
                });
            }
        }
    }
}
