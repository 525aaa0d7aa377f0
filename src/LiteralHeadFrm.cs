using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace zenlezo
{
    /// <summary>
    /// 市況・ニュースの見出し一覧画面（ダブルクリックで本文）
    /// </summary>
    public class LiteralHeadFrm : EpForm
    {
        /// <summary>見出しの取得件数</summary>
        private const string HEAD_MAX = "100";

        private mdiParent parentForm;
        /// <summary>表示中のメニュー（ワークスペース保存用）</summary>
        public MenuCtrl.MenuItem menuitem;
        private List<DataStorage.LTHD_DATA> heads = new List<DataStorage.LTHD_DATA>();

        private ListView lvHead;
        private ColumnHeader chTime;
        private ColumnHeader chHead;

        public LiteralHeadFrm(mdiParent parent, MenuCtrl.MenuItem menu)
        {
            InitializeComponent();
            this.parentForm = parent;
            this.MdiParent = parent;
            this.menuitem = menu;
            this.Text = menu.mlname;
        }

        /// <summary>見出し取得キー（画面ごと）</summary>
        private string HeadKey { get { return "head" + this.GetHashCode(); } }

        /// <summary>種別（N:ニュース それ以外:市況）</summary>
        private string Kind { get { return menuitem.menutyp == "N" ? "N" : "H"; } }

        private void LoadHeadline()
        {
            string key = HeadKey;
            string where = menuitem.filelink;
            string kind = Kind;
            Task.Run(() => Program.dataStorage.requestLthd(key, where, "", HEAD_MAX, kind)).Wait();

            List<DataStorage.LTHD_DATA> list;
            heads = Program.dataStorage.dicLtrlHeader.TryGetValue(key, out list) && list != null
                ? list.Where(h => h.ftype != "D").OrderByDescending(h => h.ldate).ToList()
                : new List<DataStorage.LTHD_DATA>();

            lvHead.BeginUpdate();
            lvHead.Items.Clear();
            foreach (DataStorage.LTHD_DATA h in heads)
            {
                DateTime dt;
                string time = DateTime.TryParseExact(h.ldate, "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out dt)
                    ? dt.ToString("MM/dd HH:mm") : h.ddate;
                lvHead.Items.Add(new ListViewItem(new[] { time, h.lthead }));
            }
            lvHead.EndUpdate();
        }

        /// <summary>メニュー（銘柄・データ種別）切替</summary>
        public void ChangeData(MenuCtrl.MenuItem menu)
        {
            this.menuitem = menu;
            this.Text = menu.mlname;
            LoadHeadline();
        }

        public void SetInitFont(string name, float size, FontStyle style)
        {
            if (string.IsNullOrEmpty(name) || size <= 0) return;
            this.Font = new Font(name, size, style);
        }

        /// <summary>見出し配信：一覧を取り直す</summary>
        public override void OnMsgEventLthd(object sender, MainCtrl.MsgEventLthdArgs e)
        {
            if (this.IsDisposed || !this.IsHandleCreated) return;
            this.BeginInvoke(new Action(LoadHeadline));
        }

        public override void SetEventColor(object sender, MainCtrl.SetColorArgs e)
        {
            if (this.IsDisposed || !this.IsHandleCreated) return;
            this.BeginInvoke(new Action(ForceRedraw));
        }

        public override void ForceRedraw()
        {
            lvHead.Invalidate();
            foreach (Form f in this.OwnedForms)
            {
                LiteralBodyFrm body = f as LiteralBodyFrm;
                if (body != null) body.ForceRedraw();
            }
        }

        /// <summary>本文を開く（開いていれば切替）</summary>
        private void lvHead_DoubleClick(object sender, EventArgs e)
        {
            if (lvHead.SelectedIndices.Count == 0) return;
            if (!parentForm.ConnectCheck()) return;
            DataStorage.LTHD_DATA h = heads[lvHead.SelectedIndices[0]];

            LiteralBodyFrm body = this.OwnedForms.OfType<LiteralBodyFrm>().FirstOrDefault();
            if (body != null)
            {
                body.ChangeData(h.refcd, h.ddate);
            }
            else
            {
                body = new LiteralBodyFrm(h.refcd, h.ddate, h.lthead, Kind, this, false);
                if (body.DialogResult == DialogResult.Cancel)
                {
                    body.Dispose();
                    MessageBox.Show(this, "本文の取得に失敗しました。", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                body.formIdent = Kind == "N" ? mdiParent.FORM_IDENT.NEWS_BODY : mdiParent.FORM_IDENT.MARKET_BODY;
                body.nWorkSpace = this.nWorkSpace;
                Program.mctrl.setColorHandler += body.SetEventColor;
                body.OutputLtrlLog(h.refcd);
            }
            body.Show();
            body.Activate();
        }

        private void LiteralHeadFrm_Load(object sender, EventArgs e)
        {
            LoadHeadline();
        }

        private void LiteralHeadFrm_ResizeBegin(object sender, EventArgs e) { base.ResizeStart(this.Bounds, this.parentForm); }
        private void LiteralHeadFrm_ResizeEnd(object sender, EventArgs e) { base.ResizeFinish(); }
        private void LiteralHeadFrm_Resize(object sender, EventArgs e) { base.Resizing(sender, e); }
        private void LiteralHeadFrm_Move(object sender, EventArgs e) { base.Moving(); }

        private void InitializeComponent()
        {
            this.lvHead = new System.Windows.Forms.ListView();
            this.chTime = new System.Windows.Forms.ColumnHeader();
            this.chHead = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // lvHead
            // 
            this.lvHead.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.chTime, this.chHead });
            this.lvHead.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvHead.FullRowSelect = true;
            this.lvHead.HideSelection = false;
            this.lvHead.MultiSelect = false;
            this.lvHead.Name = "lvHead";
            this.lvHead.TabIndex = 0;
            this.lvHead.View = System.Windows.Forms.View.Details;
            this.lvHead.DoubleClick += new System.EventHandler(this.lvHead_DoubleClick);
            // 
            // chTime
            // 
            this.chTime.Text = "日時";
            this.chTime.Width = 90;
            // 
            // chHead
            // 
            this.chHead.Text = "見出し";
            this.chHead.Width = 400;
            // 
            // LiteralHeadFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(500, 300);
            this.Controls.Add(this.lvHead);
            this.Name = "LiteralHeadFrm";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.LiteralHeadFrm_Load);
            this.ResizeBegin += new System.EventHandler(this.LiteralHeadFrm_ResizeBegin);
            this.ResizeEnd += new System.EventHandler(this.LiteralHeadFrm_ResizeEnd);
            this.Resize += new System.EventHandler(this.LiteralHeadFrm_Resize);
            this.Move += new System.EventHandler(this.LiteralHeadFrm_Move);
            this.SizeChanged += new System.EventHandler(this.ChildSizeChanged);
            this.ResumeLayout(false);
        }
    }
}
