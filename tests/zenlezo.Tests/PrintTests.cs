using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;
using zenlezo;
using static zenlezo.Tests.WindowScenario;

namespace zenlezo.Tests
{
    /// <summary>
    /// Printing (menus page_setting and regist_print, PrintCtrl) against the stand-in server. Mono
    /// prints only with a printer installed (CUPS with printer-driver-cups-pdf, README).
    /// </summary>
    public class PrintTests
    {
        /// <summary>
        /// Reads what the dialog's OK step stored, so it only gives the new values once the dialog
        /// has closed.
        /// </summary>
        private static PrintCtrl.PritatraPrintSetting SavedPageSetup()
        {
            var json = LocalStorage.GetUserCfg(Program.masterStorage.userid, "PRINT_SET");
            // UTF-8 bytes keep the Japanese header and footer text intact for the serializer.
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return (PrintCtrl.PritatraPrintSetting)JsonSerializer.Serializer<PrintCtrl.PritatraPrintSetting>().ReadObject(ms);
            }
        }

        [Fact]
        public void PageSetupIsSavedAndReadBackAtTheNextStart()
        {
            Run((srv, main, ui) =>
            {
                // Registered before Menu opens the dialog, so it runs while the dialog is shown
                // and must close it itself.
                ui.On<EpPageSetupDialog>(d =>
                {
                    Ui.Find<TextBox>(d, "header_txt").Text = "朝の相場\r\n2行目";
                    Ui.Find<TextBox>(d, "footer_txt").Text = "社外秘";
                    Ui.Find<RadioButton>(d, "landscape_rb").Checked = true;
                    Ui.Find<NumericUpDown>(d, "marginLeft_num").Value = 20m;
                    Ui.Find<CheckBox>(d, "showDate_cb").Checked = false;
                    Ui.Find<ComboBox>(d, "f_align_combo").SelectedIndex = 0;
                    Ui.Click(d, "ok_btn");
                });
                Menu(main, "page_setting");
                Assert.Equal(0, ui.Pending);

                var saved = SavedPageSetup();
                Assert.Equal("朝の相場\n2行目", saved.header_str);
                Assert.Equal("社外秘", saved.footer_str);
                Assert.True(saved.landscape);
                // 20 mm is 20 / 25.4 * 100 = 78.74 hundredths of an inch, which rounds to 79.
                Assert.Equal(79, saved.margins.Left);   // 20 mm in 1/100 inch
                Assert.False(saved.showDate_cb);
                Assert.Equal(0, saved.f_align_comboIndex);
                Assert.Equal("", saved.h_font_str);     // fonts not chosen stay the defaults

                // the next start reads it back (mdiParent calls Init) and the dialog shows it
                PrintCtrl.Instance.Init(main);
                var shown = new List<object>();
                ui.On<EpPageSetupDialog>(d =>
                {
                    shown.Add(Ui.Find<TextBox>(d, "header_txt").Text);
                    shown.Add(Ui.Find<RadioButton>(d, "landscape_rb").Checked);
                    shown.Add(Ui.Find<NumericUpDown>(d, "marginLeft_num").Value);
                    shown.Add(Ui.Find<CheckBox>(d, "showDate_cb").Checked);
                    shown.Add(Ui.Find<ComboBox>(d, "f_align_combo").SelectedIndex);
                    Ui.Click(d, "cancel_btn");
                });
                Menu(main, "page_setting");
                // The margin comes back as 79 * 0.254 = 20.066 mm, shown as 20.1 rather than the
                // 20 that was typed.
                Assert.Equal(new object[] { "朝の相場\r\n2行目", true, 20.1m, false, 0 }, shown);

                // a stored setting that can't be read: the next start goes on and the page setup opens
                LocalStorage.UpdateUserCfg(Program.masterStorage.userid, "PRINT_SET", "{\"margins\":");
                // Clears the private static field instance by reflection, so the object behind
                // PrintCtrl.Instance starts over as it would at a fresh start.
                typeof(PrintCtrl).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                PrintCtrl.Instance.Init(main);
                ui.On<EpPageSetupDialog>(d => Ui.Click(d, "cancel_btn"));
                Menu(main, "page_setting");
                // Zero pending shows the cancel handler ran, so the dialog opened even though the
                // stored setting was unreadable.
                Assert.Equal(0, ui.Pending);
            });
        }

