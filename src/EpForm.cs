/*
 * Provides a base MDI child form that snaps to sibling windows and to the parent's edges while it
 * is dragged or resized, plus empty virtual hooks for data events, fonts, history navigation and
 * printing that derived forms override. A drag is expected to run as ResizeStart with the starting
 * bounds, then repeated Moving or Resizing calls, then ResizeFinish. Each Moving or Resizing pass
 * records the snap target in rectResult, writes the guide-line endpoints into the parent's shared
 * point array and shows or moves a small floating dock icon. ResizeFinish applies whichever target
 * fields were set, then clears the guide line and the icon. ChildSizeChanged separately raises the
 * parent's align flag when this window is minimized or restored from minimized.
 */
namespace zenlezo {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;
    using Microsoft.Web.WebView2.WinForms;
    using System.Drawing.Printing;
    using System.Runtime.InteropServices;
    using System.Resources;
    using System.Globalization;
    
    /// <summary>
    /// Base class for the application's MDI children; snapping and workspace filtering treat every
    /// MDI child as an EpForm.
    /// </summary>
    public class EpForm : Form {
        /// <summary>
        /// Guide-line modes for drawGuideLine: CLEAR hides the line, VERT draws a vertical line at
        /// an x, HORZ draws a horizontal line at a y.
        /// </summary>
        private enum GUIDE { CLEAR, VERT, HORZ };
        /// <summary>
        /// Workspace index; only siblings whose value equals the parent's selected workspace tab
        /// are snap candidates.
        /// </summary>
        public int nWorkSpace = 0;
        public int nStartupNo = 0;
        public int nZOrder = 0;
        public bool blnActive;

        public FormWindowState windowState = FormWindowState.Normal;
        public Point winLocation = new Point(0, 0);
        public Size winSize = new Size(0, 0);

        /// <summary>
        /// Default value returned by GetHwH; derived forms may change it.
        /// </summary>
        protected float m_formHwH = 0f; // 単位(mm);
        public virtual mdiParent.FORM_IDENT formIdent { get; set; }
        public virtual MasterStorage.MstRefcd mstRefcd{ get; set; }
        /// <summary>
        /// True only between a ResizeStart made with auto-adjust on and the matching ResizeFinish;
        /// Moving and Resizing do nothing while it is false.
        /// </summary>
        private bool isMove; // mdiParentから呼ばれるResizing関数からのみアクセスされるのでクラス変数にしました。

        /// <summary>
        /// Manual start position makes the form's Location decide where it first appears.
        /// </summary>
        public EpForm() {
            StartPosition = FormStartPosition.Manual;
        }

        /// <summary>
        /// Designer setup with a 284x261 client area and the icon read from this type's resources;
        /// layout is suspended while these are set.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EpForm));
            this.SuspendLayout();
            // 
            // EpForm
            // 
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "EpForm";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Set by ResizeStart; ResizeFinish reads it without a null check, so ResizeStart must run
        /// first.
        /// </summary>
        private mdiParent parent;
        /// <summary>
        /// Bounds from the previous pass, compared with the current bounds to tell which edge moved
        /// and whether the size changed.
        /// </summary>
        private Rectangle rectPrev;
        /// <summary>
        /// Pending snap target; a field left at -1 means ResizeFinish keeps the current value for
        /// it.
        /// </summary>
        private Rectangle rectResult;
        /// <summary>
        /// Snap distance in pixels, with a strict less-than test: an edge 19 px from a target
        /// snaps, one 20 px away does not.
        /// </summary>
        private const int MAGNET_MARGIN = 20;

        [DllImport("user32.dll")]
        private static extern bool PrintWindow(IntPtr hwnd, IntPtr hDC, uint nFlags);
    #region イベント宣言
        // MyPortfolio
        public virtual void OnMsgEventRealTick(object sender, MainCtrl.MsgEventRealTickArgs e) { }
        /// <summary>
        /// Chart updates use the real-tick argument type; like every hook here, the base version
        /// does nothing.
        /// </summary>
        public virtual void OnMsgEventChart(object sender, MainCtrl.MsgEventRealTickArgs e) { }
        // instant_chart(32) past_BCTick
        public virtual void OnMsgEventPastTick(object sender, MainCtrl.MsgEventPastTickArgs e) { }
        public virtual void OnMsgEventSnapshot(object sender, MainCtrl.MsgEventSnapshotArgs e) { }

