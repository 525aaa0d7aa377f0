/*
 * Runs the main MDI window: it builds the menu and both toolbars, hosts the workspace tabs, and
 * ties each child form to a tab through its nWorkSpace value. Three things must stay equal: the
 * tab index, the position in lstWorkSpaceInfo and each child's nWorkSpace. AddWorkSpace and
 * CloseWorkSpace keep them equal by adding and removing at the same index and renumbering later
 * children. Saving turns a workspace's children into CHILD_SAVE_INFO records inside a
 * WORK_SPACE_INFO written as JSON. Restoring rebuilds each child through a per-type method. On
 * close, SaveWindow writes a WINDOW_INFO holding every workspace plus the main window, toolbar,
 * ticker and browser windows. At startup, Load restores only the main window, and Shown reopens
 * the workspaces when the login asked for them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace zenlezo
{
    /// <summary>
    /// MDIの親ウィンドウ（本体：生成、ワークスペース、ツールバー、終了時保存）
    /// </summary>
    public partial class mdiParent : Form
    {
        // System.Windows.Forms.SystemInformation.FrameBorderSize が使用できないので、Win32APIを利用
        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(SystemMetric smIndex);

        /// <summary>重ねて表示時のずらし幅</summary>
        private const int CASCADE_MARGIN = 20;
        /// <summary>重ねて表示の最大数（乱数待ち秒数の上限にも使う）</summary>
        private const int CASCADE_MAX = 10;

        /// <summary>メニューコントロール</summary>
        public MenuCtrl menuCtrl = null;
        /// <summary>ワークスペース情報（タブ順）</summary>
        public List<WORK_SPACE_INFO> lstWorkSpaceInfo = new List<WORK_SPACE_INFO>();
        /// <summary>操作ブロック画面</summary>
        public OperationBlockForm obfrm = null;

        /// <summary>ワークスペース番号（名称用）</summary>
        public int currWsNo = 0;
        /// <summary>子ウィンドウ起動番号</summary>
        public int currStartupNo = 0;
        /// <summary>チャート表示数</summary>
        public int ChartFormOpenCount = 0;

        public bool blnWindowAutoAlignment = false;
        public bool blnWindowAutoAdjust = false;
        public bool blnAutoFont = false;
        /// <summary>
        /// Raised as soon as closing starts, including the early close from mdiParent_Load when the
        /// menu could not be built.
        /// </summary>
        public bool blnExitFlag = false;
        /// <summary>
        /// Raised only while CloseWorkSpace and OpenSameWorkspaceData close a workspace's children,
        /// and lowered right after.
        /// </summary>
        public bool ForceCloseFlg = false;
        /// <summary>
        /// Raised for the duration of a bulk restore in OpenWorkSpace and RestoreWindow.
        /// </summary>
        public bool FormRestoreFlg = false;
        public bool ReconnectComplete = false;
        /// <summary>子ウィンドウの最小化・復元による再整列要求</summary>
        public bool align = false;
        /// <summary>自動調整のガイドライン端点（-1:なし）</summary>
        public Point[] point = { new Point(-1, -1), new Point(-1, -1) };
        /// <summary>フォントサイズ段階</summary>
        public float[] fontPoints = { 8F, 9F, 10F, 11F, 12F, 14F, 16F, 18F, 20F, 24F };

        /// <summary>
        /// Set by the Selecting event, or by CloseWorkSpace before it removes a tab. Cleared once
        /// SelectedIndexChanged has updated child visibility.
        /// </summary>
        private bool tabChanging = false;
        private bool blnForceExit = false;
        private bool Reconnecting = false;
        private bool blnMessageDisp = false;
        private bool blnMessageing = false;
        private bool isRetrying = false;
        private bool OtherConnect = false;
        /// <summary>通常状態のウィンドウ位置・サイズ（終了時保存用）</summary>
        private Rectangle normalBounds;

        /// <summary>
        /// Index i of both arrays holds the button whose Tag is (TB)i, so the array order must
        /// follow the TB enumeration.
        /// </summary>
        private ToolStripButton[] tbButtons32;
        private ToolStripButton[] tbButtons16;
        private int tbDisp = 2;

        /// <summary>
        /// ツールバー表示（0:なし 1:小アイコン 2:大アイコン）
        /// </summary>
        public int intTbDisp
        {
            get { return tbDisp; }
            set
            {
                // A value other than 0, 1 or 2 is stored, but it hides both toolbars and leaves
                // all three menu checks off.
                tbDisp = value;
                tspMainToolbar32.Visible = (value == 2);
                tspMainToolbar16.Visible = (value == 1);
                SetMenuChecked("tb_icon_big", value == 2);
                SetMenuChecked("tb_icon_small", value == 1);
                SetMenuChecked("tb_icon_none", value == 0);
            }
        }

        public mdiParent()
        {
            InitializeComponent();

            // メニュー作成（ユーザーレベルもここで決まる）
            menuCtrl = new MenuCtrl(this);
            // When createMenu leaves mspMainMenu null, the toolbar buttons checked below are
            // hidden, and mdiParent_Load then closes the window.
            menuCtrl.createMenu();
            // ワークスペースの右クリックメニューは表示前に作る（Mono は Opening の前に表示位置を決める）
            cmsWorkSpace_Opening(cmsWorkSpace, new CancelEventArgs());

            // Created here so that Block and Unblock are available to every later restore.
            obfrm = new OperationBlockForm(this);

            // These three subscriptions are removed again in mdiParent_FormClosing.
            Program.mctrl.msgEventInformationHandler += OnMsgEventInformation;
            Program.mctrl.msgEventNotificationHandler += OnMsgEventNotification;
            Program.mctrl.msgEventDisconnectHandler += OnMsgEventDisconnect;

            // ツールバー：ボタン位置 = TB の値
            tbButtons32 = new ToolStripButton[] { tlsPrint32, tlsPrintPreview32, tlsRegistPrint32, tlsCopy32,
                tlsFontSetting32, tlsFontBig32, tlsFontSmall32, tlsCalendar32, tlsPrevDay32, tlsNextDay32, tlsNewest32,
                tlsArrowUp32, tlsArrowDown32, tlsArrowLeft32, tlsArrowRight32, tlsFourPrice32, tlsSaya32, tlsVolume32,
                tlsOpenInterest32, tlsChart32, tlsNonTimeSeriese32, tlsSayaChart32, tlsSetting32 };
            tbButtons16 = new ToolStripButton[] { tlsPrint16, tlsPrintPreview16, tlsRegistPrint16, tlsCopy16,
                tlsFontSetting16, tlsFontBig16, tlsFontSmall16, tlsCalendar16, tlsPrevDay16, tlsNextDay16, tlsNewest16,
                tlsArrowUp16, tlsArrowDown16, tlsArrowLeft16, tlsArrowRight16, tlsFourPrice16, tlsSaya16, tlsVolume16,
                tlsOpenInterest16, tlsChart16, tlsNonTimeSeriese16, tlsSayaChart16, tlsSetting16 };
            for (int i = 0; i < tbButtons32.Length; i++)
            {
                // The same enum value goes into the Tag of both sizes of a button. One handler
                // therefore serves both toolbars and reads the action from the Tag.
                tbButtons32[i].Tag = tbButtons16[i].Tag = (TB)i;
                tbButtons32[i].Click += tlsButton_Click;
                tbButtons16[i].Click += tlsButton_Click;
            }
            // メニューにない機能のボタンは表示しない
            foreach (TB_INDEX idx in Enum.GetValues(typeof(TB_INDEX)))
            {
                // Each TB_INDEX value is used both as a button position and as a TB value. The
                // button is shown only when the menu exists and GetMenuItem finds an item for its
                // TbMenuLink.
                bool visible = menuCtrl.mspMainMenu != null && menuCtrl.GetMenuItem(TbMenuLink((TB)idx)) != null;
                tbButtons32[(int)idx].Visible = tbButtons16[(int)idx].Visible = visible;
            }
            // Assigned through the setter, so the visible toolbar and the three menu checks agree
            // from the start.
            intTbDisp = 2;

            PrintCtrl.Instance.Init(this);

            // Activating another child refreshes the display from DispRequestCount.
            this.MdiChildActivate += (s, e) => DispRequestCount();
            // 自動調整のガイドラインはMDIクライアント上に描く
            foreach (MdiClient client in this.Controls.OfType<MdiClient>())
            {
                client.Paint += MdiClient_Paint;
            }
            Application.Idle += mdiParent_Idle;
            this.Shown += mdiParent_Shown;

            AddFirstWorkSpace();
        }

        #region イベント

        private void mdiParent_Load(object sender, EventArgs e)
        {
            // メニュー取得失敗時は終了
            if (menuCtrl.mspMainMenu == null)
            {
                // mdiParent_FormClosing skips SaveWindow in this case, because mspMainMenu is
                // still null.
                blnExitFlag = true;
                this.Close();
                return;
            }
            lblMessage.Visible = false;
            menuCtrl.SetServerWsStatus(Program.masterStorage.mstUsrId.wspace);

            // 前回終了時のウィンドウ状態（なければ画面いっぱい）
            if (File.Exists(Commons.GetWorkspacePath() + Commons.WINDOW_SAVE_FILE))
            {
                // With false, only the main window's bounds, state and option flags are applied.
                // Workspaces are reopened later from mdiParent_Shown if requested.
                RestoreWindow(false);
            }
            else
            {
                // Without a save file, the window takes the working area of its screen and is then
                // maximized.
                this.Bounds = Screen.FromControl(this).WorkingArea;
                this.WindowState = FormWindowState.Maximized;
            }
            // Seeds normalBounds, so SaveWindow has a rectangle even if the window is never moved
            // or resized.
            normalBounds = this.Bounds;
            DispRequestCount();
        }

        /// <summary>ログイン時に指定されたら前回終了時のワークスペースを開く</summary>
        private void mdiParent_Shown(object sender, EventArgs e)
        {
            if (Program.masterStorage.useFinishedWorkspace
                && File.Exists(Commons.GetWorkspacePath() + Commons.WINDOW_SAVE_FILE))
            {
                RestoreWindow(true);
            }
        }

        /// <summary>自動調整のガイドライン</summary>
        private void MdiClient_Paint(object sender, PaintEventArgs e)
        {
            // All four coordinates at -1 means there is no guideline to draw. Otherwise a 2-pixel
            // red dashed line joins the two points.
            if (point[0].X < 0 && point[0].Y < 0 && point[1].X < 0 && point[1].Y < 0) return;
            using (Pen pen = new Pen(Color.Red, 2))
            {
                pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                e.Graphics.DrawLine(pen, point[0], point[1]);
            }
        }

        private void mdiParent_Move(object sender, EventArgs e)
        {
            // Only bounds in the normal state are recorded, so a maximized window still saves its
            // last normal rectangle.
            if (this.WindowState == FormWindowState.Normal) normalBounds = this.Bounds;
        }

        private void mdiParent_Resize(object sender, EventArgs e)
        {
            if (this.WindowState == FormWindowState.Minimized) return;
            if (this.WindowState == FormWindowState.Normal) normalBounds = this.Bounds;

            // The menuCtrl null check covers Resize events raised before the constructor assigns
            // menuCtrl, and tiling also needs a built menu.
            if (this.blnWindowAutoAlignment && menuCtrl != null && menuCtrl.mspMainMenu != null)
            {
                LayoutMdiForm(MdiLayout.TileHorizontal);
            }
        }

        /// <summary>子ウィンドウの最小化・復元後の再整列</summary>
        private void mdiParent_Idle(object sender, EventArgs e)
        {
            if (!align) return;
            // The request is consumed once: several minimize or restore steps before the next idle
            // lead to a single re-layout.
            align = false;
            if (blnWindowAutoAlignment) LayoutMdiForm(MdiLayout.TileHorizontal);
        }

        private void mdiParent_FormClosing(object sender, FormClosingEventArgs e)
        {
            blnExitFlag = true;
            // The idle handler and message handlers are detached first, so no further callbacks
            // run into a closing window.
            Application.Idle -= mdiParent_Idle;
            Program.mctrl.msgEventInformationHandler -= OnMsgEventInformation;
            Program.mctrl.msgEventNotificationHandler -= OnMsgEventNotification;
            Program.mctrl.msgEventDisconnectHandler -= OnMsgEventDisconnect;

            if (menuCtrl.mspMainMenu != null)
            {
                // Skipped when the menu never loaded, so the early exit from Load writes no save
                // file.
                SaveWindow();
            }

            // 指標画面（Edge）を閉じる
            foreach (var driver in new[] { MenuCtrl.oseIndicative, MenuCtrl.tceIndicative, MenuCtrl.odeIndicative })
            {
                // Each browser driver is quit separately, and a failure is only logged. One
                // failing window then does not stop the others or the communication thread from
                // shutting down.
                try { if (driver != null) driver.Quit(); } catch (Exception ex) { Log4e.err("指標画面終了", ex.Message); }
            }

            // 通信スレッド終了
            if (Program.commManage != null)
            {
                Program.commManage.m_exitFlag = true;
                Program.commManage.Destruction();
            }
        }

        /// <summary>ウインドウメニュー表示時：チェック状態の反映</summary>
        public void WindowMenu_DropDownOpening(object sender, EventArgs e)
        {
            SetMenuChecked("win_auto_alignment", blnWindowAutoAlignment);
            SetMenuChecked("win_auto_adjust", blnWindowAutoAdjust);
        }

        private void tabWorkSpace_Selecting(object sender, TabControlCancelEventArgs e)
        {
            tabChanging = true;
        }

        /// <summary>選択中ワークスペースの子ウィンドウだけを表示</summary>
        private void tabWorkSpace_SelectedIndexChanged(object sender, EventArgs e)
        {
            int sel = tabWorkSpace.SelectedIndex;
            foreach (Form frm in this.MdiChildren)
            {
                // Every MDI child is cast to EpForm here, so any other kind of child would throw.
                // A child is shown only when its nWorkSpace equals the selected tab index, and
                // Visible is changed only when it differs.
                bool show = ((EpForm)frm).nWorkSpace == sel;
                if (show != frm.Visible) frm.Visible = show;
                // 本文・解説などの所有画面も一緒に
                foreach (EpForm owned in frm.OwnedForms.OfType<EpForm>())
                {
                    if (show != owned.Visible) owned.Visible = show;
                }
            }
            tabChanging = false;
        }

        /// <summary>ダブルクリックでワークスペース名変更</summary>
        private void tabWorkSpace_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Only a left double-click opens the editor. The new text reaches lstWorkSpaceInfo
            // through the TextChanged handler attached in AddWorkSpace.
            if (e.Button == MouseButtons.Left) tabWorkSpace.EditTabText(this);
        }

        /// <summary>ワークスペースの右クリックメニュー（WS_CONTEXT 順、動作はメインメニューと同じ）</summary>
        private void cmsWorkSpace_Opening(object sender, CancelEventArgs e)
        {
            // Entry i belongs to WS_CONTEXT value i, and the separator slot is empty.
            string[] links = { "ws_new", "ws_close", "ws_update", "ws_saveas", "", "ws_server_save" };
            // Items are created only on the first call, in enumeration order, so Items[(int)c]
            // below finds the item for c. Each item runs the matching main-menu item through
            // PerformMenu.
            if (cmsWorkSpace.Items.Count == 0)
            {
                foreach (WS_CONTEXT c in Enum.GetValues(typeof(WS_CONTEXT)))
                {
                    string link = links[(int)c];
                    if (c == WS_CONTEXT.WS_SEPARATER)
                    {
                        cmsWorkSpace.Items.Add(new ToolStripSeparator());
                        continue;
                    }
                    ToolStripMenuItem menu = menuCtrl.GetMenuItem(link);
                    // When the main menu lacks an item, its link is used as the caption, and the
                    // visibility pass below hides it.
                    ToolStripItem item = cmsWorkSpace.Items.Add(menu != null ? menu.Text : link);
                    item.Name = link;
                    item.Click += (s, ev) => PerformMenu(link);
                }
            }
            foreach (WS_CONTEXT c in Enum.GetValues(typeof(WS_CONTEXT)))
            {
                bool visible = c == WS_CONTEXT.WS_SEPARATER || menuCtrl.GetMenuItem(links[(int)c]) != null;
                // The separator and the server-save entry appear only when the user has server
                // workspace enabled. With it off, at most the first four entries show.
                if (c == WS_CONTEXT.WS_SEPARATER || c == WS_CONTEXT.WS_SERVER_SAVE)
                {
                    visible = visible && Program.masterStorage.mstUsrId.wspace;
                }
                cmsWorkSpace.Items[(int)c].Visible = visible;
            }
            // The menu stays shut while the main menu is missing or disabled, the same guard
            // PerformMenu uses.
            if (menuCtrl.mspMainMenu == null || !menuCtrl.mspMainMenu.Enabled) e.Cancel = true;
        }

        /// <summary>ツールバーボタン</summary>
        private void tlsButton_Click(object sender, EventArgs e)
        {
            TB tb = (TB)((ToolStripItem)sender).Tag;
            // This first switch handles buttons that work without an active child and returns. The
            // remaining buttons need an EpForm.
            switch (tb)
            {
                case TB.PRINT: PrintCtrl.Instance.Print(sender, e); return;
                case TB.PRINT_PREVIEW: PrintCtrl.Instance.PrintPreview(sender, e); return;
                case TB.COPY: PrintCtrl.Instance.PrintCopy(sender, e); return;
                case TB.REGIST_PRINT:
                case TB.CHART:
                case TB.NON_TIME:
                case TB.SAYA_CHART:
                    PerformMenu(TbMenuLink(tb));
                    return;
            }

            EpForm frm = this.ActiveMdiChild as EpForm;
            // With no active child, or one that is not an EpForm, the remaining buttons have no
            // effect.
            if (frm == null) return;
            switch (tb)
            {
                case TB.FONT_SETTING: frm.FontSetting(); break;
                case TB.FONT_BIG: frm.FontBig(); break;
                case TB.FONT_SMALL: frm.FontSmall(); break;
                case TB.CALENDAR: frm.Calendar(); break;
                case TB.PREV_DAY: frm.PrevDay(); break;
                case TB.NEXT_DAY: frm.NextDay(); break;
                case TB.NEWEST: frm.NewestDay(); break;
                // 同一取引所の他銘柄・他取引所の同一銘柄（銘柄マスタの前後）
                case TB.UP: ChangeBrand(frm, frm.mstRefcd.brdprev); break;
                case TB.DOWN: ChangeBrand(frm, frm.mstRefcd.brdnext); break;
                case TB.LEFT: ChangeBrand(frm, frm.mstRefcd.excprev); break;
                case TB.RIGHT: ChangeBrand(frm, frm.mstRefcd.excnext); break;
                // 現在値画面の右クリックメニューと同じ
                case TB.FOUR_PRICE: PerformContextMenu(frm, "four_price"); break;
                case TB.SAYA: PerformContextMenu(frm, "saya_block"); break;
                case TB.VOL: PerformContextMenu(frm, "volume"); break;
                case TB.OI: PerformContextMenu(frm, "openint"); break;
                default: break;
            }
        }
        #endregion

        #region ツールバー・メニュー補助

        /// <summary>ツールバーボタンに対応するメニュー(filelink)</summary>
        private static string TbMenuLink(TB tb)
        {
            // Only four buttons open menu items; every other value maps to the empty string.
            switch (tb)
            {
                case TB.REGIST_PRINT: return "regist_print";
                case TB.CHART: return "new_chart";
                case TB.NON_TIME: return "not_time_series";
                case TB.SAYA_CHART: return "saya_chart";
                default: return "";
            }
        }

        /// <summary>メインメニューの項目を実行</summary>
        private void PerformMenu(string link)
        {
            if (menuCtrl.mspMainMenu == null || !menuCtrl.mspMainMenu.Enabled) return;
            ToolStripMenuItem menu = menuCtrl.GetMenuItem(link);
            // PerformClick runs the menu item's own handler, so toolbar and context-menu actions
            // behave exactly like the menu. A missing item is ignored.
            if (menu != null) menu.PerformClick();
        }

        private void SetMenuChecked(string link, bool check)
        {
            // Returns quietly while the menu is not built, so callers need no check of their own.
            if (menuCtrl == null || menuCtrl.mspMainMenu == null) return;
            ToolStripMenuItem menu = menuCtrl.GetMenuItem(link);
            if (menu != null) menu.Checked = check;
        }

        /// <summary>子ウィンドウの右クリックメニュー項目を実行</summary>
        private static void PerformContextMenu(EpForm frm, string name)
        {
            if (frm.ContextMenuStrip == null) return;
            // Items.Find with true also searches submenus. Only the first match is clicked, and
            // only while it is Available.
            ToolStripItem[] items = frm.ContextMenuStrip.Items.Find(name, true);
            if (items.Length > 0 && items[0].Available) items[0].PerformClick();
        }

        /// <summary>マスタにある銘柄なら切り替える</summary>
        private static void ChangeBrand(EpForm frm, string refcd)
        {
            // Empty or unknown codes are ignored, and the window stays on its current symbol.
            if (string.IsNullOrEmpty(refcd) || !Program.masterStorage.dicMstRefcd.ContainsKey(refcd)) return;
            frm.ChangeBrand(refcd);
        }

        /// <summary>
        /// ティッカー表示中は最大化ボタンを出さず、ティッカーの上に収める
        /// </summary>
        public void AdjustWindowSize()
        {
            TickerForm ticker = MenuCtrl._tickerForm;
            if (ticker == null || ticker.IsDisposed)
            {
                this.MaximizeBox = true;
                return;
            }
            this.MaximizeBox = false;
            if (this.WindowState == FormWindowState.Maximized)
            {
                Rectangle wa = Screen.FromControl(this).WorkingArea;
                this.WindowState = FormWindowState.Normal;
                // The window leaves the maximized state and spans the working area down to the
                // ticker's top. Example: working area top 0 and ticker top 980 give height 980,
                // unless MinimumSize.Height is larger.
                this.Bounds = new Rectangle(wa.Left, wa.Top, wa.Width, Math.Max(ticker.Top - wa.Top, this.MinimumSize.Height));
            }
        }
        #endregion

        #region ワークスペース

        /// <summary>ワークスペースがなければ作成</summary>
        public void AddFirstWorkSpace()
        {
            if (tabWorkSpace.TabCount > 0) return;
            // The running counter names the tab, so the first call creates "ワークスペース : 1".
            AddWorkSpace(string.Format("ワークスペース : {0}", ++currWsNo));
            tabWorkSpace.SelectedIndex = 0;
        }

        /// <summary>ワークスペース（タブ）追加</summary>
        public void AddWorkSpace(string caption, WORK_SPACE_INFO wsi = null)
        {
            WORK_SPACE_INFO info = new WORK_SPACE_INFO();
            info.wsname = caption.Trim();
            // Taken before the tab is added, so it equals the new tab's index and its position in
            // lstWorkSpaceInfo.
            info.wsno = tabWorkSpace.TabCount;
            if (wsi != null)
            {
                info.filename = wsi.filename;
                info.initalign = wsi.initalign;
            }
            lstWorkSpaceInfo.Add(info);

            TabPage page = new TabPage(caption);
            // タブ名変更（ダブルクリック、サーバー保存）をワークスペース名へ
            page.TextChanged += (s, e) =>
            {
                // The index is looked up when the text changes, because earlier tabs may have been
                // removed since this page was added.
                int idx = tabWorkSpace.TabPages.IndexOf(page);
                if (0 <= idx && idx < lstWorkSpaceInfo.Count) lstWorkSpaceInfo[idx].wsname = page.Text.Trim();
            };
            tabWorkSpace.TabPages.Add(page);
        }

        /// <summary>ワークスペース数の上限確認</summary>
        public bool CheckOpenWorkSpace()
        {
            int max = Program.masterStorage.serverInfo.WORKSPACEMAX;
            // A maximum of 0 or less means no limit. With 5 allowed and 5 tabs open, a sixth is
            // refused.
            if (0 < max && max <= tabWorkSpace.TabCount)
            {
                MessageBox.Show(this, string.Format("ワークスペースは{0}個迄です。", max), "ワークスペース数オーバー",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            return true;
        }

        /// <summary>
        /// ワークスペースを閉じる
        /// </summary>
        /// <param name="wsno">ワークスペース番号（-1:選択中）</param>
        /// <param name="force">確認なし</param>
        /// <param name="addFirst">全て閉じたら新規ワークスペースを作る</param>
        public void CloseWorkSpace(int wsno = -1, bool force = false, bool addFirst = true)
        {
            if (wsno < 0) wsno = tabWorkSpace.SelectedIndex;
            // After -1 is mapped to the selected tab, an index outside the tabs does nothing.
            if (wsno < 0 || tabWorkSpace.TabCount <= wsno) return;

            if (!force && DialogResult.Yes != MessageBox.Show(this,
                    string.Format("ワークスペース【{0}】を閉じます。\n\nよろしいですか？", tabWorkSpace.TabPages[wsno].Text.Trim()),
                    "ワークスペースを閉じる", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                return;
            }

            ForceCloseFlg = true;
            foreach (Form frm in this.MdiChildren)
            {
                if (((EpForm)frm).nWorkSpace == wsno) frm.Close();
            }
            // 後ろのワークスペースの番号を詰める
            foreach (Form frm in this.MdiChildren)
            {
                // Children of later workspaces move down by one, so nWorkSpace keeps matching tab
                // indexes. Closing workspace 1 of 0 to 3 turns 2 into 1 and 3 into 2.
                if (((EpForm)frm).nWorkSpace > wsno) ((EpForm)frm).nWorkSpace--;
            }
            lstWorkSpaceInfo.RemoveAt(wsno);
            // Set because removing the tab can change the selection. The direct call below clears
            // it and refreshes visibility.
            tabChanging = true;
            tabWorkSpace.TabPages.RemoveAt(wsno);
            ForceCloseFlg = false;

            if (addFirst) AddFirstWorkSpace();
            // Called directly, so visibility is refreshed even when removing the tab raised no
            // SelectedIndexChanged.
            tabWorkSpace_SelectedIndexChanged(tabWorkSpace, null);
        }

        /// <summary>全てのワークスペースを閉じる</summary>
        public void CloseAllWorkSpace()
        {
            if (DialogResult.Yes != MessageBox.Show(this, "全てのワークスペースを閉じます。\n\nよろしいですか？",
                    "全てのワークスペースを閉じる", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                return;
            }
            // Closes from the last tab to the first, so no later workspace needs renumbering, and
            // asks only once for all of them. A fresh tab is added only after the last close.
            for (int i = tabWorkSpace.TabCount - 1; 0 <= i; i--)
            {
                CloseWorkSpace(i, true, false);
            }
            AddFirstWorkSpace();
        }

        /// <summary>
        /// ワークスペース情報収集
        /// </summary>
        public WORK_SPACE_INFO CollectWorkSpaceInfo(int ws, string filename = null)
        {
            WORK_SPACE_INFO wsi = new WORK_SPACE_INFO();
            // An explicit file name overrides the one stored for the workspace, as SaveWorkSpace
            // passes after choosing a file.
            wsi.filename = filename ?? lstWorkSpaceInfo[ws].filename;
            wsi.wsno = ws;
            wsi.wsname = tabWorkSpace.TabPages[ws].Text.Trim();
            wsi.openform = lstWorkSpaceInfo[ws].openform;
            wsi.initalign = lstWorkSpaceInfo[ws].initalign;

            // Children are taken in startup order, and disposed forms are skipped. Restoring by
            // suno therefore recreates them in the same order.
            foreach (EpForm frm in this.MdiChildren.Cast<EpForm>()
                .Where(f => f.nWorkSpace == ws && !f.IsDisposed).OrderBy(f => f.nStartupNo))
            {
                try
                {
                    // A child that fails to collect is logged and left out, and the rest of the
                    // workspace is still saved.
                    CHILD_SAVE_INFO child = CollectChildInfo(frm);
                    if (child != null) wsi.child.Add(child);
                }
                catch (Exception ex)
                {
                    Log4e.err("ワークスペース情報収集", frm.Name + " " + ex.Message);
                }
            }
            return wsi;
        }

        /// <summary>子ウィンドウ1つの保存情報</summary>
        private CHILD_SAVE_INFO CollectChildInfo(EpForm frm)
        {
            CHILD_SAVE_INFO child = new CHILD_SAVE_INFO();
            child.ident = frm.formIdent;
            child.stat = frm.WindowState;
            child.prevstat = frm.prevStatus;
            child.active = (frm == this.ActiveMdiChild);
            // Minimized or maximized windows save RestoreBounds, the rectangle they return to,
            // rather than their current bounds.
            Rectangle b = frm.WindowState == FormWindowState.Normal ? frm.Bounds : frm.RestoreBounds;
            child.top = b.Top;
            child.left = b.Left;
            child.width = b.Width;
            child.height = b.Height;
            child.suno = frm.nStartupNo;
            child.font_nm = frm.Font.Name;
            child.font_sz = frm.Font.SizeInPoints;
            child.font_st = (int)frm.Font.Style;

            switch (frm.formIdent)
            {
                case FORM_IDENT.QUOTE:
                    {
                        QuoteForm q = (QuoteForm)frm;
                        child.refcd = q.mstRefcd.refcd;
                        child.tdate = q.initDate;
                        child.quote_view_key = q.quoteViewKey;
                        // Quote windows keep their own font fields, which replace the form font
                        // recorded above.
                        child.font_nm = q.fontName;
                        child.font_sz = q.fontSize;
                        child.font_st = (int)q.fontStyle;
                        child.font_idx = q.fontIndex;
                    }
                    break;
                case FORM_IDENT.QUOTE_OTHER:
                    {
                        QuoteOtherForm q = (QuoteOtherForm)frm;
                        child.subident = (QuoteOtherForm.DT_OTHER)q.dispType;
                        child.refcd = q.mstRefcd.refcd;
                        child.dlvm = q.cmbSelDlvm;
                        child.tdate = q.initDate;
                        child.combo = q.cmbIndex;
                        child.quote_view_key = q.quoteViewKey;
                        child.font_nm = q.fontName;
                        child.font_sz = q.fontSize;
                        child.font_st = (int)q.fontStyle;
                        child.font_idx = q.fontIndex;
                    }
                    break;
                case FORM_IDENT.SNAPSHOT:
                    {
                        SnapshotForm s = (SnapshotForm)frm;
                        child.snapcd = s.snapshotCode;
                        child.snaptype = s.snapshotType;
                    }
                    break;
                case FORM_IDENT.CHART:
                case FORM_IDENT.CHART_NONTIME:
                case FORM_IDENT.CHART_SAYA:
                    {
                        CHART_SAVE_INFO csi = new CHART_SAVE_INFO();
                        ((ChartFrm)frm).SaveChartInfo(ref csi);
                        child.chartSaveInfo = csi;
                    }
                    break;
                case FORM_IDENT.MARKET_HEADLINE:
                case FORM_IDENT.NEWS_HEADLINE:
                    child.menuitem = ((LiteralHeadFrm)frm).menuitem;
                    break;
                case FORM_IDENT.LINK:
                    {
                        WebForm w = (WebForm)frm;
                        child.linkurl = w.linkurl;
                        child.title = w.title;
                        child.menuitem = w.menuitem;
                    }
                    break;
                case FORM_IDENT.VIEW_CHART:
                    {
                        ViewChartFrm v = (ViewChartFrm)frm;
                        child.refcd = v.mstRefcd.refcd;
                        child.dlvm = v.dlvm;
                        child.quote_view_key = v.quoteViewKey;
                    }
                    break;
                // Any other kind of form returns null and is left out of the saved workspace.
                default:
                    // 本文・設定画面などは保存しない
                    return null;
            }
            return child;
        }

        /// <summary>
        /// 保存情報から子ウィンドウを復元（アクティブだったウィンドウを前面に）
        /// </summary>
        public void RestoreForm(int wsno, WORK_SPACE_INFO wsi)
        {
            // Skips this bookkeeping when wsno has no entry in lstWorkSpaceInfo; the children are
            // still restored.
            if (wsno < lstWorkSpaceInfo.Count)
            {
                lstWorkSpaceInfo[wsno].openform = wsi.openform;
                lstWorkSpaceInfo[wsno].initalign = wsi.initalign;
            }

            EpForm active = null;
            // Children are recreated in ascending startup number. Each restorer returns the form
            // only when it was the active one, so null can also mean a form that was restored but
            // not active.
            foreach (CHILD_SAVE_INFO child in wsi.child.OrderBy(c => c.suno))
            {
                EpForm frm = null;
                switch (child.ident)
                {
                    case FORM_IDENT.QUOTE: frm = RestoreFormInfoQuote(wsno, child); break;
                    case FORM_IDENT.QUOTE_OTHER: frm = RestoreFormInfoQuoteOther(wsno, child); break;
                    case FORM_IDENT.SNAPSHOT: frm = RestoreFormInfoSnapshot(wsno, child); break;
                    case FORM_IDENT.CHART:
                    case FORM_IDENT.CHART_NONTIME:
                    case FORM_IDENT.CHART_SAYA: frm = RestoreFormInfoChart(wsno, child); break;
                    case FORM_IDENT.MARKET_HEADLINE: frm = RestoreFormInfoMarketHeadLine(wsno, child); break;
                    case FORM_IDENT.MARKET_BODY: frm = RestoreFormInfoMarketBody(wsno, child); break;
                    case FORM_IDENT.NEWS_HEADLINE: frm = RestoreFormInfoNewsHeadLine(wsno, child); break;
                    case FORM_IDENT.NEWS_BODY: frm = RestoreFormInfoNewsBody(wsno, child); break;
                    case FORM_IDENT.CHART_BODY: frm = RestoreFormInfoChartBody(wsno, child); break;
                    case FORM_IDENT.LINK: frm = RestoreFormInfoUrlLink(wsno, child); break;
                    case FORM_IDENT.VIEW_CHART: frm = RestoreFormInfoViewChart(wsno, child); break;
                    default: frm = RestoreFormInfoOther(wsno, child); break;
                }
                // If several entries were saved as active, the last one restored wins.
                if (frm != null) active = frm;
                // Keeps new windows numbered after the restored ones: restoring suno 0, 3 and 4
                // leaves currStartupNo at least 5.
                currStartupNo = Math.Max(currStartupNo, child.suno + 1);
            }

            // 表示は選択中のワークスペースのみ
            if (wsno == tabWorkSpace.SelectedIndex)
            {
                // Forms restored into other tabs stay hidden. Only the selected workspace is
                // shown, and its active form is brought forward.
                tabWorkSpace_SelectedIndexChanged(tabWorkSpace, null);
                if (active != null && !active.IsDisposed) active.Activate();
            }
        }

        /// <summary>復元した子ウィンドウの共通設定</summary>
        private void SetRestoreInfo(EpForm frm, int wsno, CHILD_SAVE_INFO child)
        {
            frm.formIdent = child.ident;
            frm.Disposed += menuCtrl.clientDisposed;
            frm.windowState = child.stat;
            frm.prevStatus = child.prevstat;
            frm.winLocation = new Point(child.left, child.top);
            frm.winSize = new Size(child.width, child.height);
            frm.nWorkSpace = wsno;
            frm.nStartupNo = child.suno;
            // The saved rectangle is kept in winLocation and winSize and also applied as live
            // bounds before the saved state. prevJBStatus then takes the state that results.
            frm.Top = child.top;
            frm.Left = child.left;
            frm.Width = child.width;
            frm.Height = child.height;
            frm.WindowState = child.stat;
            frm.prevJBStatus = frm.WindowState;
        }

        private EpForm RestoreFormInfoQuote(int wsno, CHILD_SAVE_INFO child)
        {
            QuoteForm frmChild = null;
            try
            {
                // An empty saved date is replaced by the fixed value "99999999" before the form is
                // built.
                frmChild = new QuoteForm(this, child.refcd, string.IsNullOrEmpty(child.tdate) ? "99999999" : child.tdate);
                SetRestoreInfo(frmChild, wsno, child);
                frmChild.quoteViewKey = child.quote_view_key ?? "";
                // A saved font is applied only when it has a name and a positive size; otherwise
                // the form keeps its default.
                if (!string.IsNullOrEmpty(child.font_nm) && 0 < child.font_sz) frmChild.setInitFont(child.font_nm, child.font_sz, (FontStyle)child.font_st);
                frmChild.Initial();
                // Initial can leave the form disposed. That case returns null and skips the
                // operation log.
                if (frmChild.IsDisposed) return null;
                OpeLog.log(OpeLog.LV1["QUOTE"], OpeLog.Q_LV2["QUOTE"], child.refcd);
                return child.active ? frmChild : null;
            }
            catch (Exception ex)
            {
                Log4e.err("現在値フォーム復元", string.Format("作成失敗({0})", ex.Message), ex.StackTrace);
                // A partly built form is disposed, so a failed entry leaves no window behind, and
                // the remaining entries are still restored.
                if (frmChild != null) frmChild.Dispose();
                return null;
            }
        }

        private EpForm RestoreFormInfoQuoteOther(int wsno, CHILD_SAVE_INFO child)
        {
            QuoteOtherForm frmChild = null;
            try
            {
                frmChild = new QuoteOtherForm(this, (int)child.subident, child.refcd, child.dlvm ?? "",
                    string.IsNullOrEmpty(child.tdate) ? "99999999" : child.tdate);
                SetRestoreInfo(frmChild, wsno, child);
                frmChild.quoteViewKey = child.quote_view_key ?? "";
                if (!string.IsNullOrEmpty(child.font_nm) && 0 < child.font_sz) frmChild.setInitFont(child.font_nm, child.font_sz, (FontStyle)child.font_st);
                frmChild.Initial();
                if (frmChild.IsDisposed) return null;
                return child.active ? frmChild : null;
            }
            catch (Exception ex)
            {
                Log4e.err("他市場現在値フォーム復元", string.Format("作成失敗({0})", ex.Message), ex.StackTrace);
                if (frmChild != null) frmChild.Dispose();
                return null;
            }
        }

        private EpForm RestoreFormInfoSnapshot(int wsno, CHILD_SAVE_INFO child)
        {
            SnapshotForm frmChild = null;
            try
            {
                // ポートフォリオ（MPF+メニュー種別）はメニュー種別を渡す
                string menutyp = child.snapcd != null && child.snapcd.StartsWith("MPF") ? child.snapcd.Substring(3) : "";
                // A code beginning with "MPF" passes the rest as the menu type, so "MPF12" gives
                // "12". Other codes pass an empty string.
                frmChild = new SnapshotForm(this, child.snapcd, child.snaptype ?? "", menutyp);
                SetRestoreInfo(frmChild, wsno, child);
                frmChild.Initial();
                if (frmChild.IsDisposed) return null;
                OpeLog.log(OpeLog.LV1["SNAPSHOT"], "0", child.snapcd);
                return child.active ? frmChild : null;
            }
            catch (Exception ex)
            {
                Log4e.err("スナップショットフォーム復元", string.Format("作成失敗({0})", ex.Message), ex.StackTrace);
                if (frmChild != null) frmChild.Dispose();
                return null;
            }
        }

        private EpForm RestoreFormInfoChart(int wsno, CHILD_SAVE_INFO child)
        {
            ChartFrm frmChild = null;
            try
            {
                // No form is built without saved chart settings, or when IsOpenChart returns
                // false.
                if (child.chartSaveInfo == null || !IsOpenChart()) return null;
                frmChild = new ChartFrm(this, child.chartSaveInfo);
                SetRestoreInfo(frmChild, wsno, child);
                // CHART and CHART_SAYA forms receive chart message events, only CHART receives
                // alerts, and CHART_NONTIME receives neither.
                if (child.ident == FORM_IDENT.CHART || child.ident == FORM_IDENT.CHART_SAYA)
                {
                    Program.mctrl.msgEventChartHandler += frmChild.OnMsgEventChart;
                }
                if (child.ident == FORM_IDENT.CHART)
                {
                    Program.mctrl.setChartAlertHandler += frmChild.SetEventChartAlert;
                }
                return child.active ? frmChild : null;
            }
            catch (Exception ex)
            {
                Log4e.err("チャートフォーム復元", string.Format("作成失敗({0})", ex.Message), ex.StackTrace);
                if (frmChild != null) frmChild.Dispose();
                return null;
            }
        }

        /// <summary>ファイルからワークスペースを開く</summary>
        public void OpenWorkSpace()
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.InitialDirectory = Path.GetFullPath(Commons.GetWorkspacePath());
                dlg.Filter = WorkSpaceFilter();
                if (dlg.ShowDialog(this) != DialogResult.OK) return;

                WORK_SPACE_INFO wsi = ReadJson<WORK_SPACE_INFO>(dlg.FileName);
                // A file ReadJson cannot read gives null. Only a warning is shown, and no
                // workspace is added.
                if (wsi == null)
                {
                    MessageBox.Show(this, "ワークスペースファイルを読み込めませんでした。", "ワークスペースオープン失敗",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // The chosen path is kept, so a later plain save writes back to the same file.
                wsi.filename = dlg.FileName;
                // Input is blocked and FormRestoreFlg is raised only around the restore itself.
                obfrm.Block();
                FormRestoreFlg = true;
                OpenWorkspaceData(wsi);
                FormRestoreFlg = false;
                obfrm.Unblock();
            }
        }

        /// <summary>新しいワークスペースに展開</summary>
        public void OpenWorkspaceData(WORK_SPACE_INFO wsi)
        {
            // The name is padded with a space on each side, the same form SaveWorkSpace gives tab
            // captions.
            AddWorkSpace(" " + wsi.wsname + " ", wsi);
            currWsNo++;
            int idx = tabWorkSpace.TabCount - 1;
            // The new tab is selected before RestoreForm, so its children are shown and its active
            // form activated.
            tabWorkSpace.SelectedIndex = idx;
            RestoreForm(idx, wsi);
        }

        /// <summary>開いているワークスペースに展開し直す</summary>
        public void OpenSameWorkspaceData(int idx, WORK_SPACE_INFO wsi)
        {
            ForceCloseFlg = true;
            foreach (Form frm in this.MdiChildren)
            {
                if (((EpForm)frm).nWorkSpace == idx) frm.Close();
            }
            ForceCloseFlg = false;
            // The old children are closed first, and openform is reset before RestoreForm copies
            // in the saved value.
            lstWorkSpaceInfo[idx].openform = 0;
            tabWorkSpace.SelectedIndex = idx;
            RestoreForm(idx, wsi);
        }

        /// <summary>ワークスペース保存（ファイル未定なら名前を付けて保存）</summary>
        public void UpdateWorkSpace()
        {
            // With saveAs false, the dialog opens only when this workspace has no file yet.
            SaveWorkSpace(tabWorkSpace.SelectedIndex, false);
        }

        /// <summary>名前を付けて保存</summary>
        public void SaveAsWorkSpace()
        {
            SaveWorkSpace(tabWorkSpace.SelectedIndex, true);
        }

        /// <summary>全てのワークスペース保存</summary>
        public void UpdateAllWorkSpace()
        {
            for (int i = 0; i < tabWorkSpace.TabCount; i++)
            {
                // A workspace without a file is selected first, so the user sees which tab the
                // save dialog is for. Cancelling that dialog stops the loop and leaves later
                // workspaces unsaved.
                if (string.IsNullOrEmpty(lstWorkSpaceInfo[i].filename)) tabWorkSpace.SelectedIndex = i;
                if (!SaveWorkSpace(i, false)) return;
            }
        }

        private bool SaveWorkSpace(int ws, bool saveAs)
        {
            if (ws < 0) return false;
            string file = lstWorkSpaceInfo[ws].filename;
            if (saveAs || string.IsNullOrEmpty(file))
            {
                using (SaveFileDialog dlg = new SaveFileDialog())
                {
                    string dir = Path.GetFullPath(Commons.GetWorkspacePath());
                    // The folder is created if missing, so the dialog can open in it.
                    Directory.CreateDirectory(dir);
                    dlg.InitialDirectory = dir;
                    dlg.Filter = WorkSpaceFilter();
                    // The suggested name is the tab caption without spaces or colons: "ワークスペース :
                    // 2" becomes "ワークスペース2".
                    dlg.FileName = tabWorkSpace.TabPages[ws].Text.Trim().Replace(" ", "").Replace(":", "");
                    if (dlg.ShowDialog(this) != DialogResult.OK) return false;
                    file = dlg.FileName;
                }
                lstWorkSpaceInfo[ws].filename = file;
                // The tab is renamed after the file, and its TextChanged handler copies the new
                // name into lstWorkSpaceInfo.
                tabWorkSpace.TabPages[ws].Text = " " + Path.GetFileNameWithoutExtension(file) + " ";
            }
            // The workspace keeps its new file name even when writing fails, so the next plain
            // save targets the same file.
            if (!WriteJson(file, CollectWorkSpaceInfo(ws, file)))
            {
                MessageBox.Show(this, "ワークスペースの保存に失敗しました。", "ワークスペース保存失敗",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        private static string WorkSpaceFilter()
        {
            // Workspace files share the extension of the exit save file, so both appear under the
            // same dialog filter.
            string ext = Path.GetExtension(Commons.WINDOW_SAVE_FILE);
            return string.Format("ワークスペース (*{0})|*{0}|すべてのファイル (*.*)|*.*", ext);
        }

        /// <summary>
        /// 終了時の状態保存
        /// </summary>
        private void SaveWindow()
        {
            WINDOW_INFO wi = new WINDOW_INFO();
            // A minimized window is saved as normal, so the next start does not open minimized.
            wi.stat = this.WindowState == FormWindowState.Minimized ? FormWindowState.Normal : this.WindowState;
            // normalBounds is used instead of Bounds, so a maximized window saves the normal
            // rectangle it had before.
            wi.top = normalBounds.Top;
            wi.left = normalBounds.Left;
            wi.width = normalBounds.Width;
            wi.height = normalBounds.Height;
            wi.toolbar = intTbDisp;
            wi.autofont = blnAutoFont;
            wi.winalign = blnWindowAutoAlignment;
            wi.winadjust = blnWindowAutoAdjust;
            wi.seltab = tabWorkSpace.SelectedIndex;
            wi.level = Program.masterStorage.userlevel;
            // Every tab is saved in tab order, so seltab and the restored tab indexes line up.
            for (int i = 0; i < tabWorkSpace.TabCount; i++)
            {
                wi.wsi.Add(CollectWorkSpaceInfo(i));
            }
            TickerForm ticker = MenuCtrl._tickerForm;
            if (ticker != null && !ticker.IsDisposed)
            {
                wi.ticker.visible = true;
                wi.ticker.location = ticker.Location;
                wi.ticker.size = ticker.Size;
            }
            wi.ind_ose = IndicativeInfo(MenuCtrl.oseIndicative);
            wi.ind_tce = IndicativeInfo(MenuCtrl.tceIndicative);
            wi.ind_ode = IndicativeInfo(MenuCtrl.odeIndicative);

            string path = Commons.GetWorkspacePath();
            Directory.CreateDirectory(path);
            // A write failure is only logged by WriteJson, and closing goes on.
            WriteJson(path + Commons.WINDOW_SAVE_FILE, wi);
        }

        private static INDICATIVE_INFO IndicativeInfo(OpenQA.Selenium.Edge.EdgeDriver driver)
        {
            INDICATIVE_INFO info = new INDICATIVE_INFO();
            // A closed browser window is saved as not visible. If asking the driver for its window
            // fails, visible is reset so the window is not reopened.
            if (driver == null) return info;
            try
            {
                info.visible = true;
                info.location = driver.Manage().Window.Position;
                info.size = driver.Manage().Window.Size;
            }
            catch (Exception ex)
            {
                info.visible = false;
                Log4e.err("指標画面情報", ex.Message);
            }
            return info;
        }

        /// <summary>
        /// 前回終了時の状態を復元
        /// </summary>
        /// <param name="wsOpen">true:ワークスペース・ティッカー・指標も開く　false:メインウィンドウのみ</param>
        public void RestoreWindow(bool wsOpen)
        {
            WINDOW_INFO wi = ReadJson<WINDOW_INFO>(Commons.GetWorkspacePath() + Commons.WINDOW_SAVE_FILE);
            if (wi == null)
            {
                if (wsOpen)
                {
                    MessageBox.Show(this, "前回終了時のワークスペース保存ファイルを読み込めませんでした。", "ワークスペース",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return;
            }

            if (!wsOpen)
            {
                // Bounds are applied only when the saved size is positive. State, toolbar and
                // option flags are applied either way.
                if (0 < wi.width && 0 < wi.height)
                {
                    this.StartPosition = FormStartPosition.Manual;
                    this.Bounds = new Rectangle(wi.left, wi.top, wi.width, wi.height);
                }
                this.WindowState = wi.stat;
                intTbDisp = wi.toolbar;
                blnAutoFont = wi.autofont;
                SetMenuChecked("font_auto_adjust", blnAutoFont);
                blnWindowAutoAlignment = wi.winalign;
                blnWindowAutoAdjust = wi.winadjust;
                return;
            }

            obfrm.Block();
            FormRestoreFlg = true;

            // 今のワークスペースを閉じて前回のものに置き換える
            for (int i = tabWorkSpace.TabCount - 1; 0 <= i; i--)
            {
                // All current workspaces are closed without asking and without the automatic
                // replacement tab, because the saved ones follow.
                CloseWorkSpace(i, true, false);
            }
            // Every tab is created before any child is restored, because RestoreForm needs each
            // workspace's entry in lstWorkSpaceInfo.
            foreach (WORK_SPACE_INFO wsinfo in wi.wsi)
            {
                AddWorkSpace(" " + wsinfo.wsname + " ", wsinfo);
                currWsNo++;
            }
            // Adds a tab only when the save file held no workspaces.
            AddFirstWorkSpace();
            // A saved tab index outside the current tabs falls back to the first tab.
            tabWorkSpace.SelectedIndex = (0 <= wi.seltab && wi.seltab < tabWorkSpace.TabCount) ? wi.seltab : 0;
            for (int i = 0; i < wi.wsi.Count; i++)
            {
                RestoreForm(i, wi.wsi[i]);
                // DoEvents lets pending window messages run between workspaces during a long
                // restore.
                Application.DoEvents();
            }
            // Visibility is refreshed once all workspaces are filled, calling Selecting first to
            // mirror a normal tab switch.
            tabWorkSpace_Selecting(tabWorkSpace, null);
            tabWorkSpace_SelectedIndexChanged(tabWorkSpace, null);

            // The ticker is reopened only if none is showing, and the main window is then fitted
            // above it.
            if (wi.ticker.visible && (MenuCtrl._tickerForm == null || MenuCtrl._tickerForm.IsDisposed))
            {
                MenuCtrl._tickerForm = new TickerForm(wi.ticker.location, wi.ticker.size);
                MenuCtrl._tickerForm.Owner = this;
                MenuCtrl._tickerForm.Disposed += menuCtrl.tickerDisposed;
                MenuCtrl._tickerForm.Show();
                AdjustWindowSize();
            }
            // Each browser window is reopened at its saved position and size, only when it was
            // visible and its driver is not already running.
            if (wi.ind_ose.visible && MenuCtrl.oseIndicative == null)
            {
                MenuCtrl.oseIndicative = Commons.ShowEdge("?exchange=ose", wi.ind_ose.location, wi.ind_ose.size, ref MenuCtrl.oseProcessId, this);
            }
            if (wi.ind_tce.visible && MenuCtrl.tceIndicative == null)
            {
                MenuCtrl.tceIndicative = Commons.ShowEdge("?exchange=tce", wi.ind_tce.location, wi.ind_tce.size, ref MenuCtrl.tceProcessId, this);
            }
            if (wi.ind_ode.visible && MenuCtrl.odeIndicative == null)
            {
                MenuCtrl.odeIndicative = Commons.ShowEdge("?exchange=ODE", wi.ind_ode.location, wi.ind_ode.size, ref MenuCtrl.odeProcessId, this);
            }

            FormRestoreFlg = false;
            obfrm.Unblock();
        }

        private static bool WriteJson<T>(string file, T data)
        {
            try
            {
                // FileMode.Create replaces any existing file, so each save rewrites it completely.
                using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write))
                {
                    JsonSerializer.Serializer<T>().WriteObject(fs, data);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log4e.err("ワークスペース保存", file + " " + ex.Message);
                return false;
            }
        }

        private static T ReadJson<T>(string file) where T : class
        {
            try
            {
                // Any error, including a missing file, is logged and returns null, which callers
                // treat as unreadable.
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    return (T)JsonSerializer.Serializer<T>().ReadObject(fs);
                }
            }
            catch (Exception ex)
            {
                Log4e.err("ワークスペース読込", file + " " + ex.Message);
                return null;
            }
        }
        #endregion
    }
}
