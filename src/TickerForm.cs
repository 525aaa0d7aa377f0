/*
 * Runs a bottom-of-screen ticker window with three fixed header price labels and two scrolling
 * panels, one for chosen brands' quotes and one for news headlines. On Load it sizes itself from
 * the monitor, fills the shared TickerConfig (Tc) with master data and saved settings, then sends
 * snapshot and real-time requests. MainCtrl events are marshalled onto the UI thread, where they
 * update BrandItem prices or add and remove NewsItem entries. Timer ticks shift the labels and
 * PutItems refills the panels from each Ticker's items. Any caught exception stops the timers,
 * unsubscribes, logs, shows a message and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;

namespace zenlezo
{
    public partial class TickerForm : zenlezo.EpForm
    {
        /// <summary>
        /// Shared state for the whole form. Both Ticker instances, the settings dialog and every
        /// item's SetColor read it, and it holds the master lists, the chosen brands, the header
        /// items, the news type and the colors.
        /// </summary>
        private TickerConfig Tc = new TickerConfig();

        /// <summary>
        /// A value of (-1,-1) here and in selfSize means no placement was given. InitForm takes the
        /// default docked layout only when all four components are -1.
        /// </summary>
        private Point selfLocation = new Point(-1,-1);
        private Size selfSize = new Size(-1, -1);

        /// <summary>
        /// Gap in pixels kept between neighbouring labels, both in the header row and in the
        /// scrolling panels.
        /// </summary>
        private const int SPACE_AMONG_ITEMS = 20;
        /// <summary>
        /// Window height at 96 DPI. InitForm scales it by the monitor's vertical DPI.
        /// </summary>
        private const int MAX_HEIGHT = 90;
        private const int DEFAULT_DPI = 96;
        /// <summary>
        /// Right edge used by PutItems for both panels. It is set once from pnlBrand.Width at the
        /// end of InitForm.
        /// </summary>
        private int MaxWidth = 0;

        /// <summary>
        /// Each Ticker is bound to its panel. The form reads its Direction, Interval1/Interval2,
        /// ButtonText and next item to show.
        /// </summary>
        private Ticker BrandTicker;
        private Ticker NewsTicker;

        /// <summary>
        /// Point of the last left-button press, relative to whichever control received it.
        /// MouseMove moves the form by the offset from this point.
        /// </summary>
        private Point MousePoint;

        /// <summary>
        /// Default constructor, so InitForm docks the window to the bottom of the owner's screen.
        /// </summary>
        public TickerForm()
        {
            InitializeComponent();

            // The Tickers take the designer panels, so they must be created after
            // InitializeComponent. NewsTicker.MaxCount is also the headline count that
            // UpdateNewsSetting requests.
            this.BrandTicker = new Ticker(Tc, this.pnlBrand);
            this.NewsTicker = new Ticker(Tc, this.pnlNews);
            this.NewsTicker.MaxCount = 5;

            // Subscribes to the MainCtrl data and color events. FormClosing and ErrorHandler undo
            // this with SetEventHandler(false).
            SetEventHandler(true);
        }
        /// <summary>
        /// Constructor that takes an explicit location and size. InitForm applies these in place of
        /// the docked default.
        /// </summary>
        public TickerForm(Point location, Size size)
        {
            InitializeComponent();

            this.selfLocation = location;
            this.selfSize = size;

            this.BrandTicker = new Ticker(Tc, this.pnlBrand);
            this.NewsTicker = new Ticker(Tc, this.pnlNews);
            this.NewsTicker.MaxCount = 5;

            SetEventHandler(true);
        }

        /// <summary>
        /// The order matters here. InitForm sets MaxWidth before any label is placed, and the
        /// timers run early, but PutItems returns at once while a Ticker has no items. GetBrandMst
        /// must come before RestoreConfig, which looks brands up in BrandMst and DlvmMst.
        /// GetHeaderItem must come before StartAcquiringData, which requests the header brands. Any
        /// exception closes the form through ErrorHandler.
        /// </summary>
        private void TickerForm_Load(object sender, EventArgs e)
        {
            try
            {
                InitForm();

                btnBrand.Text = this.BrandTicker.ButtonText;
                btnNews.Text = this.NewsTicker.ButtonText;

                // Clears the designer's sample text. The labels are filled when header snapshots
                // and ticks arrive.
                this.lblPrice1.Text = "";
                this.lblPrice2.Text = "";
                this.lblPrice3.Text = "";

                // Replaces the designer's 60 ms interval with the values the Ticker gives for its
                // current behaviour.
                this.tmrBrand1.Interval = this.BrandTicker.Interval1;
                this.tmrBrand2.Interval = this.BrandTicker.Interval2;
                this.tmrBrand1.Enabled = true;
                this.tmrBrand2.Enabled = true;

                this.tmrNews1.Interval = this.NewsTicker.Interval1;
                this.tmrNews2.Interval = this.NewsTicker.Interval2;
                this.tmrNews1.Enabled = true;
                this.tmrNews2.Enabled = true;

                // Loads the color fields of Tc that each item's SetColor(Tc) reads later in
                // UpdateBrandItem.
                SetColor();

                // マスタから銘柄情報取得
                GetBrandMst();
                // 指標情報取得
                GetHeaderItem();
                // 設定情報の取得
                RestoreConfig();
                // リクエスト
                StartAcquiringData();
            }
            catch (Exception ex)
            {
                // エラーハンドラ
                ErrorHandler(ex, "初期化処理");
            }
        }

        /// <summary>
        /// Unsubscribes first so that no more MainCtrl callbacks are posted to a closing form, then
        /// pumps pending window messages.
        /// </summary>
        private void TickerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            SetEventHandler(false);
            Application.DoEvents();
        }

        /// <summary>
        /// Shared by the form, all three panels, the header labels and every label made by
        /// AddLabel, so a drag can start anywhere on the ticker.
        /// </summary>
        private void TickerForm_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                {
                    this.MousePoint = new Point(e.X, e.Y);
                }
            }
            catch (Exception ex)
            {
                // エラーハンドラ
                ErrorHandler(ex, "マウス処理");
            }
        }

        /// <summary>
        /// While the left button is held, all four timers stop so labels don't scroll during the
        /// drag. The form moves by the change from MousePoint: a press at (10,5) followed by a move
        /// to (25,5) adds 15 to Left.
        /// </summary>
        private void TickerForm_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                {
                    this.tmrBrand1.Enabled = false;
                    this.tmrBrand2.Enabled = false;
                    this.tmrNews1.Enabled = false;
                    this.tmrNews2.Enabled = false;
                    this.Left += e.X - this.MousePoint.X;
                    this.Top += e.Y - this.MousePoint.Y;
                }
            }
            catch (Exception ex)
            {
                // エラーハンドラ
                ErrorHandler(ex, "マウス処理");
            }
        }

        /// <summary>
        /// Restarts scrolling only for a ticker whose Direction is not DIRECTION_STOP. A stopped
        /// ticker keeps its timers off after the drag.
        /// </summary>
        private void TickerForm_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                {
                    if (this.BrandTicker.Direction != Ticker.DIRECTION_STOP)
                    {
                        this.tmrBrand1.Enabled = true;
                        this.tmrBrand2.Enabled = true;
                    }
                    if (this.NewsTicker.Direction != Ticker.DIRECTION_STOP)
                    {
                        this.tmrNews1.Enabled = true;
                        this.tmrNews2.Enabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // エラーハンドラ
                ErrorHandler(ex, "マウス処理");
            }
        }

        /// <summary>
        /// Each click calls NextBehavior on BrandTicker, then reads the intervals and button text
        /// again because they follow the new behaviour. The timers are switched on or off from the
        /// new Direction.
        /// </summary>
        private void btnBrand_Click(object sender, EventArgs e)
        {
            try
            {
                // 銘柄ティッカー制御
                BrandTicker.NextBehavior();
                // スクロール間隔を再設定
                this.tmrBrand1.Interval = this.BrandTicker.Interval1;
                this.tmrBrand2.Interval = this.BrandTicker.Interval2;
                // ボタンラベルを更新
                this.btnBrand.Text = this.BrandTicker.ButtonText;

                // スクロールタイマー制御
                if (BrandTicker.Direction != Ticker.DIRECTION_STOP)
                {
                    this.tmrBrand1.Enabled = true;
                    this.tmrBrand2.Enabled = true;
                }
                else
                {
                    this.tmrBrand1.Enabled = false;
                    this.tmrBrand2.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                // エラーハンドラ
                ErrorHandler(ex, "スクロール処理");
            }
        }

        /// <summary>
        /// The same control sequence as btnBrand_Click, applied to the news ticker and its two
        /// timers.
        /// </summary>
        private void btnNews_Click(object sender, EventArgs e)
        {
            try
            {
                // ニューティッカー制御
                NewsTicker.NextBehavior();
                // スクロール間隔を再設定
                this.tmrNews1.Interval = this.NewsTicker.Interval1;
                this.tmrNews2.Interval = this.NewsTicker.Interval2;
                // ボタンラベルを更新
                this.btnNews.Text = this.NewsTicker.ButtonText;

                // スクロールタイマー制御
                if (NewsTicker.Direction != Ticker.DIRECTION_STOP)
                {
                    this.tmrNews1.Enabled = true;
                    this.tmrNews2.Enabled = true;
                }
                else
                {
                    this.tmrNews1.Enabled = false;
                    this.tmrNews2.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                // エラーハンドラ
                ErrorHandler(ex, "スクロール処理");
            }
        }

        /// <summary>
        /// Both brand timers share this handler, so each firing of either one moves every label by
        /// one Direction step, and the scroll speed combines both intervals. Every control in
        /// pnlBrand is cast to Label here. PutItems is then called with fillPanel true, so an empty
        /// panel is filled starting at its near edge.
        /// </summary>
        private void tmrBrand_Tick(object sender, EventArgs e)
        {
            try
            {
                foreach (Label label in pnlBrand.Controls)
                {
                    label.Left += BrandTicker.Direction;
                }

                PutItems(BrandTicker, pnlBrand, true);

            }
            catch (Exception ex)
            {
                // エラーハンドラ
                ErrorHandler(ex, "タイマー処理");
            }
        }

        /// <summary>
        /// Moves the news labels in the same way. fillPanel is false, so when the panel is empty
        /// the first headline starts at the far edge and scrolls in.
        /// </summary>
        private void tmrNews_Tick(object sender, EventArgs e)
        {
            try
            {
                foreach (Label label in pnlNews.Controls)
                {
                    label.Left += NewsTicker.Direction;
                }

                PutItems(NewsTicker, pnlNews, false);

            }
            catch (Exception ex)
            {
                // エラーハンドラ
                ErrorHandler(ex, "タイマー処理");
            }
        }

        /// <summary>
        /// New TickerBrand objects are built from the current brands before the dialog, which
        /// receives Tc, runs. UpdateBrandSetting can then unsubscribe the previous set. On any
        /// result other than OK, nothing is stored or requested again. After OK the settings are
        /// saved first, then brand subscriptions and headlines are rebuilt.
        /// </summary>
        private void settingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var prevBrands = new List<TickerBrand>(Tc.BrandItemList.Select(r => new TickerBrand(r.Brand)));
                var prevNewsType = Tc.NewsType;
                using (var fm = new TickerSettingForm(Tc))
                {
                    if (fm.ShowDialog() != DialogResult.OK) { return; }
                }
                StoreConfig();
                UpdateBrandSetting(prevBrands);
                UpdateNewsSetting(prevNewsType);
            }
            catch (Exception ex)
            {
                // エラーハンドラ
                ErrorHandler(ex, "設定処理");
            }
        }

        /// <summary>
        /// CloseForm removes real-time subscriptions before closing. A failure goes through
        /// ErrorHandler, which also closes the form.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                CloseForm();
            }
            catch (Exception ex)
            {
                // エラーハンドラ
                ErrorHandler(ex, "終了処理");
            }
        }

        /// <summary>
        /// Posts GetRealTick to the UI thread without waiting, so the event source is not blocked
        /// by label updates.
        /// </summary>
        public override void OnMsgEventRealTick(object sender, MainCtrl.MsgEventRealTickArgs e)
        {
            try
            {
                var realtick = e.RealTick;
                this.BeginInvoke(new GetRealTickDelegate(GetRealTick), new object[] { realtick });
            }
            catch (Exception ex)
            {
                // エラーハンドラ
                ErrorHandler(ex, "データ受信処理");
            }
        }

        /// <summary>
        /// Only the first element of e.Snapshot is forwarded. An empty Snapshot would throw here
        /// and close the ticker through ErrorHandler.
        /// </summary>
        public override void OnMsgEventSnapshot(object sender, MainCtrl.MsgEventSnapshotArgs e)
        {
            try
            {
                var snap = e.Snapshot[0];
                this.BeginInvoke(new GetSnapshotDelegate(GetSnapshot), new object[] { snap });
            }
            catch (Exception ex)
            {
                // エラーハンドラ
                ErrorHandler(ex, "データ受信処理");
            }
        }

        /// <summary>
        /// Posts GetHeadline with the received headline to the UI thread without waiting.
        /// </summary>
        public override void OnMsgEventLthd(object sender, MainCtrl.MsgEventLthdArgs e)
        {
            try
            {
                var headline = e.Headline;
                this.BeginInvoke(new GetHeadlineDelegate(GetHeadline), new object[] { headline });
            }
            catch (Exception ex)
            {
                // エラーハンドラ
                ErrorHandler(ex, "データ受信処理");
            }
        }

        /// <summary>
        /// Uses Invoke instead of BeginInvoke, so the raiser of the color event waits until
        /// SetColor has finished on the UI thread.
        /// </summary>
        public override void SetEventColor(object sender, MainCtrl.SetColorArgs e)
        {
            try
            {
                this.Invoke(new SetColorDelegate(SetColor));
            }
            catch (Exception ex)
            {
                // エラーハンドラ
                ErrorHandler(ex, "カラー処理");
            }
        }

        /// <summary>
        /// Per-monitor DPI query from Shcore.dll. InitForm catches DllNotFoundException and keeps
        /// 96 DPI when the library is absent.
        /// </summary>
        [DllImport("Shcore.dll")]
        private static extern void
          GetDpiForMonitor([In] IntPtr hmonitor,
                           [In] Monitor_DPI_Type dpiType,
                           out uint dpiX,
                           out uint dpiY);

        /// <summary>
        /// Returns the monitor handle for a window. dwFlags chooses the fallback when the window is
        /// on no monitor.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern IntPtr
          MonitorFromWindow([In] IntPtr hwnd, [In] int dwFlags);

        // モニターの種類(Shcore.dllで定義)
        private enum Monitor_DPI_Type : int
        {
            /// <summary>
            /// InitForm asks for the effective DPI, the value the display's scaling setting
            /// applies.
            /// </summary>
            MDT_Effective_DPI = 0,
            MDT_Angular_DPI = 1,
            MDT_Raw_DPI = 2,
            MDT_Default = MDT_Effective_DPI
        }

        // モニターフラグ(winuser.hで定義)
        private const int MONITORINFOF_PRIMARY = 1;
        /// <summary>
        /// Passed to MonitorFromWindow so that a monitor handle is always returned, the nearest one
        /// to the window.
        /// </summary>
        private const int MONITOR_DEFAULTTONEAREST = 0x00000002;
        private const int MONITOR_DEFAULTTONULL = 0x00000000;
        private const int MONITOR_DEFAULTTOPRIMARY = 0x00000001;

        /// <summary>
        /// Sizes and places the window and sets MaxWidth. It must run before any label is placed.
        /// </summary>
        private void InitForm()
        {
            // Size limits come from the Owner's screen working area, which excludes the taskbar.
            // The DPI below comes from the monitor of this window's own handle.
            Screen screen = Screen.FromControl(Owner);

            // ワークエリア(タスクバーを除いた領域)
            int height = screen.WorkingArea.Height;
            int width = screen.WorkingArea.Width;

            // ウィンドウハンドルからモニターハンドル取得
            var hMonitor = MonitorFromWindow(this.Handle, MONITOR_DEFAULTTONEAREST);

            // 一応デフォルト値で初期化(他のOS対応用)
            uint dpiX = DEFAULT_DPI, dpiY = DEFAULT_DPI;
            // dpiX and dpiY stay at 96 when Shcore.dll is missing. Any other exception reaches
            // Load's catch.
            try
            {
                GetDpiForMonitor(hMonitor, Monitor_DPI_Type.MDT_Effective_DPI, out dpiX, out dpiY);
            }
            catch (DllNotFoundException)
            {
                // Windows 8.1以降のみサポート
            }

            // Default layout is full working-area width plus WDIFF.X on each side. Height is
            // MAX_HEIGHT scaled by dpiY/96: at 120 DPI that is 90*120/96 = 112.5, truncated to
            // 112. The form is placed so its bottom meets the bottom of the working area, shifted
            // by WDIFF, and MaximumSize then stops it from growing.
            if (selfLocation.X == -1 && selfLocation.Y == -1
                && selfSize.Width == -1 && selfSize.Height == -1)
            {
                this.Width = width + Commons.WDIFF.X * 2;
                this.Height = (int)((float)MAX_HEIGHT * dpiY / DEFAULT_DPI);

                this.SetDesktopLocation(screen.Bounds.Left - Commons.WDIFF.X, screen.WorkingArea.Top + height - this.Height + Commons.WDIFF.Y);

                this.MaximumSize = new Size(this.Width, this.Height);
            }
            else
            {
                // With an explicit size and location, the same default dimensions are used only as
                // MaximumSize.
                this.Width = selfSize.Width;
                this.Height = selfSize.Height;

                this.SetDesktopLocation(selfLocation.X, selfLocation.Y);
                this.MaximumSize = new Size(width + Commons.WDIFF.X * 2, (int)((float)MAX_HEIGHT * dpiY / DEFAULT_DPI));
            }


            // pnlBrand is anchored left and right, so after resizing it keeps its designer margins
            // and its width follows the form. This value becomes the limit for both panels.
            this.MaxWidth = this.pnlBrand.Width;
        }

        /// <summary>
        /// Rebuilds the three master lists in Tc. Ticker brands come from the "CX" list when IsCx
        /// is set and from the "FX" list when IsFx or IsSx is set. They are joined on refcd with
        /// reference master rows whose reftyp is not '0', and a brand with no matching row is
        /// dropped. Categories are grouped by gccd, and the group's Name is the largest gcname by
        /// string order.
        /// </summary>
        private void GetBrandMst()
        {
            this.Tc.CategoryMst.Clear();
            this.Tc.BrandMst.Clear();
            this.Tc.DlvmMst.Clear();

            var brands = new List<MasterStorage.TickerBrand>();
            if (Tc.IsCx)
            {
                brands.AddRange(Program.masterStorage.dicTickerBrand["CX"]);
            }
            if (Tc.IsFx || Tc.IsSx)
            {
                brands.AddRange(Program.masterStorage.dicTickerBrand["FX"]);
            }
            var brandMst = Program.masterStorage.GetRefMst().Where(r => r.reftyp != '0');

            // カテゴリ情報
            this.Tc.CategoryMst = brands.GroupBy(r => r.gccd)
                .Select(r => new TickerMstBase() { Code = r.Max(s => s.gccd), Name = r.Max(s => s.gcname) }).ToList();

            // ブランド情報
            this.Tc.BrandMst = brands.SelectMany(t => brandMst, (t, u) => new { t, u })
                .Where(_ => _.t.refcd == _.u.refcd)
                .Select(_ => new TickerBrandMst()
                {
                    CategoryCode = _.t.gccd,
                    RefCode = _.t.refcd,
                    BrandName = _.t.refname,
                    DecimalCode = _.u.dispdecp,
                    Pips = _.u.minmove,
                    TblType = _.u.tbltyp,
                    DispType = _.u.disptyp,
                    TcmSpot = _.u.tcmspot
                }).ToList();

            // 限月情報
            foreach (var brand in this.Tc.BrandMst)
            {
                // Brands with TblType '1' or TcmSpot get no contract-month entries. For the
                // others, months are numbered from 1 in the order OpenDlvm returns them, and the
                // first one is named "1番限(<dlvm>)".
                if (brand.TblType == '1' || brand.TcmSpot) { continue; }  // paperioとtcmspotは除く

                var dlvms = Program.masterStorage.OpenDlvm(brand.RefCode, Program.masterStorage.GetTradeDate(brand.RefCode), true).Select(
                    (v, i) => new TickerDlvmMst()
                    {
                        Code = v.dlvm,
                        Name = string.Format("{0}番限({1})", i + 1, v.dlvm),
                        ParentCode = brand.RefCode,
                        DlvmNum = i + 1,
                        FirstTrade = v.firsttrade,
                    });
                this.Tc.DlvmMst.AddRange(dlvms);

            }
        }

        /// <summary>
        /// Brings the DlvmMst entries for refCd in line with the current master. Placeholders are
        /// added for new numbers, numbers past the master count are removed, and then each entry's
        /// Code, Name and FirstTrade is rewritten by number. Example: with 3 entries and 4 master
        /// months, DlvmNum 4 is added and filled; with 5 entries and 4 months, DlvmNum 5 is
        /// removed. It relies on the existing entries being numbered 1 to their count, as
        /// GetBrandMst makes them.
        /// </summary>
        private void UpdateDlvmMst(string refCd)
        {
            var mstDlvms = Program.masterStorage.OpenDlvm(refCd, Program.masterStorage.GetTradeDate(refCd), true);
            var dlvms = mstDlvms.Select((v, i) => new { Num = i + 1, Mst = v });
            var tickerDlvms = Tc.DlvmMst.Where(r => r.ParentCode == refCd);

            // Nothing to add, remove or rename when both sides are empty.
            if (dlvms.Count() == 0 && tickerDlvms.Count() == 0) { return; }

            // 追加
            for (int z = tickerDlvms.Count(); z < dlvms.Count(); z++)
            {
                Tc.DlvmMst.Add(new TickerDlvmMst() { ParentCode = refCd, DlvmNum = z + 1 });
            }
            // 削除
            Tc.DlvmMst.RemoveAll(r => r.ParentCode == refCd && r.DlvmNum > dlvms.Count());

            // 表示名更新
            foreach (var d in dlvms)
            {
                // tickerDlvms is a deferred query over Tc.DlvmMst, so it already sees the
                // placeholders added above. First throws if any number in the range has no entry.
                var tDlvm = tickerDlvms.First(r => r.DlvmNum == d.Num);
                tDlvm.Code = d.Mst.dlvm;
                tDlvm.Name = string.Format("{0}番限({1})", d.Num, d.Mst.dlvm);
                tDlvm.FirstTrade = d.Mst.firsttrade;
            }
        }

        /// <summary>
        /// Header list choice: "CX-HEADER" when IsCx, else "FX-HEADER-R" when IsInternalFx, else
        /// "FX-HEADER". Headers are joined to the reference master the same way as in GetBrandMst.
        /// </summary>
        private void GetHeaderItem()
        {
            Tc.HeadItemList.Clear();

            List<MasterStorage.TickerHeader> headers;
            if (Tc.IsCx)
            {
                headers = Program.masterStorage.dicTickerHeader["CX-HEADER"];
            }
            else if (Tc.IsInternalFx)
            {
                headers = Program.masterStorage.dicTickerHeader["FX-HEADER-R"];
            }
            else
            {
                headers = Program.masterStorage.dicTickerHeader["FX-HEADER"];
            }
            var brandMst = Program.masterStorage.GetRefMst().Where(r => r.reftyp != '0');

            var items = headers.SelectMany(t => brandMst, (t, u) => new { t, u })
                .Where(_ => _.t.refcd == _.u.refcd)
                .Select(_ => new BrandItem(
                    new TickerBrand()
                    {
                        RefCode = _.t.refcd,
                        BrandName = _.t.refname,
                        DecimalCode = _.u.dispdecp,
                        Pips = _.u.minmove,
                        TblType = _.u.tbltyp,
                        DispType = _.u.disptyp,
                        TcmSpot = _.u.tcmspot,
                    }));

            Tc.HeadItemList.AddRange(items);

            // The first three header items go to lblPrice1..3 in list order. Extra items get no
            // label, and with fewer than three the remaining labels keep a null Item.
            if (Tc.HeadItemList.Count >= 1) { this.lblPrice1.Item = Tc.HeadItemList[0]; }
            if (Tc.HeadItemList.Count >= 2) { this.lblPrice2.Item = Tc.HeadItemList[1]; }
            if (Tc.HeadItemList.Count >= 3) { this.lblPrice3.Item = Tc.HeadItemList[2]; }

            // The labels AutoSize to their text, so each is placed one gap to the right of the
            // previous label's current right edge.
            this.lblPrice2.Left = this.lblPrice1.Right + SPACE_AMONG_ITEMS;
            this.lblPrice3.Left = this.lblPrice2.Right + SPACE_AMONG_ITEMS;

            return;
        }

        /// <summary>
        /// Rebuilds the chosen brands and the news type from saved definitions. With no saved
        /// definitions the news type becomes None and no brands are added. A saved brand whose
        /// refCd is not in BrandMst is skipped. A saved month number that no longer resolves marks
        /// the item InvalidDlvm, and StartAcquiringData and UpdateBrandSetting send no requests for
        /// such items.
        /// </summary>
        private void RestoreConfig()
        {
            List<MasterStorage.TickerDefStore> defList = Program.masterStorage.GetTickerConfig();
            if (defList.Count == 0)
            {
                Tc.NewsType = TickerConfig.NewsTypes.None;
                return;
            }

            foreach (var item in defList)
            {
                if (item.defType == MasterStorage.TickerDefType.Brand)
                {
                    var brandMst = this.Tc.BrandMst.FirstOrDefault(r => r.RefCode == item.def.refCd);
                    if (brandMst != null)
                    {
                        var brandItem = new BrandItem(new TickerBrand(brandMst));
                        brandItem.Brand.DlvmNum = item.def.dlvmNum;
                        brandItem.Brand.AlertValue = item.def.alertValue;
                        brandItem.Brand.AlertType = item.def.alertType;
                        if (brandItem.Brand.HasDlvm)
                        {
                            var dlvm = GetDlvmFromNum(brandItem.Brand.RefCode, brandItem.Brand.DlvmNum);
                            if (!string.IsNullOrEmpty(dlvm))
                            {
                                brandItem.Brand.Dlvm = dlvm;
                            }
                            else
                            {
                                brandItem.Brand.InvalidDlvm = true;
                            }
                        }
                        Tc.BrandItemList.Add(brandItem);
                    }
                }
                else if (item.defType == MasterStorage.TickerDefType.News)
                {
                    // None and Market are always kept. Any other news type is kept only under a CX
                    // contract and otherwise falls back to Market.
                    if (item.def.newsType == TickerConfig.NewsTypes.None
                        || item.def.newsType == TickerConfig.NewsTypes.Market)
                    {
                        this.Tc.NewsType = item.def.newsType;
                    }
                    else if (Tc.IsCx)
                    {
                        this.Tc.NewsType = item.def.newsType;
                    }
                    else
                    {
                        // cx限定設定だが、cx契約でないのでマーケットとして表示
                        this.Tc.NewsType = TickerConfig.NewsTypes.Market;
                    }
                }
            }

            // Runs after every item is restored, so that items on the farthest month can be
            // switched to the previous month near its first trade day.
            ModifyDlvm();
        }

        /// <summary>
        /// Saves brands at positions 0..n-1 with their index, and puts the news definition in the
        /// extra last slot. Example: two brands give three entries, with news at [2]. The news
        /// entry is always written, even when the type is None.
        /// </summary>
        private void StoreConfig()
        {
            var defList = new MasterStorage.TickerDefStore[Tc.BrandItemList.Count + 1];
            int i;
            for (i = 0; i < Tc.BrandItemList.Count; i++)
            {
                defList[i] = new MasterStorage.TickerDefStore()
                {
                    userId = Program.masterStorage.userid,
                    defType = MasterStorage.TickerDefType.Brand,
                    index = i,
                    def = new MasterStorage.TickerDef()
                    {
                        refCd = Tc.BrandItemList[i].Brand.RefCode,
                        dlvmNum = Tc.BrandItemList[i].Brand.DlvmNum,
                        alertValue = Tc.BrandItemList[i].Brand.AlertValue,
                        alertType = Tc.BrandItemList[i].Brand.AlertType,
                    },
                };
            }
            defList[i] = new MasterStorage.TickerDefStore()
            {
                userId = Program.masterStorage.userid,
                defType = MasterStorage.TickerDefType.News,
                def = new MasterStorage.TickerDef()
                {
                    newsType = Tc.NewsType,
                },
            };

            Program.masterStorage.UpdateTickerConfig(defList);
        }

        /// <summary>
        /// Also used by ReconnectRequest. Items with an invalid month stop Waiting so that
        /// GetSnapshot's all-received check doesn't wait for snapshots they will never get. Each
        /// send is attempted even after a failure, and the result is false if any one failed.
        /// </summary>
        private bool StartAcquiringData()
        {
            bool ret = true;

            foreach (var item in Tc.BrandItemList)
            {
                if (item.Brand.InvalidDlvm) { item.Waiting = false; }
            }

            var brands = Tc.BrandItemList.Where(r => !r.Brand.InvalidDlvm).Select(r => r.Brand);

            if (!AddSnapReq(brands)) { ret = false; }
            if (!AddSnapReq(Tc.HeadItemList.Select(r => r.Brand))) { ret = false; }
            if (!AddRealTickReq(brands)) { ret = false; }
            if (!AddRealTickReq(Tc.HeadItemList.Select(r => r.Brand))) { ret = false; }
            // データ受信済みでないとthreadが動かずヘッドラインがとれないのでここで表示
            if (Tc.NewsType != TickerConfig.NewsTypes.None)
            {
                // Passing None as the previous type makes UpdateNewsSetting clear the news ticker,
                // reload the latest headlines and call StartRealHeadline.
                UpdateNewsSetting(TickerConfig.NewsTypes.None);  // ティッカーのデータはclear
            }

            return ret;
        }

        /// <summary>
        /// Unsubscribes the Available brand items and every header item, then calls
        /// StopRealHeadline. The result is false if either send failed.
        /// </summary>
        private bool EndAcquiringData()
        {
            bool ret = true;
            if (!RemoveRealTickReq(Tc.BrandItemList.Where(r => r.Available).Select(r => r.Brand))) { ret = false; }
            if (!RemoveRealTickReq(Tc.HeadItemList.Select(r => r.Brand))) { ret = false; }
            StopRealHeadline();
            return ret;
        }

        /// <summary>
        /// Sends one SYMBOLS entry per brand with the "ADS" command. A brand without a contract
        /// month sends six spaces as dlvm. An empty sequence still sends an empty list.
        /// </summary>
        private bool AddRealTickReq(IEnumerable<TickerBrand> brands)
        {
            List<CommManage.SYMBOLS> reqList = new List<CommManage.SYMBOLS>();
            foreach (var brand in brands)
            {
                CommManage.SYMBOLS symbol = new CommManage.SYMBOLS()
                {
                    refcd = brand.RefCode,
                    dlvm = brand.HasDlvm ? brand.Dlvm : "      "
                };
                reqList.Add(symbol);
            }

            return Program.commManage.SendText("ADS", reqList);
        }
        /// <summary>
        /// Single-brand form of the "ADS" request, with the same six-space dlvm rule.
        /// </summary>
        private bool AddRealTickReq(TickerBrand brand)
        {
            List<CommManage.SYMBOLS> reqList = new List<CommManage.SYMBOLS>();
            CommManage.SYMBOLS symbol = new CommManage.SYMBOLS()
            {
                refcd = brand.RefCode,
                dlvm = brand.HasDlvm ? brand.Dlvm : "      "
            };
            reqList.Add(symbol);
            return Program.commManage.SendText("ADS", reqList);
        }

        /// <summary>
        /// Sends the same SYMBOLS layout with the "DLS" command, the counterpart of AddRealTickReq.
        /// </summary>
        private bool RemoveRealTickReq(IEnumerable<TickerBrand> brands)
        {
            List<CommManage.SYMBOLS> reqList = new List<CommManage.SYMBOLS>();
            foreach (var brand in brands)
            {
                CommManage.SYMBOLS symbol = new CommManage.SYMBOLS()
                {
                    refcd = brand.RefCode,
                    dlvm = brand.HasDlvm ? brand.Dlvm : "      "
                };
                reqList.Add(symbol);
            }
            return Program.commManage.SendText("DLS", reqList);
        }
        /// <summary>
        /// Single-brand form of the "DLS" request.
        /// </summary>
        private bool RemoveRealTickReq(TickerBrand brand)
        {
            List<CommManage.SYMBOLS> reqList = new List<CommManage.SYMBOLS>();
            CommManage.SYMBOLS symbol = new CommManage.SYMBOLS()
            {
                refcd = brand.RefCode,
                dlvm = brand.HasDlvm ? brand.Dlvm : "      "
            };
            reqList.Add(symbol);

            return Program.commManage.SendText("DLS", reqList);
        }

        /// <summary>
        /// Sends the same SYMBOLS layout with the "GPS" command. GetSnapshot handles the replies.
        /// </summary>
        private bool AddSnapReq(IEnumerable<TickerBrand> brands)
        {
            List<CommManage.SYMBOLS> reqList = new List<CommManage.SYMBOLS>();
            foreach (var brand in brands)
            {
                CommManage.SYMBOLS symbol = new CommManage.SYMBOLS()
                {
                    refcd = brand.RefCode,
                    dlvm = brand.HasDlvm ? brand.Dlvm : "      "
                };
                reqList.Add(symbol);
            }

            return Program.commManage.SendText("GPS", reqList);
        }
        /// <summary>
        /// Single-brand form of the "GPS" request.
        /// </summary>
        private bool AddSnapReq(TickerBrand brand)
        {
            List<CommManage.SYMBOLS> reqList = new List<CommManage.SYMBOLS>();
            CommManage.SYMBOLS symbol = new CommManage.SYMBOLS()
            {
                refcd = brand.RefCode,
                dlvm = brand.HasDlvm ? brand.Dlvm : "      "
            };
            reqList.Add(symbol);
            return Program.commManage.SendText("GPS", reqList);
        }

        private bool StartRealHeadline()
        {
            List<CommManage.SYMBOLS> reqList = new List<CommManage.SYMBOLS>();
            CommManage.SYMBOLS symbol = new CommManage.SYMBOLS()
            {
                refcd = "",
                dlvm = ""
            };
            reqList.Add(symbol);
            return true;
        }

        private void StopRealHeadline()
        {
            List<CommManage.SYMBOLS> reqList = new List<CommManage.SYMBOLS>();
            CommManage.SYMBOLS symbol = new CommManage.SYMBOLS()
            {
                refcd = "",
                dlvm = ""
            };
            reqList.Add(symbol);
        }

        /// <summary>
        /// A header item matches on refcd and on the same dlvm, a brand without a month, or qflag
        /// "M". For an "M" tick, the fields other than the last price are taken from the stored
        /// quote with the same dlvm in dicQuote; First requires such an entry. AdjustHeaderLabel
        /// runs afterwards because the AutoSize labels may change width.
        /// </summary>
        private void GetRealTick(DataStorage.QUOTE_DATA tick)
        {
            var headItems = Tc.HeadItemList.Where(r => r.Brand.RefCode == tick.refcd
                && (r.Brand.Dlvm == tick.dlvm || !r.Brand.HasDlvm || tick.qflag == "M"));
            if (headItems.Count() > 0)
            {
                if (tick.qflag == "M")
                {
                    // qflag:Mの場合は、引値以外の連携は付いてないので引値以外はスナップを使用
                    if (Program.dataStorage.dicQuote.ContainsKey(tick.refcd))
                    {
                        var tmp = Program.dataStorage.dicQuote[tick.refcd].First(r => r.dlvm == tick.dlvm);
                        tick.close  = tmp.close;
                        tick.pclose = tmp.pclose;
                        tick.sett   = tmp.sett;
                        tick.psett  = tmp.psett;
                        tick.ddate  = tmp.ddate;
                        tick.dtime  = tmp.dtime;
                    }
                    else
                    {
                        Log4e.err("キーが存在しない(Ticker::GetRealTick):", tick.refcd);
                    }
                }
                UpdateBrandItem(headItems, tick);
                AdjustHeaderLabel();
            }

            // Brand items are matched with the same rule as header items.
            var items = Tc.BrandItemList.Where(r => r.Brand.RefCode == tick.refcd && (r.Brand.Dlvm == tick.dlvm 
                || !r.Brand.HasDlvm || tick.qflag == "M"));
            if (items.Count() == 0) { return; } // 該当がなければ何もしない

            // An "M" tick removes the real-time subscriptions, refreshes DlvmMst and resolves each
            // item's month number again. An item with no month left becomes InvalidDlvm. An item
            // whose month changed gets the new dlvm and has both prices reset to int.MaxValue, the
            // value UpdateBrandItem never stores. After ModifyDlvm, valid items and items without
            // a month are asked again for a snapshot and real-time data.
            if (tick.qflag == "M")
            {
                // qflag == Mの場合は先限月の変更が発生するので特別処理
                // 先限更新の処理
                RemoveRealTickReq(items.Where(r => r.Available).Select(r => r.Brand));
                UpdateDlvmMst(tick.refcd);
                foreach (var item in items)
                {
                    if (item.Brand.HasDlvm)
                    {
                        var dlvm = GetDlvmFromNum(item.Brand.RefCode, item.Brand.DlvmNum);
                        if (string.IsNullOrEmpty(dlvm))
                        {
                            item.Brand.InvalidDlvm = true;
                        }
                        else if(dlvm != item.Brand.Dlvm)
                        {
                            item.Brand.Dlvm = dlvm;
                            item.Price = int.MaxValue;
                            item.PrevPrice = int.MaxValue;
                        }
                    }
                }
                ModifyDlvm(tick.refcd);
                IEnumerable<TickerBrand> brands = items.Where(r => !r.Brand.InvalidDlvm || !r.Brand.HasDlvm).Select(r => r.Brand);
                AddSnapReq(brands);
                AddRealTickReq(brands);
            }
            else
            {
                UpdateBrandItem(items, tick);
            }
        }
        /// <summary>
        /// Same matching as GetRealTick, without the qflag "M" case. Header items only have their
        /// prices refreshed.
        /// </summary>
        public void GetSnapshot(DataStorage.QUOTE_DATA snap)
        {
            var headItems = Tc.HeadItemList.Where(r => r.Brand.RefCode == snap.refcd
                && (r.Brand.Dlvm == snap.dlvm || !r.Brand.HasDlvm));
            if (headItems.Count() > 0)
            {
                UpdateBrandItem(headItems, snap);
                AdjustHeaderLabel();
            }

            var items = Tc.BrandItemList.Where(r => r.Brand.RefCode == snap.refcd
                && (r.Brand.Dlvm == snap.dlvm || !r.Brand.HasDlvm));
            if (items.Count() == 0) { return; } // 該当がなければ何もしない

            // スナップ初回表示
            UpdateBrandItem(items, snap);
            // Items with the same code and month share one snapshot, so all matched items stop
            // Waiting together. Only when no item in BrandItemList is Waiting does the whole list
            // go to BrandTicker. Example: items A, A' (same symbol) and C; A's snapshot clears A
            // and A', and C's snapshot triggers AddItem. Later snapshots only update prices.
            if (items.Any(r => r.Waiting))
            {
                foreach (var item in items)
                {
                    item.Waiting = false;   // 共通しているため、一つが完了したら複数も完了している
                }
                // まだスナップを受け取っていないものがなければ初回パネルに表示
                if (!Tc.BrandItemList.Any(r => r.Waiting))
                {
                    BrandTicker.AddItem(Tc.BrandItemList);
                }
            }
        }
        /// <summary>
        /// Headlines whose refcd has no dicMstLtrl entry are ignored. Under AA, only codes starting
        /// with "1" are taken: hlitem16 for News, hlitem01 for Market. Otherwise CX uses the same
        /// rule, FX with Market uses hlitem17, SX with Market uses hlitem18, and any one match is
        /// enough. These flags mirror the filter built in UpdateNewsSetting.
        /// </summary>
        private void GetHeadline(DataStorage.LTHD_DATA headline)
        {
            bool wantNews = false;
            if (!Program.masterStorage.dicMstLtrl.ContainsKey(headline.refcd)) { return; }

            if (Tc.IsAa)
            {
                if (headline.refcd.Substring(0, 1) == "1")  // 同じzenlezoAAAでCX以外
                {
                    if (Tc.NewsType == TickerConfig.NewsTypes.News)
                    {

                        if (Program.masterStorage.dicMstLtrl[headline.refcd].hlitem16 == "1") { wantNews = true; }
                    }
                    else if(Tc.NewsType == TickerConfig.NewsTypes.Market)
                    {
                        if (Program.masterStorage.dicMstLtrl[headline.refcd].hlitem01 == "1") { wantNews = true; }
                    }
                }
            }
            else 
            { 
                if (Tc.IsCx && headline.refcd.Substring(0, 1) == "1")  // 同じzenlezoAAAでCX以外
                {
                    if (Tc.NewsType == TickerConfig.NewsTypes.News)
                    {
                        if (Program.masterStorage.dicMstLtrl[headline.refcd].hlitem16 == "1") { wantNews = true; }
                    }
                    else if(Tc.NewsType == TickerConfig.NewsTypes.Market)
                    {
                        if (Program.masterStorage.dicMstLtrl[headline.refcd].hlitem01 == "1") { wantNews = true; }
                    }
                }

                if (Tc.IsFx && Tc.NewsType == TickerConfig.NewsTypes.Market)
                {
                    if (Program.masterStorage.dicMstLtrl[headline.refcd].hlitem17 == "1") { wantNews = true; }
                }

                if (Tc.IsSx && Tc.NewsType == TickerConfig.NewsTypes.Market)
                {
                    if (Program.masterStorage.dicMstLtrl[headline.refcd].hlitem18 == "1") { wantNews = true; }
                }
            }

            if (!wantNews) { return; }

            // An ftype "D" headline removes the news items with the same refcd and the same report
            // date, parsed from ddate. When either date doesn't parse, nothing is removed.
            if (headline.ftype == "D")
            {
                var items = this.NewsTicker.ItemList.Where(r =>
                {
                    var item = (NewsItem)r;
                    var reportDate = ToReportDate(headline.ddate);
                    if (!reportDate.HasValue ) { return false; }
                    if(item.RefCode == headline.refcd)
                    {
                        var d = item.ReportDate;
                        if ( !d.HasValue) { return false; }
                        return d == reportDate;
                    }
                    
                    return false;
                });
                this.NewsTicker.RemoveItem(items);
            }
            else
            {
                // HLはパネルに複数のアイテムを載せることがあり、期待値がわからないので
                // 単純に最後に追加し、尻からMAX個数を超過したら先頭から削除する方式

                NewsTicker.AddItem(this.CreateNewsItem(headline));
            }
        }

        /// <summary>
        /// Clears the brand ticker, unsubscribes the previous brands that had a valid month, and
        /// re-applies the far-month switch. Valid items are marked Waiting again, so GetSnapshot
        /// refills the panel once all their snapshots arrive. If no item is valid, nothing is
        /// Waiting and the panel stays empty.
        /// </summary>
        private void UpdateBrandSetting(IEnumerable<TickerBrand> prevBrands)
        {
            this.BrandTicker.ClearItems();
            // 新規アイテムを取得する前に先に削除しておくこと
            this.RemoveRealTickReq(prevBrands.Where(r => !r.InvalidDlvm));

            this.ModifyDlvm();

            foreach (var item in Tc.BrandItemList)
            {
                item.Waiting = !item.Brand.InvalidDlvm;
            }
            var brands = Tc.BrandItemList.Where(r => !r.Brand.InvalidDlvm).Select(r => r.Brand);
            this.AddSnapReq(brands);
            this.AddRealTickReq(brands);
        }

        /// <summary>
        /// Rebuilds the news panel for Tc.NewsType, using the same contract and flag rules as
        /// GetHeadline. Example: FX and SX with Market give the filter "(hlitem17='1' OR
        /// hlitem18='1')".
        /// </summary>
        private void UpdateNewsSetting(TickerConfig.NewsTypes prevNewsType)
        {
            this.NewsTicker.ClearItems();

            // ヘッドライン取得
            var flgList = new List<string>();
            if (Tc.IsAa)
            {
                if (Tc.NewsType == TickerConfig.NewsTypes.News)
                {
                    flgList.Add("hlitem16='1'");
                }
                else if (Tc.NewsType == TickerConfig.NewsTypes.Market)
                {
                    flgList.Add("hlitem01='1'");
                }
            }
            else
            {
                if (Tc.IsCx)
                {
                    if (Tc.NewsType == TickerConfig.NewsTypes.News)
                    {
                        flgList.Add("hlitem16='1'");
                    }
                    else if (Tc.NewsType == TickerConfig.NewsTypes.Market)
                    {
                        flgList.Add("hlitem01='1'");
                    }
                }

                if (Tc.IsFx && Tc.NewsType == TickerConfig.NewsTypes.Market)
                {
                    flgList.Add("hlitem17='1'");
                }

                if (Tc.IsSx && Tc.NewsType == TickerConfig.NewsTypes.Market)
                {
                    flgList.Add("hlitem18='1'");
                }
            }
            // No filter means None, or a type the contract doesn't cover. Headlines are stopped
            // only if they were running under the previous type.
            if (flgList.Count == 0)
            {
                if (prevNewsType != TickerConfig.NewsTypes.None)
                {
                    StopRealHeadline();
                }
                return;
            }

            // Wait blocks the UI thread until requestLthd finishes, and it asks for at most
            // MaxCount headlines stored under the "ticker" key. "N" is sent for News and "H" for
            // any other type. An exception inside the task reaches the caller wrapped in an
            // AggregateException.
            Task.Run(() => Program.dataStorage.requestLthd("ticker", "(" + string.Join(" OR ", flgList) + ")",
                "", this.NewsTicker.MaxCount.ToString(), Tc.NewsType == TickerConfig.NewsTypes.News ? "N" : "H")).Wait();
            if (Program.dataStorage.dicLtrlHeader.ContainsKey("ticker"))
            {
                var lthdList = Program.dataStorage.dicLtrlHeader["ticker"];
                if (lthdList != null)
                {
                    // Headlines are added oldest first by ldate, so the newest are the last ones
                    // queued. Under CX, codes not starting with "1" are skipped.
                    lthdList.OrderBy(r => r.ldate).ToList()
                    .ForEach(r => {
                        if (Tc.IsCx && r.refcd.Substring(0, 1) != "1") { return; }
                        NewsTicker.AddItem(this.CreateNewsItem(r));
                    });
                }
            }

            // Headlines are started only when switching from None, so StartRealHeadline is not
            // repeated while a type is already active.
            if (prevNewsType == TickerConfig.NewsTypes.None)
            {
                StartRealHeadline();
            }
        }

        /// <summary>
        /// Applies one quote to every matched item. Price comes from ValueLatest over sett and
        /// close, and PrevPrice from the previous-day values. A result of int.MaxValue leaves the
        /// old price in place. A date or time that doesn't parse keeps the previous value, and
        /// colors are recomputed after each update.
        /// </summary>
        private void UpdateBrandItem(IEnumerable<BrandItem> items, DataStorage.QUOTE_DATA data)
        {
            long temp;
            foreach (var item in items)
            {
                temp = Commons.ValueLatest(data.refcd, data.sett, data.close, false);
                if (temp != int.MaxValue)
                {
                    item.Price = temp;
                }
                temp = Commons.ValueLatest(data.refcd, data.psett, data.pclose, false);
                if (temp != int.MaxValue)
                {
                    item.PrevPrice = temp;
                }
                item.ReportDate = ToReportDate(data.ddate) ?? item.ReportDate;

                item.ReportTime = ToReportTime(data.dtime) ?? item.ReportTime;

                item.SetColor(Tc);
            }
        }

        /// <summary>
        /// The title is trimmed. The report date comes from ddate and the time from ldate, in
        /// either time format that ToReportTime accepts.
        /// </summary>
        private NewsItem CreateNewsItem(DataStorage.LTHD_DATA data)
        {
            return new NewsItem()
            {
                RefCode = data.refcd,
                Title = data.lthead.Trim(),
                ReportDate = ToReportDate(data.ddate),
                ReportTime = ToReportTime(data.ldate)
            };
        }

        /// <summary>
        /// Accepts exactly eight digits as yyyyMMdd, parsed with the current culture. Null, empty
        /// or any other shape returns null.
        /// </summary>
        private DateTime? ToReportDate(string dateStr)
        {
            if (DateTime.TryParseExact(dateStr, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out var dateTime))
            {
                return dateTime;
            }
            return null;
        }

        /// <summary>
        /// Tries HHmmss first, then yyyyMMddHHmmss. A value with a time only is given today's date
        /// by TryParseExact. Anything else returns null.
        /// </summary>
        private DateTime? ToReportTime(string dateStr)
        {
            if (DateTime.TryParseExact(dateStr, "HHmmss", null, System.Globalization.DateTimeStyles.None, out var dateTime)
                || DateTime.TryParseExact(dateStr, "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out dateTime))
            {
                return dateTime;
            }
            return null;
        }

        /// <summary>
        /// Called after each scroll step. With no items in the ticker, nothing is added or removed.
        /// Only Left and Right directions are handled, so a stopped ticker places nothing.
        /// </summary>
        private void PutItems(Ticker ticker, Panel panel, bool fillPanel)
        {
            if (ticker.ItemCount == 0) { return; }

            if (ticker.Direction == Ticker.DIRECTION_LEFT)
            {
                // At most one label is removed per call, the leftmost, and only once it is wholly
                // past the left edge (Right < 0).
                var leftTopLabel = panel.Controls.OfType<Label>().OrderBy(e => e.Left).FirstOrDefault();
                if (leftTopLabel != null)
                {
                    if (leftTopLabel.Right < 0)
                    {
                        panel.Controls.Remove(leftTopLabel);
                        leftTopLabel.Dispose();
                    }
                }
                int putLeft;
                // New labels start one gap after the rightmost label. In an empty panel they start
                // at 0 when fillPanel is set, or at the panel's width otherwise. Example:
                // rightmost Right 900 and MaxWidth 970 give putLeft 920, so a 150-wide label is
                // placed there and the next start, 1090, ends the loop.
                if (panel.Controls.Count > 0)
                {
                    putLeft = panel.Controls.OfType<Label>().Max(e => e.Right) + SPACE_AMONG_ITEMS;
                }
                else
                {
                    putLeft = fillPanel ? 0 : panel.Width;
                }
                while (putLeft <= this.MaxWidth)
                {
                    var item = ticker.NextItem();
                    var newLabel = AddLabel(panel, item);
                    newLabel.Left = putLeft;
                    putLeft = newLabel.Right + SPACE_AMONG_ITEMS;
                }
            }
            else if (ticker.Direction == Ticker.DIRECTION_RIGHT)
            {
                // Mirror of the left case. The rightmost label is removed once its Left passes
                // MaxWidth.
                var rightTopLabel = panel.Controls.OfType<Label>().OrderByDescending(e => e.Left).FirstOrDefault();
                if (rightTopLabel != null)
                {
                    if (rightTopLabel.Left > this.MaxWidth)
                    {
                        panel.Controls.Remove(rightTopLabel);
                        rightTopLabel.Dispose();
                    }
                }
                int putRight;
                // Labels are added right to left, each ending one gap before the leftmost label.
                // Filling continues until the next right edge would fall below 0.
                if (panel.Controls.Count > 0)
                {
                    putRight = panel.Controls.OfType<Label>().Min(e => e.Left) - SPACE_AMONG_ITEMS;
                }
                else
                {
                    putRight = fillPanel ? panel.Width : 0;
                }
                while (putRight >= 0)
                {
                    var item = ticker.NextItem();
                    var newLabel = AddLabel(panel, item);
                    newLabel.Left = putRight - newLabel.Width;
                    putRight = newLabel.Left - SPACE_AMONG_ITEMS;
                }
            }
        }

        /// <summary>
        /// The label takes its color from the item's TextColor. UseMnemonic false shows '&amp;' as
        /// a plain character. The drag handlers make a moving label a drag handle too. The label is
        /// added to the panel before return so the caller can set Left.
        /// </summary>
        private ItemLabel AddLabel(Panel panel, DisplayItem item)
        {
            var newLabel = new ItemLabel(item)
            {
                ForeColor = item.TextColor,
                UseMnemonic = false,
            };
            newLabel.MouseDown += this.TickerForm_MouseDown;
            newLabel.MouseMove += this.TickerForm_MouseMove;
            newLabel.MouseUp += this.TickerForm_MouseUp;
            panel.Controls.Add(newLabel);

            return newLabel;
        }

        /// <summary>
        /// Only pushes a label right when the gap falls below SPACE_AMONG_ITEMS and never pulls it
        /// back left. Example: lblPrice1.Right grows to 230 with lblPrice2.Left at 238; the gap of
        /// 8 moves lblPrice2 to 250. lblPrice3 is checked after that.
        /// </summary>
        private void AdjustHeaderLabel()
        {
            if (this.lblPrice2.Left - this.lblPrice1.Right < SPACE_AMONG_ITEMS)
            {
                this.lblPrice2.Left = this.lblPrice1.Right + SPACE_AMONG_ITEMS;
            }
            if (this.lblPrice3.Left - this.lblPrice2.Right < SPACE_AMONG_ITEMS)
            {
                this.lblPrice3.Left = this.lblPrice2.Right + SPACE_AMONG_ITEMS;
            }
        }

        /// <summary>
        /// Maps a 1-based month number to its dlvm code in OpenDlvm order for the current trade
        /// date. Example: with three months, 2 gives the second code. The result is null when there
        /// are no months, or when the number is 0 or past the count.
        /// </summary>
        public static string GetDlvmFromNum(string refCd, int dlvmNum)
        {
            var mstDlvms = Program.masterStorage.OpenDlvm(refCd, Program.masterStorage.GetTradeDate(refCd), true);
            if (mstDlvms.Count() == 0) { return null; }

            var dlvm = mstDlvms.Select((v, i) => new { Num = i + 1, Dlvm = v.dlvm }).FirstOrDefault(r => r.Num == dlvmNum);
            if (dlvm == null) { return null; }

            return dlvm.Dlvm;
        }

        /// <summary>
        /// Runs the per-code check once for each distinct RefCode among the chosen brands.
        /// </summary>
        private void ModifyDlvm()
        {
            // もし限月指定の商品が受け渡し日を迎えていたら(つまり今日が最終売買日で、最終売買時刻を迎えていたら)、先限設定にする
            foreach (var item in Tc.BrandItemList.GroupBy(r => r.Brand.RefCode))
            {
                this.ModifyDlvm(item.Key);
            }
        }

        /// <summary>
        /// Only codes with invtyp TCM or OCX and tsunagi '9' are handled. The month with the
        /// highest DlvmNum in DlvmMst is taken, and First throws if the code has none. The check
        /// applies only to items whose TrueDlvmNum is that number.
        /// </summary>
        private void ModifyDlvm(string refCode)
        {
            var mstRefcd = Program.masterStorage.GetRefMst(refCode);
            if ((mstRefcd.invtyp != "TCM" && mstRefcd.invtyp != "OCX") || mstRefcd.tsunagi != '9') { return; }

            var fcm = Tc.DlvmMst.Where(r => r.ParentCode == refCode)
                .OrderByDescending(r => r.DlvmNum).First();
            var fcmItems = Tc.BrandItemList.Where(r =>
            {
                var brand = r.Brand;
                if (brand.RefCode != refCode || !brand.HasDlvm) { return false; }

                if (brand.TrueDlvmNum != fcm.DlvmNum) { return false; }
                return true;
            });
            if (!fcmItems.Any()) { return; }

            // The clock is read as an HHmm integer: 09:30 becomes 930.
            int.TryParse(DateTime.Now.ToString("HHmm"), out int nowTime);
            // On the far month's FirstTrade date, from 1610 onward or up to 540 inclusive (for
            // example 1730 or 300), items switch to the next lower month number. At any other
            // time, or on any other date, RestoreDlvm is called. If there is no lower month, an
            // error is logged and the items are left as they are.
            if (mstRefcd.tdate == fcm.FirstTrade)
            {
                if (1610 <= nowTime || nowTime <= 540)
                {
                    // 先限月の1限月前を表示
                    var prevDlvm = Tc.DlvmMst.Where(r => r.ParentCode == refCode && r.DlvmNum < fcm.DlvmNum)
                        .OrderByDescending(r => r.DlvmNum).FirstOrDefault();
                    if(prevDlvm == null) {
                        Log4e.err("ティッカー", "(先限-1)の限月が存在しない", refCode, fcm.DlvmNum);
                        return;
                    }
                    foreach (var item in fcmItems)
                    {
                        item.Brand.SetOtherDlvm(prevDlvm.Code, prevDlvm.DlvmNum);
                    }
                    return;
                }
            }
            foreach (var item in fcmItems)
            {
                item.Brand.RestoreDlvm();
            }
        }

        /// <summary>
        /// Reads eight user colors for the user's colorid with "L" and DETAIL2, stores them in Tc
        /// slots RGB01 to RGB08, and applies them to the form, header labels, panels and buttons.
        /// </summary>
        private void SetColor()
        {
            Func<Master.RGBNo, Color> getColor = n 
                => Program.masterStorage.GetUserRgbTrgColor(
                     Program.masterStorage.mstUsrId.colorid
                    , "L"
                    , Master.DetailTypeNo.DETAIL2
                    , n
                    );
            Tc.BgColor = getColor(Master.RGBNo.RGB01);
            Tc.BrandBgColor = getColor(Master.RGBNo.RGB02);
            Tc.NewsBgColor = getColor(Master.RGBNo.RGB03);
            Tc.PriceColor = getColor(Master.RGBNo.RGB04);
            Tc.BrandNormalColor = getColor(Master.RGBNo.RGB05);
            Tc.BrandUpperColor = getColor(Master.RGBNo.RGB06);
            Tc.BrandLowerColor = getColor(Master.RGBNo.RGB07);
            Tc.NewsColor = getColor(Master.RGBNo.RGB08);

            this.BackColor = Tc.BgColor;

            this.lblPrice1.ForeColor = Tc.PriceColor;
            this.lblPrice2.ForeColor = Tc.PriceColor;
            this.lblPrice3.ForeColor = Tc.PriceColor;

            this.pnlBrand.BackColor = Tc.BrandBgColor;
            this.pnlNews.BackColor = Tc.NewsBgColor;

            this.btnBrand.BackColor = Tc.BgColor;
            this.btnBrand.ForeColor = Tc.PriceColor;
            this.btnNews.BackColor = Tc.BgColor;
            this.btnNews.ForeColor = Tc.PriceColor;

            BrandTicker.SetItemColor();
            NewsTicker.SetItemColor();

            // Each Ticker recolors its own items. Labels on the panels whose item Seq is below the
            // ticker's MinSeq are recolored here directly.
            foreach (var label in pnlBrand.Controls.OfType<ItemLabel>()
                .Where(e => e.Item.Seq < BrandTicker.MinSeq))
            {
                label.Item.SetColor(Tc);
            }
            foreach (var label in pnlNews.Controls.OfType<ItemLabel>()
                .Where(e => e.Item.Seq < NewsTicker.MinSeq))
            {
                label.Item.SetColor(Tc);
            }
        }

        /// <summary>
        /// Delegates used with Invoke and BeginInvoke to run these methods on the UI thread. Each
        /// one matches its target's signature.
        /// </summary>
        private delegate void GetRealTickDelegate(DataStorage.QUOTE_DATA tick);
        private delegate void GetSnapshotDelegate(DataStorage.QUOTE_DATA snap);
        private delegate void GetHeadlineDelegate(DataStorage.LTHD_DATA headline);
        private delegate void SetColorDelegate();
        private delegate bool StartAcquiringDataDelegate();
        private delegate void CloseFormDelegate();

        /// <summary>
        /// Unsubscribes from real-time data while the form is still open. Close then raises
        /// FormClosing, which removes the MainCtrl handlers.
        /// </summary>
        private void CloseForm()
        {
            this.EndAcquiringData();
            this.Close();
        }

        /// <summary>
        /// MainCtrlイベントハンドラ
        /// </summary>
        /// <param name="enabled"></param>
        private void SetEventHandler(bool enabled)
        {
            // True attaches all four MainCtrl handlers and false detaches the same four.
            if (enabled)
            {
                Program.mctrl.msgEventRealTickHandler += OnMsgEventRealTick;
                Program.mctrl.msgEventSnapshotHandler += OnMsgEventSnapshot;
                Program.mctrl.msgEventLthdHandler += OnMsgEventLthd;
                Program.mctrl.setColorHandler += SetEventColor;
            }
            else
            {
                Program.mctrl.msgEventRealTickHandler -= OnMsgEventRealTick;
                Program.mctrl.msgEventSnapshotHandler -= OnMsgEventSnapshot;
                Program.mctrl.msgEventLthdHandler -= OnMsgEventLthd;
                Program.mctrl.setColorHandler -= SetEventColor;
            }
        }

        public override void ReconnectRequest()
        {
            // Runs StartAcquiringData synchronously on the UI thread, so every snapshot, real-time
            // and headline request is sent again. Its bool result is discarded.
            this.Invoke(new StartAcquiringDataDelegate(this.StartAcquiringData));
        }

        /// <summary>
        /// Turns any caught failure into shutdown: the timers stop, the handlers are detached, the
        /// error is logged and shown, and then the form closes. From another thread, CloseForm is
        /// invoked on the UI thread.
        /// </summary>
        private void ErrorHandler(Exception ex, string comment = "")
        {
            this.tmrBrand1.Enabled = false;
            this.tmrBrand2.Enabled = false;
            this.tmrNews1.Enabled = false;
            this.tmrNews2.Enabled = false;
            this.SetEventHandler(false);

            LogAndMessage(ex, "ティッカー", comment);

            if (this.InvokeRequired)
            {
                this.Invoke(new CloseFormDelegate(this.CloseForm));
            }
            else
            {
                this.CloseForm();
            }
        }
        /// <summary>
        /// Builds the log text and then shows a modal error box. Example: formName "ティッカー" with
        /// comment "初期化処理" gives the header "[ティッカー:ティッカー(初期化処理)]". Only one level of inner
        /// exception is written.
        /// </summary>
        public static void LogAndMessage(Exception ex, string formName, string comment="")
        {

            var message = new StringBuilder();

            // Frame 0 of the exception's own trace is the method where it was thrown. Its
            // declaring type name starts the second log line.
            var frame = new System.Diagnostics.StackTrace(ex).GetFrame(0);
            message.AppendLine("[ティッカー:" + formName + (!string.IsNullOrEmpty(comment) ? ("(" + comment + ")") : "") + "]");
            message.AppendLine(frame.GetMethod().DeclaringType.Name + " -> " + ex.TargetSite.ToString());
            message.AppendLine("--- Error Message ---");
            message.AppendLine(ex.Message);
            message.AppendLine("--- Stack Trace ---");
            message.AppendLine(ex.StackTrace);
            if (ex.InnerException != null)
            {
                message.AppendLine("--- InnerException ---");
                message.AppendLine(ex.InnerException.Message);
                message.AppendLine("--- Stack Trace(InnerException) ---");
                message.AppendLine(ex.InnerException.StackTrace);
            }
            Log4e.err("例外発生(Ticker):" , message);

            // The user message names the form. A non-empty comment is added on a new line in
            // parentheses.
            var mes = new StringBuilder();
            mes.AppendFormat("エラーが発生しました。{0}を終了します。", formName);
            if (!string.IsNullOrEmpty(comment))
            {
                mes.AppendLine("");
                mes.Append("(" + comment + ")");
            }
            MessageBox.Show(mes.ToString()
                , "エラー"
                , MessageBoxButtons.OK
                , MessageBoxIcon.Error
                );
        }
    }
}
