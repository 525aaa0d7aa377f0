/*
 * Lists headlines for one menu entry and opens their bodies. On Load it sets the list colour and
 * fetches up to HEAD_MAX headlines with the condition from GetWhere, stored under a key unique to
 * this form. Pushed headlines are checked locally by IsTarget against the literal master and
 * merged at the top on the UI thread. heads and the list view rows are kept index for index, which
 * the merge and the double-click rely on. Double-clicking opens one owned LiteralBodyFrm, or
 * retargets it if one is already open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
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
        /// <summary>
        /// Same order and count as lvHead.Items: row i always shows heads[i].
        /// </summary>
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

        /// <summary>
        /// 見出し項目の条件（メニューの hlitemno。相場表の市況のようにメニュー行でない時は、復元と同じく
        /// filelink・gccd1 の一致するメニュー行のもの。無ければ条件なし）
        /// </summary>
        private string HlItem
        {
            // E.g. hlitemno "3" gives "hlitem3='1'"; when empty, the first menu row with the same
            // filelink and gccd1 supplies it, and none found leaves "".
            get
            {
                string no = menuitem.hlitemno;
                if (string.IsNullOrEmpty(no) && parentForm != null)
                {
                    no = parentForm.menuCtrl.dicMenuItem.Values.Where(x => x.filelink == menuitem.filelink && x.gccd1 == menuitem.gccd1)
                        .Select(x => x.hlitemno).FirstOrDefault();
                }
                return string.IsNullOrEmpty(no) ? "" : "hlitem" + no + "='1'";
            }
        }

        /// <summary>見出しの条件：メニューの filelink かつ hlitemno の見出し項目</summary>
        public string GetWhere()
        {
            string where = menuitem.filelink ?? "";
            // Returns filelink alone when there is no item condition or filelink already contains
            // it; otherwise ANDs them, with parentheses so an OR in filelink stays grouped, e.g.
            // "a='1' OR b='2'" becomes "(a='1' OR b='2') AND hlitem3='1'".
            if (HlItem == "" || where.Contains(HlItem)) return where;
            return where == "" ? HlItem : "(" + where + ") AND " + HlItem;
        }

        /// <summary>配信された見出しがこの一覧の対象か（文字マスタで filelink と見出し項目を判定）</summary>
        public bool IsTarget(string refcd)
        {
            MasterStorage.MstLtrl lit;
            if (refcd == null || !Program.masterStorage.dicMstLtrl.TryGetValue(refcd, out lit)) return false;
            // The two parts are tested separately, so their combined AND is never passed to Fits.
            return Fits(lit, menuitem.filelink ?? "") && Fits(lit, HlItem);
        }

        /// <summary>name='value' を AND / OR でつないだ条件の判定（括弧は無視）</summary>
        private static bool Fits(MasterStorage.MstLtrl lit, string where)
        {
            if (where.Trim() == "") return true;
            // Splits on OR between spaces, in any case; within a branch every name='value' pair
            // must equal the same-named string property of the master row, and a missing or
            // non-string property fails the pair. Any passing branch is enough, and a branch with
            // no pairs passes.
            foreach (string or in Regex.Split(where, @"\s+OR\s+", RegexOptions.IgnoreCase))
            {
                bool all = true;
                foreach (Match m in Regex.Matches(or, @"(\w+)\s*=\s*'([^']*)'"))
                {
                    PropertyInfo p = typeof(MasterStorage.MstLtrl).GetProperty(m.Groups[1].Value);
                    all &= p != null && (p.GetValue(lit) as string) == m.Groups[2].Value;
                }
                if (all) return true;
            }
            return false;
        }

        private void LoadHeadline()
        {
            string key = HeadKey;
            string where = GetWhere();
            string kind = Kind;
            // Waits for the request; the rows are then read from dicLtrlHeader under this form's
            // key.
            Task.Run(() => Program.dataStorage.requestLthd(key, where, "", HEAD_MAX, kind)).Wait();

            List<DataStorage.LTHD_DATA> list;
            // Drops ftype "D" rows and sorts newest ldate first; a missing entry gives an empty
            // list.
            heads = Program.dataStorage.dicLtrlHeader.TryGetValue(key, out list) && list != null
                ? list.Where(h => h.ftype != "D").OrderByDescending(h => h.ldate).ToList()
                : new List<DataStorage.LTHD_DATA>();

            lvHead.BeginUpdate();
            lvHead.Items.Clear();
            foreach (DataStorage.LTHD_DATA h in heads)
            {
                lvHead.Items.Add(NewItem(h));
            }
            lvHead.EndUpdate();
        }

        private static ListViewItem NewItem(DataStorage.LTHD_DATA h)
        {
            DateTime dt;
            // A 14-digit ldate shows as "MM/dd HH:mm"; otherwise the raw ddate is shown.
            string time = DateTime.TryParseExact(h.ldate, "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out dt)
                ? dt.ToString("MM/dd HH:mm") : h.ddate;
            return new ListViewItem(new[] { time, h.lthead });
        }

        /// <summary>配信された見出しを先頭に（同じ記事は置換え、ftype "D" は削除）</summary>
        private void PutHeadline(DataStorage.LTHD_DATA h)
        {
            // Same refcd and ddate mean the same article; the old row is removed from both lists
            // so an update moves to the top.
            int i = heads.FindIndex(x => x.refcd == h.refcd && x.ddate == h.ddate);
            if (i >= 0)
            {
                heads.RemoveAt(i);
                lvHead.Items.RemoveAt(i);
            }
            // A "D" headline only removes the existing row, if any.
            if (h.ftype == "D") return;
            heads.Insert(0, h);
            lvHead.Items.Insert(0, NewItem(h));
            // Keeps at most HEAD_MAX rows: the 101st is removed from the end, the oldest position.
            if (int.Parse(HEAD_MAX) < heads.Count)
            {
                heads.RemoveAt(heads.Count - 1);
                lvHead.Items.RemoveAt(lvHead.Items.Count - 1);
            }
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
            // An empty name or a non-positive size keeps the current font.
            if (string.IsNullOrEmpty(name) || size <= 0) return;
            this.Font = new Font(name, size, style);
        }

        /// <summary>見出し配信：対象の見出しを一覧に反映</summary>
        public override void OnMsgEventLthd(object sender, MainCtrl.MsgEventLthdArgs e)
        {
            // The target test runs on the delivering thread; the list change itself is marshalled
            // to the UI thread.
            if (this.IsDisposed || !this.IsHandleCreated || !IsTarget(e.Headline.refcd)) return;
            DataStorage.LTHD_DATA h = e.Headline;
            this.BeginInvoke(new Action(() => PutHeadline(h)));
        }

        public override void SetEventColor(object sender, MainCtrl.SetColorArgs e)
        {
            if (this.IsDisposed || !this.IsHandleCreated) return;
            this.BeginInvoke(new Action(() => { SetDispInfo(); ForceRedraw(); }));
        }

        /// <summary>表示色（文字の色設定 "L" DETAIL1 の本文色）</summary>
        private void SetDispInfo()
        {
            try
            {
                MasterStorage.UserRgb rgb = Program.masterStorage.GetUserRgbTrgDetail(Program.masterStorage.mstUsrId.colorid, "L", Master.DetailTypeNo.DETAIL1);
                // Only the first colour is used; a null array leaves the colour as it is and
                // errors are only logged.
                if (rgb.rgb != null) lvHead.ForeColor = Color.FromArgb(255, Color.FromArgb(rgb.rgb[0]));
            }
            catch (Exception ex)
            {
                Log4e.err("見出し表示色", ex.Message);
            }
        }

        public override void ForceRedraw()
        {
            lvHead.Invalidate();
            // Also repaints the body windows owned by this list.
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
            // Nothing opens when ConnectCheck fails.
            if (!parentForm.ConnectCheck()) return;
            DataStorage.LTHD_DATA h = heads[lvHead.SelectedIndices[0]];

            // At most one body window per list: an open one is retargeted rather than a second
            // created.
            LiteralBodyFrm body = this.OwnedForms.OfType<LiteralBodyFrm>().FirstOrDefault();
            if (body != null)
            {
                body.ChangeData(h.refcd, h.ddate, h.lthead);
            }
            else
            {
                body = new LiteralBodyFrm(h.refcd, h.ddate, h.lthead, Kind, this, false);
                // Cancel from the constructor means no body was found; the unshown form is
                // disposed.
                if (body.DialogResult == DialogResult.Cancel)
                {
                    body.Dispose();
                    MessageBox.Show(this, "本文の取得に失敗しました。", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                // Setup done only for a new window: form ident by kind, workspace number, colour
                // subscription (removed in its FormClosed) and one view log entry.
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
            SetDispInfo();
            LoadHeadline();
        }

        /// <summary>
        /// Resize and move events go to the EpForm helpers, ResizeStart receiving the current
        /// bounds and the parent.
        /// </summary>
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
