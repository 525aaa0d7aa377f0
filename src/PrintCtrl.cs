/*
 * Prints, previews and copies to the clipboard the content of the application's forms, through one
 * shared PrintCtrl. A JSON-serializable PritatraPrintSetting holds the printer, paper, margins and
 * the header and footer options. Init loads it from the user's stored config into a working copy
 * and a master copy, and the page setup dialog writes it back. Each entry point checks the
 * printer, picks or builds the forms and wraps them in a PrintDocument whose PrintPage handler,
 * DrawForms, lays them out page by page. Layout state is kept in instance fields that DrawForms
 * and the Draw* methods share, so CreatePrintDoc resets it before each document, and only one
 * document can be laid out at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;


namespace zenlezo
{
    public class PrintCtrl
    {
        /// <summary>
        /// Creates the shared instance on the first read and returns that same object afterwards.
        /// The constructor does no setup, so Init must still be called before any printing entry
        /// point is used.
        /// </summary>
        public static PrintCtrl Instance {
            get {
                if (instance == null)
                {
                    instance = new PrintCtrl();
                }
                return instance;
            }
            
        }

        /// <summary>
        /// Font used for the lines of a literal body. SetLiteralFont sets it during the page-count
        /// pass in writeCommonHeader, and DrawLiteral later reads it for both drawing and line
        /// height.
        /// </summary>
        public Font TextFont
        {
            get => m_textFont;
            set => m_textFont = value;
        }

        /// <summary>
        /// The working setting is copied again from the saved master, so unconfirmed dialog changes
        /// are discarded. The copy is also pushed into m_pSettings.
        /// </summary>
        private void resetPritatraSetting()
        {
            // プリンタ未設定で初期化されなかったときは CheckPrinter が知らせる
            if (m_PritatraSetting_master == null)
            {
                return;
            }
            // The working setting gets its own copy, so later edits to it in ShowPrintProperty,
            // ChangeRadioLandscape or the print dialogs never reach the master.
            m_PritatraSetting = m_PritatraSetting_master.DeepCopy();
            // Only printer, paper, orientation and margins reach the PageSettings; the header and
            // footer options are read straight from m_PritatraSetting when drawing.
            m_PritatraSetting.copy2PrintSetting(m_pSettings);
        }

        /// <summary>
        /// Persisted print options, stored as JSON under the user config key "PRINT_SET". Only the
        /// [DataMember] fields take part in serialization, and DeepCopy relies on that too.
        /// </summary>
        [DataContract()]
        public class PritatraPrintSetting
        {
            [DataMember()]
            public string printerName = "";

            [DataMember()]
            public Margins margins = new Margins(10, 10, 10, 10);

            /// <summary>
            /// PaperSize uses hundredths of an inch, so 827 by 1169 is 8.27 by 11.69 inches.
            /// </summary>
            [DataMember()]
            public PaperSize paperSize = new PaperSize("A4", 827, 1169);

            /// <summary>
            /// Stays null in a new instance until fromPrintSetting fills it.
            /// </summary>
            [DataMember()]
            public PaperSource paperSorce;

            [DataMember()]
            public bool landscape = true;

            /// <summary>
            /// Drawn at the top of every page when showHeader_cb is set. A '\n' forces a line
            /// break, and GetCommonHeaderH also wraps long lines to the margin width.
            /// </summary>
            [DataMember()]
            public string header_str = "＊＊＊ TALBEMEX zenlezo＋ ＊＊＊";

            [DataMember()]
            public string footer_str = "";

            [DataMember()]
            public bool showHeader_cb = true;

            [DataMember()]
            public bool showDate_cb = true;

            [DataMember()]
            public bool showFooter_cb = true;

            /// <summary>
            /// Cast directly to StringAlignment, so 0 is Near, 1 is Center and 2 is Far. The header
            /// therefore defaults to centred and the footer, below, to the far side.
            /// </summary>
            [DataMember()]
            public int h_align_comboIndex = 1;

            [DataMember()]
            public int f_align_comboIndex = 2;

            /// <summary>
            /// An empty or null value means the default header font; otherwise it holds the
            /// colon-joined text written by fromFont.
            /// </summary>
            [DataMember()]
            public string h_font_str = "";

            [DataMember()]
            public string f_font_str = "";

            /// <summary>
            /// Writes the values both into the PrinterSettings' default page settings and into ps
            /// itself. The printer name is set first, so the paper and orientation values that
            /// follow go to that printer's settings.
            /// </summary>
            public void copy2PrintSetting(PageSettings ps)
            {
                ps.PrinterSettings.PrinterName = printerName;
                ps.PrinterSettings.DefaultPageSettings.Landscape = landscape;
                ps.PrinterSettings.DefaultPageSettings.PaperSize = paperSize;
                ps.PaperSource = paperSorce;
                ps.PaperSize = paperSize;
                ps.Landscape = landscape;
                ps.Margins = margins;
            }

            /// <summary>
            /// Returns false when the PageSettings has no valid printer; reading it then throws
            /// InvalidPrinterException. Fields read before the throw may already be overwritten,
            /// which is why callers throw away the whole object on false.
            /// </summary>
            public bool fromPrintSetting(PageSettings ps)
            {
                try
                {
                    printerName = ps.PrinterSettings.PrinterName;
                    landscape = ps.PrinterSettings.DefaultPageSettings.Landscape;
                    paperSorce = ps.PaperSource;
                    paperSize = ps.PaperSize;
                    // This read comes after the one from DefaultPageSettings, so the orientation
                    // of ps itself is what remains in landscape.
                    landscape = ps.Landscape;
                    margins = ps.Margins;
                    return true;
                }
                catch (InvalidPrinterException e)
                {
                    Log4e.err("プリンタ未設定", e.Message);
                }
                return false;
            }

            /// <summary>
            /// Makes the copy by writing this object with the serializer and reading it back, so
            /// the copy does not share the Margins or PaperSize objects. When either step throws,
            /// the failure is logged and the field-by-field AttrCopy is returned instead.
            /// </summary>
            public PritatraPrintSetting DeepCopy()
            {
                PritatraPrintSetting copy = null;
                try
                {
                    MemoryStream stream1 = new MemoryStream(256);
                    JsonSerializer.Serializer<PritatraPrintSetting>().WriteObject(stream1, this);

                    Byte[] json = stream1.ToArray();
                    string str = Encoding.UTF8.GetString(json);

                    // The JSON bytes pass through a UTF-8 string and back into a new stream, which
                    // is then read from its start.
                    stream1 = new MemoryStream(Encoding.UTF8.GetBytes(str), true);

                    copy = (PritatraPrintSetting)JsonSerializer.Serializer<PritatraPrintSetting>().ReadObject(stream1);

                }
                catch (Exception e)
                {
                    Log4e.err("Copy Print設定に失敗 str={0}\n{1}", ToString(),e.Message);
                    copy = AttrCopy();
                }
                return copy;
            }

            /// <summary>
            /// Copies field by field. PaperSize is rebuilt as a new object, while margins and
            /// paperSorce are assigned by reference and stay shared with the source.
            /// </summary>
            private PritatraPrintSetting AttrCopy()
            {
                var setting = new PritatraPrintSetting
                {
                    printerName = this.printerName,
                    margins = this.margins
            };
                var p = this.paperSize;
                setting.paperSize = new PaperSize(p.PaperName, p.Width, p.Height);
                setting.paperSorce = this.paperSorce;
                setting.landscape = this.landscape;
                setting.header_str = this.header_str;
                setting.footer_str = this.footer_str;
                setting.showHeader_cb = this.showHeader_cb;
                setting.showDate_cb = this.showDate_cb;
                setting.showFooter_cb = this.showFooter_cb;
                setting.h_align_comboIndex = this.h_align_comboIndex;
                setting.f_align_comboIndex = this.f_align_comboIndex;
                setting.h_font_str = this.h_font_str;
                setting.f_font_str = this.f_font_str;

                return setting;
            }

            private string fromFont(Font font)
            {
                // Encodes a font as six colon-separated fields in a fixed order: family, size,
                // style, unit, GDI charset and vertical flag, for example
                // "Family:9:Regular:Point:1:False". toFont reads them back in the same order.
                return font.FontFamily.Name + ":" + font.Size
                    + ":" + font.Style + ":" + font.Unit + ":"
                    + font.GdiCharSet + ":" + font.GdiVerticalFont.ToString();
            }
            private Font toFont(string value)
            {
                // Expects the six fields in fromFont's order; a string with fewer fields makes the
                // index access throw, and a value that does not parse throws from Parse or
                // FromString.
                string[] str = value.Split(':');
                return new Font(str[0],float.Parse(str[1]),
                    EnumSerializationHelper.FromString<FontStyle>(str[2]),
                    EnumSerializationHelper.FromString<GraphicsUnit>(str[3]),
                    Byte.Parse(str[4]),
                    bool.Parse(str[5]));
            }

            /// <summary>
            /// Builds a new Font on each call, using the stored string when present and a 12 pt
            /// default otherwise. The footer variant below falls back to 9 pt.
            /// </summary>
            public Font getCommonHFont()
            {
                if (h_font_str == null || h_font_str == "")
                {
                    return new Font("ＭＳ ゴシック", 12);
                }
                else
                {
                     return toFont(h_font_str);
                }
            }
            public Font getCommonFFont()
            {
                if (f_font_str == null || f_font_str == "")
                {
                    return new Font("ＭＳ ゴシック", 9);
                }
                else
                {
                    return toFont(f_font_str);
                }
            }
            public void setHFont(Font f)
            {
                h_font_str = fromFont(f);
            }
            public void setFFont(Font f)
            {
                f_font_str = fromFont(f);
            }
        }

        //SerializationHelpクラス
        public static class EnumSerializationHelper
        {
            /// <summary>
            /// Parses the enum name without regard to case. A name that is not in T throws
            /// ArgumentException.
            /// </summary>
            public static T FromString<T>(string value)
            {
                return (T)Enum.Parse(typeof(T), value, true);
            }
        }


        /// <summary>
        /// Shared fonts: H_BODY_FONT is used for the page label, the print date and the no-data
        /// line, BODY_FONT supplies the family for SetLiteralFont and setFont, and QUOTE_FONT caps
        /// the size used for quote forms in registered sets.
        /// </summary>
        public static Font H_BODY_FONT = new Font("ＭＳ ゴシック", 10);
        public static Font BODY_FONT = new Font("ＭＳ ゴシック", 10);
        public static Font QUOTE_FONT = new Font("ＭＳ ゴシック", 10);

        /// <summary>
        /// Zero means the pages have not been counted yet. CreatePrintDoc sets it to 0, so the
        /// first writeCommonHeader call of a job runs the counting pass.
        /// </summary>
        private int m_totalPageNum = 1;
        /// <summary>
        /// Gap added below the header block, in page units. F_MARGIN on the next line is the part
        /// of the footer height that is counted even when no footer is shown.
        /// </summary>
        private int H_MARGIN = 20;
        private int F_MARGIN = 10;
        /// <summary>
        /// Wrapped header lines, rebuilt by every GetCommonHeaderH call and drawn by
        /// writeCommonHeader. GetFormPrintableArea calls GetCommonHeaderH first, so the list is
        /// current when it is drawn. The footer list works the same way with GetCommonFooterH and
        /// writeCommonFooter.
        /// </summary>
        private List<string> m_header_lines = new List<string>();
        private List<string> m_footer_lines = new List<string>();
        /// <summary>
        /// The user's colour id before printing. It is captured again on the first page of each job
        /// and written back in onEndPrint, or when the header step fails.
        /// </summary>
        public string ORG_COLOR_USER_ID = Program.masterStorage.mstUsrId.colorid;
    
        /// <summary>
        /// Put into the user's colour id while pages are drawn, and replaced by ORG_COLOR_USER_ID
        /// afterwards.
        /// </summary>
        private static string COLOR_USER_ID = "00000001";

        /// <summary>
        /// The preview dialog, built on demand by SetPritatraPreviewDialog and disposed and set to
        /// null after each modal preview.
        /// </summary>
        static PrintPreviewDialog m_prvDlg = null;
  

        /// <summary>
        /// Vertical gap after each finished form, used both in DrawForms and in the page-count
        /// pass, so the two agree on where page breaks fall.
        /// </summary>
        public static readonly int BODY_B_MARGIN = 50;

        /// <summary>
        /// Windows message that turns a window's repainting off or on, depending on its wParam.
        /// </summary>
        private const int WM_SETREDRAW = 11;

        public PrintCtrl()
        {
        }

        static PrintCtrl instance;
        /// <summary>
        /// The main window. It is used to find the active form, to own the dialogs and to place and
        /// size the preview.
        /// </summary>
        mdiParent m_parent;

        /// <summary>
        /// Page settings used for all layout measurements. It stays null when Init found no
        /// printer, and several draw methods then take it from the event's PageSettings.
        /// </summary>
        PageSettings m_pSettings;


        /// <summary>
        /// The working setting, which dialogs and orientation changes may edit.
        /// m_PritatraSetting_master on the next line is the saved baseline it is reset from.
        /// </summary>
        PritatraPrintSetting m_PritatraSetting;
        PritatraPrintSetting m_PritatraSetting_master;
        /// <summary>
        /// Current vertical drawing position on the page, in page units. writeCommonHeader resets
        /// it on each page and each draw method moves it down.
        /// </summary>
        private float m_y;
        /// <summary>
        /// Index into the form list of the next form to draw. A draw method increments it only when
        /// its form is finished, so a form that breaks across pages is resumed on the next page.
        /// </summary>
        private int m_formIndx;
        /// <summary>
        /// When true, the form loop in DrawForms stops for the current page. GoNextPage sets it,
        /// and so do the counting branches of DrawLiteral.
        /// </summary>
        private bool m_goNext = false;
        /// <summary>
        /// Character offset in m_printLiteral where the next page of a literal body continues. It
        /// goes back to 0 when the text is finished.
        /// </summary>
        int m_printPos = 0;
        string m_printLiteral;
        /// <summary>
        /// Zero means the job has not started; DrawForms then sets the starting page number on the
        /// first page.
        /// </summary>
        int m_currentPageNum = 0;
        bool is4preview = false;
        /// <summary>
        /// Set while a registered set is built and printed. It keeps DrawImage from suspending
        /// redraw, resizing back or touching the clipboard for the off-screen forms it draws.
        /// </summary>
        bool is4regPrint = false;
        private Font m_textFont;

        /// <summary>
        /// Must run once after login, before any other entry point. It loads the stored setting or
        /// builds one from the default printer, applies it to m_pSettings and keeps a master copy.
        /// Without a usable printer, m_pSettings and both settings stay null, and CheckPrinter
        /// reports this later.
        /// </summary>
        public void Init(mdiParent parent) {
            m_parent = parent;

            // The stored JSON, or null or empty when this user has never saved page settings.
            var printSettings = LocalStorage.GetUserCfg(Program.masterStorage.userid, "PRINT_SET");
            var doc = new PrintDocument();
            try
            {
                // Reading Bounds throws InvalidPrinterException when there is no usable printer;
                // that throw is the printer test here.
                var bounds = doc.DefaultPageSettings.Bounds;
            }
            catch (InvalidPrinterException e)
            {
                Log4e.err("ログイン時プリンタ未設定", e.Message);
                return;
            }
            m_pSettings = doc.DefaultPageSettings;
            // Default margins in hundredths of an inch. On the default path they also become the
            // saved margins, through fromPrintSetting.
            m_pSettings.Margins = new Margins(40, 40, 60, 60);


            if (printSettings != null && printSettings != "")
            {
                try
                {
                    var stream1 = new MemoryStream(Encoding.UTF8.GetBytes(printSettings), true);
                    m_PritatraSetting = (PritatraPrintSetting)JsonSerializer.Serializer<PritatraPrintSetting>().ReadObject(stream1);

                    // In portrait, the stored left and right margins are capped at 40; for
                    // example, a stored Left of 60 becomes 40. Top and bottom are kept as stored.
                    if (!m_PritatraSetting.landscape)
                    {
                        if (m_PritatraSetting.margins.Left>40)
                        {
                            m_PritatraSetting.margins.Left = 40;
                        }
                        if (m_PritatraSetting.margins.Right > 40)
                        {
                            m_PritatraSetting.margins.Right = 40;
                        }
                    }
                    // A stored setting without a paper size takes the default printer's paper
                    // size.
                    if (m_PritatraSetting.paperSize == null)
                    {
                        m_PritatraSetting.paperSize = doc.DefaultPageSettings.PaperSize;
                    }
                }
                catch (Exception e)
                {
                    // A stored setting that can't be read is dropped; CheckPrinter then makes one
                    // from the default printer.
                    System.Console.WriteLine("復元に失敗 str={0}\n{1}", printSettings, e.Message);
                    m_PritatraSetting = null;
                }
                // Applied only when the stored JSON was read. After a failed read, m_pSettings
                // keeps its 40, 40, 60, 60 defaults.
                m_PritatraSetting?.copy2PrintSetting(m_pSettings);
            }
            else
            {
                //デフォルト値設定
                m_PritatraSetting = new PritatraPrintSetting();

                // Takes printer, paper, orientation and margins from m_pSettings. The header and
                // footer options keep the class defaults.
                if (!m_PritatraSetting.fromPrintSetting(m_pSettings))
                {
                    m_PritatraSetting = null;
                }
            }
            // The master is the saved baseline that resetPritatraSetting copies from. It stays
            // null when no printer gave a setting.
            m_PritatraSetting_master = m_PritatraSetting?.DeepCopy();

        }
        /// <summary>
        /// Page setup handler. It resets the working setting first, so edits that were never
        /// confirmed are not shown in the dialog. On OK it stores the result as both working
        /// setting and master and saves it to the user config, which Init reads at the next login.
        /// </summary>
        public void PrintSetting(object sender, System.EventArgs e)
        {
            var dlg = new EpPageSetupDialog();
            resetPritatraSetting();

            if (!CheckPrinter())
            {
                return;
            }


            dlg.Owner = m_parent;
            dlg.EnableMetric = true;
            if (m_pSettings != null)
            {
                // The dialog is given the live m_pSettings object and the working setting. The
                // branch for a null m_pSettings passes a new PageSettings and no
                // PritatraPageSettings.
                dlg.PageSettings = m_pSettings;
                dlg.PritatraPageSettings = m_PritatraSetting;
            }
            else
            {
                dlg.PageSettings = new System.Drawing.Printing.PageSettings();
            }

            dlg.InitEpPageSetupDialog();

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // The dialog's PageSettings is cloned, so later changes made through the dialog
                // object do not reach m_pSettings.
                m_pSettings = (PageSettings)dlg.PageSettings.Clone();
                m_PritatraSetting = dlg.PritatraPageSettings;
                m_PritatraSetting_master = m_PritatraSetting.DeepCopy();
                //プリンタ設定保存->マスターへ保存
                MemoryStream stream1 = new MemoryStream(256);
                // Serializes the confirmed setting to JSON and stores it under "PRINT_SET" for the
                // current user.
                JsonSerializer.Serializer<PritatraPrintSetting>().WriteObject(stream1, m_PritatraSetting);

                Byte[] json = stream1.ToArray();
                string str = Encoding.UTF8.GetString(json);
                LocalStorage.UpdateUserCfg(Program.masterStorage.userid, "PRINT_SET", str);
            }
            // Runs whether or not the dialog was confirmed.
            dlg.Dispose();
        }
       
        /// <summary>
        /// Returns true when a print setting is available. A missing working setting is built from
        /// the default printer. When m_pSettings no longer points at a valid printer, the working
        /// setting is refreshed from the default printer, but m_pSettings itself is left as it was.
        /// When both attempts fail, an error box is shown and false is returned.
        /// </summary>
        bool CheckPrinter()
        {
            string errMsg = "";
            if (m_PritatraSetting == null) {
                var doc = new PrintDocument();
                var ps = doc.DefaultPageSettings;
                m_PritatraSetting = new PritatraPrintSetting();

                if (!m_PritatraSetting.fromPrintSetting(ps))
                {
                    m_PritatraSetting = null;
                    errMsg = string.Format("プリンタが設定されてません\nプリンタを接続してください");
                }
            }
            if (m_PritatraSetting != null && m_pSettings != null)
            {
                try {
                    // Only a probe: reading Bounds throws InvalidPrinterException when the saved
                    // printer is no longer valid. When m_pSettings is null this check is skipped.
                    var bounds = m_pSettings.Bounds;
                }
                catch (InvalidPrinterException e)
                {
                    Log4e.err($"CheckPrinter err", e);
                    var doc = new PrintDocument();
                    var ps = doc.DefaultPageSettings;

                    if (!m_PritatraSetting.fromPrintSetting(ps))
                    {
                        m_PritatraSetting = null;
                        errMsg = string.Format("利用可能なプリンタが設定されてません\nプリンタを接続してください");
                    }
                }
            }

            if (errMsg != "")
            {
                MessageBox.Show(errMsg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Preview handler. It picks the form, shows the print dialog, builds a PrintDocument for
        /// that one form and shows it in the preview dialog. Forms that have a web view are printed
        /// by the browser itself instead.
        /// </summary>
        public void PrintPreview(object sender, System.EventArgs e)
        {
            if (!CheckPrinter())
            {
                return;
            }

            // ChangeRadioLandscape calls this with sender == this. The orientation it has just set
            // is then kept, instead of being reset from the master.
            if (sender != this)
            {
                resetPritatraSetting();
            }

            EpForm uc=null;
            // A form passed as sender is printed itself; any other sender prints the main window's
            // active form.
            if (sender is EpForm)
            {
                uc = (EpForm)sender;
            }
            else if (m_parent != null)
            {
                uc = m_parent.GetActiveFrm();
            }
            if (uc == null)
            {
                return;
            }

            // The form returned by getPrintFrm is what gets printed; a null result ends the
            // handler.
            EpForm form = uc.getPrintFrm(m_pSettings);
            if (form == null)
            {
                return;
            }

            // Content in a web view goes through the page's own print call, not through a
            // PrintDocument, and only while the form is visible. Otherwise a message asks the user
            // to show the body first.
            var wv = form.getWebBrowser();
            if (wv != null)
            {
                is4preview = true;
                if (form.Visible)
                {
                    if(wv.CoreWebView2 == null)
                    {
                        return;

                    }
                    wv.CoreWebView2.ExecuteScriptAsync("window.print();");
                }
                else
                {
                    MessageBox.Show("画像付きコンテンツの印刷は、本文表示後に印刷をしてください。", "印刷について", MessageBoxButtons.OK,
                       MessageBoxIcon.Information);
                }
                return;
            }

            // Cancelling the print dialog cancels the preview as well.
            if (ShowPrintProperty(form))
            {
                //success
            }
            else
            {
                return;
            }
            var pDoc = CreatePrintDoc(form);

            PrintPreview(pDoc);
            pDoc.Dispose();
        }


        /// <summary>
        /// Forms of the document being printed. Each CreatePrintDoc call replaces it, and printLog
        /// and the registered-set methods read it afterwards.
        /// </summary>
        List<EpForm> m_forms;
        /// <summary>
        /// Builds off-screen forms for a registered set: a candle chart for CHART, a quote form for
        /// SOUBA and a literal body for LITERAL. Unknown item types are logged and skipped. All
        /// forms go into one PrintDocument. Returns null after a too-small-page warning, and
        /// rethrows any other failure after disposing the forms it built.
        /// </summary>
        private PrintDocument CreatePrintForms4RegistSet(string name, string tdate, List<IPrintItemSetting> printItems)
        {
            m_forms = new List<EpForm>(printItems.Count);

            if (m_pSettings == null)
            {
                m_pSettings = (new System.Drawing.Printing.PrintDocument()).DefaultPageSettings;
            }
            var pre = new PrintPreviewControl();
            // A page event built over a preview control's Graphics and the bounds of m_pSettings,
            // so setFont can measure the quote forms before any real page exists.
            PrintPageEventArgs pe = new PrintPageEventArgs(pre.CreateGraphics(), m_pSettings.Bounds, m_pSettings.Bounds, m_pSettings);

            PrintDocument pDoc = null;
            int formIndx = 0;
            try
            {
                foreach (var printItem in printItems)
                {
                    EpForm form = null;
                    zenlezo.ChartSetting cs;
                    zenlezo.SoubaSetting ss;
                    zenlezo.LiteralSetting ls;
                    switch (printItem.printType)
                    {
                        case PRINT_TYPE.CHART:
                            cs = (zenlezo.ChartSetting)printItem;
                            List<Master.StockSelectInfo> param2 = new List<Master.StockSelectInfo>();
                            var info = new Master.StockSelectInfo();
                            info.Refcd = cs.refcd;
                            info.DispStyle = "candle";
                            info.DeliveryMonth = cs.dlvm;
                            info.RefType = "1";
                            param2.Add(info);

                            form = new zenlezo.ChartFrm(null, param2, cs.ashiType);
                            form.formIdent = mdiParent.FORM_IDENT.CHART;
                            break;
                        case PRINT_TYPE.SOUBA:
                            ss = (zenlezo.SoubaSetting)printItem;
                            zenlezo.QuoteForm quoteForm = new zenlezo.QuoteForm(m_parent, ss.refcd, "99999999");
                            quoteForm.formIdent = mdiParent.FORM_IDENT.QUOTE;
                            string baseDate = tdate;
                            var tdcd = Program.masterStorage.GetTradeDate(ss.refcd);
                            // The two date strings are compared as integers; when tdate is on or
                            // after the item's trade date, "99999999" is passed as the base date
                            // instead. A value that is not numeric throws, and the catch below
                            // rethrows it.
                            if (Convert.ToInt32(baseDate) >= Convert.ToInt32(tdcd)) {
                                baseDate = "99999999"; }
                            quoteForm.setInitial(ss.refcd, baseDate, true, false);
                            // setFont returns the largest of 10, 9 and 8 pt that fits the page, or
                            // throws SIZE_EXCEED. A fitting size below QUOTE_FONT's 10 pt is
                            // forced on the form; otherwise QUOTE_FONT is used.
                            var f = Instance.setFont(pe, quoteForm);
                            if (f != null && f.Size < QUOTE_FONT.Size)
                            {
                                quoteForm.SetPrintFontForce(f);
                            }
                            else
                            {
                                quoteForm.SetPrintFontForce(QUOTE_FONT);
                            }
                            quoteForm.is4regp = false;
                            form = quoteForm;

                            break;
                        case PRINT_TYPE.LITERAL:
                            ls = (zenlezo.LiteralSetting)printItem;
                            // Both first-page flags start true, so DrawLiteral and the count pass
                            // begin this body on a fresh page unless the body area is still empty.
                            form = new LiteralBodyFrm(ls.refcd, tdate, ls.printLabel, "H", null, true)
                            {
                                firstPage = true,
                                firstPage4calc = true,
                                formIdent = mdiParent.FORM_IDENT.MARKET_BODY,
                            };
                            break;
                        default:
                            Log4e.err("チャート分類として存在しない値を指定", printItem.printType);
                            break;
                    }
                    if (form != null)
                    {
                        m_forms.Add(form);
                    }
                    
                }
                // formIndx is not changed above, so this holds whenever printItems has at least
                // one entry.
                if (formIndx < printItems.Count)
                {
                    pDoc = CreatePrintDoc(m_forms);
                }
            }
            catch (Exception e)
            {
                // Forms built so far are disposed on any failure. A SIZE_EXCEED message from the
                // font fitting becomes a user warning and a null document, which PrintPreview and
                // Print ignore.
                foreach (var f in m_forms)
                {
                    f.Dispose();
                }

                if (e.Message == "SIZE_EXCEED")
                {
                    System.Windows.Forms.MessageBox.Show("印刷可能領域が狭かったため、印刷できませんでした。マージンを変更する、紙の方向を変更するなど、ページ設定を修正して、紙の印刷領域を大きくしてください", "Warning", MessageBoxButtons.OK,
                       MessageBoxIcon.Warning);
                    return null;
                }
                else
                {
                    throw;
                }
            }
            return pDoc;
        }

       
        /// <summary>
        /// Preview of a registered set. The print dialog is seeded from the reset working setting,
        /// and its choice is copied back into m_pSettings and the working setting but not into the
        /// master, so it is not saved. The forms are disposed after the modal preview closes.
        /// </summary>
        public void PrintPreview4RegistSet(string name, string tdate, List<IPrintItemSetting> printItems)
        {
            if (!CheckPrinter())
            {
                return;
            }
            resetPritatraSetting();

            PrintDialog pdlg = new System.Windows.Forms.PrintDialog();
            m_PritatraSetting.copy2PrintSetting(pdlg.PrinterSettings.DefaultPageSettings);

            if (pdlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            // The dialog's DefaultPageSettings object itself becomes the live layout settings.
            m_pSettings = pdlg.PrinterSettings.DefaultPageSettings;

            m_PritatraSetting.fromPrintSetting(pdlg.PrinterSettings.DefaultPageSettings);

            // Stays set through building and previewing, so DrawImage treats the chart forms as
            // off-screen.
            is4regPrint = true;//印刷処理がここだけ独自
            var pDoc=CreatePrintForms4RegistSet(name, tdate, printItems);
            PrintPreview(pDoc);
            foreach (var f in m_forms)
            {
                f.Dispose();
            }
            is4regPrint = false;
        }
        /// <summary>
        /// Same flow as PrintPreview4RegistSet, but sends the document straight to the printer and
        /// clears m_forms afterwards.
        /// </summary>
        public void Print4RegistSet(string name, string tdate, List<IPrintItemSetting> printItems)
        {
            if (!CheckPrinter())
            {
                return;
            }
            resetPritatraSetting();

            PrintDialog pdlg = new System.Windows.Forms.PrintDialog();
            m_PritatraSetting.copy2PrintSetting(pdlg.PrinterSettings.DefaultPageSettings);

            if (pdlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            m_pSettings = pdlg.PrinterSettings.DefaultPageSettings;

            m_PritatraSetting.fromPrintSetting(pdlg.PrinterSettings.DefaultPageSettings);
            
            is4regPrint = true;
            var pDoc=CreatePrintForms4RegistSet(name, tdate, printItems);
            
            Print(pDoc);
            foreach (var f in m_forms)
            {
                f.Dispose();
            }
            m_forms = null;
            is4regPrint = false;
        }
       
        /// <summary>
        /// Writes one operation-log entry for each form in m_forms, with a type key from its form
        /// kind and its reference code. Headline forms produce no type and are only written to the
        /// debug log. Print(PrintDocument) calls it before printing, and the preview toolbar item
        /// hooked in SetPritatraPreviewDialog calls it as well.
        /// </summary>
        private void printLog(object sender, System.EventArgs e)
        {
            foreach (var form in m_forms)
            {
                string type = "";
                string refcd = form.mstRefcd.refcd;
                switch (form.formIdent)
                {
                    case mdiParent.FORM_IDENT.CHART:
                    case mdiParent.FORM_IDENT.CHART_NONTIME:
                    case mdiParent.FORM_IDENT.CHART_SAYA:
                    case mdiParent.FORM_IDENT.VIEW_CHART:
                        type = "CHART";
                        break;
                    case mdiParent.FORM_IDENT.DATA_LIST:
                        type = "DATA";
                        break;
                    case mdiParent.FORM_IDENT.QUOTE:
                    case mdiParent.FORM_IDENT.QUOTE_OTHER:
                        type = "QUOTE";
                        break;
                    case mdiParent.FORM_IDENT.SNAPSHOT:
                        type = "SNAP";
                        var sp = form as SnapshotForm;
                        if (sp!= null && !String.IsNullOrEmpty(sp.snapshotCode.Trim()))
                        {
                            // Snapshot codes that start with "MPF" are all logged as plain "MPF";
                            // other snapshot codes are logged in full.
                            refcd = sp.snapshotCode.StartsWith("MPF") ? "MPF" : sp.snapshotCode;
                        }
                        break;
                    case mdiParent.FORM_IDENT.MARKET_BODY:
                    case mdiParent.FORM_IDENT.NEWS_BODY:
                        type = "LTRL";
                        var b = form as LiteralBodyFrm;
                        refcd = b != null ? b.refcd : "";
                        break;
                    case mdiParent.FORM_IDENT.NEWS_HEADLINE:
                    case mdiParent.FORM_IDENT.MARKET_HEADLINE:
                        break;
                    default:
                        System.Console.WriteLine("それ以外。こないはず");
                        break;
                }
                if(!String.IsNullOrEmpty(refcd))
                {
                    Log4e.dbg("  *** PRINT　** ", type, refcd);
                }else
                {
                    Log4e.dbg("  *** PRINT　** ", type);
                }
                if (type != "")
                {
                    // The type string is used as a key into OpeLog.P_LV2, so it must be one of the
                    // keys set above.
                    OpeLog.log(OpeLog.LV1["PRINT"], OpeLog.P_LV2[type], refcd,"", "0", "0");
                }
            }
        }

        /// <summary>
        /// Builds the preview dialog only when none exists, places it over the main window at the
        /// same size and hooks printLog to the first item of each ToolStrip in the dialog.
        /// PrintPreview disposes the dialog after each use, so the hook is added again for each new
        /// dialog.
        /// </summary>
        private void SetPritatraPreviewDialog()
        {
            if (m_prvDlg == null)
            {
                m_prvDlg = new PrintPreviewDialog();
                m_prvDlg.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
                m_prvDlg.StartPosition = FormStartPosition.Manual;
                m_prvDlg.Location = m_parent.Location;
                m_prvDlg.Size = new Size(m_parent.Width, m_parent.Height);

                //印刷ログ
                foreach (Control c in m_prvDlg.Controls)
                {
                    ToolStrip tStrip = c as ToolStrip;
                    if (tStrip != null)
                    {
                        Log4e.dbg(" strip r >", tStrip.Items[0]);
                        tStrip.Items[0].Click += new System.EventHandler(this.printLog);
                    }
                }
            }
        }

        /// <summary>
        /// Shows pDoc in the preview dialog with the layout settings and printer of m_pSettings. A
        /// null document, such as the one returned after a SIZE_EXCEED warning, is ignored.
        /// </summary>
        private void PrintPreview(PrintDocument pDoc)
        {
            if (pDoc == null || pDoc.DocumentName == null)
            {
                return;
            }

            is4preview = true;

            if (m_pSettings == null)
            {
                m_pSettings = pDoc.DefaultPageSettings;
            }

            
            // The preview lays out pages with the chosen page settings and printer instead of the
            // document's defaults.
            pDoc.DefaultPageSettings = m_pSettings;
            pDoc.PrinterSettings = m_pSettings.PrinterSettings;
            SetPritatraPreviewDialog();

            m_prvDlg.Document = pDoc;
            
            // After the modal preview closes, the dialog is disposed and cleared, so the next
            // preview builds a new one; pDoc is disposed as well.
            if (!m_prvDlg.Visible)
            {
                m_prvDlg.ShowDialog();
                m_prvDlg.Dispose();
                m_prvDlg = null;

                pDoc.Dispose();
                is4preview = false;
            }

        }

        /// <summary>
        /// A checked radio button selects portrait and an unchecked one selects landscape, in both
        /// the page settings and the working setting. The preview is then rebuilt with sender ==
        /// this, so the new orientation is not reset.
        /// </summary>
        void ChangeRadioLandscape(object sender, System.EventArgs e)
        {
            if (((RadioButton)sender).Checked)
            {
                m_pSettings.Landscape = false;
                m_PritatraSetting.landscape = false;
            }
            else
            {
                m_pSettings.Landscape = true;
                m_PritatraSetting.landscape = true;
            }

            PrintPreview(this, e);
        }


        /// <summary>
        /// The dialog's choice updates m_pSettings and the working setting but not the master. It
        /// is therefore not saved and is reset on the next resetPritatraSetting.
        /// </summary>
        private bool ShowPrintProperty(EpForm form)
        {
            //印刷アイコン
            PrintDialog pdlg = new System.Windows.Forms.PrintDialog();
            // The print dialog starts from the working setting, which the callers have just reset
            // from the master.
            m_PritatraSetting.copy2PrintSetting(pdlg.PrinterSettings.DefaultPageSettings);

            // Chart forms always start the dialog in landscape, whatever orientation was saved.
            if (new mdiParent.FORM_IDENT[] {
                mdiParent.FORM_IDENT.CHART,
                mdiParent.FORM_IDENT.CHART_SAYA,
                mdiParent.FORM_IDENT.CHART_NONTIME,
                mdiParent.FORM_IDENT.VIEW_CHART,
            }.Contains(form.formIdent))//横のみだから
            {
                pdlg.PrinterSettings.DefaultPageSettings.Landscape = true;
            }

            if (pdlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return false;
            }
            // Keeps the dialog's page settings object itself, without cloning it.
            m_pSettings = pdlg.PrinterSettings.DefaultPageSettings;

            m_PritatraSetting.fromPrintSetting(pdlg.PrinterSettings.DefaultPageSettings);

            return true;
        }

        /// <summary>
        /// Print handler. Unlike the preview, it resets the working setting before choosing the
        /// form and checks the printer only after a form was found. Web view content is printed by
        /// the browser while the form is visible; otherwise the obtained form is disposed after the
        /// message.
        /// </summary>
        public void Print(object sender, EventArgs e)
        {
            resetPritatraSetting();
            EpForm uc = null;
            if (sender is EpForm)
            {
                uc = (EpForm)sender;
            }
            else if (m_parent != null)
            {
                uc = m_parent.GetActiveFrm();
            }
            if(uc == null)
            {
                return;
            }

            EpForm form = uc.getPrintFrm(m_pSettings);
            if (form == null)
            {
                return;
            }
            if (!CheckPrinter())
            {
                return;
            }

            if (ShowPrintProperty(form))
            {
                //success
            }
            else
            {
                return;
            }

            var wv = form.getWebBrowser();
            if (wv != null)
            {
                is4preview = false;
                if (form.Visible)
                {
                    if(wv.CoreWebView2 == null)
                    {
                        return;
                    }
                    wv.CoreWebView2.ExecuteScriptAsync("window.print();");
                    return;
                }
                else
                {
                    MessageBox.Show("画像付きコンテンツの印刷は、本文表示後に印刷をしてください。", "印刷について", MessageBoxButtons.OK,
                       MessageBoxIcon.Information);
                }
                form.Dispose();
                return;
            }

            var pDoc = CreatePrintDoc(form);

            Print(pDoc);
        }

        /// <summary>
        /// Sends pDoc to the printer after logging every form in m_forms. Only PrinterSettings is
        /// copied onto the document; the draw methods take their layout from m_pSettings directly.
        /// </summary>
        private void Print(PrintDocument pDoc)
        {
            if (!CheckPrinter())
            {
                return;
            }
            if (pDoc == null || pDoc.DocumentName == null)
            {
                return;
            }


            if (m_pSettings == null)
            {
                m_pSettings = pDoc.DefaultPageSettings;
            }
            is4preview = false;

            pDoc.PrinterSettings = m_pSettings.PrinterSettings;
            printLog(null, null);
            pDoc.Print();
        }
       

        /// <summary>
        /// Wraps one form in a new m_forms list, so printLog and onEndPrint see the same forms as
        /// DrawForms.
        /// </summary>
        private PrintDocument CreatePrintDoc(EpForm form)
        {
            m_forms = new List<EpForm>();
            m_forms.Add(form);

            return CreatePrintDoc(m_forms);
        }
        

        /// <summary>
        /// Resets the shared page, form, position and total-page state before the handlers are
        /// attached; a leftover m_totalPageNum would skip the page count. The handlers keep a
        /// reference to forms, not to m_forms.
        /// </summary>
        private PrintDocument CreatePrintDoc(List<EpForm> forms)
        {
            PrintDocument pDoc = new PrintDocument();
            m_currentPageNum = 0;
            m_totalPageNum = 0;
            m_y = 0;
            m_printPos = 0;
            m_formIndx = 0;
            pDoc.PrintPage += (s, args) => DrawForms(forms, args);
            pDoc.EndPrint += (s, args) => { onEndPrint(forms, args); };

            return pDoc;
        }
        /// <summary>
        /// Runs when a print or preview pass ends. It restores the user's colour id and rewinds the
        /// form index and page number, so the same document can be run again, for example when
        /// printing from the preview. m_totalPageNum is kept, so a second run reuses the earlier
        /// count.
        /// </summary>
        void onEndPrint(List<EpForm> forms,PrintEventArgs arg)
        {
            Program.masterStorage.mstUsrId.colorid = ORG_COLOR_USER_ID;
            m_formIndx = 0;
            m_currentPageNum = 0;
        }

        /// <summary>
        /// Copies the active form to the clipboard: a chart as an image, a quote or snapshot as CSV
        /// text and a literal body as text. Other form kinds, VIEW_CHART among them, copy nothing.
        /// </summary>
        public void PrintCopy(object sender, System.EventArgs args)
        {
            EpForm uc = null;
            if (sender is EpForm)
            {
                uc = (EpForm)sender;
            }
            else if (m_parent != null)
            {
                uc = m_parent.GetActiveFrm();
            }
            if (uc == null)
            {
                return;
            }

            EpForm form = uc.getPrintFrm(null);
            switch (form.formIdent)
            {
                case mdiParent.FORM_IDENT.CHART:
                case mdiParent.FORM_IDENT.CHART_NONTIME:
                case mdiParent.FORM_IDENT.CHART_SAYA:
                    copyImage(form);
                    break;
                case mdiParent.FORM_IDENT.QUOTE:
                case mdiParent.FORM_IDENT.QUOTE_OTHER:
                case mdiParent.FORM_IDENT.SNAPSHOT:
                    ((QuoteFormIf)form).CopyCSVText();
                    break;
                case mdiParent.FORM_IDENT.MARKET_BODY:
                case mdiParent.FORM_IDENT.NEWS_BODY:
                    copyText((LiteralBodyFrm)form);
                    break;
                default:
                    System.Console.WriteLine("それ以外。こないはず");
                    break;
            }
        }
        private void copyImage(EpForm form)
        {
            if (form == null)
            {
                return;
            }

            // The chart's print bitmap goes to the clipboard as an image.
            System.Windows.Forms.Clipboard.SetImage(((ChartFrm)form).getBmp4Print());
        }
        private void copyText(LiteralBodyFrm form)
        {
            if (form == null)
            {
                return;
            }
            bool forceSea = true;
            // The header text and the body are joined with a newline; getHeaderText is called with
            // true.
            System.Windows.Forms.Clipboard.SetText(form.getHeaderText(forceSea) + "\n" + form.getPrintLiteral());
        }

        /// <summary>
        /// PrintPage handler, called once for each page. On the first page it sets the starting
        /// page number and swaps the user's colour id. On every page it draws the common header
        /// (counting pages on the first call), then draws forms until all are done or one asks for
        /// a new page, and finally draws the footer. Any exception cancels the whole job.
        /// </summary>
        private void DrawForms(List<EpForm> forms, PrintPageEventArgs args)
        {
            try
            {
                if (m_currentPageNum == 0)
                {
                    if (args.PageSettings.PrinterSettings.FromPage != 0)
                    {
                        // A nonzero FromPage becomes the first page number shown in the page
                        // label.
                        m_currentPageNum = args.PageSettings.PrinterSettings.FromPage;
                    }
                    else
                    {
                        m_currentPageNum = 1;
                    }

                    ORG_COLOR_USER_ID = Program.masterStorage.mstUsrId.colorid;
                    Program.masterStorage.mstUsrId.colorid = COLOR_USER_ID;
                }



                //再開
                m_goNext = false;

                // False only when the page count hit SIZE_EXCEED. The page is then left empty and,
                // since HasMorePages stays false, the job ends.
                if (!writeCommonHeader(forms, args))
                {
                    Program.masterStorage.mstUsrId.colorid = ORG_COLOR_USER_ID;
                    return;
                }

                // HasMorePages is set only by GoNextPage. When the loop ends because every form is
                // done, no further page is requested and the job ends.
                while (m_formIndx < forms.Count && !m_goNext)
                {
                    var saved_indx = m_formIndx;

                    EpForm uc = forms[m_formIndx];

                    Log4e.dbg("DrawForm Start(y, page, form)=>", m_y, m_currentPageNum, uc.formIdent);
                    switch (uc.formIdent)
                    {
                        case mdiParent.FORM_IDENT.CHART:
                        case mdiParent.FORM_IDENT.CHART_NONTIME:
                        case mdiParent.FORM_IDENT.CHART_SAYA:
                        case mdiParent.FORM_IDENT.VIEW_CHART:
                            DrawImage(uc, args);
                            break;
                        case mdiParent.FORM_IDENT.QUOTE:
                        case mdiParent.FORM_IDENT.QUOTE_OTHER:
                        case mdiParent.FORM_IDENT.SNAPSHOT:
                            DrawCustom(uc, args);
                            break;
                        case mdiParent.FORM_IDENT.MARKET_HEADLINE:
                        case mdiParent.FORM_IDENT.NEWS_HEADLINE:
                            System.Console.WriteLine("ニュース、ヘッダ。こないはず");
                            break;
                        case mdiParent.FORM_IDENT.MARKET_BODY:
                        case mdiParent.FORM_IDENT.NEWS_BODY:
                            DrawLiteral(uc, args);
                            break;
                        case mdiParent.FORM_IDENT.DATA_LIST:
                            DrawDataList(uc, args);
                            break;
                        default:
                            System.Console.WriteLine("それ以外。こないはず");
                            m_printPos = 0;
                            m_printLiteral = null;
                            DrawImage(uc, args);
                            break;
                    }

                    if (!m_goNext)
                    {
                        // The gap is added only after a form that ended on this page, not before a
                        // page break.
                        m_y += BODY_B_MARGIN;
                        // 印刷しない種類（見出し一覧など）は次のフォームへ進める
                        if (m_formIndx == saved_indx)
                        {
                            // A form whose draw method neither finished nor broke the page, such
                            // as a headline form or a data list that returned false, is skipped
                            // here, so the loop always moves forward.
                            m_formIndx++;
                        }
                    }
                }
                // The footer is drawn on every page, including the last one.
                writeCommonFooter(args);
            }
            catch (Exception e)
            {
                args.Cancel = true;
                Log4e.err("DrawForms", e);
            }
        }

        /// <summary>
        /// Returns false only when the page count fails with SIZE_EXCEED. It resets m_y to the top
        /// margin, counts the total pages on the first call of a job and then draws the header
        /// lines, the page label and the print date, moving m_y down past them and the H_MARGIN
        /// gap.
        /// </summary>
        private bool writeCommonHeader(List<EpForm> forms, PrintPageEventArgs e)
        {
            var ps = m_pSettings;
            if (ps == null) ps = e.PageSettings;

            // Besides the rectangle, this refreshes m_header_lines and m_footer_lines through the
            // header and footer height methods.
            var rect = GetFormPrintableArea(e);
            float x = rect.X;
            float w = rect.Width;
            var margins = ps.Margins;
            
            m_y = margins.Top;

            //初めだけ
            if (m_totalPageNum == 0)
            {
                // The counting pass goes through the same layout with a local y, starting below
                // the common header, and adds one page at each break. For example, with 500 units
                // left and a chart form of height 600, page goes from 1 to 2, y is reset and then
                // grows by 600 plus BODY_B_MARGIN.
                int page = 1;
                float y = margins.Top + GetCommonHeaderH(e);
                try
                {
                    foreach (var uc in forms)
                    {
                        bool fFrm = false;
                        switch (uc.formIdent)
                        {
                            case mdiParent.FORM_IDENT.MARKET_BODY:
                            case mdiParent.FORM_IDENT.NEWS_BODY:
                            case mdiParent.FORM_IDENT.DATA_LIST:
                                fFrm = true;
                                break;
                            default:
                                break;
                        }
                        float zan = GetZanPrintableH(e, y);

                        if (fFrm)
                        {
                            if (uc.formIdent == mdiParent.FORM_IDENT.MARKET_BODY || uc.formIdent == mdiParent.FORM_IDENT.NEWS_BODY)
                            {
                                // Picks the literal font before the simulation, since DrawLiteral
                                // needs TextFont for its line height. When no size fits,
                                // SIZE_EXCEED is thrown and turned into the warning below.
                                TextFont = SetLiteralFont((TextFormIf)uc, e);
                                // DrawLiteral reads and moves m_y, so m_y is swapped for the
                                // simulated y and restored afterwards. m_goNext starts true to
                                // enter the loop, and each simulated page that needs a break
                                // returns 1.
                                var saved_my = m_y;
                                m_y = y;
                                m_goNext = true;
                                while (m_goNext)
                                {
                                    m_goNext = false;
                                    page += DrawLiteral(uc, e, true);
                                }
                                y = m_y;
                                m_y = saved_my;
                                // The simulation draws onto the real page Graphics, so the page is
                                // cleared before the real drawing.
                                e.Graphics.Clear(Color.White);
                            }
                            else
                            {
                                // Data lists count their own pages and move y by reference.
                                page += ((DataListSubFrm)uc).GetTotalPageNum(ref y, zan, e);
                            }
                        }
                        else
                        {
                            float hwh = uc.GetHwH(e);
                            e.Graphics.Clear(Color.White);
                            if (hwh > zan)
                            {
                                page += 1;
                                y = margins.Top + GetCommonHeaderH(e);
                            }
                            y += hwh + BODY_B_MARGIN;
                        }
                        Log4e.dbg("【WriteCommonHeader】End (h, page, form)=>", y, page, uc.formIdent);

                    }
                }
                catch (Exception ex)
                {
                    //アバウト的に×
                    if (ex.Message == "SIZE_EXCEED")
                    {
                        // A too-small printable area ends the job with a warning; any other
                        // failure is rethrown, and DrawForms cancels the job.
                        System.Windows.Forms.MessageBox.Show("印刷可能領域が狭かったため、印刷できませんでした。マージンを変更する、紙の方向を変更するなど、ページ設定を修正して、紙の印刷領域を大きくしてください", "Warning", MessageBoxButtons.OK,
                           MessageBoxIcon.Warning);
                        return false;
                    }
                    else
                    {
                        Log4e.dbg(ex.StackTrace);
                        throw;
                    }

                }
                m_totalPageNum = page;
                // The simulated DrawLiteral calls increment m_formIndx, so it is rewound before
                // the real drawing starts.
                m_formIndx = 0;
            }


            //抑えるところは抑える
            {
                // Header lines use the stored alignment, while the page label and the date are
                // always aligned to the far side.
                StringFormat sf = new StringFormat();

                if (m_PritatraSetting.showHeader_cb)
                {
                    int hHeader = (int)GetCommonHeaderH(e);
                    x = margins.Left;

                    sf.Alignment = (StringAlignment)m_PritatraSetting.h_align_comboIndex;
                    Font hFont = m_PritatraSetting.getCommonHFont();
                    Brush bBrush = Brushes.Black;
                    int i = 0;
                    RectangleF hRect = new RectangleF(x, m_y, w, hHeader);
                    while (m_header_lines.Count > i)
                    {
                        e.Graphics.DrawString(m_header_lines[i++], hFont,
                           bBrush, hRect, sf);
                        m_y += (int)m_PritatraSetting.getCommonHFont().GetHeight(e.Graphics);
                        hRect.Y = m_y;
                    }
                    hRect = new RectangleF(x, m_y, w, H_BODY_FONT.GetHeight(e.Graphics));
                    sf.Alignment = StringAlignment.Far;
                    // The page label reads "Page." followed by the current and total page numbers,
                    // for example Page.2/5.
                    e.Graphics.DrawString("Page." + m_currentPageNum + "/" + m_totalPageNum, H_BODY_FONT,
                       Brushes.Black, hRect, sf);
                    m_y += H_BODY_FONT.GetHeight(e.Graphics);
                }
                if (m_PritatraSetting.showDate_cb)
                {
                    
                    RectangleF dtRect = new RectangleF(x, m_y, w, H_BODY_FONT.GetHeight(e.Graphics));
                    sf.Alignment = StringAlignment.Far;
                    e.Graphics.DrawString("印刷日時 " + DateTime.Now.ToString("yyyy年MM月dd日 HH時mm分"), H_BODY_FONT,
                       Brushes.Black, dtRect, sf);
                    m_y += H_BODY_FONT.GetHeight(e.Graphics);
                }
                m_y += H_MARGIN;
            }
            return true;
        }

        /// <summary>
        /// Wraps header_str into m_header_lines and returns the height of the whole header block.
        /// Characters are added one by one until a '\n' or until the measured line reaches the
        /// margin width; the character that crossed the width stays on its line. The height is one
        /// header-font line per wrapped line, one H_BODY_FONT line for the page label, another for
        /// the date if shown, and H_MARGIN.
        /// </summary>
        private float GetCommonHeaderH(PrintPageEventArgs e)
        {
            float ret = 0;
            if (m_PritatraSetting.showHeader_cb)
            {
                int w = e.MarginBounds.Width;

                System.Drawing.StringFormat sf = new StringFormat();
                sf.Alignment = (StringAlignment)m_PritatraSetting.h_align_comboIndex;
                SizeF size = new SizeF(0, 0);
                string header = m_PritatraSetting.header_str;
                int len_x = header.Length;
                int cnt_x = 0;
                m_header_lines.Clear();
                while (cnt_x < len_x)
                {
                    string line = "";
                    size.Width = 0;
                    // An empty header_str gives no lines, so only the page-label line and the date
                    // line count toward the height.
                    while (cnt_x < len_x && (header[cnt_x] != '\n' && size.Width < w))
                    {
                        line += header[cnt_x].ToString();
                        cnt_x++;
                        size = Commons.GetTextSize(e.Graphics, line, m_PritatraSetting.getCommonHFont());
                    }
                    m_header_lines.Add(line);

                    ret += (int)m_PritatraSetting.getCommonHFont().GetHeight(e.Graphics);
                    if (cnt_x < len_x && header[cnt_x] == '\n')
                    {
                        cnt_x++;
                    }
                }
                // For example, two header lines of height 19 with an H_BODY_FONT line of 15 and
                // the date shown give 19 + 19 + 15 + 15 + 20 = 88.
                ret += (int)H_BODY_FONT.GetHeight(e.Graphics);
            }
            if (m_PritatraSetting.showDate_cb)
            {
                ret += (int)H_BODY_FONT.GetHeight(e.Graphics);
            }
            ret += H_MARGIN;
            return ret;
        }
        /// <summary>
        /// Wraps footer_str into m_footer_lines the same way and returns F_MARGIN plus one
        /// footer-font line per wrapped line. With the footer hidden the result is just F_MARGIN,
        /// 10.
        /// </summary>
        private float GetCommonFooterH(PrintPageEventArgs e)
        {
            int ret = F_MARGIN;
            if (m_PritatraSetting.showFooter_cb)
            {
                var sett = m_pSettings;
                int lMargin = sett.Margins.Left;
                int w = e.MarginBounds.Width;//ページ描画サイズ

                System.Drawing.StringFormat sf = new StringFormat();
                sf.Alignment = (StringAlignment)m_PritatraSetting.f_align_comboIndex;
                SizeF size = new SizeF(0, 0);
                string footer = m_PritatraSetting.footer_str;
                int len_x = footer.Length;
                int cnt_x = 0;
                m_footer_lines.Clear();
                while (cnt_x < len_x)
                {
                    string line = "";
                    size.Width = 0;
                    while (cnt_x < len_x && (footer[cnt_x] != '\n' && size.Width < w))
                    {
                        line += footer[cnt_x].ToString();
                        cnt_x++;
                        size = Commons.GetTextSize(e.Graphics, line, m_PritatraSetting.getCommonFFont());
                    }
                    m_footer_lines.Add(line);

                    ret += (int)m_PritatraSetting.getCommonFFont().GetHeight(e.Graphics);
                    if (cnt_x < len_x && footer[cnt_x] == '\n')
                    {
                        cnt_x++;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Places the footer lines so they end at the bottom margin. For example, a page height of
        /// 1169, a bottom margin of 60 and two 14-unit lines give a height of 38 and a start at
        /// 1169 - (60 + 38 - 10) = 1081; the lines then sit at 1081 and 1095 and end at 1109, which
        /// is 1169 - 60.
        /// </summary>
        private void writeCommonFooter(PrintPageEventArgs e)
        {
            var ps = m_pSettings;
            if (ps == null) ps = e.PageSettings;

            if (m_PritatraSetting.showFooter_cb)
            {
                Font fFont = m_PritatraSetting.getCommonFFont();
                Brush fBrush = Brushes.Black;
                var margins = ps.Margins;
                int fHeight = (int)GetCommonFooterH(e);
                int x = margins.Left;
                int y = e.PageBounds.Height - (margins.Bottom + fHeight - F_MARGIN);
                int w = e.MarginBounds.Width;

                StringFormat sf = new StringFormat();
                sf.Alignment = (StringAlignment)m_PritatraSetting.f_align_comboIndex;
                RectangleF fRect = new RectangleF(x, y, w, fFont.Height);

                int i = 0;
                while (m_footer_lines.Count > i)
                {
                    e.Graphics.DrawString(m_footer_lines[i++], fFont,
                       fBrush, fRect, sf);
                    y += (int)m_PritatraSetting.getCommonFFont().GetHeight(e.Graphics);
                    fRect.Y = y;
                }

            }
        }

        //次ページへ
        public void GoNextPage(PrintPageEventArgs e)
        {
            // Called from the draw methods when the current form does not fit. m_formIndx is left
            // alone, so the same form is resumed on the next page, under the new page number.
            m_currentPageNum++;
            e.HasMorePages = true;
            m_goNext = true;
        }


        /// <summary>
        /// Draws a quote or snapshot form only when its whole height fits in what is left of the
        /// page; otherwise it asks for a new page and tries again there.
        /// </summary>
        private void DrawCustom(EpForm form, PrintPageEventArgs e)
        {
            if (form == null)
            {
                return;
            }

            if (m_pSettings == null)
            {
                m_pSettings = e.PageSettings;
            }
            var rect = GetFormPrintableArea(e);
            float x = rect.X;
            float w = rect.Width;
            float zanH_max = GetZanPrintableH(e, m_y);

            //グリッド一つ分が一杯だとアウト。その時は分割、もしくは、印刷
            float hwh = form.GetHwH(e);

            if (hwh <= zanH_max)
            {
                form.WriteHeader(e, x, ref m_y, w);
                form.PrintBySelf(x, ref m_y, w, zanH_max,e.Graphics,e);

                m_formIndx++;
            }
            else
            {
                Log4e.dbg("追加予定サイズ(必要サイズ、残）", hwh, zanH_max);
                GoNextPage(e);
            }
        }

        /// <summary>
        /// Tries 12, 11, 10, 9, 8 and 6 pt and returns the first font whose sample line, plus a row
        /// of digits, measures narrower than the printable width. For example, with a width of 750,
        /// a 12 pt sample of 800 and an 11 pt sample of 735, 11 pt is chosen. Throws SIZE_EXCEED
        /// when even 6 pt is too wide.
        /// </summary>
        public Font SetLiteralFont(TextFormIf form, PrintPageEventArgs e)
        {
            int maxLength = GetFormPrintableArea(e).Width;
            string sample = form.GetSampleStr() + "123456780";
            int[] sizes = { 12, 11, 10, 9, 8,6 };
            for (int i = 0; i < sizes.Length; i++)
            {
                Font font = new Font(BODY_FONT.FontFamily, sizes[i]);

                if (Commons.GetTextSize(e.Graphics, sample, font).Width < maxLength)
                {
                    TextFont = font;
                    return font;
                }
            }
            throw new Exception("SIZE_EXCEED");
        }
        /// <summary>
        /// Tries 10, 9 and 8 pt and returns the first one where the quote form's contents are
        /// narrower than the printable area and, with its header heights, shorter too. The form is
        /// given the measured size as its base; SIZE_EXCEED is thrown when none fits.
        /// </summary>
        public Font setFont(PrintPageEventArgs e,QuoteFormIf form)
        {
            Rectangle rect = GetFormPrintableArea(e);
            int[] sizes = { 10, 9, 8 };
            for (int i = 0; i < sizes.Length; i++)
            {
                Font font = new Font(BODY_FONT.FontFamily, sizes[i]);

                var size = form.GetContentsSize(font, e.Graphics);

                var hds = ((EpForm)form).GetHeaderH(e);
                    if (size.Width < rect.Width && size.Height + hds < rect.Height)
                {
                    form.SetFontBaseSize(size,hds);
                    return font;
                }
            }

            throw new Exception("SIZE_EXCEED");
        }

        /// <summary>
        /// Sending WM_SETREDRAW with false stops the control from repainting while it is resized
        /// for capture; ResumeDrawing sends true to turn repainting back on.
        /// </summary>
        public static void SuspendDrawing(Control parent)
        {
            NativeMethods.SendMessage(parent.Handle, WM_SETREDRAW, false, 0);
        }

        public static void ResumeDrawing(Control parent)
        {
            NativeMethods.SendMessage(parent.Handle, WM_SETREDRAW, true, 0);
        }

        /// <summary>
        /// Flips the orientation of the page settings and the working setting together, so the two
        /// stay in step.
        /// </summary>
        private void setLandscape(PrintDocument pdoc,PrintPageEventArgs e=null)
        {
            m_pSettings.Landscape = !m_pSettings.Landscape;
            m_PritatraSetting.landscape = !m_PritatraSetting.landscape;
        }

        /// <summary>
        /// Draws a chart form as a metafile that fills the printable area below the form's header.
        /// The form is resized to 1.2 times that area before the capture, for example to 1200 by
        /// 600 for an area of 1000 by 600 with a header of 100, and the image is then scaled down
        /// to fit. A form that does not fit in the remaining height moves to the next page.
        /// </summary>
        private void DrawImage(EpForm form, PrintPageEventArgs e)
        {
            if (form == null)
            {
                return;
            }

            // Only forms whose type is exactly ChartFrm or ViewChartFrm are drawn; any other form
            // is skipped without moving m_formIndx.
            if (form.GetType() != typeof(ChartFrm) && form.GetType() != typeof(ViewChartFrm))
            {
                return;
            }

            var rect = GetFormPrintableArea(e);

            Size fSize = form.Size;
            // A maximized form's restore size is saved, so the finally block gives it back its
            // normal size.
            if (form.WindowState == FormWindowState.Maximized)
            {
                fSize = form.RestoreBounds.Size;
            }
            float formHwh = form.GetHwH(e);
            float formHeaderH = form.GetHeaderH(e);
            
            try
            {
                if (!is4regPrint)
                {
                    SuspendDrawing(form);
                }
               

                form.Size = new Size((int)(rect.Width * 1.2), (int)((rect.Height - formHeaderH) * 1.2));

                // getImg4Print returns the metafile and the path of its backing file; the file is
                // deleted once the image has been drawn.
                var arr = form.getImg4Print();
                
                var bmp = (Metafile)arr[0];
                string fileName = (string)arr[1];
                
                
                if (m_pSettings == null)
                {
                    m_pSettings = e.PageSettings;
                }
                var margins = m_pSettings.Margins;

                float zanH_max = GetZanPrintableH(e, m_y);
                
                if (formHwh <= zanH_max)
                {
                    float x = rect.X;
                    float y = m_y;
                    form.WriteHeader(e, x, ref y, rect.Width);
                    e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bicubic;

                    e.Graphics.DrawImage(bmp, x, y, rect.Width, rect.Height - formHeaderH);

                    if (!is4regPrint)
                    {
                        // The printed chart image is also placed on the clipboard for forms shown
                        // on screen.
                        System.Windows.Forms.Clipboard.SetImage(bmp);
                    }
                    m_formIndx++;
                    m_y += formHwh;
                }
                else
                {
                    m_y = 0;
                    GoNextPage(e);
                }
                bmp.Dispose();
                System.IO.File.Delete(fileName);
            }
            catch (Exception ex)
            {
                Log4e.err("DrawImage", ex);
                throw ex;
            }
            finally
            {
                // Forms shown on screen get their size and repainting back even when capture or
                // drawing throws.
                if (!is4regPrint)
                {
                    form.Size = fSize;
                    ResumeDrawing(form);
                }
            }
        }
        /// <summary>
        /// Draws a literal body line by line from m_printPos, breaking pages as needed. With
        /// is4calc it only simulates for the page count: instead of calling GoNextPage it sets
        /// m_goNext, moves m_y to the top of the next body area and returns 1 for each page break
        /// it needs; otherwise it returns 0.
        /// </summary>
        private int DrawLiteral(EpForm frm, PrintPageEventArgs e,bool is4calc=false)
        {
            LiteralBodyFrm form = (LiteralBodyFrm)frm;
            if (form == null)
            {
                return 0;
            }
            if (m_pSettings == null)
            {
                m_pSettings = e.PageSettings;
            }
            form.SetDispInfo();

            var userRgb = form.userRgb;

            var margins = m_pSettings.Margins;
            // yBase is the top of the body area. When m_y is more than 7 units away from it,
            // something is already on this page, and the first page of this form is started on a
            // new page, once for each form through its first-page flags.
            float yBase = margins.Top + GetCommonHeaderH(e);

            //allの時ヘッダを必要なら書く
            if (m_y - yBase < -7 || 7 < m_y - yBase)
            {
                
                if (is4calc)
                {
                    if (form.firstPage4calc)
                    {
                        form.firstPage4calc = false;
                        m_goNext = true;
                        m_y = margins.Top + GetCommonHeaderH(e);
                        return 1;
                    }
                }else if (form.firstPage)
                {
                    form.firstPage = false;
                    GoNextPage(e);
                    return 0;
                }
                
            }

            int bodyLeft = margins.Left;
            // userRgb.rgb[0] holds the ARGB value of the body text colour.
            Color bColor = Color.FromArgb(userRgb.rgb[0]);
            Color hColor = Color.FromArgb(userRgb.rgb[1]);
            float bodyWidth = e.PageBounds.Width - (margins.Left + margins.Right);

            float zanH = GetZanPrintableH(e, m_y);
            Log4e.dbg("【Draw Literal】 pre=>(m_y, zanh)=>", m_y, zanH);
            float startY = m_y;
            // The form header must fit in the remaining height; otherwise the form continues on
            // the next page.
            if (form.GetHeaderH(e) <= zanH)
            {
                form.WriteHeader(e, bodyLeft, ref m_y, (int)bodyWidth);
            }
            else
            {
                if (is4calc)
                {
                    m_goNext = true;
                    m_y = margins.Top + GetCommonHeaderH(e);
                    return 1;
                }
                GoNextPage(e);
                return 0;
            }
            m_printLiteral = form.getPrintLiteral();

            var rect = GetFormPrintableArea(e);
            float maxY = rect.Y + rect.Height;
            // An empty body is drawn as one centred no-data line under a rule and counts as
            // finished.
            if (m_printLiteral.Length == 0)
            {
                int lineH = (int)H_BODY_FONT.GetHeight(e.Graphics);

                RectangleF area = new RectangleF(bodyLeft, m_y, bodyWidth, lineH);
                StringFormat sf = new StringFormat();
                sf.Alignment = StringAlignment.Center;
                e.Graphics.DrawString("該当するデータがありません", H_BODY_FONT,
                   Brushes.Black, area, sf);

                m_y += (int)H_BODY_FONT.GetHeight(e.Graphics) + 10;
                e.Graphics.DrawLine(System.Drawing.Pens.Black, bodyLeft, m_y, bodyLeft + bodyWidth, m_y);
                m_formIndx++;

                form.firstPage = true;
                return 0;
            }
            int line = 0;
            float fhh = TextFont.GetHeight(e.Graphics);
            // Lines are drawn while one more line fits above the bottom of the printable area and
            // text remains. Text is split only at '\n'; long lines are not wrapped, which is why
            // SetLiteralFont sizes the font to the sample line's width.
            while (maxY >= m_y + fhh && m_printPos < m_printLiteral.Length)
            {

                string s = "";
                while (true)
                {
                    // The increment also steps over the '\n'. At the end of the text it goes one
                    // past the length, which the check against the length still handles.
                    if (m_printPos >= m_printLiteral.Length || m_printLiteral[m_printPos] == '\n')
                    {
                        m_printPos++;
                        break;
                    }
                    s += m_printLiteral[m_printPos];
                    m_printPos++;
                }
                e.Graphics.DrawString(s, TextFont, new SolidBrush(bColor), bodyLeft, m_y);
                line++;
                m_y += (int)TextFont.GetHeight(e.Graphics);
            }

            Log4e.dbg("【Draw Literal】 End=>(m_y, startY, myHead, lcnt, fontH)=>", m_y, startY, form.GetHeaderH(e), line, fhh);
            // With the body finished, a closing rule is drawn, m_printPos goes back to 0, m_y is
            // placed at the bottom so that a following form moves to a new page, and firstPage is
            // set again so a later run starts fresh.
            if (m_printPos >= m_printLiteral.Length)
            {
                m_y += 10;
                e.Graphics.DrawLine(System.Drawing.Pens.Black, bodyLeft, m_y, bodyLeft + bodyWidth, m_y);
                m_y += 30;
                m_printPos = 0;
                m_y = maxY;
                m_formIndx++;
                form.firstPage = true;
            }
            else
            {
                // When text remains, m_printPos keeps where it stopped, so the next page,
                // simulated or real, continues from there.
                if (is4calc)
                {
                    m_goNext = true;
                    m_y = margins.Top + GetCommonHeaderH(e);
                    return 1;
                }
                GoNextPage(e);
            }
            return 0;
        }

        /// <summary>
        /// Returns the body area: inside the left and right margins, below the top margin and the
        /// common header, and above the bottom margin and the footer. For example, landscape bounds
        /// of 1169 by 827, margins of 40, 40, 60, 60, a header of 88 and a footer of 38 give 1089
        /// by 581 at (40, 148). Needs m_pSettings to be set.
        /// </summary>
        public Rectangle GetFormPrintableArea(PrintPageEventArgs e)
        {
            var sett = m_pSettings;

            var margins = sett.Margins;
            float formMaxW = sett.Bounds.Width - (margins.Left + margins.Right);
            float formMaxH = sett.Bounds.Height -
                (margins.Top + margins.Bottom + GetCommonHeaderH(e) + GetCommonFooterH(e));

            Size size = new Size((int)formMaxW, (int)formMaxH);
            Point point = new Point(margins.Left, (int)(margins.Top + GetCommonHeaderH(e)));
            return new Rectangle(point, size);
        }
        /// <summary>
        /// Width inside the left and right margins, measured from m_pSettings; the header and
        /// footer do not affect it.
        /// </summary>
        public float GetPrintableWidth()
        {
            var sett = m_pSettings;
            var margins = sett.Margins;
            return sett.Bounds.Width - (margins.Left + margins.Right);
        }

        /// <summary>
        /// Height still free below y in the body area. With the numbers above, y = 348 gives 581 -
        /// (348 - 40 - 88) = 361. The result is negative once y is past the bottom of the area.
        /// </summary>
        public float GetZanPrintableH(PrintPageEventArgs e, float y)
        {
            var margins = m_pSettings.Margins;
            return GetFormPrintableArea(e).Height
                - (y - margins.Top - GetCommonHeaderH(e));
        }


        /// <summary>
        /// Draws a data list. The remaining height is taken from the page bounds down to the bottom
        /// margin and the footer, not from GetFormPrintableArea. PrintBySelf returning true means
        /// the list is complete; on false, m_formIndx is not moved here, and DrawForms moves on
        /// unless a page break was requested.
        /// </summary>
        private void DrawDataList(EpForm frm, PrintPageEventArgs e)
        {
            var sett = m_pSettings;
            var margins = sett.Margins;

            var form = (DataListSubFrm)frm;

            int x = margins.Left;
            float w = e.PageBounds.Width - (margins.Left + margins.Right);
            float zanH_max = e.PageBounds.Height-(m_y + margins.Bottom + GetCommonFooterH(e));


            if (form.GetHeaderH(e) <= zanH_max)
            {
                form.WriteHeader(e, x, ref m_y, (int)w);
            }
            else
            {
                GoNextPage(e);
                return;
            }

            if (form.PrintBySelf(x, ref m_y, w, zanH_max,e.Graphics,e))
            {
                m_formIndx++;
            }
        }

        /// <summary>
        /// Opens the registered-print list dialog modally, owned by the main window and given this
        /// instance.
        /// </summary>
        internal void RegistPrinting(object sender, EventArgs e)
        {

            var dlg = new RegistPrintListDlg(this);
            dlg.Owner = m_parent;
            dlg.ShowDialog();
            dlg.Dispose();
        }
    }
}
