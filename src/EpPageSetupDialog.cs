using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace zenlezo
{
    /// <summary>
    /// ページ設定画面（プリンタ、用紙、向き、余白、ヘッダー・フッター）
    /// OKで PageSettings と PritatraPageSettings に反映する
    /// </summary>
    public class EpPageSetupDialog : Form
    {
        public bool EnableMetric { get; set; }
        public PageSettings PageSettings { get; set; }
        public PrintCtrl.PritatraPrintSetting PritatraPageSettings { get; set; }

        // フォントボタンで選んだときだけ設定する
        private Font hFont;
        private Font fFont;

        private IContainer components = null;
        private GroupBox printerGroup;
        private ComboBox printer_combo;
        private GroupBox paperGroup;
        private ComboBox paper_combo;
        private RadioButton portrait_rb;
        private RadioButton landscape_rb;
        private GroupBox marginGroup;
        private Label marginLeft_lbl;
        private Label marginRight_lbl;
        private Label marginTop_lbl;
        private Label marginBottom_lbl;
        private NumericUpDown marginLeft_num;
        private NumericUpDown marginRight_num;
        private NumericUpDown marginTop_num;
        private NumericUpDown marginBottom_num;
        private GroupBox headerGroup;
        private CheckBox showHeader_cb;
        private CheckBox showDate_cb;
        private TextBox header_txt;
        private ComboBox h_align_combo;
        private Button h_font_btn;
        private Label h_font_lbl;
        private GroupBox footerGroup;
        private CheckBox showFooter_cb;
        private TextBox footer_txt;
        private ComboBox f_align_combo;
        private Button f_font_btn;
        private Label f_font_lbl;
        private Button ok_btn;
        private Button cancel_btn;

        public EpPageSetupDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// PageSettings と PritatraPageSettings を画面に表示する
        /// </summary>
        public void InitEpPageSetupDialog()
        {
            // A missing PritatraPageSettings is built from PageSettings, which then has to be
            // non-null.
            if (this.PritatraPageSettings == null)
            {
                this.PritatraPageSettings = new PrintCtrl.PritatraPrintSetting();
                this.PritatraPageSettings.fromPrintSetting(this.PageSettings);
            }
            var s = this.PritatraPageSettings;

            // プリンタ
            this.printer_combo.Items.Clear();
            foreach (string name in PrinterSettings.InstalledPrinters)
            {
                this.printer_combo.Items.Add(name);
            }
            // A saved printer that is no longer installed is added so the SelectedItem assignment
            // below still finds it.
            if (!string.IsNullOrEmpty(s.printerName) && !this.printer_combo.Items.Contains(s.printerName))
            {
                this.printer_combo.Items.Add(s.printerName);
            }
            this.printer_combo.SelectedItem = s.printerName;
            // The paper list depends on the printer, so it is filled after the printer is chosen.
            SetPaperList(s.printerName, s.paperSize);

            // 向き
            this.landscape_rb.Checked = s.landscape;
            this.portrait_rb.Checked = !s.landscape;

            // 余白
            var unit = this.EnableMetric ? "mm" : "inch";
            this.marginLeft_lbl.Text = "左(" + unit + ")";
            this.marginRight_lbl.Text = "右(" + unit + ")";
            this.marginTop_lbl.Text = "上(" + unit + ")";
            this.marginBottom_lbl.Text = "下(" + unit + ")";
            // Metric: one decimal, step 1 mm; inch: two decimals, step 0.1 inch.
            foreach (var num in new[] { this.marginLeft_num, this.marginRight_num, this.marginTop_num, this.marginBottom_num })
            {
                num.DecimalPlaces = this.EnableMetric ? 1 : 2;
                num.Increment = this.EnableMetric ? 1m : 0.1m;
            }
            var m = s.margins ?? new Margins();
            this.marginLeft_num.Value = ToDisp(m.Left);
            this.marginRight_num.Value = ToDisp(m.Right);
            this.marginTop_num.Value = ToDisp(m.Top);
            this.marginBottom_num.Value = ToDisp(m.Bottom);

            // ヘッダー・フッター
            this.showHeader_cb.Checked = s.showHeader_cb;
            this.showDate_cb.Checked = s.showDate_cb;
            this.showFooter_cb.Checked = s.showFooter_cb;
            // Normalised to '\n' first, then to "\r\n", so mixed input does not become "\r\r\n"; a
            // multiline TextBox needs "\r\n" to break lines.
            this.header_txt.Text = (s.header_str ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n");
            this.footer_txt.Text = (s.footer_str ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n");
            // SelectedIndex has to be -1 to 2 (three align items) or the setter throws.
            this.h_align_combo.SelectedIndex = s.h_align_comboIndex;
            this.f_align_combo.SelectedIndex = s.f_align_comboIndex;
            // These show the stored fonts; a font picked with the button goes only to hFont or
            // fFont until OK.
            ShowFontName(this.h_font_lbl, s.getCommonHFont());
            ShowFontName(this.f_font_lbl, s.getCommonFFont());
        }

        private void SetPaperList(string printerName, PaperSize current)
        {
            this.paper_combo.Items.Clear();
            this.paper_combo.DisplayMember = "PaperName";
            var ps = new PrinterSettings();
            if (!string.IsNullOrEmpty(printerName))
            {
                ps.PrinterName = printerName;
            }
            // An invalid printer name leaves the list empty apart from the current paper added
            // below.
            if (ps.IsValid)
            {
                foreach (PaperSize size in ps.PaperSizes)
                {
                    this.paper_combo.Items.Add(size);
                }
            }
            PaperSize sel = null;
            foreach (PaperSize size in this.paper_combo.Items)
            {
                // Matched by PaperName, not by reference, since PaperSize objects from different
                // PrinterSettings instances are distinct.
                if (current != null && size.PaperName == current.PaperName)
                {
                    sel = size;
                    break;
                }
            }
            // A paper the printer does not list is kept as an extra entry so the current choice is
            // not lost; with current null nothing is selected.
            if (sel == null && current != null)
            {
                this.paper_combo.Items.Add(current);
                sel = current;
            }
            this.paper_combo.SelectedItem = sel;
        }

        // 1/100インチ ⇔ 表示単位
        private decimal ToDisp(int hundredths)
        {
            // Input is hundredths of an inch. Metric: 100 gives 25.4 mm, 39 gives 9.9 mm; inch:
            // 100 gives 1.00.
            var v = this.EnableMetric ? Math.Round(hundredths * 0.254m, 1) : hundredths / 100m;
            // Clamped to 0..Maximum (1000 for all four boxes) because assigning Value outside that
            // range throws ArgumentOutOfRangeException.
            return Math.Min(Math.Max(v, 0), this.marginLeft_num.Maximum);
        }
        private int FromDisp(decimal value)
        {
            // Inverse of ToDisp: 25.4 mm gives 100, 1.25 inch gives 125. Math.Round on decimal
            // rounds halves to even.
            return (int)Math.Round(this.EnableMetric ? value / 0.254m : value * 100m);
        }

        private void ShowFontName(Label lbl, Font font)
        {
            lbl.Text = string.Format("{0} {1}pt", font.OriginalFontName ?? font.Name, font.SizeInPoints);
        }

        private void Printer_combo_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Passes the current paper so a paper of the same name stays selected on the new
            // printer.
            SetPaperList((string)this.printer_combo.SelectedItem, (PaperSize)this.paper_combo.SelectedItem);
        }

        private void Font_btn_Click(object sender, EventArgs e)
        {
            using (var dlg = new FontDialog())
            {
                var s = this.PritatraPageSettings;
                // Both font buttons share this handler; sender picks header or footer, starting
                // from the earlier pick or else the stored font.
                dlg.Font = (sender == this.h_font_btn) ? (this.hFont ?? s.getCommonHFont()) : (this.fFont ?? s.getCommonFFont());
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    // Cancel keeps any earlier pick.
                    return;
                }
                if (sender == this.h_font_btn)
                {
                    this.hFont = dlg.Font;
                    ShowFontName(this.h_font_lbl, this.hFont);
                }
                else
                {
                    this.fFont = dlg.Font;
                    ShowFontName(this.f_font_lbl, this.fFont);
                }
            }
        }

        private void Ok_btn_Click(object sender, EventArgs e)
        {
            var s = this.PritatraPageSettings;
            // margins that leave no printable width or height are refused (printing would never end)
            var margins = new Margins(FromDisp(this.marginLeft_num.Value), FromDisp(this.marginRight_num.Value),
                FromDisp(this.marginTop_num.Value), FromDisp(this.marginBottom_num.Value));
            var paper = (PaperSize)this.paper_combo.SelectedItem ?? s.paperSize;
            bool land = this.landscape_rb.Checked;
            // Paper sizes are in hundredths of an inch like the margins; landscape swaps paper
            // width and height before comparing.
            if ((land ? paper.Height : paper.Width) <= margins.Left + margins.Right
                || (land ? paper.Width : paper.Height) <= margins.Top + margins.Bottom)
            {
                MessageBox.Show(this, "余白が用紙に収まりません。余白を小さくしてください。", "ページ設定",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // ok_btn has no DialogResult, so returning here keeps the dialog open for
                // correction.
                return;
            }
            // A null selection keeps the previous printer and paper.
            if (this.printer_combo.SelectedItem != null)
            {
                s.printerName = (string)this.printer_combo.SelectedItem;
            }
            if (this.paper_combo.SelectedItem != null)
            {
                s.paperSize = (PaperSize)this.paper_combo.SelectedItem;
            }
            s.landscape = this.landscape_rb.Checked;
            s.margins = margins;
            s.showHeader_cb = this.showHeader_cb.Checked;
            s.showDate_cb = this.showDate_cb.Checked;
            s.showFooter_cb = this.showFooter_cb.Checked;
            // 印刷側は'\n'で改行する
            s.header_str = this.header_txt.Text.Replace("\r\n", "\n");
            s.footer_str = this.footer_txt.Text.Replace("\r\n", "\n");
            s.h_align_comboIndex = this.h_align_combo.SelectedIndex;
            s.f_align_comboIndex = this.f_align_combo.SelectedIndex;
            // Fonts are written only when picked in this session, otherwise the stored ones stay.
            if (this.hFont != null)
            {
                s.setHFont(this.hFont);
            }
            if (this.fFont != null)
            {
                s.setFFont(this.fFont);
            }
            // Runs last so PageSettings receives every value set above.
            s.copy2PrintSetting(this.PageSettings);

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.printerGroup = new GroupBox();
            this.printer_combo = new ComboBox();
            this.paperGroup = new GroupBox();
            this.paper_combo = new ComboBox();
            this.portrait_rb = new RadioButton();
            this.landscape_rb = new RadioButton();
            this.marginGroup = new GroupBox();
            this.marginLeft_lbl = new Label();
            this.marginRight_lbl = new Label();
            this.marginTop_lbl = new Label();
            this.marginBottom_lbl = new Label();
            this.marginLeft_num = new NumericUpDown();
            this.marginRight_num = new NumericUpDown();
            this.marginTop_num = new NumericUpDown();
            this.marginBottom_num = new NumericUpDown();
            this.headerGroup = new GroupBox();
            this.showHeader_cb = new CheckBox();
            this.showDate_cb = new CheckBox();
            this.header_txt = new TextBox();
            this.h_align_combo = new ComboBox();
            this.h_font_btn = new Button();
            this.h_font_lbl = new Label();
            this.footerGroup = new GroupBox();
            this.showFooter_cb = new CheckBox();
            this.footer_txt = new TextBox();
            this.f_align_combo = new ComboBox();
            this.f_font_btn = new Button();
            this.f_font_lbl = new Label();
            this.ok_btn = new Button();
            this.cancel_btn = new Button();
            this.SuspendLayout();
            // 
            // printerGroup
            // 
            this.printerGroup.Text = "プリンタ";
            this.printerGroup.Location = new Point(12, 8);
            this.printerGroup.Size = new Size(460, 52);
            this.printer_combo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.printer_combo.Location = new Point(12, 20);
            this.printer_combo.Size = new Size(436, 20);
            this.printer_combo.Name = "printer_combo";
            this.printer_combo.SelectionChangeCommitted += new EventHandler(this.Printer_combo_SelectionChangeCommitted);
            this.printerGroup.Controls.Add(this.printer_combo);
            // 
            // paperGroup
            // 
            this.paperGroup.Text = "用紙";
            this.paperGroup.Location = new Point(12, 66);
            this.paperGroup.Size = new Size(460, 52);
            this.paper_combo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.paper_combo.Location = new Point(12, 20);
            this.paper_combo.Size = new Size(250, 20);
            this.paper_combo.Name = "paper_combo";
            this.portrait_rb.Text = "縦";
            this.portrait_rb.Location = new Point(280, 20);
            this.portrait_rb.Size = new Size(70, 20);
            this.portrait_rb.Name = "portrait_rb";
            this.landscape_rb.Text = "横";
            this.landscape_rb.Location = new Point(360, 20);
            this.landscape_rb.Size = new Size(70, 20);
            this.landscape_rb.Name = "landscape_rb";
            this.paperGroup.Controls.Add(this.paper_combo);
            this.paperGroup.Controls.Add(this.portrait_rb);
            this.paperGroup.Controls.Add(this.landscape_rb);
            // 
            // marginGroup
            // 
            this.marginGroup.Text = "余白";
            this.marginGroup.Location = new Point(12, 124);
            this.marginGroup.Size = new Size(460, 76);
            var lbls = new[] { this.marginLeft_lbl, this.marginRight_lbl, this.marginTop_lbl, this.marginBottom_lbl };
            var nums = new[] { this.marginLeft_num, this.marginRight_num, this.marginTop_num, this.marginBottom_num };
            for (int i = 0; i < 4; i++)
            {
                lbls[i].Location = new Point(12 + (i % 2) * 224, 22 + (i / 2) * 26);
                lbls[i].Size = new Size(80, 20);
                nums[i].Location = new Point(96 + (i % 2) * 224, 20 + (i / 2) * 26);
                nums[i].Size = new Size(100, 20);
                nums[i].Maximum = 1000;
                this.marginGroup.Controls.Add(lbls[i]);
                this.marginGroup.Controls.Add(nums[i]);
            }
            this.marginLeft_num.Name = "marginLeft_num";
            this.marginRight_num.Name = "marginRight_num";
            this.marginTop_num.Name = "marginTop_num";
            this.marginBottom_num.Name = "marginBottom_num";
            // 
            // headerGroup
            // 
            this.headerGroup.Text = "ヘッダー";
            this.headerGroup.Location = new Point(12, 206);
            this.headerGroup.Size = new Size(460, 130);
            this.showHeader_cb.Text = "ヘッダーを印刷する";
            this.showHeader_cb.Location = new Point(12, 18);
            this.showHeader_cb.Size = new Size(200, 20);
            this.showHeader_cb.Name = "showHeader_cb";
            this.showDate_cb.Text = "印刷日時を印刷する";
            this.showDate_cb.Location = new Point(236, 18);
            this.showDate_cb.Size = new Size(200, 20);
            this.showDate_cb.Name = "showDate_cb";
            this.header_txt.Multiline = true;
            this.header_txt.ScrollBars = ScrollBars.Vertical;
            this.header_txt.Location = new Point(12, 42);
            this.header_txt.Size = new Size(436, 48);
            this.header_txt.Name = "header_txt";
            this.h_align_combo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.h_align_combo.Items.AddRange(new object[] { "左", "中央", "右" });
            this.h_align_combo.Location = new Point(12, 98);
            this.h_align_combo.Size = new Size(80, 20);
            this.h_align_combo.Name = "h_align_combo";
            this.h_font_btn.Text = "フォント...";
            this.h_font_btn.Location = new Point(104, 96);
            this.h_font_btn.Size = new Size(80, 24);
            this.h_font_btn.Name = "h_font_btn";
            this.h_font_btn.Click += new EventHandler(this.Font_btn_Click);
            this.h_font_lbl.Location = new Point(192, 100);
            this.h_font_lbl.Size = new Size(256, 20);
            this.headerGroup.Controls.Add(this.showHeader_cb);
            this.headerGroup.Controls.Add(this.showDate_cb);
            this.headerGroup.Controls.Add(this.header_txt);
            this.headerGroup.Controls.Add(this.h_align_combo);
            this.headerGroup.Controls.Add(this.h_font_btn);
            this.headerGroup.Controls.Add(this.h_font_lbl);
            // 
            // footerGroup
            // 
            this.footerGroup.Text = "フッター";
            this.footerGroup.Location = new Point(12, 342);
            this.footerGroup.Size = new Size(460, 130);
            this.showFooter_cb.Text = "フッターを印刷する";
            this.showFooter_cb.Location = new Point(12, 18);
            this.showFooter_cb.Size = new Size(200, 20);
            this.showFooter_cb.Name = "showFooter_cb";
            this.footer_txt.Multiline = true;
            this.footer_txt.ScrollBars = ScrollBars.Vertical;
            this.footer_txt.Location = new Point(12, 42);
            this.footer_txt.Size = new Size(436, 48);
            this.footer_txt.Name = "footer_txt";
            this.f_align_combo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.f_align_combo.Items.AddRange(new object[] { "左", "中央", "右" });
            this.f_align_combo.Location = new Point(12, 98);
            this.f_align_combo.Size = new Size(80, 20);
            this.f_align_combo.Name = "f_align_combo";
            this.f_font_btn.Text = "フォント...";
            this.f_font_btn.Location = new Point(104, 96);
            this.f_font_btn.Size = new Size(80, 24);
            this.f_font_btn.Name = "f_font_btn";
            this.f_font_btn.Click += new EventHandler(this.Font_btn_Click);
            this.f_font_lbl.Location = new Point(192, 100);
            this.f_font_lbl.Size = new Size(256, 20);
            this.footerGroup.Controls.Add(this.showFooter_cb);
            this.footerGroup.Controls.Add(this.footer_txt);
            this.footerGroup.Controls.Add(this.f_align_combo);
            this.footerGroup.Controls.Add(this.f_font_btn);
            this.footerGroup.Controls.Add(this.f_font_lbl);
            // 
            // ok_btn / cancel_btn
            // 
            this.ok_btn.Text = "OK";
            this.ok_btn.Location = new Point(292, 482);
            this.ok_btn.Size = new Size(86, 26);
            this.ok_btn.Name = "ok_btn";
            this.ok_btn.Click += new EventHandler(this.Ok_btn_Click);
            this.cancel_btn.Text = "キャンセル";
            this.cancel_btn.DialogResult = DialogResult.Cancel;
            this.cancel_btn.Location = new Point(386, 482);
            this.cancel_btn.Size = new Size(86, 26);
            this.cancel_btn.Name = "cancel_btn";
            // 
            // EpPageSetupDialog
            // 
            this.AcceptButton = this.ok_btn;
            this.CancelButton = this.cancel_btn;
            this.ClientSize = new Size(484, 518);
            this.Controls.Add(this.printerGroup);
            this.Controls.Add(this.paperGroup);
            this.Controls.Add(this.marginGroup);
            this.Controls.Add(this.headerGroup);
            this.Controls.Add(this.footerGroup);
            this.Controls.Add(this.ok_btn);
            this.Controls.Add(this.cancel_btn);
            this.Font = new Font("ＭＳ ゴシック", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EpPageSetupDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "ページ設定";
            this.ResumeLayout(false);
        }
    }
}