        [Fact]
        public void PageSetupRefusesMarginsWiderThanThePaper()
        {
            Run((srv, main, ui) =>
            {
                bool keptOpen = false;
                ui.On<EpPageSetupDialog>(d =>
                {
                    // 5000 typed in 左(mm) becomes the box's maximum
                    Ui.Find<NumericUpDown>(d, "marginLeft_num").Value = 1000m;
                    // Queued before the click, to close the message box that refuses the margin.
                    ui.Answer(DialogResult.OK);
                    Ui.Click(d, "ok_btn");
                    // DialogResult still None after OK means the dialog stayed open.
                    keptOpen = d.DialogResult == DialogResult.None;
                    Ui.Find<NumericUpDown>(d, "marginLeft_num").Value = 20m;
                    Ui.Click(d, "ok_btn");
                });
                Menu(main, "page_setting");
                Assert.Equal(0, ui.Pending);
                Assert.True(keptOpen);
                // Only the second, valid value is stored: 20 mm gives 79.
                Assert.Equal(79, SavedPageSetup().margins.Left);
            });
        }

        [Fact]
        public void RegisteredSetsAreSavedToTheServerAndListedAgain()
        {
            Run((srv, main, ui) =>
            {
                var layouts = Path.Combine(srv.DataDir, "master", "layouts.tsv");
                ui.On<RegistPrintListDlg>(d =>
                {
                    // new: the GOLD quote board and its daily chart
                    ui.On<RegistPrintSetDlg>(s =>
                    {
                        // A new set is offered a default name.
                        Assert.Equal("レイアウト1", Ui.Find<TextBox>(s, "registName").Text);
                        // The first item on the board tab, then (after switching to tab 1) the
                        // first item on the chart list, are added in that order.
                        Ui.Find<ListBox>(s, "soubaListBox").SelectedIndex = 0;
                        Ui.Click(s, "add_btn");
                        Ui.Find<TabControl>(s, "tabControl1").SelectedIndex = 1;
                        Ui.Find<ListBox>(s, "stockListBox").SelectedIndex = 0;
                        Ui.Click(s, "add_btn");
                        Ui.Click(s, "save_btn");
                    });
                    Ui.Click(d, "new_btn");
                    // rename it onto the stand-in's set: asked, then it replaces that set
                    Ui.Find<ListBox>(d, "registListBox").SelectedItem = "レイアウト1";
                    ui.On<RegistPrintSetDlg>(s =>
                    {
                        Ui.Find<TextBox>(s, "registName").Text = "朝の相場表";
                        // Yes answers the question asked because the new name matches an existing
                        // set.
                        ui.Answer(DialogResult.Yes);
                        Ui.Click(s, "save_btn");
                    });
                    Ui.Click(d, "edit_btn");
                    // After the rename only one set is listed, so the old entry was replaced
                    // rather than kept.
                    Assert.Equal(new[] { "朝の相場表" }, Ui.Find<ListBox>(d, "registListBox").Items.Cast<string>());
                    // OK answers the message box shown when the list dialog is closed.
                    ui.Answer(DialogResult.OK);
                    Ui.Click(d, "ok_btn");
                });
                Menu(main, "regist_print");
                Assert.Equal(0, ui.Pending);

                // saved with the data contract names, and listed again
                var saved = File.ReadAllLines(layouts);
                Assert.Single(saved);
                // The line starts with the user id and the set name.
                Assert.StartsWith("demo\t朝の相場表\t", saved[0]);
                // Each item is stored with a __type naming its data contract type and namespace.
                Assert.Contains("{\"__type\":\"SoubaSetting:#zenlezo\",\"printLabel\":\"金標準先物\",\"printType\":0,\"refcd\":\"GOLD\"}", saved[0]);
                Assert.Contains("{\"__type\":\"ChartSetting:#zenlezo\",", saved[0]);
                List<IPrintItemSetting> listed = null;
                ui.On<RegistPrintListDlg>(d =>
                {
                    // Captured before the delete, so the items can be checked after the dialog
                    // closes.
                    listed = d.printDefDic["朝の相場表"];
                    // delete it: the server keeps nothing
                    ui.Answer(DialogResult.Yes);
                    Ui.Click(d, "del_btn");
                    ui.Answer(DialogResult.OK);
                    Ui.Click(d, "ok_btn");
                });
                Menu(main, "regist_print");
                // Items come back in the order they were added: board, then chart.
                Assert.Equal(new[] { PRINT_TYPE.SOUBA, PRINT_TYPE.CHART }, listed.Select(i => i.printType).ToArray());
                Assert.Equal(new[] { "相場表", "チャート" }, listed.Select(i => i.printTypeName()));
                // Deleting the only set leaves the file with no lines.
                Assert.Empty(File.ReadAllLines(layouts));
            });
        }

        [Fact]
        public void DeleteWithNoSetListedDoesNothing()
        {
            // The setup writes a line holding only the user and a name, with no item fields.
            // Loading fails, the error box is answered OK, and the list stays empty.
            Run((srv, main, ui) =>
            {
                ui.Answer(DialogResult.OK);    // 登録印刷設定情報の取得に失敗
                ui.On<RegistPrintListDlg>(d =>
                {
                    Assert.Empty(Ui.Find<ListBox>(d, "registListBox").Items);
                    Ui.Click(d, "del_btn");
                    Ui.Click(d, "cancel_btn");
                });
                Menu(main, "regist_print");
                Assert.Equal(0, ui.Pending);
            }, srv => File.WriteAllText(Path.Combine(srv.DataDir, "master", "layouts.tsv"), "demo\t帳票\n"));
        }