        // layout_menu
        public virtual void OnMsgEventMyPortfolio(object sender) { }

        // layout_menu(UI化されていない、プログラム側で実行している) inv
        public virtual void OnMsgEventLthd(object sender, MainCtrl.MsgEventLthdArgs e) { }

        public virtual void OnMsgEventNotification(object sender, MainCtrl.MsgEventNotificationArgs e) { }

        // help_menu(色設定)
        public virtual void SetEventColor(object sender, MainCtrl.SetColorArgs e) { }
 
        // layout_menu(Chartのアラート表示)
        public virtual void SetEventChartAlert() { }

        // form_menu
        public virtual void ForceRedraw() { }

        // fontsize_setting
        public virtual void FontSetting() { }

        // fontsize_setting
        public virtual void FontBig() { }

        // fontsize_setting
        public virtual void FontSmall() { }
    #endregion
        // History_BCTick(33)
        public virtual void Calendar() { }
        // History_BCTick(33)
        public virtual void PrevDay() { }
        // History_BCTick(33)
        public virtual void NextDay() { }
        // History_BCTick(33)
        public virtual void NewestDay() { }
        // PttenList_w_chart
        public virtual void ChangeBrand(string refcd) { }
        /// <summary>
        /// No-op by default; derived forms override it to handle a reconnect.
        /// </summary>
        public virtual void ReconnectRequest() { }
        /// <summary>
        /// Base form reports an empty content area.
        /// </summary>
        public virtual Size GetContentsAreaSize() { return new Size(0, 0); }
        /// <summary>
        /// Looks up a public property named "Browser" on the runtime type by reflection. It returns
        /// null when no such property exists or its value is null, and the cast throws if the
        /// property holds something other than a WebView2.
        /// </summary>
        public virtual WebView2 getWebBrowser() {
            WebView2 wv = null;
            PropertyInfo pi = GetType().GetProperty("Browser");
            if (pi != null) {
                wv = (WebView2)pi.GetValue(this);
            }
            return wv;
        }

        /// <summary>
        /// Null means the base form supplies no images for printing.
        /// </summary>
        public virtual object[] getImg4Print() {
            return null;
        }

        /// <summary>
        /// Prints itself by default and ignores the page settings.
        /// </summary>
        public virtual EpForm getPrintFrm(PageSettings settings = null) {
            return this;
        }

        /// <summary>
        /// No extra print text by default.
        /// </summary>
        public virtual string getPrintLiteral() {
            return "";
        }

        /// <summary>３画面ボタンの表示をするかしないかの判別用</summary>
        /// <returns></returns>
        public virtual bool IsExistData()
        {
            // The base form reports no data, so it never asks for the button.
            return false;
        }

        /// <summary>
        /// Draws nothing, leaves y unchanged and reports success.
        /// </summary>
        public virtual bool PrintBySelf(float x, ref float y, float w, float h, Graphics g, PrintPageEventArgs e) {
            return true;
        }

        /// <summary>
        /// ヘッダーの高さを取得
        /// (高さ計算のために擬似印刷を行う際に使用)
        /// </summary>
        /// <returns></returns>
        public virtual float GetHeaderH(PrintPageEventArgs args) {
            // No header, so the height used for pseudo-printing is zero.
            return 0.0f;
        }

        /// <summary>
        /// ヘッダー・フッター部分の印刷
        /// </summary>
        /// <returns></returns>
        public virtual void WriteHeader(PrintPageEventArgs e, float x, ref float y, float w) {
        }

        /// <summary>
        /// Returns the stored default unless a derived form overrides it.
        /// </summary>
        public virtual float GetHwH(PrintPageEventArgs e) {
            return m_formHwH; // 単位(mm)
        }

        // リサイズ・移動の開始
        public void ResizeStart(Rectangle rect, mdiParent parent) {
            // The parent is stored before the flag test so ResizeFinish can read the same flag
            // even when auto-adjust is off.
            this.parent = parent;
            if (!parent.blnWindowAutoAdjust)
                return;

            // When auto-adjust is off, isMove stays false and the later Moving and Resizing calls
            // return at once.
            this.isMove = true;
            this.rectPrev = rect;
            // All fields at -1 means no snap target has been found yet.
            this.rectResult = new Rectangle(new Point(-1, -1), new Size(-1, -1));
        }

