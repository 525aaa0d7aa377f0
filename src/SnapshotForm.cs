/*
 * An MDI child that shows one row of latest prices per symbol. The symbols come from a
 * my-portfolio entry when menuType is set, or from the server snapshot list for snapshotCode.
 * setInitial builds the SnapRow list, registers the symbols for real-time data with ADS, asks for
 * initial values with GPS, fills rows from stored data, and draws the table into the dbuff bitmap
 * that the panel paints. Real-time ticks and snapshot replies are passed to the UI thread with
 * BeginInvoke. ApplyTick redraws only the cells that changed, shows them reversed for a while,
 * then draws them normally again. lockDraw guards dbuff against concurrent use by whole-table
 * drawing, cell drawing and painting; registrations are released with DLS on re-initialisation and
 * on close.
 */
namespace zenlezo
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    /// <summary>
    /// スナップショット（マイポートフォリオ・スナップショット一覧）
    /// 銘柄ごとに1行（限月のある銘柄は中心限月）の最新値をリアルで更新する。
    /// </summary>
    public class SnapshotForm : EpForm, QuoteFormIf
    {
        /// <summary>スナップショットコード（マイポートフォリオは "MPF"+メニュー種別）</summary>
        public string snapshotCode;
        /// <summary>スナップショット種別（メニューの snapshottype）</summary>
        public string snapshotType;
        /// <summary>メニュー種別（"1"～"3":マイポートフォリオ。"2" は気配付き、"":スナップショット一覧）</summary>
        public string menuType;

        /// <summary>表示項目（DrawInfo.item。1 は限月として測る：TDraw.DrawCell）</summary>
        private enum SNAP_ITEMS { REFNAME, DLVM, LATEST, CHG, ASK, BID, OPEN, HIGH, LOW, VOL, TIME }

        /// <summary>
        /// Each width is a number of characters, measured as that many '0's in the current font.
        /// SetTypeList copies this list, so the static entries are never changed.
        /// </summary>
        private static readonly List<TDraw.TypeAlloc> TYPE_SNAP = new List<TDraw.TypeAlloc>() {
            new TDraw.TypeAlloc() { text = "銘柄",   alignment = "L", width = 12, item = (int)SNAP_ITEMS.REFNAME },
            new TDraw.TypeAlloc() { text = "限月",   alignment = "C", width = 6,  item = (int)SNAP_ITEMS.DLVM },
            new TDraw.TypeAlloc() { text = "最新値", alignment = "R", width = 11, item = (int)SNAP_ITEMS.LATEST },
            new TDraw.TypeAlloc() { text = "前日比", alignment = "R", width = 10, item = (int)SNAP_ITEMS.CHG },
            new TDraw.TypeAlloc() { text = "売気配", alignment = "R", width = 10, item = (int)SNAP_ITEMS.ASK },
            new TDraw.TypeAlloc() { text = "買気配", alignment = "R", width = 10, item = (int)SNAP_ITEMS.BID },
            new TDraw.TypeAlloc() { text = "始値",   alignment = "R", width = 10, item = (int)SNAP_ITEMS.OPEN },
            new TDraw.TypeAlloc() { text = "高値",   alignment = "R", width = 10, item = (int)SNAP_ITEMS.HIGH },
            new TDraw.TypeAlloc() { text = "安値",   alignment = "R", width = 10, item = (int)SNAP_ITEMS.LOW },
            new TDraw.TypeAlloc() { text = "出来高", alignment = "R", width = 10, item = (int)SNAP_ITEMS.VOL },
            new TDraw.TypeAlloc() { text = "時刻",   alignment = "C", width = 6,  item = (int)SNAP_ITEMS.TIME },
        };

        /// <summary>表示行（1銘柄）</summary>
        private class SnapRow
        {
            public string refcd;
            public string dlvm;
            public MasterStorage.MstRefcd mst;
            public DataStorage.QUOTE_DATA data;
            /// <summary>
            /// Stays false until a price is found; until then every cell except the name is blank.
            /// </summary>
            public bool valid;
        }

        /// <summary>
        /// Pixel margins of the table inside the bitmap or page. DrawTable adds baseX and baseY
        /// again to the size it returns.
        /// </summary>
        private const float baseX = 10;
        private const float baseY = 2;
        private const int HEADER_B_MARGIN = 10;

        private mdiParent parentForm;
        private List<SnapRow> rows = new List<SnapRow>();
        private List<TDraw.TypeAlloc> typeList = new List<TDraw.TypeAlloc>();
        /// <summary>
        /// The symbols accepted by the last ADS request; they are released with DLS when the form
        /// re-initialises or closes.
        /// </summary>
        private List<CommManage.SYMBOLS> listRequest = new List<CommManage.SYMBOLS>();
        private List<MasterStorage.UserRgb> colorInfo;
        /// <summary>
        /// A fixed colour set, "00000001", used for printing whatever colours the user has chosen.
        /// </summary>
        private List<MasterStorage.UserRgb> m_colorInfo_4p;
        /// <summary>
        /// The off-screen image of the whole table. RedrawAll replaces it; cell drawing and
        /// painting touch it only under lockDraw.
        /// </summary>
        private Image dbuff;
        private readonly object lockDraw = new object();
        /// <summary>
        /// Every DrawTable call rebuilds this CSV text, including calls that only measure;
        /// CopyCSVText relies on that.
        /// </summary>
        private StringBuilder m_StrBldr = new StringBuilder();
        /// <summary>
        /// The print font, chosen in GetHwH and cleared after each print so the next print picks it
        /// again.
        /// </summary>
        private Font wk_commonFont_4p;

        public Font commonFont;
        public string fontName = "ＭＳ Ｐゴシック";
        public float fontSize = 9;
        public FontStyle fontStyle = FontStyle.Regular;
        /// <summary>
        /// An index into parentForm.fontPoints, used by FontBig, FontSmall and AdjustFont.
        /// </summary>
        public int fontIndex = 1;

        private Label lblTitle;
        private EpForm.DoubleBufferingPanel pnlQuote;
        private ContextMenuStrip cmsSnap;

        public SnapshotForm(Form pfrm, string code, string type, string menutyp)
        {
            // Null arguments become "", so the menuType != "" tests decide between a portfolio and
            // a snapshot list.
            this.snapshotCode = code ?? "";
            this.snapshotType = type ?? "";
            this.menuType = menutyp ?? "";
            this.parentForm = (mdiParent)pfrm;

            this.lblTitle = new Label() { Name = "lblTitle", AutoSize = true, Location = new Point(10, 6), UseMnemonic = false };
            this.pnlQuote = new EpForm.DoubleBufferingPanel() { Name = "pnlQuote", Location = new Point(0, 28), AutoScroll = true };
            // The panel first sits at y 28; RedrawAll later moves it just below the title label.
            this.pnlQuote.Size = new Size(this.ClientSize.Width, this.ClientSize.Height - 28);
            this.pnlQuote.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlQuote.Paint += this.pnlQuote_Paint;
            this.cmsSnap = new ContextMenuStrip();
            this.cmsSnap.Items.Add(new ToolStripMenuItem("コピー", null, (s, e) => this.CopyCSVText(), "copy"));
            this.ContextMenuStrip = this.cmsSnap;
            this.Controls.Add(this.pnlQuote);
            this.Controls.Add(this.lblTitle);
            this.Name = "SnapshotForm";
            this.Text = "スナップショット";
            this.MdiParent = pfrm;

            // These global subscriptions keep the form reachable from mctrl until OnDisposed
            // removes them.
            Program.mctrl.msgEventRealTickHandler += OnMsgEventRealTick;
            Program.mctrl.msgEventSnapshotHandler += OnMsgEventSnapshot;
            Program.mctrl.msgEventMyPortfolioHandler += OnMsgEventMyPortfolio;
            Program.mctrl.setColorHandler += SetEventColor;
            this.Disposed += OnDisposed;
            this.FormClosed += SnapshotForm_FormClosed;
            this.ResizeBegin += (s, e) => this.ResizeStart(this.Bounds, this.parentForm);
            this.ResizeEnd += (s, e) => this.ResizeFinish();
            this.Move += (s, e) => this.Moving();
            // SizeChanged is hooked only once the form has been shown, so size changes during
            // setup do not reach ChildSizeChanged.
            this.Shown += (s, e) => this.SizeChanged += (s2, e2) => this.ChildSizeChanged(s2, e2);

            this.commonFont = new Font(fontName, fontSize, fontStyle);
            this.lblTitle.Font = new Font(fontName, fontSize, FontStyle.Bold);
            this.colorInfo = Program.masterStorage.GetUserRgbTrgData(Program.masterStorage.mstUsrId.colorid, "Q");
            this.m_colorInfo_4p = Program.masterStorage.GetUserRgbTrgData("00000001", "Q");
            // The bitmap is at least 1×1 because Bitmap rejects a zero width or height.
            this.dbuff = new Bitmap(Math.Max(1, this.ClientSize.Width), Math.Max(1, this.ClientSize.Height));
        }

        /// <summary>
        /// 初期化（銘柄一覧を取り、リアル登録・スナップショット要求をして表を描く）
        /// 要求シンボル数を超える時は閉じる。
        /// </summary>
        public void Initial()
        {
            // Runs under Program.lockProc; any exception is logged and not rethrown, so a failed
            // setup leaves the form open.
            lock (Program.lockProc)
            {
                try
                {
                    setInitial();
                }
                catch (Exception e)
                {
                    Log4e.err(e.Message);
                    Log4e.err(e.Source);
                    Log4e.err(e.StackTrace);
                }
            }
        }

        private void setInitial()
        {
            List<CommManage.SYMBOLS> symbols = new List<CommManage.SYMBOLS>();
            string title = "";
            if (this.menuType != "")
            {
                // マイポートフォリオ（ポートフォリオ番号 = メニュー種別）
                MasterStorage.PfDefStore pf = Program.masterStorage.lstMyportfolio == null ? null
                    : Program.masterStorage.lstMyportfolio.Find(x => x.portfNo.ToString() == this.menuType);
                if (pf != null)
                {
                    title = pf.snapName;
                    foreach (string refcd in pf.refCds)
                    {
                        // A month of six spaces means "all months"; further down it trims to ""
                        // and becomes the active month.
                        symbols.Add(new CommManage.SYMBOLS() { refcd = refcd, dlvm = "      " });
                    }
                }
            }
            else
            {
                // スナップショット一覧（サーバーの一覧を取得）
                List<CommManage.SYMBOLS> list;
                // The list is requested only when it is not cached; the TryGetValue below finds it
                // only if it has been stored by then.
                if (!Program.dataStorage.dicSnapshotList.ContainsKey(this.snapshotCode))
                {
                    Program.dataStorage.requestSnapshotList(this.snapshotCode);
                }
                if (Program.dataStorage.dicSnapshotList.TryGetValue(this.snapshotCode, out list))
                {
                    symbols.AddRange(list);
                }
                ToolStripMenuItem menu = this.parentForm.menuCtrl.GetMenuItem(this.snapshotCode);
                title = menu != null ? menu.Text : this.snapshotCode;
            }
            this.Text = "スナップショット - " + title;
            this.lblTitle.Text = title;
            this.colorInfo = Program.masterStorage.GetUserRgbTrgData(Program.masterStorage.mstUsrId.colorid, "Q");

            // 前回の登録を解除
            if (0 < this.listRequest.Count)
            {
                // The earlier registration is released first, so calling Initial again, as
                // Setup(true) and ReconnectRequest do, does not register the symbols twice.
                Program.commManage.SendText(Commons.TEGSEND_DLS, this.listRequest);
                this.listRequest.Clear();
            }

            this.rows.Clear();
            List<CommManage.SYMBOLS> reqAds = new List<CommManage.SYMBOLS>();
            foreach (CommManage.SYMBOLS sym in symbols)
            {
                MasterStorage.MstRefcd mst = Program.masterStorage.GetRefMst(sym.refcd);
                // A code with no master record is logged and gets no row.
                if (mst.refcd == null)
                {
                    Log4e.inf("対象外[スナップショット]", string.Format("照会コード:{0}", sym.refcd));
                    continue;
                }
                string dlvm = sym.dlvm == null ? "" : sym.dlvm.Trim();
                if (dlvm == "")
                {
                    // 全限月指定は中心限月（限月のない銘柄は受信した行の限月）
                    dlvm = Commons.GetActDlvm(sym.refcd, Program.masterStorage.GetTradeDate(sym.refcd), true);
                }
                this.rows.Add(new SnapRow() { refcd = sym.refcd, dlvm = dlvm, mst = mst });
                // 行の限月を登録する（中心限月はユーザーの表示限月 SetRequestParms の外にもある）
                CommManage.SYMBOLS req = new CommManage.SYMBOLS() { refcd = sym.refcd, dlvm = dlvm == "" ? "      " : dlvm };
                // A request equal to one already in reqAds is not added again.
                if (!reqAds.Contains(req)) reqAds.Add(req);
            }
            // This runs after the rows are built because the name column's width depends on them.
            SetTypeList();

            if (0 < reqAds.Count)
            {
                // A false result means the limit on requestable symbols is reached. The parent's
                // obfrm is unblocked before the warning, and the form closes without registering
                // anything.
                if (!Program.commManage.SendText(Commons.TEGSEND_ADS, reqAds))
                {
                    this.parentForm.obfrm.Unblock();
                    MessageBox.Show(this, "要求可能なシンボル数を超えている為、これ以上スナップショットを開けません。", "シンボル数オーバー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    this.Close();
                    return;
                }
                // listRequest is set only after ADS succeeds, so closing releases only what was
                // accepted.
                this.listRequest = reqAds;
                // 初期値（応答は受信時に DataStorage に入る）
                Program.commManage.SendText(Commons.TEGSEND_GPS, symbols.FindAll(x => this.rows.Exists(r => r.refcd == x.refcd)));
            }
            foreach (SnapRow row in this.rows)
            {
                // Rows are filled from data already stored, so the table shows values at once if
                // any are held.
                LoadRow(row);
            }
            RedrawAll();
        }

        /// <summary>銘柄名の列幅を最長の銘柄名に合わせ、気配付き以外は気配の列を外す</summary>
        private void SetTypeList()
        {
            // Ask and bid columns appear when menuType or snapshotType is "2".
            bool askbid = (this.menuType == "2" || this.snapshotType == "2");
            int nameWidth = TYPE_SNAP[0].width;
            foreach (SnapRow row in this.rows)
            {
                // The width is the name's byte count plus 1; a name counting 14 bytes gives 15,
                // which exceeds the default 12.
                nameWidth = Math.Max(nameWidth, Commons.GetByteCount(row.mst.refshort.Trim()) + 1);
            }
            this.typeList = TYPE_SNAP
                .Where(x => askbid || (x.item != (int)SNAP_ITEMS.ASK && x.item != (int)SNAP_ITEMS.BID))
                .Select(x => new TDraw.TypeAlloc() { text = x.text, alignment = x.alignment, item = x.item, width = x.item == (int)SNAP_ITEMS.REFNAME ? nameWidth : x.width })
                .ToList();
        }

        /// <summary>保持している相場（指定限月の最新値、無ければ当日の相場表）から行の値を取る</summary>
        private void LoadRow(SnapRow row)
        {
            DataStorage.QUOTE_DATA q;
            // The first source is dicSnapshot, keyed by the code joined to the month; it applies
            // only when the row has a month.
            if (row.dlvm != "" && Program.dataStorage.dicSnapshot.TryGetValue(row.refcd + row.dlvm, out q))
            {
                row.data = q;
                row.valid = true;
                return;
            }
            List<DataStorage.QUOTE_DATA> list = Commons.SelectData(row.refcd, "").FindAll(x => x.dlvm != Commons.DLVM_SUM);
            // An empty month takes the first non-total row. A month that is not found gives -1,
            // and the row is left unchanged.
            int i = row.dlvm == "" ? 0 : list.FindIndex(x => x.dlvm == row.dlvm);
            if (0 <= i && i < list.Count)
            {
                row.data = list[i];
                // The row takes the stored row's month, so ApplyTick can match later ticks on code
                // and month.
                row.dlvm = list[i].dlvm;
                row.valid = true;
            }
        }

        #region 表の描画
        private string GetCellText(SnapRow row, int item)
        {
            DataStorage.QUOTE_DATA d = row.data;
            char decp = row.mst.dispdecp;
            // The name is returned before the valid check, so it shows even without data.
            if (item == (int)SNAP_ITEMS.REFNAME) return row.mst.refshort.Trim();
            if (!row.valid) return "";
            switch ((SNAP_ITEMS)item)
            {
                case SNAP_ITEMS.DLVM:
                    // Symbols of table type '1' and spot symbols (tcmspot) show no month.
                    return (row.mst.tbltyp == '1' || row.mst.tcmspot) ? "" : Commons.DlvmFormatYYMM("{0}/{1}", d.dlvm);
                case SNAP_ITEMS.LATEST:
                    return Commons.EditValueLatest(row.refcd, decp, d.sett, d.close, d.closecd);
                case SNAP_ITEMS.CHG:
                    return Commons.EditValueChg(Commons.PTYPE.PRICE, row.refcd, decp, d.sett, d.close, d.psett, d.pclose);
                case SNAP_ITEMS.ASK:
                    return Commons.EditValueAskBid(row.refcd, decp, d.sett, d.ask);
                case SNAP_ITEMS.BID:
                    return Commons.EditValueAskBid(row.refcd, decp, d.sett, d.bid);
                case SNAP_ITEMS.OPEN:
                    return Commons.EditPrice(row.refcd, Commons.PTYPE.PRICE, decp, d.open, d.opencd);
                case SNAP_ITEMS.HIGH:
                    return Commons.EditPrice(row.refcd, Commons.PTYPE.PRICE, decp, d.high, d.highcd);
                case SNAP_ITEMS.LOW:
                    return Commons.EditPrice(row.refcd, Commons.PTYPE.PRICE, decp, d.low, d.lowcd);
                case SNAP_ITEMS.VOL:
                    // Volume is formatted with decimal digit '0'.
                    return Commons.EditPrice(row.refcd, Commons.PTYPE.VOLINT, '0', d.volume);
                case SNAP_ITEMS.TIME:
                    return Commons.TimeFormatHM("{0}:{1}", d.dtime, "");
            }
            return "";
        }

        private Color GetCellColor(List<MasterStorage.UserRgb> rgb, SnapRow row, int item)
        {
            DataStorage.QUOTE_DATA d = row.data;
            switch ((SNAP_ITEMS)item)
            {
                case SNAP_ITEMS.REFNAME: return Commons.GetColorByName(rgb, row.refcd, "S", TDraw.CA.BASE, "BRAND");
                case SNAP_ITEMS.DLVM: return Commons.GetColorByName(rgb, row.refcd, "S", TDraw.CA.BASE, "DLVM");
                case SNAP_ITEMS.LATEST: return Commons.GetColorByName(rgb, row.refcd, "S", TDraw.CA.BASE, "LATEST");
                case SNAP_ITEMS.CHG: return Commons.CreateChgColor(rgb, "S", row.refcd, d.sett, d.close, d.psett, d.pclose, false, false);
                case SNAP_ITEMS.ASK:
                case SNAP_ITEMS.BID: return Commons.GetColorByName(rgb, row.refcd, "S", TDraw.CA.BASE, "ASKBID");
                case SNAP_ITEMS.VOL: return Commons.GetColorByName(rgb, row.refcd, "S", TDraw.CA.BASE, "VOL");
                case SNAP_ITEMS.TIME: return Commons.GetColorByName(rgb, row.refcd, "S", TDraw.CA.BASE, "DATETIME");
                default: return Commons.GetColorByName(rgb, row.refcd, "S", TDraw.CA.BASE, "OHL");
            }
        }

        /// <summary>
        /// 見出しと全行を描き、CSV 用の文字列を作る。列位置・行位置は TDraw.DrawCell と同じ計算。
        /// 戻り値は表の大きさ（x, y を含む右下）。draw が false の時は測るだけ。
        /// </summary>
        private SizeF DrawTable(Graphics g, Font font, float x, float y, List<MasterStorage.UserRgb> rgb, bool draw = true)
        {
            // The header and border colours come from the first row's code, or from "" when there
            // are no rows.
            string refcd = this.rows.Count > 0 ? this.rows[0].refcd : "";
            m_StrBldr.Clear();
            m_StrBldr.Append(this.lblTitle.Text).Append("\n");
            // Row height is the height of "0" in this font plus 1 pixel.
            float height = Commons.GetTextSize(g, "0", font).Height + 1;
            float right = x;
            using (Brush header = new SolidBrush(Commons.GetColorByName(rgb, refcd, "S", TDraw.CA.BASE, "HEADER")))
            using (Pen border = new Pen(Commons.GetColorByName(rgb, refcd, "S", TDraw.CA.BASE, "BORDER")))
            {
                float cx = x;
                foreach (TDraw.TypeAlloc qt in this.typeList)
                {
                    // A column of width 10 is as wide as "0000000000" in this font. Headers are
                    // left-aligned when the column is "L" and centred otherwise.
                    float w = Commons.GetTextSize(g, new string('0', qt.width), font).Width;
                    float tw = Commons.GetTextSize(g, qt.text, font).Width;
                    if (draw) g.DrawString(qt.text, font, header, cx + TDraw.GetDrawXPos(qt.alignment == "L" ? "L" : "C", w, tw), y);
                    m_StrBldr.Append(qt.text).Append(",");
                    cx += w;
                }
                right = cx;
                m_StrBldr.Append("\n");
                if (draw) g.DrawLine(border, x, y + height, right, y + height);
                for (int r = 0; r < this.rows.Count; r++)
                {
                    cx = x;
                    // The header takes the first row slot, so row r's top is y + height × (r + 1),
                    // plus 2 pixels below the header line.
                    float cy = y + height * (r + 1) + 2;
                    foreach (TDraw.TypeAlloc qt in this.typeList)
                    {
                        float w = Commons.GetTextSize(g, new string('0', qt.width), font).Width;
                        string text = GetCellText(this.rows[r], qt.item);
                        float tw = Commons.GetTextSize(g, text, font).Width;
                        if (draw)
                        {
                            using (Brush b = new SolidBrush(GetCellColor(rgb, this.rows[r], qt.item)))
                            {
                                g.DrawString(text, font, b, cx + TDraw.GetDrawXPos(qt.alignment, w, tw), cy);
                            }
                        }
                        // Commas are removed from cell text so the CSV columns stay aligned;
                        // "1,234" becomes "1234".
                        m_StrBldr.Append(text.Replace(",", "")).Append(",");
                        cx += w;
                    }
                    m_StrBldr.Append("\n");
                }
            }
            // The right edge plus baseX, and the bottom plus baseY. With no rows the height is y +
            // height + 2 + baseY.
            return new SizeF(right + baseX, y + height * (this.rows.Count + 1) + 2 + baseY);
        }

        /// <summary>バッファを作り直して全体を描く</summary>
        private void RedrawAll()
        {
            if (this.IsDisposed) return;
            // Auto font is applied before measuring, so the bitmap is sized for the font that will
            // be used.
            if (this.parentForm.blnAutoFont)
            {
                AdjustFont();
            }
            lock (lockDraw)
            {
                Size sz = GetContentsSize(this.commonFont);
                Color back = Commons.GetColorByName(this.colorInfo, this.rows.Count > 0 ? this.rows[0].refcd : "", "S", TDraw.CA.BASE, "BACKGROUND");
                this.BackColor = back;
                this.lblTitle.ForeColor = Commons.GetColorByName(this.colorInfo, this.rows.Count > 0 ? this.rows[0].refcd : "", "S", TDraw.CA.BASE, "BRAND");
                this.pnlQuote.Top = this.lblTitle.Bottom + 4;
                this.pnlQuote.Height = this.ClientSize.Height - this.pnlQuote.Top;
                Image old = this.dbuff;
                // The new bitmap is at least as large as both the table and the panel. The old one
                // is disposed only after the field points to the new one, and all of this happens
                // under the lock.
                this.dbuff = new Bitmap(Math.Max(sz.Width, Math.Max(1, this.pnlQuote.Width)), Math.Max(sz.Height, Math.Max(1, this.pnlQuote.Height)));
                if (old != null) old.Dispose();
                using (Graphics g = Graphics.FromImage(this.dbuff))
                {
                    g.Clear(back);
                    DrawTable(g, this.commonFont, baseX, baseY, this.colorInfo);
                }
                // AutoScrollMinSize makes the panel show scroll bars when the table is larger than
                // the panel.
                this.pnlQuote.AutoScrollMinSize = sz;
            }
            // Invalidate is called outside the lock because Paint takes the same lock.
            this.pnlQuote.Invalidate();
        }

        /// <summary>1セルを描く（rev は反転表示）</summary>
        private void DrawCell(int r, int item, bool rev, int pm)
        {
            // A column not in typeList, such as ask when ask and bid are hidden, gives -1 and
            // nothing is drawn.
            int col = TDraw.GetDrawColumn(this.typeList, item);
            if (col < 0 || this.dbuff == null) return;
            SnapRow row = this.rows[r];
            TDraw.DrawInfo di = new TDraw.DrawInfo(row.refcd, row.dlvm, row.data.tdate, -1, this.typeList, baseX, baseY + 2, item, r + 2, col, 0, GetCellText(row, item), -1, -1);
            di.SetRefname("");
            // The rise and fall colours follow pm: 1 for up, -1 for down, 0 for unchanged.
            di.SetGraphicsResource(this.commonFont,
                Color.FromArgb(Commons.GetUpDownColor(this.colorInfo, row.refcd, "S", true, 0, pm)),
                Color.FromArgb(Commons.GetUpDownColor(this.colorInfo, row.refcd, "S", false, 0, pm)),
                GetCellColor(this.colorInfo, row, item),
                Commons.GetColorByName(this.colorInfo, row.refcd, "S", TDraw.CA.BASE, "BACKGROUND"));
            lock (lockDraw)
            {
                TDraw.DrawCell(this.dbuff, this.commonFont, di, rev);
            }
            this.pnlQuote.Invalidate();
        }

        private void pnlQuote_Paint(object sender, PaintEventArgs e)
        {
            lock (lockDraw)
            {
                if (this.dbuff != null)
                {
                    // AutoScrollPosition is negative while scrolled, so drawing the bitmap at it
                    // shows the part that is scrolled into view.
                    e.Graphics.DrawImage(this.dbuff, this.pnlQuote.AutoScrollPosition.X, this.pnlQuote.AutoScrollPosition.Y);
                }
            }
        }
        #endregion

        #region イベント
        public override void OnMsgEventRealTick(object sender, MainCtrl.MsgEventRealTickArgs e)
        {
            DataStorage.QUOTE_DATA tick = e.RealTick;
            // This runs on the event's thread and filters only by code. The month is matched in
            // ApplyTick on the UI thread, and BeginInvoke needs the window handle to exist.
            if (!this.rows.Exists(x => x.refcd == tick.refcd) || this.IsDisposed || !this.IsHandleCreated) return;
            this.BeginInvoke((Action)(() => ApplyTick(tick)));
        }

        /// <summary>表示中の限月のティックを行に反映し、変わったセルを反転表示する</summary>
        private async void ApplyTick(DataStorage.QUOTE_DATA rt)
        {
            // A tick for a month the form does not show is ignored.
            int r = this.rows.FindIndex(x => x.refcd == rt.refcd && x.dlvm == rt.dlvm);
            if (r < 0 || this.IsDisposed) return;
            SnapRow row = this.rows[r];
            // Flag "M" makes Setup(false) reload every row from storage and redraw; flag "C" is
            // ignored.
            if (rt.qflag == "M")
            {
                // 日替り：新しい取引日の値を取り直す
                Setup(false);
                return;
            }
            if (rt.qflag == "C") return;
            DataStorage.QUOTE_DATA old = row.data;
            DataStorage.QUOTE_DATA d = row.data;
            // Date and time always come from the tick; each price, quote and volume field is taken
            // only when EnableValue accepts it, and otherwise keeps its previous value.
            d.tdate = rt.tdate;
            d.ddate = rt.ddate;
            d.dtime = rt.dtime;
            if (Commons.EnableValue(rt.refcd, Commons.PTYPE.PRICE, rt.open)) { d.open = rt.open; d.opencd = rt.opencd; }
            if (Commons.EnableValue(rt.refcd, Commons.PTYPE.PRICE, rt.high)) { d.high = rt.high; d.highcd = rt.highcd; }
            if (Commons.EnableValue(rt.refcd, Commons.PTYPE.PRICE, rt.low)) { d.low = rt.low; d.lowcd = rt.lowcd; }
            if (Commons.EnableValue(rt.refcd, Commons.PTYPE.PRICE, rt.close)) { d.close = rt.close; d.closecd = rt.closecd; }
            if (Commons.EnableValue(rt.refcd, Commons.PTYPE.PRICE, rt.sett)) { d.sett = rt.sett; }
            if (Commons.EnableValue(rt.refcd, Commons.PTYPE.ASKBID, rt.ask)) { d.ask = rt.ask; }
            if (Commons.EnableValue(rt.refcd, Commons.PTYPE.ASKBID, rt.bid)) { d.bid = rt.bid; }
            if (Commons.EnableValue(rt.refcd, Commons.PTYPE.VOLINT, rt.volume)) { d.volume = rt.volume; }
            row.data = d;
            row.valid = true;

            // pm compares the latest value before and after the tick; a change from 100 to 105
            // gives 1.
            long now = Commons.ValueLatest(rt.refcd, d.sett, d.close);
            long prev = Commons.ValueLatest(rt.refcd, old.sett, old.close);
            int pm = now == prev ? 0 : now > prev ? 1 : -1;
            List<int> changed = new List<int>();
            foreach (TDraw.TypeAlloc qt in this.typeList)
            {
                // A temporary row holding the old data, marked valid, gives each column's text
                // before the tick; a column counts as changed when its text differs.
                string before = GetCellText(new SnapRow() { refcd = row.refcd, dlvm = row.dlvm, mst = row.mst, data = old, valid = true }, qt.item);
                if (before != GetCellText(row, qt.item)) changed.Add(qt.item);
            }
            // Only the latest and change columns get the rise or fall colour; other changed
            // columns get 0.
            foreach (int item in changed)
            {
                // 時刻は反転しない
                DrawCell(r, item, item != (int)SNAP_ITEMS.TIME, item == (int)SNAP_ITEMS.LATEST || item == (int)SNAP_ITEMS.CHG ? pm : 0);
            }
            if (changed.Count == 0) return;
            // The await resumes on the UI thread, so the cells go back to normal after REVERSESEC
            // without another Invoke.
            await Task.Delay(Program.masterStorage.serverInfo.REVERSESEC);
            // Initial may have rebuilt the rows during the wait; the same-object check stops the
            // restore from drawing over a different symbol.
            if (this.IsDisposed || r >= this.rows.Count || this.rows[r] != row) return;
            foreach (int item in changed)
            {
                DrawCell(r, item, false, 0);
            }
        }

        public override void OnMsgEventSnapshot(object sender, MainCtrl.MsgEventSnapshotArgs e)
        {
            // The first entry's code decides which rows are reloaded.
            if (e.Snapshot == null || e.Snapshot.Count == 0) return;
            string refcd = e.Snapshot[0].refcd;
            if (!this.rows.Exists(x => x.refcd == refcd) || this.IsDisposed || !this.IsHandleCreated) return;
            this.BeginInvoke((Action)(() =>
            {
                // Every row with that code is reloaded, since one code may appear with more than
                // one month.
                foreach (SnapRow row in this.rows.FindAll(x => x.refcd == refcd))
                {
                    LoadRow(row);
                }
                RedrawAll();
            }));
        }

        /// <summary>マイポートフォリオの設定変更で銘柄を読み直す</summary>
        public override void OnMsgEventMyPortfolio(object sender)
        {
            // Snapshot-list windows (menuType "") ignore portfolio changes.
            if (this.menuType == "" || this.IsDisposed) return;
            if (this.InvokeRequired)
            {
                this.BeginInvoke((Action)(() => Setup(true)));
            }
            else
            {
                Setup(true);
            }
        }

        /// <summary>
        /// true rebuilds the symbol list and registrations through Initial; false only reloads the
        /// existing rows and redraws.
        /// </summary>
        private void Setup(bool list)
        {
            if (list)
            {
                Initial();
                return;
            }
            foreach (SnapRow row in this.rows)
            {
                LoadRow(row);
            }
            RedrawAll();
        }

        public override void SetEventColor(object sender, MainCtrl.SetColorArgs e)
        {
            this.colorInfo = Program.masterStorage.GetUserRgbTrgData(Program.masterStorage.mstUsrId.colorid, "Q");
            RedrawAll();
        }

        public override void ReconnectRequest()
        {
            // Invoke waits until Initial has finished on the UI thread.
            this.Invoke((Action)(() => Initial()));
        }

        private void SnapshotForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Releases the ADS registrations made in setInitial.
            if (0 < this.listRequest.Count)
            {
                Program.commManage.SendText(Commons.TEGSEND_DLS, this.listRequest);
                this.listRequest.Clear();
            }
        }

        private void OnDisposed(object sender, EventArgs e)
        {
            Program.mctrl.msgEventRealTickHandler -= OnMsgEventRealTick;
            Program.mctrl.msgEventSnapshotHandler -= OnMsgEventSnapshot;
            Program.mctrl.msgEventMyPortfolioHandler -= OnMsgEventMyPortfolio;
            Program.mctrl.setColorHandler -= SetEventColor;
            if (this.dbuff != null)
            {
                this.dbuff.Dispose();
                this.dbuff = null;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The table is redrawn only when the panel grows past the bitmap; when it shrinks, the
            // larger bitmap is kept.
            if (this.pnlQuote != null && this.dbuff != null && (this.dbuff.Width < this.pnlQuote.Width || this.dbuff.Height < this.pnlQuote.Height))
            {
                RedrawAll();
            }
        }
        #endregion

        #region フォント
        public override void ForceRedraw()
        {
            RedrawAll();
        }

        public override void FontSetting()
        {
            using (FontDialog dlg = new FontDialog() { ShowEffects = false, Font = this.commonFont })
            {
                if (dlg.ShowDialog() != DialogResult.OK) return;
                // 手で選んだら自動調整をやめる
                this.parentForm.blnAutoFont = false;
                // Choosing a font by hand turns auto font off for the parent, and SetFont works
                // out the matching fontIndex.
                SetFont(dlg.Font.Name, dlg.Font.SizeInPoints, dlg.Font.Style);
            }
        }

        public override void FontBig()
        {
            // The index stays inside fontPoints, so the largest and smallest sizes do nothing
            // more.
            if (this.fontIndex < this.parentForm.fontPoints.Length - 1)
            {
                this.fontIndex++;
                SetFont(this.fontName, this.parentForm.fontPoints[this.fontIndex], this.fontStyle);
            }
        }

        public override void FontSmall()
        {
            if (0 < this.fontIndex)
            {
                this.fontIndex--;
                SetFont(this.fontName, this.parentForm.fontPoints[this.fontIndex], this.fontStyle);
            }
        }

        /// <summary>自動調整：表が窓に収まる一番大きい文字（fontPoints[6] まで）</summary>
        private void AdjustFont()
        {
            int index = 0;
            // Sizes are tried from index 6 down to 1, and the first one that fits both the panel's
            // width and height wins; if none fits, index 0 is used without being measured.
            for (int i = 6; 0 < i; i--)
            {
                Size sz = GetContentsSize(new Font(this.fontName, this.parentForm.fontPoints[i], this.fontStyle));
                if (sz.Width <= this.pnlQuote.ClientSize.Width && sz.Height <= this.pnlQuote.ClientSize.Height)
                {
                    index = i;
                    break;
                }
            }
            // Fonts are replaced only when the index or the point size changed.
            if (index != this.fontIndex || this.commonFont.SizeInPoints != this.parentForm.fontPoints[index])
            {
                this.fontIndex = index;
                this.fontSize = this.parentForm.fontPoints[index];
                this.commonFont = new Font(this.fontName, this.fontSize, this.fontStyle);
                this.lblTitle.Font = new Font(this.fontName, this.fontSize, FontStyle.Bold);
            }
        }

        public void SetFont(string name, float size, FontStyle style)
        {
            this.fontName = name;
            this.fontSize = size;
            this.fontStyle = style;
            // fontIndex becomes i where fontPoints[i] ≤ size < fontPoints[i + 1]; with points 8,
            // 9, 10 a size of 9.5 gives 1. A size outside the range keeps the old index.
            for (int i = 0; i < this.parentForm.fontPoints.Length - 1; i++)
            {
                if (this.parentForm.fontPoints[i] <= size && size < this.parentForm.fontPoints[i + 1])
                {
                    this.fontIndex = i;
                    break;
                }
            }
            this.commonFont = new Font(name, size, style);
            this.lblTitle.Font = new Font(name, size, FontStyle.Bold);
            RedrawAll();
        }
        #endregion

        #region 大きさ・コピー・印刷
        /// <summary>表の大きさ</summary>
        public Size GetContentsSize(Font font, Graphics g = null)
        {
            // When no Graphics is given, a 1×1 bitmap supplies one, and both are disposed after
            // measuring.
            Bitmap bmp = null;
            if (g == null)
            {
                bmp = new Bitmap(1, 1);
                g = Graphics.FromImage(bmp);
            }
            SizeF sz = DrawTable(g, font, baseX, baseY, this.colorInfo, false);
            if (bmp != null)
            {
                g.Dispose();
                bmp.Dispose();
            }
            // Rounded up so the bitmap and scroll size never cut off the last pixel.
            return new Size((int)Math.Ceiling(sz.Width), (int)Math.Ceiling(sz.Height));
        }

        /// <summary>自動整列の大きさ（14pt で測る）</summary>
        public override Size GetContentsAreaSize()
        {
            // Auto-arrange measures at 14 pt and adds the space above the panel.
            Size size = GetContentsSize(new Font(fontName, 14, fontStyle));
            size.Height += this.pnlQuote.Top + 4;
            return size;
        }

        public void CopyCSVText()
        {
            // A measuring pass rebuilds m_StrBldr from the current rows before it is copied to the
            // clipboard.
            GetContentsSize(this.commonFont);
            Clipboard.SetText(m_StrBldr.ToString());
        }

        public void SetFontBaseSize(Size baseSz, float headH)
        {
        }

        public override bool IsExistData()
        {
            return this.rows.Exists(x => x.valid);
        }

        public override float GetHeaderH(PrintPageEventArgs arg)
        {
            // PrintCtrl.H_BODY_FONT is used until GetHwH has chosen the print font.
            Font font = this.wk_commonFont_4p ?? PrintCtrl.H_BODY_FONT;
            return Commons.GetTextSize(arg.Graphics, "0", font).Height + HEADER_B_MARGIN;
        }

        public override void WriteHeader(PrintPageEventArgs e, float x, ref float y, float w)
        {
            RectangleF rt = new RectangleF(x, y, w, GetHeaderH(e));
            e.Graphics.DrawString(DateTime.Now.ToString("yyyy/MM/dd HH:mm") + "　　　　　　　" + this.lblTitle.Text, PrintCtrl.H_BODY_FONT, Brushes.Black, rt);
            y = y + GetHeaderH(e);
        }

        public override bool PrintBySelf(float x, ref float y, float w, float h, Graphics g, PrintPageEventArgs e)
        {
            Font font = this.wk_commonFont_4p ?? PrintCtrl.H_BODY_FONT;
            // The table is drawn with the print colours, and y moves to the bottom the table
            // reports.
            SizeF sz = DrawTable(g, font, x, y, this.m_colorInfo_4p);
            y = sz.Height;
            // 次の印刷で測り直す
            this.wk_commonFont_4p = null;
            // Clearing the cached height makes GetHwH measure again on the next print.
            this.m_formHwH = 0;
            return true;
        }

        public override float GetHwH(PrintPageEventArgs e)
        {
            if (this.wk_commonFont_4p == null)
            {
                // The print font is chosen once per print by PrintCtrl.
                this.wk_commonFont_4p = PrintCtrl.Instance.setFont(e, this);
            }
            if (this.m_formHwH == 0)
            {
                // The height is the table measured at (0, 0) with the print font, plus the header;
                // it is kept until PrintBySelf clears it.
                this.m_formHwH = DrawTable(e.Graphics, this.wk_commonFont_4p, 0, 0, this.m_colorInfo_4p, false).Height + GetHeaderH(e);
            }
            return this.m_formHwH;
        }
        #endregion
    }
}
