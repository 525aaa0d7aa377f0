/*
 * Shows a quote window for one reference code in one of several display types chosen by dispType,
 * copying pre-rendered header, body and dollar-yen bitmaps onto double-buffered panels. The
 * constructor subscribes to the shared real-tick, past-tick and color events, allocates the
 * bitmaps under lockDraw, and builds the context menu from four item groups; helper methods then
 * swap fixed-position placeholders for submenus built from the parent's menu data and the listed
 * delivery months. Real ticks for the USD/JPY code always go to updateUsdJpy, while other matching
 * ticks reach updateQuoteData only in real mode; past ticks are used only outside real mode and
 * only for the displayed trade date. Initial and the date label both reload data through
 * setInitial, and each paint handler reads the bitmaps while holding lockDraw.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Linq;
using static zenlezo.TDraw;
using static zenlezo.CommManage;
using static zenlezo.DataStorage;
using static zenlezo.MasterStorage;


namespace zenlezo
{
    /// <summary>
    /// 相場表
    /// </summary>
    public partial class QuoteOtherForm : EpForm, QuoteFormIf
    {
        /// <summary>
        /// The fourth constructor argument becomes each item's Name. These three entries plus the
        /// separator after them fill context-menu positions 0 to 3, and the index-based
        /// replacements in CreateBrandMenu and CreateDlvmMenu rely on that layout.
        /// </summary>
        private ToolStripItem[] stripItem01 = { new ToolStripMenuItem("前営業日", null, null, "prev_day"), new ToolStripMenuItem("最新", null, null, "latest"), new ToolStripMenuItem("翌営業日", null, null, "next_day") };
        /// <summary>
        /// Fills positions 4 to 7; チャート, ビューチャート and 銘柄変更 are created with empty drop-down arrays
        /// as placeholders at 5, 6 and 7, which CreateDlvmMenu and CreateBrandMenu remove and
        /// reinsert at the same index.
        /// </summary>
        private ToolStripItem[] stripItem02 = { new ToolStripMenuItem("市況", null, null, "market"), new ToolStripMenuItem("チャート", null, new ToolStripItem[0]), new ToolStripMenuItem("ビューチャート", null, new ToolStripItem[0]), new ToolStripMenuItem("銘柄変更", null, new ToolStripItem[0]) };
        /// <summary>
        /// After the separator at 8 these fill positions 9 to 14; 限月別情報 at 10 is the third
        /// placeholder CreateDlvmMenu replaces. Adding or reordering an entry in any of these
        /// arrays shifts the hard-coded indices used there.
        /// </summary>
        private ToolStripItem[] stripItem03 = { new ToolStripMenuItem("相場表", null, null, "quote"), new ToolStripMenuItem("限月別情報", null, new ToolStripItem[0]), new ToolStripMenuItem("四本値", null, null, "four_price"), new ToolStripMenuItem("サヤ・ブロック", null, null, "saya_block"), new ToolStripMenuItem("出来高", null, null, "volume"), new ToolStripMenuItem("取組高", null, null, "openint") };
        /// <summary>
        /// Lands at position 16, after the third separator at 15.
        /// </summary>
        private ToolStripItem[] stripItem04 = { new ToolStripMenuItem("コピー", null, null, "copy") };
    
        private List<TypeAlloc> TypeList = new List<TypeAlloc>(); // 色取得用

        /// <summary>6行(② 値～ 年月) </summary>
        private const int dlvmHeaderRows = 6;

        /// <summary>限月単位のヘッダ画面表示用文字</summary>
        private string[][] dlvmHeader = new string[][]{
            new string[]{ "始値", "売気配", "約定高値", "出来高", "取組高" },
            new string[]{ "高値", "買気配", "日　付", "前日比", "前日比" },
            new string[]{ "安値", "", "約定安値", "最　高","最　高" },
            new string[]{ "最新値", "", "日　付", "日　付","日　付"},
            new string[]{ "前日比", "", "", "最　低","最　低"},
            new string[]{ "", "", "", "日　付","日　付" }
        };

        #region 画面描画関係

        /// <summary>ドル円用バッファー ビットマップ</summary>
        private Image dbUsdJpy = null;
        /// <summary>ヘッダー部分ビットマップ</summary>
        private Image hbuff = null;
        /// <summary>データ部分ビットマップ</summary>
        private Image dbuff = null;
        /// <summary>
        /// Records the width and height the three bitmaps were created with in the constructor.
        /// </summary>
        private Size szBuffer;
        /// <summary>描画ロックオブジェクト</summary>
        private readonly object lockDraw = new object();
        /// <summary>共通色情報</summary>
        private List<UserRgb> colorInfo;
        /// <summary>文字列</summary>
        public Font commonFont = null;
        /// <summary>ブランド</summary>
        private Font ctrlFont = null;
        /// <summary>参照コード</summary>
        public Font refnamFont = null;

        /// <summary>
        /// Default face for the fonts; fontSize and fontStyle start at their type defaults in this
        /// file.
        /// </summary>
        public string fontName = "ＭＳ Ｐゴシック";
        public float fontSize;
        public FontStyle fontStyle;
        private FontStyle brandStyle = FontStyle.Bold;
        public int fontIndex = -1;

        private const int MAX_CTRL_FONT_INDEX = 6;
        #endregion

        #region 4本値画面描画関係
        /// <summary>共通色情報</summary>
        private List<UserRgb> m_colorInfo_4p;

        private int HEADER_B_MARGIN = 10;

        /// <summary>4本値用フォント</summary>
        private Font wk_commonFont_4p = null;
        /// <summary>4本値用フォント</summary>
        private Font wk_ctrlFont_4p = null;
        /// <summary>4本値用 ボディ部サイズ</summary>
        private Size wk_bodySize_4p;
        /// <summary>4本値用 ヘッダ部高さ</summary>
        private float wk_headerH = 0;
        #endregion

        #region 描画内容
        /// <summary>更新ﾃﾞｰﾀ</summary>
        private ConcurrentQueue<UPDATE_DATA> queUpdateData = new ConcurrentQueue<UPDATE_DATA>();
        /// <summary>描画情報</summary>
        private List<DrawInfo> lstDrawInfo = new List<DrawInfo>();
        /// <summary>ドル円描画情報</summary>
        private List<DrawInfo> lstUsdJpyDrawInfo = new List<DrawInfo>();
        /// <summary>親画面</summary>
        private mdiParent parentForm;
        /// <summary>表示形式</summary>
        public int dispType = 0;
        /// <summary>選択限月</summary>
        public string cmbSelDlvm = "";
        /// <summary>コンボ選択番号</summary>
        public int cmbIndex = -1;
        /// <summary>
        /// 基準位置X
        /// </summary>
        private const float baseX = 10.0f;
        /// <summary>
        /// 基準位置Y
        /// </summary>
        private const float baseY = 2.0f;
        /// <summary>
        /// 行間
        /// </summary>
        private const float LineSpace = 1.0f;
        /// <summary>
        /// 余白
        /// </summary>
        private const float LineMargin = 1.0f;
        /// <summary>
        /// 印刷時余白
        /// </summary>
        private const float PrintLineMargin = 2.0f;
        /// <summary>
        /// 上場限月一覧
        /// </summary>
        private List<string> lstDlvm = new List<string>();
        /// <summary>
        /// 売買取引日付
        /// </summary>
        public string currTradeDate;
        /// <summary>
        /// 銘柄データ日付
        /// </summary>
        public string currDataDate;
        /// <summary>
        /// 銘柄データ時刻
        /// </summary>
        public string currDataTime;
        /// <summary>
        /// 初期表示売買取引日付
        /// </summary>
        public string initDate;
        /// <summary>
        /// リアルフラグ
        /// </summary>
        private bool blnRealFlag;
        /// <summary>
        /// 要求準備完了フラグ
        /// </summary>
        private bool blnPrepare;
        /// <summary>
        /// 取得要求リスト
        /// </summary>
        private List<SYMBOLS> listRequest = new List<SYMBOLS>();
        /// <summary>
        /// 相場データリスト
        /// </summary>
        private List<QUOTE_DATA> listQuoteData = new List<QUOTE_DATA>();

        /// <summary>
        /// ドル円相場データ
        /// </summary>
        private QUOTE_DATA quoteUsdJpy;
        #endregion

        #region サヤブロック
        /// <summary>
        /// サヤ値表示指定数
        /// </summary>
        private const int SAYABLOCK_MAX_DLVM = 7;
        /// <summary>
        /// サヤ値
        /// </summary>
        long[] lngSayaValue = new long[SAYABLOCK_MAX_DLVM];

        #endregion
        public string quoteViewKey = "";

        private StringBuilder m_StrBldr = new StringBuilder();
        private string[,] m_copyStrs = new string[5, 10];

        /// <summary>
        /// Container for designer-created components; the labels, combo box and both
        /// DoubleBufferingPanel fields below are created by InitializeComponent, so it has to run
        /// first in the constructor before anything touches them.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Label lblTargetDate;
        private Label lblRefname;
        private ContextMenuStrip cmsQuote;
        private Label lblFunction;
        private ComboBox cmbDlvm;
        private EpForm.DoubleBufferingPanel pnlQuote;
        private EpForm.DoubleBufferingPanel pnlHeader;
        private Label lblCBFlg;

        /// <summary>
        /// 相場表コンストラクタ
        /// </summary>
        public QuoteOtherForm(Form pfrm, int dispType, string refcd, string dlvm = "", string tdate = "99999999")
        {
            // フォーム初期化
            InitializeComponent();

            // イベントハンドラ登録
            Program.mctrl.msgEventRealTickHandler += OnMsgEventRealTick;
            // Ticks arrive for every reference code, so OnMsgEventRealTick and OnMsgEventPastTick
            // compare each tick against mstRefcd themselves.
            Program.mctrl.msgEventPastTickHandler += OnMsgEventPastTick;
            Program.mctrl.setColorHandler += SetEventColor;
            Disposed += OnDisposed;

            // 表示形式
            this.dispType = dispType;

            // 参照コード情報取得
            mstRefcd = Program.masterStorage.GetRefMst(refcd);

            // 初期表示売買取引日付
            initDate = tdate;

            //バッファー作成
            lock (lockDraw)
            {
                // All three bitmaps match the client area at construction time. Bitmap throws
                // ArgumentException for a zero width or height; the catch logs it and leaves the
                // fields not yet assigned null, which is why OnPaint checks dbuff for null before
                // drawing.
                try
                {
                    dbUsdJpy = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
                    hbuff = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
                    dbuff = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
                    szBuffer = new Size(this.ClientRectangle.Width, this.ClientRectangle.Height);
                }
                catch (Exception e)
                {
                    Log4e.err(e.Message);
                    Log4e.err(e.Source);
                    Log4e.err(e.StackTrace);
                }
            }

            #region バランス設定
            // パネルスクロールバー表示
            pnlQuote.AutoScroll = true;
            #endregion

            // 親画面
            this.parentForm = (mdiParent)pfrm;

            #region ポップアップメニュー
            // Clearing first makes the item order exactly the layout the index-based replacements
            // expect; each "-" is turned into a ToolStripSeparator by the strip.
            this.cmsQuote.Items.Clear();
            this.cmsQuote.Items.AddRange(this.stripItem01);
            this.cmsQuote.Items.Add("-");
            this.cmsQuote.Items.AddRange(this.stripItem02);
            this.cmsQuote.Items.Add("-");
            this.cmsQuote.Items.AddRange(this.stripItem03);
            this.cmsQuote.Items.Add("-");
            this.cmsQuote.Items.AddRange(this.stripItem04);
            // Wires ContextMenu_Click to each leaf entry: separators are skipped by exact type
            // before the cast, items without drop-down entries get the handler themselves, and
            // items with drop-downs pass it to their children instead.
            foreach (ToolStripItem item in cmsQuote.Items)
            {
                if (typeof(ToolStripSeparator) == item.GetType())
                {
                    continue;
                }
                if (((ToolStripMenuItem)item).DropDownItems.Count == 0)
                {
                    ((ToolStripMenuItem)item).Click += new EventHandler(ContextMenu_Click);
                }
                else
                {
                    foreach (ToolStripMenuItem item2 in ((ToolStripMenuItem)item).DropDownItems)
                    {
                        item2.Click += new EventHandler(ContextMenu_Click);
                    }
                }
            }
            #endregion
            #region 銘柄変更メニュー
            // 共通メニューのため、再構 成する必要がある
            this.CreateBrandMenu();
            #endregion
            #region タイトル設定
            // Needs mstRefcd, which is loaded from the master data earlier in the constructor.
            this.SetTitleText();
            #endregion
            // parentForm was cast from pfrm above, throwing InvalidCastException if pfrm is not an
            // mdiParent, and CreateBrandMenu has already read its menu data before the form is
            // attached here as an MDI child.
            MdiParent = pfrm;


            // Stores the requested delivery month; callers that omit it leave an empty string.
            this.cmbSelDlvm = dlvm;

            // ResizeRedraw repaints the whole form on every resize; together with DoubleBuffer,
            // UserPaint and AllPaintingInWmPaint, painting happens in one buffered pass through
            // OnPaint instead of a separate background erase.
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            // コントロールのダブルバッファリングを設定
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            // WM_PAINTメッセージによる再描画を可能とし、画面ちらつき防止
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

            AdjustFont(true);
        }

        /// <summary>
        /// Builds the caption as the display-type label inside 相場表[...] - followed by the reference
        /// name; for example FOURPRI gives 相場表[４本値] - and then mstRefcd.refname. A dispType outside
        /// the five cases leaves title empty, so the caption is just the reference name.
        /// </summary>
        private void SetTitleText()
        {
            string title = "";
            string fixtitle = "相場表[{0}] - ";
            switch (dispType)
            {
                case (int)Commons.DispType.LMT:
                    title = string.Format(fixtitle, "限月別情報");
                    break;
                case (int)Commons.DispType.FOURPRI:
                    title = string.Format(fixtitle, "４本値");
                    break;
                case (int)Commons.DispType.SAYABLOCK:
                    title = string.Format(fixtitle, "サヤブロック");
                    break;

                case (int)Commons.DispType.VOLUME:
                    title = string.Format(fixtitle, "出来高");
                    break;

                case (int)Commons.DispType.OPENINT:
                    title = string.Format(fixtitle, "取組高");
                    break;
            }
            this.Text = title + mstRefcd.refname;
        }

        /// <summary>
        /// Returns a two-color pair from colorInfo: entries 2 and 3 when tbltyp is '1', entries 0
        /// and 1 otherwise. colorInfo must already be loaded by SetEventColor and hold at least
        /// four entries for the first branch, or the indexing throws.
        /// </summary>
        private UserRgb[] GetTargetColor()
        {
            UserRgb[] item = new UserRgb[2];
            if (mstRefcd.tbltyp == '1') // 先物
            {
                item[0] = this.colorInfo[2];
                item[1] = this.colorInfo[3];
            }
            else
            {
                item[0] = this.colorInfo[0];
                item[1] = this.colorInfo[1];
            }
            return item;
        }

        /// <summary>
        /// Replaces the 銘柄変更 placeholder at position 7 with a tree copied from the parent's menu
        /// dictionary. Entries are read in key order; collection starts after the level-1 item of
        /// type "T" whose name begins with 相場 and stops at the next level-1 item. tmps keeps the
        /// latest item per level: a level-2 entry goes under ins (tmps[0]) and is stored in
        /// tmps[1], a level-3 entry goes under tmps[1] and is stored in tmps[2], so levels 2 to 4
        /// fit the array of four.
        /// </summary>
        private void CreateBrandMenu()
        {
            this.cmsQuote.Items.Remove(cmsQuote.Items[7]);
            ToolStripMenuItem ins = new ToolStripMenuItem("銘柄変更", null);
            ToolStripMenuItem[] tmps = { ins, null, null, null };
            bool flgStart = false;
            foreach (var item in this.parentForm.menuCtrl.dicMenuItem.OrderBy(x => x.Key))
            {
                MenuCtrl.MenuItem info = item.Value;
                if (flgStart)
                {
                    if (info.menulevel == 1)
                    { // メニューレベルが1の場合は次のメニュー区分が来たので終了
                        break;
                    }
                    else
                    {
                        ToolStripMenuItem data = new ToolStripMenuItem();
                        data.Text = info.mlname;
                        // Only entries of type "Q" become clickable, named by menuseq; other
                        // entries stay as plain parents for deeper levels.
                        if (info.menutyp == "Q")
                        { // メニュー区分が参照の場合
                            data.Name = info.menuseq.ToString();
                            data.Click += new EventHandler(ContextMenu_Click);
                        }
                        // 配下に追加
                        tmps[info.menulevel - 2].DropDownItems.Add(data);
                        tmps[info.menulevel - 1] = data;
                    }
                }
                else
                {
                    // メニュー 一次レベルが「相場」を見つけた場合にフラグを立てる
                    if (info.menulevel == 1 && info.menutyp == "T"
                        && "相場" == info.mlname.Substring(0, 2))
                    {
                        flgStart = true;
                    }
                }
            }
            // Reinserting at 7 keeps positions 8 onward where they were.
            this.cmsQuote.Items.Insert(7, ins);
        }

        /// <summary>
        /// Rebuilds three placeholders from lstDlvm, each by removing the entry at a fixed index (5
        /// chart, 6 view chart, 10 per-month info) and inserting the new one at the same index, so
        /// each step leaves the others' indices intact. For reftyp '1' or '2' without tcmspot each
        /// becomes a submenu with one entry per listed month, named prefix plus month code; with
        /// tcmspot the entry itself is clickable and named after lstDlvm[0], so the list must not
        /// be empty; otherwise it is clickable with the fixed suffix 000000.
        /// </summary>
        private void CreateDlvmMenu()
        {
            // チャートのサブメニュー作成
            this.cmsQuote.Items.Remove(this.cmsQuote.Items[5]);
            ToolStripMenuItem dchart = new ToolStripMenuItem("チャート", null, new ToolStripItem[0]);
            // Unlike the other two, the chart submenu starts with an entry whose text is
            // Commons.DLVM_TUNAGI_DISP and whose name is chart_ plus Commons.DLVM_TUNAGI, ahead of
            // the per-month entries.
            if ((mstRefcd.reftyp == '1' || mstRefcd.reftyp == '2') && mstRefcd.tcmspot == false)
            { // 先物 ＋ オプション で TCMスポット以外
                ToolStripMenuItem schart = new ToolStripMenuItem();
                schart.Text = Commons.DLVM_TUNAGI_DISP;
                schart.Name = "chart_" + Commons.DLVM_TUNAGI;
                schart.Click += new EventHandler(ContextMenu_Click);
                dchart.DropDownItems.Add(schart);
                foreach (string item in this.lstDlvm)
                {
                    schart = new ToolStripMenuItem();
                    if (mstRefcd.tcmspot)
                    {
                        schart.Text = "チャート";
                    }
                    else
                    {
                        schart.Text = Commons.DlvmFormatYYMM("{0}/{1}", item);
                    }
                    schart.Name = string.Format("chart_{0}", item);
                    schart.Click += new EventHandler(ContextMenu_Click);
                    dchart.DropDownItems.Add(schart);
                }
            }
            else if (mstRefcd.tcmspot)
            {
                dchart.Name = string.Format("chart_{0}", lstDlvm[0]);
                dchart.Click += new EventHandler(ContextMenu_Click);
            }
            else
            {
                dchart.Name = string.Format("chart_000000");
                dchart.Click += new EventHandler(ContextMenu_Click);
            }
            this.cmsQuote.Items.Insert(5, dchart);
            // ビューチャートのサブメニュー作成
            this.cmsQuote.Items.Remove(this.cmsQuote.Items[6]);
            ToolStripMenuItem vchart = new ToolStripMenuItem("ビューチャート", null, new ToolStripItem[0]);
            if ((mstRefcd.reftyp == '1' || mstRefcd.reftyp == '2') && mstRefcd.tcmspot == false)
            { // 先物 or オプション で TCMスポット以外
                foreach (string item in this.lstDlvm)
                {
                    ToolStripMenuItem schart = new ToolStripMenuItem();
                    schart.Text = Commons.DlvmFormatYYMM("{0}/{1}", item);
                    schart.Name = string.Format("view_chart_{0}", item);
                    schart.Click += new EventHandler(ContextMenu_Click);
                    vchart.DropDownItems.Add(schart);
                }
            }
            else if (mstRefcd.tcmspot)
            {
                vchart.Name = string.Format("view_chart_{0}", lstDlvm[0]);
                vchart.Click += new EventHandler(ContextMenu_Click);
            }
            else
            {
                vchart.Name = string.Format("view_chart_000000");
                vchart.Click += new EventHandler(ContextMenu_Click);
            }
            this.cmsQuote.Items.Insert(6, vchart);
            // 限月別情報
            this.cmsQuote.Items.Remove(this.cmsQuote.Items[10]);
            ToolStripMenuItem dinfo = new ToolStripMenuItem("限月別情報", null, new ToolStripItem[0]);
            if ((mstRefcd.reftyp == '1' || mstRefcd.reftyp == '2') && mstRefcd.tcmspot == false)
            { // 先物 or オプション で TCMスポット以外
                foreach (string item in this.lstDlvm)
                {
                    ToolStripMenuItem sinfo = new ToolStripMenuItem();
                    sinfo.Text = Commons.DlvmFormatYYMM("{0}/{1}", item);
                    sinfo.Name = string.Format("dlvm_{0}", item);
                    sinfo.Click += new EventHandler(ContextMenu_Click);
                    dinfo.DropDownItems.Add(sinfo);
                }
            }
            else if (mstRefcd.tcmspot)
            {
                dinfo.Name = string.Format("dlvm_{0}", lstDlvm[0]);
                dinfo.Click += new EventHandler(ContextMenu_Click);
            }
            else
            {
                dinfo.Name = string.Format("dlvm_000000");
                dinfo.Click += new EventHandler(ContextMenu_Click);
            }
            this.cmsQuote.Items.Insert(10, dinfo);
        }

        /// <summary>
        /// Handles each real tick raised by Program.mctrl. A tick for the server's USD/JPY code is
        /// always passed to updateUsdJpy, even outside real mode, and then returns unless this form
        /// itself shows USD/JPY, in which case it falls through to the checks below. Any other tick
        /// reaches updateQuoteData only when blnRealFlag is set and its refcd matches mstRefcd.
        /// Exceptions are written to the console and shown through Program.ShowError instead of
        /// reaching the sender.
        /// </summary>
        public override void OnMsgEventRealTick(object sender, MainCtrl.MsgEventRealTickArgs e)
        {
            try
            {
                // ティックデータ取得
                QUOTE_DATA tick = e.RealTick;

                // ドル円のみ更新
                if (tick.refcd == Program.masterStorage.serverInfo.USDJPY)
                {
                    updateUsdJpy(tick, true);
                    if (tick.refcd != mstRefcd.refcd)
                        return;
                }

                if (blnRealFlag == false)
                {
                    return;
                }

                if (mstRefcd.refcd != tick.refcd)
                {
                    return;
                }
                updateQuoteData(tick);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
                Program.ShowError(ex, "リアルデータ処理");
            }
        }

        /// <summary>
        /// Past ticks are used only while real mode is off, only for this form's reference code,
        /// and only when tick.tdate equals currTradeDate, so ticks for other days are dropped. The
        /// dollar-yen area is not updated from this path.
        /// </summary>
        public override void OnMsgEventPastTick(object sender, MainCtrl.MsgEventPastTickArgs e)
        {
            try
            {
                // ティックデータ取得
                QUOTE_DATA tick = e.PastTick;

                // リアル表示中の場合、更新しない
                if (blnRealFlag)
                {
                    return;
                }

                // 参照の異なる場合、更新しない
                if (mstRefcd.refcd != tick.refcd)
                {
                    return;
                }

                if (currTradeDate == tick.tdate)
                {
                    // 表示している日付のみ更新
                    updateQuoteData(tick);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
                Program.ShowError(ex, "過去データ処理");
            }
        }

        /// <summary>
        /// Reloads the user's color set for screen type "Q" and reapplies it: the form background
        /// and the three labels first, then every dollar-yen cell, then every quote cell by its
        /// item code, finishing with a direct call to the resize handler with null arguments.
        /// </summary>
        public override void SetEventColor(object sender, MainCtrl.SetColorArgs e)
        {
            this.colorInfo = Program.masterStorage.GetUserRgbTrgData(Program.masterStorage.mstUsrId.colorid, "Q");
            this.BackColor = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "BACKGROUND");
            this.lblRefname.ForeColor = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "BRAND");
            this.lblFunction.ForeColor = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "BRAND");
            this.lblCBFlg.ForeColor = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "BRAND");
            #region ドル円更新
            // Dollar-yen cells share the base background and reverse colors and take FOREX for
            // their normal text.
            for (int iX = 0; iX < lstUsdJpyDrawInfo.Count(); iX++)
            {
                lstUsdJpyDrawInfo[iX].nrmColBack = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "BACKGROUND");
                lstUsdJpyDrawInfo[iX].revColFore = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.REV, "REV_VONL_TX");
                lstUsdJpyDrawInfo[iX].revColBack = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.REV, "REV_VONL_BG");
                lstUsdJpyDrawInfo[iX].nrmColFore = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "FOREX");
            }
            #endregion
            #region 相場表更新
            for (int iX = 0; iX < lstDrawInfo.Count(); iX++)
            {
                // Each quote cell first gets the base background and generic reverse colors; the
                // switch then overrides the reverse pair for some groups and sets the normal text
                // color per group. Item codes missing from every case keep their previous
                // nrmColFore.
                this.lstDrawInfo[iX].nrmColBack = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "BACKGROUND");
                this.lstDrawInfo[iX].revColFore = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.REV, "REV_VONL_TX");
                this.lstDrawInfo[iX].revColBack = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.REV, "REV_VONL_BG");
                switch (this.lstDrawInfo[iX].item)
                {
                    case 1:
                    case 2:
                        // Reverse colors come from GetUpDownColor using the cell's pm, with true
                        // producing the value stored as foreground and false the one stored as
                        // background.
                        this.lstDrawInfo[iX].revColFore = Color.FromArgb(Commons.GetUpDownColor(this.colorInfo, this.mstRefcd.refcd, "Q", true, 0, this.lstDrawInfo[iX].pm));
                        this.lstDrawInfo[iX].revColBack = Color.FromArgb(Commons.GetUpDownColor(this.colorInfo, this.mstRefcd.refcd, "Q", false, 0, this.lstDrawInfo[iX].pm));
                        this.lstDrawInfo[iX].nrmColFore = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "ASKBID");
                        break;
                    case 3:
                    case 4:
                    case 5:
                        this.lstDrawInfo[iX].nrmColFore = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "OHL");
                        break;
                    case 6:
                        this.lstDrawInfo[iX].revColFore = Color.FromArgb(Commons.GetUpDownColor(this.colorInfo, this.mstRefcd.refcd, "Q", true, 0, this.lstDrawInfo[iX].pm));
                        this.lstDrawInfo[iX].revColBack = Color.FromArgb(Commons.GetUpDownColor(this.colorInfo, this.mstRefcd.refcd, "Q", false, 0, this.lstDrawInfo[iX].pm));
                        this.lstDrawInfo[iX].nrmColFore = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "LATEST");
                        break;
                    case 7:
                    case 10:
                    case 11:
                    case 18:
                    case 19:
                    case 28:
                        this.lstDrawInfo[iX].revColFore = Color.FromArgb(Commons.GetUpDownColor(this.colorInfo, this.mstRefcd.refcd, "Q", true, 0, this.lstDrawInfo[iX].pm));
                        this.lstDrawInfo[iX].revColBack = Color.FromArgb(Commons.GetUpDownColor(this.colorInfo, this.mstRefcd.refcd, "Q", false, 0, this.lstDrawInfo[iX].pm));
                        // Normal text color here is derived from the cell's own chg through
                        // CreateChgColor, so it reflects chg as it stands when this handler runs.
                        this.lstDrawInfo[iX].nrmColFore = Commons.CreateChgColor(colorInfo, "Q", mstRefcd.refcd, lstDrawInfo[iX].chg, lstDrawInfo[iX].chg, 0, 0, true, true);
                        break;
                    case 8:
                    case 9:
                    case 12:
                    case 14:
                    case 16:
                    case 17:
                    case 20:
                    case 22:
                    case 24:
                    case 26:
                        this.lstDrawInfo[iX].nrmColFore = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "VOL");
                        break;
                    case 13:
                    case 15:
                    case 21:
                    case 23:
                    case 25:
                    case 27:
                        this.lstDrawInfo[iX].nrmColFore = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", CA.BASE, "DATETIME");
                        break;
                }
            }
            #endregion
            QuoteOtherForm_Resize(null, null);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initial()
        {
            // Runs under the global Program.lockProc: loads data for initDate, the trade date
            // given to the constructor, then calls the resize handler and lets the parent adjust
            // its scrollbars. Any exception is logged and swallowed, leaving the form open.
            lock (Program.lockProc)
            {
                try
                {
                    setInitial(mstRefcd.refcd, initDate, false);

                    QuoteOtherForm_Resize(null, null);

                    // コントロールのサイズ調整
                    parentForm.AdjustScrollbarSize(this);
                }
                catch (Exception e)
                {
                    Log4e.err(e.Message);
                    Log4e.err(e.Source);
                    Log4e.err(e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Paints only the dollar-yen bitmap at the form's origin; body and header bitmaps are
        /// drawn by the panel Paint handlers. The dbuff null check skips drawing when constructor
        /// allocation failed, and lockDraw is the same lock held while the buffers were created.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
 
            //バックバッファーがnullでなければ転送
            if (dbuff != null)
            {
                lock (lockDraw)
                {
                    try
                    {
                        e.Graphics.DrawImage(dbUsdJpy, 0, 0);
                    }
                    catch (Exception ex)
                    {
                        Log4e.err(ex.Message);
                        Log4e.err(ex.Source);
                        Log4e.err(ex.StackTrace);
                    }
                }
            }
        }
 
        /// <summary>
        /// Draws the header bitmap offset by the body panel's horizontal scroll only.
        /// AutoScrollPosition is zero or negative, so after scrolling 120 pixels right X is -120
        /// and the header shifts left with the columns while staying fixed vertically.
        /// </summary>
        private void pnlHeader_Paint(object sender, PaintEventArgs e)
        {
            lock (lockDraw)
            {
                try
                {
                    //バックバッファーからヘッダーを描く
                    e.Graphics.DrawImage(hbuff, this.pnlQuote.AutoScrollPosition.X, 0);
                }
                catch (Exception ex)
                {
                    Log4e.err(ex.Message);
                    Log4e.err(ex.Source);
                    Log4e.err(ex.StackTrace);
                }
            }
        }
 
        /// <summary>
        /// Invalidates the header on each body repaint so the header follows horizontal scrolling,
        /// then draws the body bitmap offset by both scroll coordinates.
        /// </summary>
        private void pnlQuote_Paint(object sender, PaintEventArgs e)
        {
            //Bodyが描けたらHeaderをinvalidateする
            pnlHeader.Invalidate();
 
            lock (lockDraw)
            {
                try
                {
                    //バックバッファーからボディを描く
                    e.Graphics.DrawImage(dbuff, this.pnlQuote.AutoScrollPosition.X, this.pnlQuote.AutoScrollPosition.Y);
                }
                catch (Exception ex)
                {
                    Log4e.err(ex.Message);
                    Log4e.err(ex.Source);
                    Log4e.err(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Lets the user pick another trade date in a modal DateTimeSelectForm seeded with the
        /// current date and the reference code's trade date from master data.
        /// </summary>
        private void lblTargetDate_Click(object sender, EventArgs e)
        {
            // 祝祭日カレンダーを利用した編集
            DateTimeSelectForm frm = new DateTimeSelectForm();
            frm.SetInitialDate(this.currTradeDate, Program.masterStorage.GetTradeDate(mstRefcd.refcd));
            if (DialogResult.OK == frm.ShowDialog(parentForm))
            {
                DateTime tgtdate = frm.dtSelectDate;
                // The chosen date is formatted as an eight-digit year-month-day string and checked
                // against the calendar of calrefcd; a closed day shows a message and nothing is
                // reloaded.
                if (false == Program.masterStorage.IsOpenDate(mstRefcd.calrefcd
                    , string.Format("{0:D4}{1:D2}{2:D2}", tgtdate.Year, tgtdate.Month, tgtdate.Day)))
                {
                    MessageBox.Show(this, "指定された日付は休日です。", "日付指定"
                        , MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                // Reloads only when the date differs from currTradeDate, comparing in the same
                // yyyyMMdd form, so picking the shown day again does nothing.
                if (this.currTradeDate != tgtdate.ToString("yyyyMMdd"))
                {
                    
                    setInitial(mstRefcd.refcd, tgtdate.ToString("yyyyMMdd"), false);
                    
                }
            }
        }

        // 独自の調整に移行
        private void QuoteOtherForm_ResizeBegin(object sender, EventArgs e)
        {
            // Resizing and moving are handed to the shared helpers ResizeStart, ResizeFinish and
            // Moving, starting with the current bounds and parent form.
            ResizeStart(this.Bounds, parentForm);
        }

        private void QuoteOtherForm_ResizeEnd(object sender, EventArgs e)
        {
            ResizeFinish();
        }

        private void QuoteOtherForm_Move(object sender, EventArgs e)
        {
            Moving();
        }

        private void QuoteOtherForm_Shown(object sender, EventArgs e)
        {
            // SizeChanged is subscribed only once the form is first shown, so size changes during
            // construction and initial layout never reach ChildSizeChanged.
            SizeChanged += this.QuoteOtherForm_SizeChanged;
        }

        private void QuoteOtherForm_SizeChanged(object sender, EventArgs e)
        {
            ChildSizeChanged(sender, e);
        }
    }
}