        public void ResizeFinish() {
            // Tests the same flag as ResizeStart, so with auto-adjust off nothing is applied or
            // cleared.
            if (!parent.blnWindowAutoAdjust) {
                return;
            }
            // Each field is applied on its own. Moving sets X and Y, while Resizing may set only
            // Width, only Height, or a position together with its matching size. Fields still at
            // -1 are left alone.
            if (this.rectResult.Y != -1) {
                this.Top = this.rectResult.Y;
            }
            if (this.rectResult.X != -1) {
                this.Left = this.rectResult.X;
            }
            if (this.rectResult.Width != -1) {
                this.Width = this.rectResult.Width;
            }
            if (this.rectResult.Height != -1) {
                this.Height = this.rectResult.Height;
            }
            // Resets the target so the next drag starts with nothing pending.
            this.rectResult = new Rectangle(new Point(-1, -1), new Size(-1, -1));
            // Puts both guide endpoints back to -1, the state drawGuideLine(CLEAR) sets, and
            // Refresh then repaints the parent.
            parent.point[0].X = parent.point[0].Y = parent.point[1].X = parent.point[1].Y = -1;
            parent.Refresh();
            // Removes the dock icon, and clearing isMove stops any late Moving or Resizing call
            // from snapping.
            CloseDockingIcon();
            this.isMove = false;
        }

