/*
 * Shows or prints the body of one market report, news item or chart commentary. The constructor
 * sets colours and then loads the body; if none is found and the form is not for printing it sets
 * DialogResult to Cancel, which the opener checks instead of showing the form. ChangeData reloads
 * the same form for another article or date, and the print overrides read the body and header
 * built by that load. Colour changes arrive through SetEventColor on the UI thread, and FormClosed
 * removes that handler, which the opener adds.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace zenlezo
{
    /// <summary>
    /// 市況・ニュース・チャート解説の本文画面（印刷用にも生成される）
    /// </summary>
    public class LiteralBodyFrm : EpForm, TextFormIf
    {
        /// <summary>文字コード</summary>
        public string refcd;
        private string tdate;
        private string caption;
        /// <summary>種別（H:市況 N:ニュース C:チャート解説）</summary>
        private string kind;
        private bool is4print;
        private string body = "";

        /// <summary>印刷：改ページ制御用</summary>
        public bool firstPage = true;
        public bool firstPage4calc = true;
        /// <summary>表示色（rgb[0]:本文 rgb[1]:見出し）</summary>
        public MasterStorage.UserRgb userRgb;

        private Label lblHeader;
        private TextBox txtBody;

        public LiteralBodyFrm(string refcd, string tdate, string caption, string kind, Form owner, bool is4print)
        {
            InitializeComponent();
            this.refcd = refcd;
            this.tdate = tdate;
            this.caption = caption;
            this.kind = kind;
            this.is4print = is4print;
            if (owner != null) this.Owner = owner;

            SetDispInfo();
            // 本文が取れなければ画面は出さない
            if (!LoadBody() && !is4print)
            {
                // The form is not shown yet, so this only flags the failure to the caller; print
                // forms are kept even with an empty body.
                this.DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>本文取得</summary>
        private bool LoadBody()
        {
            // Locals because requestLtct takes them by ref and may rewrite them; only the
            // rewritten date is kept, in tdate.
            string r = refcd, d = tdate, k = kind;
            bool ok = false;
            try
            {
                // Blocks the calling thread until the request finishes; a failure is only logged
                // and the cache lookup below still runs.
                ok = Task.Run(() => Program.dataStorage.requestLtct(ref r, ref d, "", k, "E", "")).Result;
            }
            catch (Exception ex)
            {
                Log4e.err("本文取得", ex.Message);
            }
            string text;
            // The request's own result is discarded: success means dicLtrlBody holds the key refcd
            // + date, e.g. R1 and D1 give "R1D1".
            if (Program.dataStorage.dicLtrlBody.TryGetValue(r + d, out text))
            {
                tdate = d;
                // Stored with \n line ends, which GetSampleStr splits on; only the text box copy
                // gets Environment.NewLine.
                body = (text ?? "").Replace("\r\n", "\n");
                ok = true;
            }
            else
            {
                body = "";
                ok = false;
            }
            lblHeader.Text = getHeaderText(false);
            txtBody.Text = body.Replace("\n", Environment.NewLine);
            txtBody.Select(0, 0);
            this.Text = caption;
            return ok;
        }

        /// <summary>表示日付の切替</summary>
        public void ChangeData(string refcd, string tdate)
        {
            ChangeData(refcd, tdate, caption);
        }

        /// <summary>表示する記事の切替（見出し一覧から）</summary>
        public void ChangeData(string refcd, string tdate, string caption)
        {
            this.caption = caption;
            this.refcd = refcd;
            this.tdate = tdate;
            LoadBody();
        }

        /// <summary>閲覧ログ</summary>
        public void OutputLtrlLog(string refcd)
        {
            OpeLog.log(OpeLog.LV1["LTRL"], OpeLog.L_LV2["LTCT"], refcd);
        }

        /// <summary>表示色の取得</summary>
        public void SetDispInfo()
        {
            try
            {
                userRgb = Program.masterStorage.GetUserRgbTrgDetail(Program.masterStorage.mstUsrId.colorid, "L", Master.DetailTypeNo.DETAIL1);
            }
            catch (Exception ex)
            {
                Log4e.err("本文表示色", ex.Message);
            }
            // Falls back to black for body and header when the fetch failed or returned fewer than
            // two colours.
            if (userRgb.rgb == null || userRgb.rgb.Length < 2)
            {
                userRgb.rgb = new int[] { Color.Black.ToArgb(), Color.Black.ToArgb() };
            }
            // Forces alpha to 255 whatever the stored value holds.
            txtBody.ForeColor = Color.FromArgb(255, Color.FromArgb(userRgb.rgb[0]));
            lblHeader.ForeColor = Color.FromArgb(255, Color.FromArgb(userRgb.rgb[1]));
        }

        /// <summary>見出し（表題 + 日付）</summary>
        public string getHeaderText(bool forceSea)
        {
            DateTime dt;
            // A yyyyMMdd date becomes yyyy年MM月dd日; any other tdate is shown unchanged.
            string date = DateTime.TryParseExact(tdate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out dt)
                ? dt.ToString("yyyy年MM月dd日") : tdate;
            return caption + "  " + date;
        }

        public override string getPrintLiteral()
        {
            return body;
        }

        /// <summary>印刷フォント決定用の最長行</summary>
        public string GetSampleStr()
        {
            // Longest line, the first one on ties; an empty body yields "" because Split returns
            // one empty element.
            return body.Split('\n').OrderByDescending(s => s.Length).FirstOrDefault() ?? "";
        }

        public override float GetHeaderH(PrintPageEventArgs args)
        {
            // Two lines of the header font: WriteHeader draws one line and advances y by this,
            // leaving a blank line below.
            return PrintCtrl.H_BODY_FONT.GetHeight(args.Graphics) * 2;
        }

        public override void WriteHeader(PrintPageEventArgs e, float x, ref float y, float w)
        {
            e.Graphics.DrawString(getHeaderText(true), PrintCtrl.H_BODY_FONT,
                new SolidBrush(Color.FromArgb(255, Color.FromArgb(userRgb.rgb[1]))), new RectangleF(x, y, w, PrintCtrl.H_BODY_FONT.GetHeight(e.Graphics)));
            y += GetHeaderH(e);
        }

        public override void ForceRedraw()
        {
            txtBody.Invalidate();
            lblHeader.Invalidate();
        }

        public override void SetEventColor(object sender, MainCtrl.SetColorArgs e)
        {
            // BeginInvoke needs a window handle, so disposed or not yet created forms are skipped.
            if (this.IsDisposed || !this.IsHandleCreated) return;
            this.BeginInvoke(new Action(() => { SetDispInfo(); ForceRedraw(); }));
        }

        private void LiteralBodyFrm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Program.mctrl.setColorHandler -= this.SetEventColor;
        }

        private void InitializeComponent()
        {
            this.lblHeader = new System.Windows.Forms.Label();
            this.txtBody = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblHeader
            // 
            this.lblHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.lblHeader.Size = new System.Drawing.Size(560, 24);
            this.lblHeader.TabIndex = 1;
            this.lblHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtBody
            // 
            this.txtBody.BackColor = System.Drawing.SystemColors.Window;
            this.txtBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBody.Font = new System.Drawing.Font("ＭＳ ゴシック", 10F);
            this.txtBody.MaxLength = 0;
            this.txtBody.Multiline = true;
            this.txtBody.Name = "txtBody";
            this.txtBody.ReadOnly = true;
            this.txtBody.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtBody.TabIndex = 0;
            this.txtBody.WordWrap = false;
            // 
            // LiteralBodyFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 420);
            this.Controls.Add(this.txtBody);
            this.Controls.Add(this.lblHeader);
            this.Name = "LiteralBodyFrm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LiteralBodyFrm_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