        [Fact]
        public void PreviewOfARegisteredSetPagesTheFormsInsideTheMargins()
        {
            List<Bitmap> pages = null;
            Run((srv, main, ui) =>
            {
                ui.On<RegistPrintListDlg>(d =>
                {
                    // The print dialog is found by its title, and its OK button is found among
                    // nested controls.
                    ui.On<Form>(p => p.Text == "Print", p => Buttons(p).First(b => b.Text == "OK").PerformClick());
                    ui.On<PrintPreviewDialog>(v =>
                    {
                        // Printing through a PreviewPrintController renders each page to an image
                        // instead of a printer.
                        var controller = new PreviewPrintController();
                        v.Document.PrintController = controller;
                        v.Document.Print();
                        // Each page is copied into a Bitmap so that its pixels can be read with
                        // GetPixel after the preview closes.
                        pages = controller.GetPreviewPageInfo().Select(i => new Bitmap(i.Image)).ToList();
                        // Closing the preview lets preview_btn return, so cancel_btn can be
                        // clicked.
                        v.Close();
                    });
                    Ui.Click(d, "preview_btn");
                    Ui.Click(d, "cancel_btn");
                });
                Menu(main, "regist_print");
                Assert.Equal(0, ui.Pending);
            }, srv =>
            {
                // a set of the GOLD board, the GOLD daily chart, a market text and the PLAT weekly chart
                File.WriteAllText(Path.Combine(srv.DataDir, "master", "layouts.tsv"), "demo\t帳票\t\t["
                    + "{\"__type\":\"SoubaSetting:#zenlezo\",\"printLabel\":\"金標準先物\",\"printType\":0,\"refcd\":\"GOLD\"},"
                    + "{\"__type\":\"ChartSetting:#zenlezo\",\"printLabel\":\"金\",\"printType\":1,\"ashiType\":\"D\",\"dlvm\":\"TUNAGI\",\"refcd\":\"GOLD\"},"
                    + "{\"__type\":\"LiteralSetting:#zenlezo\",\"printLabel\":\"貴金属市況\",\"printType\":2,\"refcd\":\"1002\"},"
                    + "{\"__type\":\"ChartSetting:#zenlezo\",\"printLabel\":\"白金\",\"printType\":1,\"ashiType\":\"W\",\"dlvm\":\"TUNAGI\",\"refcd\":\"PLAT\"}]\t0\n");
            });
            // the board fits on page 1, a chart fills a page, a text starts a page: 4 pages
            Assert.Equal(4, pages.Count);
            // The page width is 827 pixels, and every page gets the same margin and header checks.
            foreach (var page in pages)
            {
                // margins 40/40/60/60 (1/100 inch, one pixel each): nothing drawn outside them,
                // the header at the top margin
                Assert.Equal(827, page.Width);
                // The 58 and 38 pixel bands stop 2 pixels short of the 60 and 40 margins, leaving
                // slack for drawing that touches the margin line.
                Assert.False(Ink(page, 0, 0, page.Width, 58), "top margin");
                Assert.False(Ink(page, 0, page.Height - 58, page.Width, 58), "bottom margin");
                Assert.False(Ink(page, 0, 0, 38, page.Height), "left margin");
                Assert.False(Ink(page, page.Width - 38, 0, 38, page.Height), "right margin");
                // The header must put ink in the 30 pixels just below the top margin, across the
                // width between the side margins (827 - 80 = 747).
                Assert.True(Ink(page, 40, 60, page.Width - 80, 30), "header");
            }
        }

        /// <summary>
        /// Collects buttons at any depth, because the dialog's OK button may sit inside a panel.
        /// </summary>
        private static IEnumerable<Button> Buttons(Control c)
        {
            // Searches depth-first and also looks inside each button's own children.
            return c.Controls.Cast<Control>().SelectMany(x => (x is Button ? new[] { (Button)x } : new Button[0]).Concat(Buttons(x)));
        }

        /// <summary>Whether anything is drawn (non-white) in the rectangle.</summary>
        private static bool Ink(Bitmap b, int x, int y, int w, int h)
        {
            // Stops at the first dark pixel, so an empty band costs a full scan of w * h pixels.
            for (int i = x; i < x + w; i++)
                for (int j = y; j < y + h; j++)
                {
                    var c = b.GetPixel(i, j);
                    // A pixel counts as ink if any channel is below 200, so faint anti-aliased
                    // edges near white are ignored.
                    if (c.R < 200 || c.G < 200 || c.B < 200) return true;
                }
            return false;
        }
    }
}