        // リサイズ中のウィンドウを他のウィンドウや親ウィンドウの端に吸着させる
        public void Resizing(object sender = null, EventArgs e = null) {
            // Guard order matters: isMove is checked before parent is used, so a call before any
            // ResizeStart returns safely.
            if (!this.isMove)
                return;
            if (!parent.blnWindowAutoAdjust)
                return;

            // Handles only size changes. A drag that keeps the size is a pure move, which Moving
            // handles; Moving in turn ignores size changes.
            if (this.rectPrev.Width == this.Width && this.rectPrev.Height == this.Height) {
                return;
            }

            // Window frame thickness; it offsets the dock icons and shortens the right and bottom
            // snap targets so the frame stays inside the parent.
            int frameX = mdiParent.GetSystemMetrics(mdiParent.SystemMetric.SM_CXFRAME);
            int frameY = mdiParent.GetSystemMetrics(mdiParent.SystemMetric.SM_CYFRAME);
            // Screen position of the parent's client origin, the base for placing icons in screen
            // coordinates.
            Point pZero = parent.PointToScreen(parent.ClientRectangle.Location);
            int menuH = parent.menuCtrl.mspMainMenu.Height;
            int toolbarH = parent.intTbDisp == 1 ? parent.tspMainToolbar16.Height
                : parent.intTbDisp == 2 ? parent.tspMainToolbar32.Height
                : 0;
            // ステータスバー/ボタンの高さを引いたクライアントエリアの高さ		/// add offset.y  20120130
            int sizeY = parent.ClientRectangle.Height - menuH - toolbarH - parent.pnlWsBase.Height;
            // 親ウィンドウよりツールバーとメニューバーの高さ分下げる		/// add offset.y  20120130
            int offsetY = pZero.Y + menuH + toolbarH;
            // dock_r's size is used to centre every dock image.
            Size sizeIcon = Properties.Resources.dock_r.Size;
            // Horizontal edge test: a changed Left means the left edge was dragged (1); otherwise
            // a changed Width means the right edge was dragged (2). Example: rectPrev X=100 W=300
            // with Left=90 W=310 gives 1.
            int changed = -1; // -1:サイズ変更してない，1:Locationが変わった 2:Sizeが変わった
            if (this.rectPrev.X > this.Location.X || this.rectPrev.X < this.Location.X) {
                changed = 1;
            }
            else if (this.rectPrev.Width > this.Size.Width || this.rectPrev.Width < this.Size.Width) {
                changed = 2;
            }
            // Same test vertically: a changed Top means the top edge (1), otherwise a changed
            // Height means the bottom edge (2).
            int resized = -1; // -1:サイズ変更してない，1:Locationが変わった 2:Sizeが変わった
            if (this.rectPrev.Y > this.Location.Y || this.rectPrev.Y < this.Location.Y) {
                resized = 1;
            }
            else if (this.rectPrev.Height > this.Size.Height || this.rectPrev.Height < this.Size.Height) {
                resized = 2;
            }
            this.rectResult = new Rectangle(new Point(-1, -1), new Size(-1, -1));

            // Siblings are tested in MdiChildren order and the first match returns at once, so
            // earlier children win when several are within range.
            foreach (Form item in parent.MdiChildren) {
                if (this != item && item.WindowState != FormWindowState.Minimized) {
                    Point offset = item.PointToScreen(item.ClientRectangle.Location);
                    // Only windows on the workspace currently shown are considered; a child that
                    // is not an EpForm would make this cast-and-read throw.
                    if ((item as EpForm).nWorkSpace == parent.tabWorkSpace.SelectedIndex) { //表示中のワークスペース
                        // The else-if chain means a corner drag that changes both axes only tries
                        // horizontal snaps against siblings; vertical sibling snaps apply only
                        // when the horizontal edges did not move.
                        if (changed == 1) {
                            if (Math.Abs(this.Left - item.Left) < MAGNET_MARGIN) {
                                drawGuideLine(GUIDE.VERT, item.Left);
                                ShowDockingIcon(Properties.Resources.dock_r, offset.X + 1, offset.Y + (item.ClientRectangle.Height - sizeIcon.Height) / 2);
                                this.rectResult.X = item.Left;
                                // Keeps the right edge fixed: Left 215, Width 300, sibling Left
                                // 200 gives X 200 and Width 315, so the right edge stays at 515.
                                this.rectResult.Width = this.Width + this.Left - item.Left;
                                return;
                            } else if (Math.Abs(this.Left - item.Right) < MAGNET_MARGIN) {
                                drawGuideLine(GUIDE.VERT, item.Right);
                                ShowDockingIcon(Properties.Resources.dock_l, offset.X + item.ClientRectangle.Width - sizeIcon.Width, offset.Y + (item.ClientRectangle.Height - sizeIcon.Height) / 2);
                                this.rectResult.X = item.Right;
                                // Aligns the left edge to the sibling's right edge and widens or
                                // narrows by the difference, keeping the right edge in place.
                                this.rectResult.Width = this.Width + this.Left - item.Right;
                                return;
                            }
                        } else if (changed == 2) {
                            if (Math.Abs(this.Left + this.Width - item.Left) < MAGNET_MARGIN) {
                                drawGuideLine(GUIDE.VERT, item.Left);
                                ShowDockingIcon(Properties.Resources.dock_r, offset.X + 1, offset.Y + (item.ClientRectangle.Height - sizeIcon.Height) / 2);
                                // Right-edge drag: Left 100, sibling Left 405 gives Width 305, so
                                // the right edge lands on 405 and Left is unchanged.
                                this.rectResult.Width = item.Left - this.Left;
                                return;
                            } else if (Math.Abs(this.Left + this.Width - item.Right) < MAGNET_MARGIN) {
                                drawGuideLine(GUIDE.VERT, item.Right);
                                ShowDockingIcon(Properties.Resources.dock_l, offset.X + item.ClientRectangle.Width - sizeIcon.Width, offset.Y + (item.ClientRectangle.Height - sizeIcon.Height) / 2);
                                this.rectResult.Width = item.Right - this.Left;
                                return;
                            }
                        } else if (resized == 1) {
                            // Top-edge drag: the same rules as the left edge, applied to Top and
                            // Height.
                            if (Math.Abs(this.Top - item.Top) < MAGNET_MARGIN) {
                                drawGuideLine(GUIDE.HORZ, item.Top);
                                ShowDockingIcon(Properties.Resources.dock_d, offset.X + (item.ClientRectangle.Width - sizeIcon.Width) / 2, offset.Y - frameY * 2 - sizeIcon.Height + 2);
                                this.rectResult.Y = item.Top;
                                // Keeps the bottom fixed: Top 112, Height 200, sibling Top 100
                                // gives Y 100 and Height 212.
                                this.rectResult.Height = this.Height + this.Top - item.Top;
                                return;
                            } else if (Math.Abs(this.Top - item.Bottom) < MAGNET_MARGIN) {
                                drawGuideLine(GUIDE.HORZ, item.Bottom);
                                ShowDockingIcon(Properties.Resources.dock_u, offset.X + (item.ClientRectangle.Width - sizeIcon.Width) / 2, offset.Y + item.ClientRectangle.Height - sizeIcon.Width + frameY * 2 - 1);
                                this.rectResult.Y = item.Bottom;
                                this.rectResult.Height = this.Height + this.Top - item.Bottom;
                                return;
                            }
                        } else if (resized == 2) {
                            if (Math.Abs(this.Bottom - item.Top) < MAGNET_MARGIN) {
                                drawGuideLine(GUIDE.HORZ, item.Top);
                                ShowDockingIcon(Properties.Resources.dock_d, offset.X + (item.ClientRectangle.Width - sizeIcon.Width) / 2, offset.Y - frameY * 2 - sizeIcon.Height + 2);
                                // Bottom-edge drag: Height becomes the distance from Top to the
                                // sibling's top edge.
                                this.rectResult.Height = item.Top - this.Top;
                                return;
                            } else if (Math.Abs(this.Bottom - item.Bottom) < MAGNET_MARGIN) {
                                drawGuideLine(GUIDE.HORZ, item.Bottom);
                                ShowDockingIcon(Properties.Resources.dock_u, offset.X + (item.ClientRectangle.Width - sizeIcon.Width) / 2, offset.Y + item.ClientRectangle.Height - sizeIcon.Width + frameY * 2 - 1);
                                // Aligns the bottom edge with the sibling's bottom.
                                this.rectResult.Height = item.Bottom - this.Top;
                                return;
                            }
                        }
                    }
                }
            }

            // Parent-edge snapping runs only when no sibling matched. Left 15, Width 300 snaps to
            // X 0 and Width 315, keeping the right edge at 315.
            if (changed == 1 && this.Left < MAGNET_MARGIN) {
                ShowDockingIcon(Properties.Resources.dock_l, parent.Bounds.Left + frameX * 2 + 2, offsetY + (sizeY - sizeIcon.Height) / 2);
                drawGuideLine(GUIDE.VERT, 1);
                this.rectResult.X = 0;
                this.rectResult.Width = this.Width + this.Left;
            } else if (changed == 2 && this.Left + this.Width > parent.ClientSize.Width - MAGNET_MARGIN) {
                ShowDockingIcon(Properties.Resources.dock_r, parent.Bounds.Right - frameX * 2 - sizeIcon.Width - 2, offsetY + (sizeY - sizeIcon.Height) / 2);
                drawGuideLine(GUIDE.VERT, parent.ClientSize.Width - frameX - 1);
                this.rectResult.Width = parent.ClientSize.Width - this.Left - frameX;
            } else if (resized == 1 && this.Top < MAGNET_MARGIN) {
                ShowDockingIcon(Properties.Resources.dock_u, parent.Bounds.Left + (parent.Bounds.Width - sizeIcon.Width) / 2, offsetY + 2);
                drawGuideLine(GUIDE.HORZ, 1);
                this.rectResult.Y = 0;
                this.rectResult.Height = this.Height + this.Top;
            } else if (resized == 2 && this.Top + this.Height > sizeY - MAGNET_MARGIN) {
                ShowDockingIcon(Properties.Resources.dock_d, parent.Bounds.Left + (parent.Bounds.Width - sizeIcon.Width) / 2, offsetY + sizeY - sizeIcon.Height - 2);
                drawGuideLine(GUIDE.HORZ, sizeY - frameY - 1);
                this.rectResult.Height = sizeY - this.Top - frameY;
            } else {
                // Out of range of every target: the guide and icon are cleared and rectResult
                // stays all -1, so ResizeFinish changes nothing.
                drawGuideLine(GUIDE.CLEAR);
                CloseDockingIcon();
            }
            // Reached only when no sibling snap returned early, so after a sibling snap the next
            // pass still compares with the older bounds.
            this.rectPrev = this.Bounds;
        }

