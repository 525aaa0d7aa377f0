/*
 * Shows a quote table for one reference code as an MDI child form, painting from three off-screen
 * bitmaps and updating from tick events raised by Program.mctrl. The constructor subscribes the
 * real-tick, past-tick, snapshot and color handlers, loads the master record and colors, allocates
 * the bitmaps under lockDraw and builds the context menu. CreateBrandMenu and CreateDlvmMenu later
 * replace items at fixed positions in that menu. Initial loads data through setInitial under
 * Program.lockProc and then resizes. Incoming ticks pass the isPrint, blnRealFlag, reference-code
 * and trade-date checks before reaching updateQuoteData, and the paint handlers copy the buffers
 * to screen under lockDraw.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using static zenlezo.MainCtrl;
using static zenlezo.TDraw;

namespace zenlezo
{
    /// <summary>
    /// 相場表フォーム
    /// </summary>
    public partial class QuoteForm : EpForm, QuoteFormIf
    {

        /// <summary>
        /// The fourth constructor argument sets the item Name. Every item ends up on the one
        /// ContextMenu_Click handler, so Name is the per-item key these entries carry besides their
        /// text.
        /// </summary>
        private ToolStripItem[] stripItem01 = new ToolStripItem[] {
            new ToolStripMenuItem("前営業日", null, null, "prev_day"),
            new ToolStripMenuItem("最新", null, null, "latest"),
            new ToolStripMenuItem("翌営業日", null, null, "next_day")
        };

        /// <summary>
        /// After stripItem01 and a separator, these land at indices 4 to 7: chart is 5, view chart
        /// 6 and brand change 7. The items built with an empty array are placeholders that
        /// CreateDlvmMenu and CreateBrandMenu remove and reinsert at exactly those indices.
        /// </summary>
        private ToolStripItem[] stripItem02 = new ToolStripItem[]{
            new ToolStripMenuItem("市況", null, null, "market"),
            new ToolStripMenuItem("チャート", null, new ToolStripMenuItem[0]),
            new ToolStripMenuItem("ビューチャート", null, new ToolStripMenuItem[0]),
            new ToolStripMenuItem("銘柄変更", null, new ToolStripMenuItem[0])
        };
        /// <summary>
        /// These sit at indices 9 to 13 after the second separator. Index 9 is the placeholder
        /// CreateDlvmMenu replaces, so adding or reordering anything before it shifts the index
        /// that method removes.
        /// </summary>
        private ToolStripItem[] stripItem03 = new ToolStripItem[]{
            new ToolStripMenuItem("限月別情報", null, new ToolStripMenuItem[0]),
            new ToolStripMenuItem("四本値", null, null, "four_price"),
            new ToolStripMenuItem("サヤ・ブロック", null, null, "saya_block"),
            new ToolStripMenuItem("出来高", null, null, "volume"),
            new ToolStripMenuItem("取組高", null, null, "openint")
        };
        /// <summary>
        /// Copy lands at index 15, after the third separator.
        /// </summary>
        private ToolStripItem[] stripItem04 = new ToolStripItem[]{
            new ToolStripMenuItem("コピー", null, null, "copy")
        };

        private List<TDraw.TypeAlloc> QuoteTypeList = new List<TypeAlloc>();      // 対象種別グループ情報
        /// <summary>
        /// All three bitmaps start at the client size and are read only inside lockDraw; this one
        /// is painted onto the form surface itself by OnPaint.
        /// </summary>
        private Image dbUsdJpy;     // 米ドル/円用表示用バッファ
        private Image hbuff;        // ヘッダ用ダブルバッファ
        private Image dbuff;        // 表示用ダブルバッファ
        /// <summary>
        /// Set to the same client dimensions as the three bitmaps when they are created.
        /// </summary>
        private Size szBuffer;      // ダブルバッファのサイズ

        /// <summary>
        /// Taken by the constructor's bitmap allocation and by all three paint handlers, so
        /// allocation and drawing don't overlap among code that holds this lock.
        /// </summary>
        private object lockDraw = new object();     // 相場表自器描画排他用

        /// <summary>
        /// Cleared by SnapComplete, which OnMsgEventSnapshot calls when a snapshot for this form's
        /// reference code arrives.
        /// </summary>
        public bool blnSnapWait = false;    // 板情報応答待ち
        private bool blnPrepare = false;    // 準備が整ったか

        private List<MasterStorage.UserRgb> colorInfo;               // 色情報
        public Font commonFont;                         // フォント表示高さ算出用フォント
        public Font ctrlFont;                           // 表示フォント
        public Font refnamFont;                         // ヘッダフォント
        public string fontName = "ＭＳ Ｐゴシック";     // フォント名
        public float fontSize;                          // フォントサイズ
        public FontStyle fontStyle;                     // フォントスタイル
        private FontStyle brandStyle = FontStyle.Bold;  // 銘柄名称フォントスタイル
        public int fontIndex = -1;                      // フォントサイズインデックス
        private const int MAX_CTRL_FONT_INDEX = 6;      // 表フォントの最大サイズインデックス

        // サーバーから受信した相場表データの格納キュー
        private ConcurrentQueue<TDraw.UPDATE_DATA> queUpdateData = new ConcurrentQueue<TDraw.UPDATE_DATA>();
        // 相場情報
        private List<TDraw.DrawInfo> lstDrawInfo = new List<TDraw.DrawInfo>();
        /// <summary>
        /// USD/JPY rows are kept apart from the quote rows; SetEventColor gives them the FOREX
        /// foreground instead of the per-item colors that lstDrawInfo rows get.
        /// </summary>
        private List<TDraw.DrawInfo> lstUsdJpyDrawInfo = new List<TDraw.DrawInfo>();

        /// <summary>
        /// Set by casting the constructor's Form argument, so the caller must pass an mdiParent or
        /// the cast throws InvalidCastException.
        /// </summary>
        private mdiParent parentForm;   // 呼び出し元メインフォーム
        private const float baseX = 10; // 日付表示開始X位置
        private const float baseY = 2;  // 日付表示開始Y位置
        private const float LineSpace = 1;  // 行間隔

        private const int LineMargin = 1;       // 日付文字列を表示する左余白

        private const int SumLineSpace = 2;     // 合計行の間隔

        private const int PrintLineMargin = 4;  // 印刷時の左余白
        /// <summary>
        /// OnMsgEventPastTick applies only ticks whose tdate equals this value. lblTargetDate_Click
        /// reloads only when the picked date differs from it.
        /// </summary>
        public string currTradeDate;        // 現在表示している取引日
        public string currDataDate;         // 現在表示している付け値日
        public string currDataTime;         // 現在表示している付け値時間
        /// <summary>
        /// Receives the constructor's tdate, whose default is this same string, and Initial hands
        /// it to setInitial.
        /// </summary>
        public string initDate = "99999999";// 初期表示する取引日
        /// <summary>
        /// CreateDlvmMenu skips null entries here. When tcmspot is set it reads only element 0, so
        /// in that case the list must hold at least one entry.
        /// </summary>
        private List<string> lstDlvm = new List<string>();   // 限月一覧
        /// <summary>
        /// Selects which tick stream is applied. When true, real ticks for this code go to
        /// updateQuoteData and past ticks are dropped; when false, the reverse.
        /// </summary>
        private bool blnRealFlag = false;             // 相場展開用連番通信用
        private string requestSnapshotRefcd = "";       // 板情報依頼用照会コード連番
        private List<CommManage.SYMBOLS> listRequest = new List<CommManage.SYMBOLS>();    // サーバーから受信した過去データの格納リスト(一時退避用)
        private List<DataStorage.QUOTE_DATA> listQuoteData = new List<DataStorage.QUOTE_DATA>();    // サーバーから受信した過去データの格納リスト(一時退避用)
        private DataStorage.QUOTE_DATA quoteUsdJpy;       // サーバーから受信したドル円の最新データの格納リスト(一時退避用)

        #region 印刷処理用
        public string quoteViewKey = "";
        private List<RectangleF> dlvmRectangle = new List<RectangleF>();
        private List<MasterStorage.UserRgb> m_colorInfo_4p;               // 色情報 印刷用(白背景)
        private Font wk_commonFont_4p;                         // フォント表示高さ算出用フォント 印刷用
        private Font wk_ctrlFont_4p;                           // 表示フォント 印刷用
        private int HEADER_B_MARGIN = 10;
        private Size wk_bodySize_4p;
        private float wk_headerH;
        public bool is4regp = false;
        public string printTdate = "";
        #endregion

        private StringBuilder m_StrBldr = new StringBuilder();
        /// <summary>
        /// While set, both tick handlers return at once, so incoming ticks leave the table
        /// unchanged.
        /// </summary>
        private bool isPrint;

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="pfrm"></param>
        public QuoteForm(Form pfrm, string refcd, string tdate = "99999999")
        {
            // Must run first, because every later step uses the designer-created controls
            // (cmsQuote, the labels and the panels).
            InitializeComponent();

            // The handlers are added to the shared Program.mctrl, so every open quote form
            // receives every tick and filters by reference code itself.
            Program.mctrl.msgEventRealTickHandler += new MainCtrl.MsgEventRealTickHandler(OnMsgEventRealTick);
            Program.mctrl.msgEventPastTickHandler += new MainCtrl.MsgEventPastTickHandler(OnMsgEventPastTick);
            Program.mctrl.msgEventSnapshotHandler += new MsgEventSnapshotHandler(OnMsgEventSnapshot);
            Program.mctrl.setColorHandler += new MainCtrl.SetColorHandler(SetEventColor);
            this.Disposed += new EventHandler(OnDisposed);

            // A code the master doesn't know yields a record whose refcd is null. That is only
            // logged, and construction continues with that record.
            this.mstRefcd = Program.masterStorage.GetRefMst(refcd);
            if ((this.mstRefcd.refcd == null))
            {
                Log4e.inf("対象外[相場表]", string.Format("照会コード:{0}", refcd));
            }

            // A Bitmap with zero width or height throws ArgumentException. The catch only logs it,
            // leaving the failing field and those after it null; OnPaint then returns early
            // because dbuff, allocated last, stays null.
            lock (this.lockDraw)
            {
                try
                {
                    this.dbUsdJpy = new System.Drawing.Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
                    this.hbuff = new System.Drawing.Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
                    this.dbuff = new System.Drawing.Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
                    this.szBuffer = new System.Drawing.Size(this.ClientRectangle.Width, this.ClientRectangle.Height);
                }
                catch (Exception e)
                {
                    Log4e.err(e.Message);
                    Log4e.err(e.Source);
                    Log4e.err(e.StackTrace);
                }
            }

            // 非表示で構わない場所に退避させておく
            this.lblTargetDate.Visible = false;
            this.chkExchange.Visible = false;

            // 色情報取得
            this.colorInfo = Program.masterStorage.GetUserRgbTrgData(Program.masterStorage.mstUsrId.colorid, "Q");
            // The background comes from the "Q" color set for this user's color id, and
            // SetEventColor repeats this lookup when colors change.
            this.BackColor = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "BACKGROUND");

            this.initDate = tdate;

            this.pnlQuote.AutoScroll = true;
            this.parentForm = (mdiParent)pfrm;

            // The rebuild fixes the indices: 0-2 day navigation, 3 separator, 4-7 market to brand
            // change, 8 separator, 9-13 per-month info to open interest, 14 separator, 15 copy.
            this.cmsQuote.Items.Clear();
            this.cmsQuote.Items.AddRange(this.stripItem01);
            this.cmsQuote.Items.Add("-");
            this.cmsQuote.Items.AddRange(this.stripItem02);
            this.cmsQuote.Items.Add("-");
            this.cmsQuote.Items.AddRange(this.stripItem03);
            this.cmsQuote.Items.Add("-");
            this.cmsQuote.Items.AddRange(this.stripItem04);

            // Add("-") creates ToolStripSeparator items, which are skipped before the cast to
            // ToolStripMenuItem below.
            foreach (ToolStripItem item in this.cmsQuote.Items)
            {
                if (typeof(ToolStripSeparator) == item.GetType())
                {
                    continue;
                }
                // With the arrays as defined, every menu item still has an empty drop-down at this
                // point. Each top-level item, placeholders included, therefore gets
                // ContextMenu_Click, and the else branch would wire only direct children.
                if (((ToolStripMenuItem)item).DropDownItems.Count == 0)
                {
                    ((ToolStripMenuItem)item).Click += new EventHandler(this.ContextMenu_Click);
                }
                else
                {
                    foreach (ToolStripMenuItem itmenu in ((ToolStripMenuItem)item).DropDownItems)
                    {
                        itmenu.Click += new EventHandler(this.ContextMenu_Click);
                    }
                }
            }
            // Needs the finished menu, because it removes the item at index 7.
            CreateBrandMenu();
            this.Text = "相場表 - " + this.mstRefcd.refname;
            this.MdiParent = pfrm;

            // ダブルバッファ描画を有効にし、新しく作成したControlの背景を透明にする
            this.SetStyle(
              ControlStyles.ResizeRedraw |          // ユーザー コントロールがリサイズされるときに、再描画を行う
              ControlStyles.DoubleBuffer |          // 描画をバッファで行う
              ControlStyles.UserPaint |             // コントロール自体がペイントされるのではなく、OnPaintメソッド内でペイント処理を行う
              ControlStyles.AllPaintingInWmPaint,   // WM_PAINTメッセージを無視し、OnPaintメソッドでペイント処理を行う
              true
            );
            this.AdjustFont(true);
        }

        /// <summary>
        /// 行の色情報取得
        /// </summary>
        /// <returns>偶数行・奇数行の色情報</returns>
        private MasterStorage.UserRgb[] GetTargetColor()
        {
            // Returns the even/odd row pair. Table type '1' reads colorInfo entries 2 and 3 and
            // any other type reads entries 0 and 1, so colorInfo needs at least four entries for
            // type '1'.
            MasterStorage.UserRgb[] colTgt = new MasterStorage.UserRgb[2];

            // 色情報取得
            // 先物はｎ番目の要素が1の行
            if (this.mstRefcd.tbltyp == '1')
            {
                colTgt[0] = this.colorInfo[2];
                colTgt[1] = this.colorInfo[3];
            }
            else
            {
                colTgt[0] = this.colorInfo[0];
                colTgt[1] = this.colorInfo[1];
            }
            return colTgt;
        }

        /// <summary>
        /// 銘柄変更メニュー生成
        /// </summary>
        private void CreateBrandMenu()
        {
            // 銘柄変更メニューを消す(7番目の場所)
            this.cmsQuote.Items.Remove(this.cmsQuote.Items[7]);

            // 銘柄変更メニューを追加する
            string text = "銘柄変更";
            // The new root is built from scratch. Unlike the placeholder it replaces, it gets no
            // Click handler; only leaf items with menutyp "Q" respond.
            ToolStripItem menuAdd = new ToolStripMenuItem(text, null, new ToolStripItem[0]);
            // Slot N holds the latest item seen at menu level N+1. An item at level L is added
            // under slot L-2 and becomes slot L-1 for deeper items: a level-2 item goes under the
            // root (slot 0) and sits in slot 1, and a following level-3 item goes under it and
            // sits in slot 2. Four slots cover levels up to 4.
            ToolStripMenuItem[] menuItems = new ToolStripMenuItem[4];
            menuItems[0] = (ToolStripMenuItem)menuAdd;

            Boolean blnFlg = false;
            // Sorting by key fixes the menu order. Copying starts after the level-1 "T" item whose
            // name begins with 相場 and stops at the next level-1 item.
            foreach (var menuItem in parentForm.menuCtrl.dicMenuItem.OrderBy(x => x.Key)) {
                MenuCtrl.MenuItem item = menuItem.Value;

                if (!blnFlg)
                {
                    if (item.menulevel == 1 && item.menutyp == "T" && "相場"==item.mlname.Substring(0,2))
                    {
                        // ここから対象
                        blnFlg = true;
                    }
                }
                else
                {
                    if (item.menulevel == 1)
                    {
                        // ここまで対象外 
                        break;
                    }
                    // メニュー生成
                    ToolStripMenuItem tsmItem = new ToolStripMenuItem();
                    tsmItem.Text = item.mlname;
                    // Only "Q" items are clickable, carrying menuseq as their Name; items of other
                    // types act as submenu headers.
                    if (item.menutyp == "Q") {
                        //Click イベント ハンドラ を登録
                        tsmItem.Name = item.menuseq.ToString();
                        tsmItem.Click += new EventHandler(this.ContextMenu_Click);
                    }
                    menuItems[item.menulevel - 2].DropDownItems.Add(tsmItem);
                    menuItems[item.menulevel - 1] = tsmItem;
                }
            }

            // Reinserted at 7 so the index layout built in the constructor holds.
            this.cmsQuote.Items.Insert(7, menuAdd);
        }

        /// <summary>
        /// 限月別メニュー生成
        /// </summary>
        private void CreateDlvmMenu()
        {
            // チャートが複数あるかもしれないので初期化
            this.cmsQuote.Items.Remove(this.cmsQuote.Items[5]);

            // チャートメニューを更新する
            string text = "チャート";
            // The chart, view chart and per-month info menus are each removed and reinserted at
            // their own index (5, 6 and 9). Removing and inserting at the same index leaves the
            // other items where they were, which is why the later Remove calls can still use 6 and
            // 9.
            ToolStripMenuItem parentMenu;
            // Types '1' and '2' without tcmspot get a submenu with one entry per non-null month.
            // The tcmspot case gets one clickable item for lstDlvm[0], and anything else gets one
            // clickable item with the fixed month 000000.
            if ((this.mstRefcd.reftyp == '1' || this.mstRefcd.reftyp == '2') && !this.mstRefcd.tcmspot)
            {
                parentMenu = new ToolStripMenuItem(text, null, new ToolStripMenuItem[0]);
                ToolStripMenuItem parentTunagi = new ToolStripMenuItem();
                parentTunagi.Text = Commons.DLVM_TUNAGI_DISP;
                // Only the chart menu gets this leading DLVM_TUNAGI entry, placed ahead of the
                // per-month entries.
                parentTunagi.Name = "chart_" + Commons.DLVM_TUNAGI;
                parentTunagi.Click += new EventHandler(this.ContextMenu_Click);

                parentMenu.DropDownItems.Add(parentTunagi);

                foreach (string dlvm in this.lstDlvm)
                {
                    if (dlvm == null)
                    {
                        continue;
                    }
                    ToolStripMenuItem mDate = new ToolStripMenuItem();
                    mDate.Text = Commons.DlvmFormatYYMM("{0}/{1}", dlvm);
                    // The month travels in the Name behind a prefix, so a month value m gives
                    // "chart_" + m here, "view_chart_" + m in the view chart menu and "dlvm_" + m
                    // in the per-month info menu.
                    mDate.Name = string.Format("chart_{0}", dlvm);
                    mDate.Click += new EventHandler(this.ContextMenu_Click);

                    parentMenu.DropDownItems.Add(mDate);
                }
            }
            else if (this.mstRefcd.tcmspot)
            {
                // 期近は対象期近がでしょうから
                parentMenu = new ToolStripMenuItem(text, null, new ToolStripMenuItem[0]);
                // Reads element 0, so this branch needs lstDlvm to hold at least one entry.
                parentMenu.Name = string.Format("chart_{0}", this.lstDlvm[0]);
                parentMenu.Click += new EventHandler(this.ContextMenu_Click);
            }
            else
            {
                parentMenu = new ToolStripMenuItem(text, null, new ToolStripMenuItem[0]);
                // Uses the fixed month string 000000 rather than any entry of lstDlvm.
                parentMenu.Name = string.Format("chart_000000");
                parentMenu.Click += new EventHandler(this.ContextMenu_Click);
            }

            this.cmsQuote.Items.Insert(5, parentMenu);

            // ビューチャートメニューを更新する

            // 一件しかないと思いますが・・・
            this.cmsQuote.Items.Remove(this.cmsQuote.Items[6]);

            text = "ビューチャート";
            if ((this.mstRefcd.reftyp == '1' || this.mstRefcd.reftyp == '2') && !this.mstRefcd.tcmspot)
            {
                parentMenu = new ToolStripMenuItem(text, null, new ToolStripMenuItem[0]);
                foreach (string dlvm in this.lstDlvm)
                {
                    if (dlvm == null)
                    {
                        continue;
                    }
                    ToolStripMenuItem mDate = new ToolStripMenuItem();
                    mDate.Text = Commons.DlvmFormatYYMM("{0}/{1}", dlvm);
                    // Unlike the chart menu, the view chart menu has no DLVM_TUNAGI entry.
                    mDate.Name = string.Format("view_chart_{0}", dlvm);
                    mDate.Click += new EventHandler(this.ContextMenu_Click);

                    parentMenu.DropDownItems.Add(mDate);
                }
            }
            else if (this.mstRefcd.tcmspot)
            {
                // 期近は対象期近がでしょうから
                parentMenu = new ToolStripMenuItem(text, null, new ToolStripMenuItem[0]);
                parentMenu.Name = string.Format("view_chart_{0}", this.lstDlvm[0]);
                parentMenu.Click += new EventHandler(this.ContextMenu_Click);
            }
            else
            {
                parentMenu = new ToolStripMenuItem(text, null, new ToolStripMenuItem[0]);
                parentMenu.Name = string.Format("view_chart_000000");
                parentMenu.Click += new EventHandler(this.ContextMenu_Click);
            }

            this.cmsQuote.Items.Insert(6, parentMenu);


            // 限月別情報メニューを更新する
            // 一件しかないと思いますが・・
            this.cmsQuote.Items.Remove(this.cmsQuote.Items[9]);

            text = "限月別情報";
            if ((this.mstRefcd.reftyp == '1' || this.mstRefcd.reftyp == '2') && !this.mstRefcd.tcmspot)
            {
                parentMenu = new ToolStripMenuItem(text, null, new ToolStripMenuItem[0]);
                foreach (string dlvm in this.lstDlvm)
                {
                    if (dlvm == null)
                    {
                        continue;
                    }
                    ToolStripMenuItem mDlvm = new ToolStripMenuItem();
                    mDlvm.Text = Commons.DlvmFormatYYMM("{0}/{1}", dlvm);
                    mDlvm.Name = string.Format("dlvm_{0}", dlvm);
                    mDlvm.Click += new EventHandler(this.ContextMenu_Click);

                    parentMenu.DropDownItems.Add(mDlvm);
                }
            }
            else if (this.mstRefcd.tcmspot)
            {
                //期近は対象期近がでしょうから
                parentMenu = new ToolStripMenuItem(text, null, new ToolStripMenuItem[0]);
                parentMenu.Name = string.Format("dlvm_{0}", this.lstDlvm[0]);
                parentMenu.Click += new EventHandler(this.ContextMenu_Click);
            }
            else
            {
                parentMenu = new ToolStripMenuItem(text, null, new ToolStripMenuItem[0]);
                parentMenu.Name = string.Format("dlvm_000000");
                parentMenu.Click += new EventHandler(this.ContextMenu_Click);
            }
            this.cmsQuote.Items.Insert(9, parentMenu);
        }

        /// <summary>
        /// リアルイベントハンドラ
        /// </summary>
        /// <param name="e"></param>
        public override void OnMsgEventRealTick(object sender, MsgEventRealTickArgs e)
        {
            // Ticks are dropped while printing.
            if (this.isPrint)
            {
                return;
            }
            try
            {
                var tick = e.RealTick;
                // 米ドル/円
                if (tick.refcd == Program.masterStorage.serverInfo.USDJPY)
                {
                    // Runs before the blnRealFlag check, so USD/JPY ticks update the USD/JPY area
                    // in either mode.
                    updateUsdJpy(tick, true);
                    // Continues only when this form's own code is USD/JPY, in which case the same
                    // tick also feeds the main table below.
                    if (tick.refcd != this.mstRefcd.refcd)
                    {
                        return;
                    }
                }
                // In past-data mode real ticks are ignored; OnMsgEventPastTick handles that mode.
                if (!this.blnRealFlag)
                {
                    return;
                }

                if (this.mstRefcd.refcd != tick.refcd)
                {
                    return;
                }

                updateQuoteData(tick);
            }
            catch (Exception ex)
            {
                // Errors go to Program.ShowError instead of propagating back to the code that
                // raised the event.
                Program.ShowError(ex, "リアルデータ処理");
            }
        }

        /// <summary>
        /// 過去イベントハンドラ
        /// </summary>
        /// <param name="e"></param>
        public override void OnMsgEventPastTick(object sender, MsgEventPastTickArgs e)
        {
            if (this.isPrint)
            {
                return;
            }
            try
            {
                var tick = e.PastTick;
                // This mirrors the real handler: past ticks apply only while blnRealFlag is false.
                if (this.blnRealFlag)
                {
                    return;
                }

                if (this.mstRefcd.refcd != tick.refcd)
                {
                    return;
                }
                // Ticks for any trade date other than the one on screen are dropped.
                if (this.currTradeDate == tick.tdate)
                {
                        updateQuoteData(tick);
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
                Program.ShowError(ex, "過去データ処理");
            }
        }

        public override void OnMsgEventSnapshot(object sender, MsgEventSnapshotArgs e)
        {
            // Only the first element's refcd is checked, so a snapshot batch is accepted or
            // ignored as a whole.
            if (this.mstRefcd.refcd != e.Snapshot[0].refcd)
            {
                return;
            }
            this.SnapComplete();
        }

        public void SnapComplete()
        {
            this.blnSnapWait = false;
        }

        public override void SetEventColor(object sender, SetColorArgs e)
        {
            // 色 再設定
            this.colorInfo = Program.masterStorage.GetUserRgbTrgData(Program.masterStorage.mstUsrId.colorid, "Q");
            this.BackColor = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "BACKGROUND");

            this.chkExchange.ForeColor = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "BRAND");
            this.lblRefname.ForeColor = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "BRAND");

            // 米ドル/円
            for (var s = 0; s < lstUsdJpyDrawInfo.Count(); s++)
            {
                // All USD/JPY rows share the background and reverse colors the quote rows get,
                // with FOREX as foreground.
                lstUsdJpyDrawInfo[s].nrmColBack = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "BACKGROUND"); ;
                lstUsdJpyDrawInfo[s].revColFore = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.REV, "REV_VONL_TX");
                lstUsdJpyDrawInfo[s].revColBack = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.REV, "REV_VONL_BG");

                lstUsdJpyDrawInfo[s].nrmColFore = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "FOREX");
            }

            // Each quote row first gets the common background and reverse colors, then the switch
            // overrides them by item code. Codes with no case, such as 10, keep their previous
            // foreground.
            for (var s = 0; s < lstDrawInfo.Count(); s++)
            {
                // 行の色 更新
                lstDrawInfo[s].nrmColBack = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "BACKGROUND"); ;
                lstDrawInfo[s].revColFore = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.REV, "REV_VONL_TX");
                lstDrawInfo[s].revColBack = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.REV, "REV_VONL_BG");

                switch (lstDrawInfo[s].item)
                {
                    // Settlement, last and change rows reverse in the up/down colors chosen by the
                    // row's pm value.
                    case 9: // 清算値段
                        lstDrawInfo[s].revColFore = Color.FromArgb(Commons.GetUpDownColor(this.colorInfo, this.mstRefcd.refcd, "Q", true, 0, lstDrawInfo[s].pm));
                        lstDrawInfo[s].revColBack = Color.FromArgb(Commons.GetUpDownColor(this.colorInfo, this.mstRefcd.refcd, "Q", false, 0, lstDrawInfo[s].pm));
                        lstDrawInfo[s].nrmColFore = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "SETT");
                        break;
                    case 1: // 終値
                        lstDrawInfo[s].revColFore = Color.FromArgb(Commons.GetUpDownColor(this.colorInfo, this.mstRefcd.refcd, "Q", true, 0, lstDrawInfo[s].pm));
                        lstDrawInfo[s].revColBack = Color.FromArgb(Commons.GetUpDownColor(this.colorInfo, this.mstRefcd.refcd, "Q", false, 0, lstDrawInfo[s].pm));
                        lstDrawInfo[s].nrmColFore = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "LATEST");
                        break;

                    case 2: // 前日比
                        lstDrawInfo[s].revColFore = Color.FromArgb(Commons.GetUpDownColor(this.colorInfo, this.mstRefcd.refcd, "Q", true, 0, lstDrawInfo[s].pm));
                        lstDrawInfo[s].revColBack = Color.FromArgb(Commons.GetUpDownColor(this.colorInfo, this.mstRefcd.refcd, "Q", false, 0, lstDrawInfo[s].pm));
                        // The change row's foreground is derived from its chg value rather than
                        // from a fixed named color.
                        lstDrawInfo[s].nrmColFore = Commons.CreateChgColor(this.colorInfo, "Q", this.mstRefcd.refcd, lstDrawInfo[s].chg, lstDrawInfo[s].chg, 0, 0, true, true);
                        break;
                    case 3:
                    case 4: // BID気配 / ASK気配
                        // A BID/ASK row whose value is -1 keeps the generic REV_VONL reverse
                        // colors set above instead of up/down colors.
                        if (lstDrawInfo[s].value != -1)
                        {
                            lstDrawInfo[s].revColFore = Color.FromArgb(Commons.GetUpDownColor(this.colorInfo, this.mstRefcd.refcd, "Q", true, 0, lstDrawInfo[s].pm));
                            lstDrawInfo[s].revColBack = Color.FromArgb(Commons.GetUpDownColor(this.colorInfo, this.mstRefcd.refcd, "Q", false, 0, lstDrawInfo[s].pm));
                        }
                        lstDrawInfo[s].nrmColFore = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "ASKBID");
                        break;
                    case 5:
                    case 6:
                    case 7:
                        lstDrawInfo[s].nrmColFore = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "OHL");
                        break;
                    case 8:
                    case 11:
                        lstDrawInfo[s].nrmColFore = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "VOL");
                        break;
                    default:
                        break;
                }
            }

            // Called directly with null event args, as Initial does after loading.
            this.QuoteForm_Resize(this, null);
        }

        public void Initial()
        {
            // Holds Program.lockProc across the load, the resize and the parent's scrollbar
            // adjustment. Any exception is logged and swallowed, not rethrown to the caller.
            lock (Program.lockProc)
            {
                try
                {
                    this.setInitial(this.mstRefcd.refcd, this.initDate);
                    this.QuoteForm_Resize(this, null);
                    this.parentForm.AdjustScrollbarSize(this);
                }
                catch (Exception e)
                {
                    Log4e.err(e.Message);
                    Log4e.err(e.Source);
                    Log4e.err(e.StackTrace);
                }
            }
        }

        #region 描画処理相場表

        /// <summary>
        /// Paint イベント
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Checking dbuff also covers dbUsdJpy, because the constructor allocates dbUsdJpy
            // before dbuff in the same try block.
            if (this.dbuff == null)
            {
                return;
            }

            lock (this.lockDraw)
            {
                try
                {
                    // Only the USD/JPY image is painted on the form itself; the header and body
                    // are drawn by their own panels.
                    e.Graphics.DrawImage(this.dbUsdJpy, 0, 0);
                }
                catch (Exception e2)
                {
                    Log4e.err(e2.Message);
                    Log4e.err(e2.Source);
                    Log4e.err(e2.StackTrace);
                }
            }
        }

        #endregion

        /// <summary>
        /// ヘッダーエリア描画
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pnlHeader_Paint(object sender, PaintEventArgs e)
        {
            lock (this.lockDraw)
            {
                try
                {
                    // AutoScrollPosition is negative when scrolled, so shifting by its X moves the
                    // header left in step with the body columns, while Y stays 0 to keep the
                    // header at the top. For example, a body scrolled 120 px right draws the
                    // header at x = -120.
                    e.Graphics.DrawImage(this.hbuff, this.pnlQuote.AutoScrollPosition.X, 0);
                }
                catch (Exception e2)
                {
                    Log4e.err(e2.Message);
                    Log4e.err(e2.Source);
                    Log4e.err(e2.StackTrace);
                }
            }
        }

        /// <summary>
        /// 板部分の描画
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pnlQuote_Paint(object sender, PaintEventArgs e)
        {
            // Invalidating the header on every body paint keeps its horizontal offset in step with
            // the current scroll position.
            this.pnlHeader.Invalidate();

            lock (this.lockDraw)
            {
                try
                {
                    // Offsetting by both scroll coordinates lines up the visible part of the
                    // full-size body buffer with the panel's scroll.
                    e.Graphics.DrawImage(this.dbuff, this.pnlQuote.AutoScrollPosition.X, this.pnlQuote.AutoScrollPosition.Y);
                }
                catch (Exception e2)
                {
                    Log4e.err(e2.Message);
                    Log4e.err(e2.Source);
                    Log4e.err(e2.StackTrace);
                }
            }
        }

        #region マウスイベント

        private void lblTargetDate_Click(object sender, EventArgs e)
        {
            DateTimeSelectForm dtSlct = new DateTimeSelectForm();
            // Seeds the dialog with the displayed trade date and the master's trade date for this
            // code.
            dtSlct.SetInitialDate(this.currTradeDate, Program.masterStorage.GetTradeDate(this.mstRefcd.refcd));
            if (DialogResult.OK == dtSlct.ShowDialog(this.parentForm))
            {
                DateTime slctDate = dtSlct.dtSelectDate;

                // The open-day check uses calrefcd, not refcd, with the date as zero-padded year,
                // month and day, the same eight-digit form as the ToString("yyyyMMdd") comparison
                // below.
                if (!Program.masterStorage.IsOpenDate(this.mstRefcd.calrefcd, string.Format("{0:D4}{1:D2}{2:D2}", slctDate.Year, slctDate.Month, slctDate.Day)))
                {
                    MessageBox.Show(this, "指定された日付は休日です。", "日付指定", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
                // Reloading is skipped when the chosen date is already on screen.
                if (this.currTradeDate != slctDate.ToString("yyyyMMdd"))
                {
                    this.setInitial(this.mstRefcd.refcd, slctDate.ToString("yyyyMMdd"));
                }
            }
        }

        #endregion

        #region リサイズ

        /// <summary>
        /// リサイズ開始
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing event data.</param>
        private void QuoteForm_ResizeBegin(object sender, EventArgs e)
        {
            // Passes the bounds at resize start and the parent form to the EpForm helper;
            // ResizeFinish below closes the same sequence.
            this.ResizeStart(this.Bounds, this.parentForm);
        }

        /// <summary>
        /// リサイズ終了
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing event data.</param>
        private void QuoteForm_ResizeEnd(object sender, EventArgs e)
        {
            this.ResizeFinish();
        }

        /// <summary>
        /// 移動
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing event data.</param>
        private void QuoteForm_Move(object sender, EventArgs e)
        {
            this.Moving();
        }

        /// <summary>
        /// サイズ変更イベントをタイマー管理
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing event data.</param>
        private void QuoteForm_SizeChanged(object sender, EventArgs e)
        {
            // The handler is attached only in QuoteForm_Shown, so it receives size changes only
            // from the first display onward.
            this.ChildSizeChanged(sender, e);
        }

        #endregion

        /// <summary>
        /// 最初に表示された際に発生
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing event data.</param>
        private void QuoteForm_Shown(object sender, EventArgs e)
        {
            // Shown fires only the first time the form is displayed, so this subscription happens
            // once. Size changes during construction and initial layout are not routed to
            // ChildSizeChanged by it.
            this.SizeChanged += new System.EventHandler(this.QuoteForm_SizeChanged);
        }
    }
}