        /// <summary>
        /// Snaps a pure move. It tests, in order, left edge to sibling left and right, right edge
        /// to sibling left and right, then the same four vertical pairs, and stops at the first
        /// hit. Each hit sets both X and Y so the whole window moves.
        /// </summary>
        public void Moving() {
            if (!this.isMove)
                return;
            if (!parent.blnWindowAutoAdjust)
                return;
            // Any size change means an edge drag, which Resizing handles.
            if (this.rectPrev.Width != this.Width || this.rectPrev.Height != this.Height) {
                return;
            }

            int frameX = mdiParent.GetSystemMetrics(mdiParent.SystemMetric.SM_CXFRAME);
            int frameY = mdiParent.GetSystemMetrics(mdiParent.SystemMetric.SM_CYFRAME);
            Point pZero = parent.PointToScreen(parent.ClientRectangle.Location);
            int menuH = parent.menuCtrl.mspMainMenu.Height;
            int toolbarH = parent.intTbDisp == 1 ? parent.tspMainToolbar16.Height
                            : parent.intTbDisp == 2 ? parent.tspMainToolbar32.Height
                            : 0;
            // ステータスバー/ボタンの高さを引いたクライアントエリアの高さ		/// add offset.y  20120130
            int sizeY = parent.ClientRectangle.Height - menuH - toolbarH - parent.pnlWsBase.Height;
            // 親ウィンドウよりツールバーとメニューバーの高さ分下げる		/// add offset.y  20120130
            int offsetY = pZero.Y + menuH + toolbarH;
            Size sizeIcon = Properties.Resources.dock_r.Size;
            // Starts each pass with no target so a stale snap from an earlier pass is not applied.
            this.rectResult = new Rectangle(new Point(-1, -1), new Size(-1, -1));

            foreach (Form item in parent.MdiChildren) {
                if (this != item && item.WindowState != FormWindowState.Minimized) {
                    Point offset = item.PointToScreen(item.ClientRectangle.Location);
                    if ((item as EpForm).nWorkSpace == parent.tabWorkSpace.SelectedIndex) {//表示中のワークスペース
                        if (Math.Abs(this.Left - item.Left) < MAGNET_MARGIN) {
                            this.drawGuideLine(GUIDE.VERT, item.Left);
                            ShowDockingIcon(Properties.Resources.dock_r, offset.X + 1, offset.Y + (item.ClientRectangle.Height - sizeIcon.Height) / 2);
                            this.rectResult.X = item.Left;
                            this.rectResult.Y = this.Top;
                            return;
                        } else if (Math.Abs(this.Left - item.Right) < MAGNET_MARGIN) {
                            this.drawGuideLine(GUIDE.VERT, item.Right);
                            ShowDockingIcon(Properties.Resources.dock_l, offset.X + item.ClientRectangle.Width - sizeIcon.Width, offset.Y + (item.ClientRectangle.Height - sizeIcon.Height) / 2);
                            this.rectResult.X = item.Right;
                            this.rectResult.Y = this.Top;
                            return;
                        } else if (Math.Abs(this.Left + this.Width - item.Left) < MAGNET_MARGIN) {
                            this.drawGuideLine(GUIDE.VERT, item.Left);
                            ShowDockingIcon(Properties.Resources.dock_r, offset.X + 1, offset.Y + (item.ClientRectangle.Height - sizeIcon.Height) / 2);
                            // Right edge onto sibling Left: Width 300, sibling Left 500 gives X
                            // 200.
                            this.rectResult.X = item.Left - this.Width;
                            this.rectResult.Y = this.Top;
                            return;
                        } else if (Math.Abs(this.Left + this.Width - item.Right) < MAGNET_MARGIN) {
                            this.drawGuideLine(GUIDE.VERT, item.Right);
                            ShowDockingIcon(Properties.Resources.dock_l, offset.X + item.ClientRectangle.Width - sizeIcon.Width, offset.Y + (item.ClientRectangle.Height - sizeIcon.Height) / 2);
                            // Right edge onto sibling Right: X = item.Right - Width, so the right
                            // edges line up.
                            this.rectResult.X = item.Right - this.Width;
                            this.rectResult.Y = this.Top;
                            return;
                        } else if (Math.Abs(this.Top - item.Top) < MAGNET_MARGIN) {
                            this.drawGuideLine(GUIDE.HORZ, item.Top);
                            ShowDockingIcon(Properties.Resources.dock_u, offset.X + (item.ClientRectangle.Width - sizeIcon.Width) / 2, offset.Y - frameY * 2 - sizeIcon.Height + 2);
                            this.rectResult.X = this.Left;
                            this.rectResult.Y = item.Top;
                            return;
                        } else if (Math.Abs(this.Top - item.Bottom) < MAGNET_MARGIN) {
                            this.drawGuideLine(GUIDE.HORZ, item.Bottom);
                            ShowDockingIcon(Properties.Resources.dock_u, offset.X + (item.ClientRectangle.Width - sizeIcon.Width) / 2, offset.Y + item.ClientRectangle.Height - sizeIcon.Width + frameY * 2 - 1);
                            this.rectResult.X = this.Left;
                            this.rectResult.Y = item.Bottom;
                            return;
                        } else if (Math.Abs(this.Bottom - item.Top) < MAGNET_MARGIN) {
                            this.drawGuideLine(GUIDE.HORZ, item.Top);
                            ShowDockingIcon(Properties.Resources.dock_d, offset.X + (item.ClientRectangle.Width - sizeIcon.Width) / 2, offset.Y - frameY * 2 - sizeIcon.Height + 2);
                            this.rectResult.X = this.Left;
                            // Bottom onto sibling Top: Height 150, sibling Top 400 gives Y 250.
                            this.rectResult.Y = item.Top - this.Height;
                            return;
                        } else if (Math.Abs(this.Bottom - item.Bottom) < MAGNET_MARGIN) {
                            this.drawGuideLine(GUIDE.HORZ, item.Bottom);
                            ShowDockingIcon(Properties.Resources.dock_d, offset.X + (item.ClientRectangle.Width - sizeIcon.Width) / 2, offset.Y + item.ClientRectangle.Height - sizeIcon.Width + frameY * 2 - 1);
                            this.rectResult.X = this.Left;
                            this.rectResult.Y = item.Bottom - this.Height;
                            return;
                        }
                    }
                }
            }
            // Parent-edge fallback, tried left, right, top, bottom, in that order.
            if (this.Left < MAGNET_MARGIN) {
                ShowDockingIcon(Properties.Resources.dock_l, parent.Bounds.Left + frameX * 2 + 2, offsetY + (sizeY - sizeIcon.Height) / 2);
                drawGuideLine(GUIDE.VERT, 1);
                this.rectResult.X = 0;
                this.rectResult.Y = this.Top;
            } else if (this.Left + this.Width > parent.ClientSize.Width - MAGNET_MARGIN) {
                ShowDockingIcon(Properties.Resources.dock_r, parent.Bounds.Right - frameX * 2 - sizeIcon.Width - 2, offsetY + (sizeY - sizeIcon.Height) / 2);
                drawGuideLine(GUIDE.VERT, parent.ClientSize.Width - frameX - 1);
                // Places the window so its right side sits one frame width inside the client area.
                this.rectResult.X = parent.ClientRectangle.Width - this.Width - frameY;
                this.rectResult.Y = this.Top;
            } else if (this.Top < MAGNET_MARGIN) {
                ShowDockingIcon(Properties.Resources.dock_u, parent.Bounds.Left + (parent.Bounds.Width - sizeIcon.Width) / 2, offsetY + 2);
                drawGuideLine(GUIDE.HORZ, 1);
                this.rectResult.X = this.Left;
                this.rectResult.Y = 0;
            } else if (this.Top + this.Height > sizeY - MAGNET_MARGIN) {
                ShowDockingIcon(Properties.Resources.dock_d, parent.Bounds.Left + (parent.Bounds.Width - sizeIcon.Width) / 2, offsetY + sizeY - sizeIcon.Height - 2);
                drawGuideLine(GUIDE.HORZ, sizeY - frameY - 1);
                this.rectResult.X = this.Left;
                // Places the bottom one frame height above sizeY.
                this.rectResult.Y = sizeY - this.Height - frameY;
            } else {
                // With no snap, the target is the current position, so ResizeFinish leaves the
                // window where the user dropped it.
                this.rectResult.X = this.Left;
                this.rectResult.Y = this.Top;
                drawGuideLine(GUIDE.CLEAR);
                CloseDockingIcon();
            }
        }

        /// <summary>
        /// Writes the two guide endpoints into the parent's point array and forces a repaint. VERT
        /// spans from y 0 to the client height at x = point, HORZ spans the client width at y =
        /// point, and CLEAR sets both endpoints to -1.
        /// </summary>
        private void drawGuideLine(GUIDE arrow, int point = -1) {
            switch (arrow) {
                case GUIDE.CLEAR:
                    parent.point[0] = new Point(-1, -1);
                    parent.point[1] = new Point(-1, -1);
                    break;
                case GUIDE.VERT:
                    parent.point[0].X = parent.point[1].X = point;
                    parent.point[0].Y = 0;
                    parent.point[1].Y = parent.ClientSize.Height;
                    break;
                case GUIDE.HORZ:
                    parent.point[0].Y = parent.point[1].Y = point;
                    parent.point[0].X = 0;
                    parent.point[1].X = parent.ClientSize.Width;
                    break;
            }
            parent.Refresh();
        }

        /// <summary>
        /// Single borderless popup reused for the dock icon; it is created on first use and
        /// destroyed by CloseDockingIcon.
        /// </summary>
        private Form iconForm = null;
        private void ShowDockingIcon(Image icon, int x, int y) {
            if (this.iconForm == null) {
                this.iconForm = new Form();
                this.iconForm.BackgroundImage = icon;
                this.iconForm.Text = "";
                this.iconForm.FormBorderStyle = FormBorderStyle.None;
                this.iconForm.ControlBox = false;
                this.iconForm.MinimizeBox = false;
                this.iconForm.MaximizeBox = false;
                // Shown owned by the parent and then forced to 24x24 at the given screen position,
                // whatever the image size.
                this.iconForm.Show(this.parent);
                this.iconForm.Size = new Size(24, 24);
                this.iconForm.Left = x;
                this.iconForm.Top = y;
            } else {
                this.iconForm.Left = x;
                this.iconForm.Top = y;
                this.iconForm.BackgroundImage = icon;
            }
        }

        /// <summary>
        /// Close, Dispose and null in that order, so the next ShowDockingIcon builds a fresh popup.
        /// </summary>
        private void CloseDockingIcon() {
            if (this.iconForm != null) {
                this.iconForm.Close();
                this.iconForm.Dispose();
                this.iconForm = null;
            }
        }

        /// <summary>
        /// Last state seen by ChildSizeChanged; it changes only on entering Minimized or on
        /// returning from Minimized to Normal.
        /// </summary>
        public FormWindowState prevStatus = FormWindowState.Normal;
        public FormWindowState prevJBStatus = FormWindowState.Normal;
        /// <summary>
        /// Reads this form's state, not the sender's, and takes the parent from the sender. The
        /// align request fires when the form first becomes minimized or goes from minimized back to
        /// Normal, and only while the parent has auto-alignment on. Maximized states are ignored
        /// and leave prevStatus unchanged.
        /// </summary>
        public void ChildSizeChanged(Object sender, EventArgs e) {
            if (sender != null) {
                mdiParent pf = (mdiParent)((Form)sender).ParentForm;
                if (this.WindowState == FormWindowState.Minimized) {
                    if (this.prevStatus != this.WindowState) {
                        this.prevStatus = this.WindowState;
                        if (pf.blnWindowAutoAlignment) {
                            pf.align = true;
                        }
                    }
                } else if (this.WindowState == FormWindowState.Normal) {
                    if (this.prevStatus == FormWindowState.Minimized) {
                        this.prevStatus = this.WindowState;
                        if (pf.blnWindowAutoAlignment) {
                            pf.align = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 再描画対応
        /// </summary>
        public class DoubleBufferingPanel : System.Windows.Forms.Panel
        {
            #region コンストラクタ
            /// <summary>
            /// UserPaint with AllPaintingInWmPaint does all drawing inside WM_PAINT without a
            /// separate background erase, and DoubleBuffer draws off-screen first; together they
            /// reduce flicker when the panel is redrawn.
            /// </summary>
            public DoubleBufferingPanel()
                : base()
            {
                //OnPaintメソッド内で描画し、DoubleBufferedをtrueにする
                this.SetStyle(
                    System.Windows.Forms.ControlStyles.UserPaint |
                    System.Windows.Forms.ControlStyles.AllPaintingInWmPaint |
                    System.Windows.Forms.ControlStyles.DoubleBuffer,
                    true); 
            }
            #endregion
        }
    }
}
