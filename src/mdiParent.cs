/*
 * Rebuilds saved child windows of several kinds from CHILD_SAVE_INFO records, arranges the
 * children of the selected workspace tab, and reacts to server notifications, information messages
 * and disconnects. Each restore method creates its child form, ties its Disposed event to
 * menuCtrl.clientDisposed, copies the saved geometry onto it and, except for view charts, hands it
 * back only when it was the active window. The layout methods work on forms whose nWorkSpace
 * equals tabWorkSpace.SelectedIndex, take their order from GetStartUpOrderForms and their usable
 * area from GetClientArea or ClientSize. The message handlers use Invoke to run their work on the
 * UI thread, while the disconnect path and DisconnectProc share isRetrying, OtherConnect and the
 * flags on Program.commManage.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace zenlezo
{
    public partial class mdiParent : Form
    {
        /// <summary>
        /// Restores a market headline window from a saved record. If the saved menuseq is no longer
        /// a key of menuCtrl.dicMenuItem, it searches for an item with the same filelink and gccd1
        /// and writes that item's menuseq back into child.menuitem, so the dictionary lookup at
        /// construction succeeds; with no such item it logs and returns null. It returns the built
        /// form only when child.active is set; an inactive window is still created and configured,
        /// but the caller gets null. On any exception the partly built form is disposed and null is
        /// returned.
        /// </summary>
        private EpForm RestoreFormInfoMarketHeadLine(int wsno, CHILD_SAVE_INFO child)
        {
            LiteralHeadFrm frmChild = null;
            try
            {                
                // 投資系メニューチェック
                if (!menuCtrl.dicMenuItem.ContainsKey(child.menuitem.menuseq))
                {

                    // gccd1で再検索
                    var q = from x in menuCtrl.dicMenuItem
                            where x.Value.filelink == child.menuitem.filelink && x.Value.gccd1 == child.menuitem.gccd1
                            select x.Value;

                    // FirstOrDefault takes the first match in the dictionary's enumeration order
                    // and yields null when nothing matches.
                    var q2 = q.FirstOrDefault();
                    if (q2 == null)
                    {
                        Log4e.inf("対象外[市況]", "メニューコード:" + child.menuitem.menuseq + " gccd1:" + child.menuitem.gccd1);
                        return null;
                    }
                    // This changes the caller's record, so the saved info now carries the
                    // replacement menu code.
                    child.menuitem.menuseq = q2.menuseq;
                }


                frmChild = new LiteralHeadFrm(this, this.menuCtrl.dicMenuItem[child.menuitem.menuseq]);
                frmChild.formIdent = FORM_IDENT.MARKET_HEADLINE;
                // The menu controller's handler runs when this child is disposed.
                frmChild.Disposed += new System.EventHandler(menuCtrl.clientDisposed);

                // フォームdispose時イベント受信ハンドラ生成
                Program.mctrl.msgEventLthdHandler += new MainCtrl.MsgEventLthdHandler(frmChild.OnMsgEventLthd);
                // This and the preceding line subscribe the form to the shared Program.mctrl
                // events, so from then on it receives broadcast literal messages and color
                // changes.
                Program.mctrl.setColorHandler     += new MainCtrl.SetColorHandler(frmChild.SetEventColor);


                // The saved values are kept in the form's own fields (windowState, prevStatus,
                // winLocation, winSize) and are also applied to the live Top, Left, Width, Height
                // and WindowState below.
                frmChild.windowState = child.stat;
                frmChild.prevStatus = child.prevstat;
                frmChild.winLocation = new Point(child.left, child.top);
                frmChild.winSize = new Size(child.width, child.height);
                frmChild.nWorkSpace = wsno;
                frmChild.nStartupNo = child.suno;
                frmChild.Top = child.top;
                frmChild.Left = child.left;
                frmChild.Width = child.width;
                frmChild.Height = child.height;
                frmChild.WindowState = child.stat;
                // This is copied after WindowState is assigned, so prevJBStatus holds the state
                // actually applied.
                frmChild.prevJBStatus = frmChild.WindowState;
                // font_st is stored as a number and cast to FontStyle flags.
                frmChild.SetInitFont(child.font_nm, child.font_sz, (FontStyle)child.font_st);

                // アクティブフォーム判定
                if (child.active) { return frmChild; } else { return null; }
            }
            catch (Exception ex)
            {
                Log4e.err("市況ヘッドラインフォーム復元", string.Format("作成失敗({0})", ex.Message), ex.StackTrace);

                // frmChild is still null if the constructor itself threw, hence the check before
                // Dispose.
                if (frmChild != null) { frmChild.Dispose(); }

                return null;
            }
        }
        /// <summary>
        /// Works like the market headline restore, but with NEWS_HEADLINE and no fallback search:
        /// an unknown menuseq is logged and the window is skipped with null.
        /// </summary>
        private EpForm RestoreFormInfoNewsHeadLine(int wsno, CHILD_SAVE_INFO child)
        {
            LiteralHeadFrm frmChild = null;
            try
            {
                // 投資系メニューチェック
                if (!menuCtrl.dicMenuItem.ContainsKey(child.menuitem.menuseq))
                {
                    Log4e.inf("対象外[ニュース]", "メニューコード:" + child.menuitem.menuseq);
                    return null;
                }

                frmChild = new LiteralHeadFrm(this, this.menuCtrl.dicMenuItem[child.menuitem.menuseq]);
                frmChild.formIdent = FORM_IDENT.NEWS_HEADLINE;
                frmChild.Disposed += new System.EventHandler(menuCtrl.clientDisposed);

                // フォームdispose時イベント受信ハンドラ生成
                Program.mctrl.msgEventLthdHandler += new MainCtrl.MsgEventLthdHandler(frmChild.OnMsgEventLthd);
                Program.mctrl.setColorHandler += new MainCtrl.SetColorHandler(frmChild.SetEventColor);


                frmChild.windowState = child.stat;
                frmChild.prevStatus = child.prevstat;
                frmChild.winLocation = new Point(child.left, child.top);
                frmChild.winSize = new Size(child.width, child.height);
                frmChild.nWorkSpace = wsno;
                frmChild.nStartupNo = child.suno;
                frmChild.Top = child.top;
                frmChild.Left = child.left;
                frmChild.Width = child.width;
                frmChild.Height = child.height;
                frmChild.WindowState = child.stat;
                frmChild.prevJBStatus = frmChild.WindowState;
                frmChild.SetInitFont(child.font_nm, child.font_sz, (FontStyle)child.font_st);

                // アクティブフォーム判定
                if (child.active) { return frmChild; } else { return null; }
            }
            catch (Exception ex)
            {
                Log4e.err("ニュースヘッドラインフォーム復元", string.Format("作成失敗({0})", ex.Message), ex.StackTrace);

                if (frmChild != null) { frmChild.Dispose(); }

                return null;
            }
        }
        private EpForm RestoreFormInfoMarketBody(int wsno, CHILD_SAVE_INFO child)
        {
            return null;
        }

        private EpForm RestoreFormInfoNewsBody(int wsno, CHILD_SAVE_INFO child)
        {
            return null;
        }

        private EpForm RestoreFormInfoChartBody(int wsno, CHILD_SAVE_INFO child)
        {
            return null;
        }
        /// <summary>
        /// Restores a web link window. A link whose URL contains the target derived from
        /// serverInfo.QUOTES10 is not restored. Unlike the headline restores, it subscribes to no
        /// MainCtrl events and sets no font. It copies the saved menuitem onto the form, records an
        /// operation log entry, and returns the form only when it was the active one.
        /// </summary>
        private EpForm RestoreFormInfoUrlLink(int wsno, CHILD_SAVE_INFO child)
        {
            if (child.linkurl.Contains(Commons.GetTarget(Program.masterStorage.serverInfo.QUOTES10))) { return null; }

            WebForm frmChild = null;
            try
            {
                frmChild = new WebForm(this, child.linkurl, child.title);
                frmChild.formIdent = FORM_IDENT.LINK;
                frmChild.Disposed += new System.EventHandler(menuCtrl.clientDisposed);

                frmChild.menuitem = child.menuitem;
                frmChild.windowState = child.stat;
                frmChild.prevStatus = child.prevstat;
                frmChild.winLocation = new Point(child.left, child.top);
                frmChild.winSize = new Size(child.width, child.height);
                frmChild.nWorkSpace = wsno;
                frmChild.nStartupNo = child.suno;
                frmChild.Top = child.top;
                frmChild.Left = child.left;
                frmChild.Width = child.width;
                frmChild.Height = child.height;
                frmChild.WindowState = child.stat;
                frmChild.prevJBStatus = frmChild.WindowState;

                // The log entry carries the menu sequence as text, or an empty string when the
                // saved record has no menuitem.
                if (!child.linkurl.Contains(Commons.GetTarget(Program.masterStorage.serverInfo.QUOTES10))) { OpeLog.log(OpeLog.LV1["CONVWNI"], "0", child.menuitem == null ? "" : child.menuitem.menuseq.ToString(), "", "0", "0"); }

                if (child.active) { return frmChild; } else { return null; }
            }
            catch (Exception ex)
            {
                Log4e.err("URLリンクフォーム復元", string.Format("作成失敗({0})", ex.Message), ex.StackTrace);

                if (frmChild != null) { frmChild.Dispose(); }
                return null;
            }
        }
        /// <summary>
        /// Restores a view chart window for child.refcd. Unlike the other restores it shows and
        /// initializes the form itself, and it returns null both on success and on failure, so a
        /// view chart is never the form handed back for activation.
        /// </summary>
        private EpForm RestoreFormInfoViewChart(int wsno, CHILD_SAVE_INFO child)
        {
            ViewChartFrm frmChild = null;
            try
            {
                

                frmChild = new ViewChartFrm(this, child.refcd, child.dlvm);
                frmChild.formIdent = FORM_IDENT.VIEW_CHART;
                frmChild.Disposed += new EventHandler(menuCtrl.clientDisposed);

                // フォームdispose時イベント受信ハンドラ生成
                Program.mctrl.msgEventRealTickHandler += new MainCtrl.MsgEventRealTickHandler(frmChild.OnMsgEventRealTick);
                // Here the form subscribes to real-time tick messages rather than literal
                // messages, along with the shared color change event.
                Program.mctrl.setColorHandler         += new MainCtrl.SetColorHandler(frmChild.SetEventColor);


                frmChild.windowState = child.stat;
                frmChild.prevStatus = child.prevstat;
                frmChild.winLocation = new Point(child.left, child.top);
                frmChild.winSize = new Size(child.width, child.height);
                frmChild.nWorkSpace = wsno;
                frmChild.nStartupNo = child.suno;
                frmChild.Top = child.top;
                frmChild.Left = child.left;
                frmChild.Width = child.width;
                frmChild.Height = child.height;

                frmChild.quoteViewKey = child.quote_view_key;


                // Initial is called only after the form has been shown; an operation log entry
                // with refcd follows.
                frmChild.Show();
                frmChild.Initial();
                OpeLog.log(OpeLog.LV1["CHART"], OpeLog.C_LV2["VIEW"], child.refcd, "", "0", "0");

            }
            catch (Exception ex)
            {
                Log4e.err("ビューチャートフォーム復元", string.Format("作成失敗({0})", ex.Message), ex.StackTrace);
                if (frmChild != null) { frmChild.Dispose(); }
            }
            return null;
        }

        private EpForm RestoreFormInfoOther(int wsno, CHILD_SAVE_INFO child)
        {
            return null;
        }

        ///////////////////////////////////////////////////////////////////////////////
        /*-----------------------------------------------------------------------------
         * 内部処理
         *---------------------------------------------------------------------------*/

        /// <summary>
        /// ウィンドウ配置.
        /// </summary>
        /// <param name="layout">配置方法</param>
        public void LayoutMdiForm(MdiLayout layout)
        {
            // Layout is skipped entirely while the workspace tab is changing.
            if (this.tabChanging) { return; }

            // If any visible, non-view-chart child of the selected workspace is maximized, nothing
            // is rearranged.
            foreach (var form in GetStartUpOrderForms(tabWorkSpace.SelectedIndex, 0))
            {
                if (form.WindowState == FormWindowState.Maximized) { return; }
            }
             

            // Cascade is delegated to the built-in LayoutMdi, TileHorizontal uses the custom grid
            // below, and any other value does nothing.
            if (layout == MdiLayout.Cascade)
            {
                this.LayoutMdi(MdiLayout.Cascade);
            }
            else if (layout == MdiLayout.TileHorizontal) //横に　↔
            {
                // ArrangeIcons first lines up the minimized children, so their positions can be
                // read in the loop below.
                this.LayoutMdi(MdiLayout.ArrangeIcons);

                List<Form> lstviewchart = new List<Form>();
                List<Form> lstformState = new List<Form>();

                int  minimumTop = int.MaxValue;

                // ビューチャートだけに　&　縮小状態の取得
                foreach (Form childForm in this.MdiChildren)
                {
                    // Every MDI child is cast to EpForm, so a child of any other type would throw
                    // here.
                    if (((EpForm)childForm).nWorkSpace == tabWorkSpace.SelectedIndex)
                    {
                        // View charts are recognized by form Name. They are hidden so they take no
                        // part in the tiling, and they are shown again at the end.
                        if (childForm.Name == "ViewChartFrm")
                        {
                            childForm.Hide();
                            lstviewchart.Add(childForm);
                        }

                        if (childForm.WindowState == FormWindowState.Minimized)
                        {
                            // minimumTop ends as the smallest Y among this workspace's minimized
                            // icons and stays int.MaxValue when none are minimized.
                            if (minimumTop > childForm.Location.Y)
                            {
                                minimumTop = childForm.Location.Y;
                            }
                            lstformState.Add(childForm);
                        }

                    }
                }

                // ビューチャート以外の子フォーム取得
                List<Form> orderedForms = GetStartUpOrderForms(tabWorkSpace.SelectedIndex, order:0);
                // The grid counts only non-minimized, non-view-chart forms, taken in ascending
                // start-up order.
                int orderformcnt =orderedForms.Count(); // それぞれの数
                // When there are no other forms, the view charts hidden above are shown again
                // before returning.
                if(orderformcnt == 0) { foreach (Form frm in lstviewchart) { frm.Show(); } return; } // 子フォームなしなので終了
               

                // There are floor(sqrt(n)) columns and ceil(n / columns) rows, and the leftover
                // cells are the empty count. For n = 5 this gives 2 columns, 3 rows and 1 empty
                // cell; for n = 4 it gives 2 by 2 with none empty.
                int columnCount = (int)Math.Sqrt(orderformcnt); // 列数
                int rowCount    = (int)Math.Ceiling((double)orderedForms.Count() / (double)columnCount); // 行数
                int museForm    = rowCount * columnCount - orderformcnt; // 空き数

                Size frmcliArea = GetClientArea();

                if (0 < lstformState.Count())
                {
                    // The net effect sets the height to minimumTop, so the tiles end just above
                    // the highest minimized icon.
                    frmcliArea.Height -= frmcliArea.Height - minimumTop;
                }
                // The column width is truncated, and the last column receives the remainder.
                int wide = frmcliArea.Width / columnCount; // 幅
                int rowno = 0; // 行カウンター
                int colno = 0; // 列カウンター

                // Forms are placed column by column: rowno counts down the current column, and
                // when it reaches that column's row count it resets and colno moves one column
                // right.
                for (int i = 0; i < orderedForms.Count(); i++)
                {
                    // The first museForm columns get one row fewer, which is where the empty cells
                    // go. For n = 5 the first column holds 2 forms and the second holds 3.
                    int adjust = museForm == 0 ? rowCount
                               : colno >= museForm ? rowCount : rowCount - 1;

                    int adjustwide = 0;
                    if (colno == columnCount-1)
                    {
                        // For example, a width of 1001 with 2 columns gives 500 per column, and
                        // the last column gets 501.
                        adjustwide = frmcliArea.Width - (columnCount * wide);
                    }
                    int adjgcnt = 0;
                    if (rowno == adjust-1)
                    {
                        // Height works the same way: the bottom form of a column gets the pixels
                        // lost to integer division, so 700 over 3 rows gives 233, 233 and 234.
                        adjgcnt = frmcliArea.Height - (adjust * (frmcliArea.Height / adjust));
                    }

                    orderedForms[i].Left   = colno * wide;
                    orderedForms[i].Top    = (frmcliArea.Height / adjust) * rowno;
                    orderedForms[i].Width  = wide + adjustwide;
                    orderedForms[i].Height = (frmcliArea.Height / adjust) + adjgcnt;

                    if (orderedForms[i].WindowState != FormWindowState.Normal)
                    {
                        // Any state other than Normal is reset to Normal once the bounds are
                        // assigned.
                        orderedForms[i].WindowState = FormWindowState.Normal;
                    }

                    if (++rowno >= adjust)
                    {
                        rowno = 0;
                        colno++;
                    }
                    
                }

                foreach (Form frm in lstviewchart)
                {
                    frm.Show();
                }
            }
           
        }

  
        



        /// <summary>
        /// Lays out the selected workspace's forms in a single strip. TileHorizontal stacks them at
        /// full width, one above another; any other value places them side by side at full height.
        /// The area is ClientSize reduced in width by the frame metric, and in height by the frame,
        /// menu bar, toolbar and workspace panel, the same arithmetic as GetClientArea. Forms come
        /// in ascending start-up order. With none, the method returns unchanged; otherwise every
        /// child of the workspace is redrawn at the end.
        /// </summary>
        public void LayoutWindow(MdiLayout vorh)
        {

            int shinsei = GetSystemMetrics(mdiParent.SystemMetric.SM_CXFRAME); // 境界線込みのフォーム x サイズ
            int tateshin= GetSystemMetrics(mdiParent.SystemMetric.SM_CYFRAME); // 境界線込みのフォーム y サイズ

            int koteinnn = menuCtrl.mspMainMenu.Height;                        // メニューバー
            int statbar  = pnlWsBase.Height;                                   // ステータスバー

            // intTbDisp chooses which toolbar's height is subtracted: 1 and 2 pick one of the two
            // toolbars, and any other value counts no toolbar.
            int toolbar = intTbDisp == 1 ? tspMainToolbar16.Height 
                        : intTbDisp == 2 ? tspMainToolbar32.Height : 0;        // ツールバー

            List<Form> lstviewchart = new List<Form>(); // ビューチャートのみ
            List<Form> orderedForms = GetStartUpOrderForms(tabWorkSpace.SelectedIndex, 0);


            //orderedFormsリストから、ViewChartを除く。
            for (int i = 0; i < orderedForms.Count(); i++)
            {
                if (orderedForms[i].Name == "ViewChartFrm")
                {
                    lstviewchart.Add(orderedForms[i]);
                    orderedForms.RemoveAt(i);
                    i--;
                }
            }

            int formCount = orderedForms.Count();// フォーム数
            if (formCount == 0) { return; } // 子フォームなしなので終了

            foreach (Form frmviewchart in lstviewchart)
            {
                frmviewchart.Hide();
            }

            // クライアントエリア取得
            Size frmcliArea = ClientSize;

            // 作成可能エリア
            int wide = frmcliArea.Width - tateshin;
            int hight = frmcliArea.Height - (tateshin + koteinnn + toolbar + statbar);



            if (vorh == MdiLayout.TileHorizontal)
            {
                // hight / formCount is integer division before it is stored as a float, so 700 / 3
                // gives 233, with tops at 0, 233 and 466.
                float preHight = hight / formCount;
                int rcnt = 0;

                foreach (Form frm in orderedForms)
                {
                    if (this.tabWorkSpace.SelectedIndex != ((EpForm)frm).nWorkSpace) { continue; }

                    frm.Top = (int)(rcnt * preHight);
                    frm.Left = 0;
                    frm.Width = wide;
                    frm.Height = (int)preHight;


                    if (frm.WindowState != FormWindowState.Normal)
                    {
                        frm.WindowState = FormWindowState.Normal;
                    }
                    rcnt++;
                }
            }
            else
            {
                // The widths work the same way: the quotient is truncated before it is multiplied
                // by rcnt.
                float preWide = wide / formCount;
                int rcnt = 0;

                foreach (Form frm in orderedForms)
                {

                    if (this.tabWorkSpace.SelectedIndex != ((EpForm)frm).nWorkSpace) { continue; }

                    frm.Top = 0;
                    frm.Left = (int)(rcnt * preWide);
                    frm.Width = (int)preWide;
                    frm.Height = hight;

                    if (frm.WindowState != FormWindowState.Normal)
                    {
                        frm.WindowState = FormWindowState.Normal;
                    }
                    rcnt++;
                }
            }


            foreach (Form frmviewchart in lstviewchart)
            {
                frmviewchart.Show();
            }

            ChildrenRefresh();
        }

        /*-----------------------------------------------------------------------------
         * ウィンドウオープン時の位置あわせ（自動アラインメントの場合は、ペタッといっちゃう。）
         *---------------------------------------------------------------------------*/
        public Size GetClientArea()
        {
            // Returns the area children may occupy. Its width is ClientSize width less the
            // SM_CYFRAME metric, and its height is ClientSize height less that metric plus the
            // menu bar, visible toolbar and workspace panel. For a 1200 by 900 client with frame
            // 4, menu 24, toolbar 25 and panel 22, it returns 1196 by 825.
            int shinsei = GetSystemMetrics(mdiParent.SystemMetric.SM_CXFRAME); // 境界線込みのフォーム x サイズ
            int tateshin = GetSystemMetrics(mdiParent.SystemMetric.SM_CYFRAME); // 境界線込みのフォーム y サイズ

            int koteinnn = menuCtrl.mspMainMenu.Height;                        // メニューバー
            int statbar = pnlWsBase.Height;                                   // ステータスバー

            int toolbar = intTbDisp == 1 ? tspMainToolbar16.Height
                        : intTbDisp == 2 ? tspMainToolbar32.Height : 0;        // ツールバー



            // クライアントエリア取得
            Size cliArea = ClientSize;

            // 作成可能エリア
            int wide = cliArea.Width - tateshin;
            int hight = cliArea.Height - (tateshin + koteinnn + toolbar + statbar);

            return new Size(wide, hight);
        }



        /// <summary>
        /// Positions a newly opened form. With auto-alignment on, the whole workspace is retiled
        /// and redrawn, and frm gets no individual placement. Otherwise frm is cascaded by the
        /// workspace's openform counter times CASCADE_MARGIN, sized according to its type, and then
        /// the counter advances and wraps.
        /// </summary>
        public void AutoAlign(Form frm)
        {
            if (this.blnWindowAutoAlignment)
            {
                LayoutMdiForm(MdiLayout.TileHorizontal);
                ChildrenRefresh();
            }
            else
            {
                // Top and Left use the same offset, so each new form sits one margin step further
                // down and right than the one before.
                frm.Top = lstWorkSpaceInfo[tabWorkSpace.SelectedIndex].openform * CASCADE_MARGIN;
                frm.Left = lstWorkSpaceInfo[tabWorkSpace.SelectedIndex].openform * CASCADE_MARGIN;

                // クライアントエリアサイズ
                var clientsize = this.GetClientArea();
                Size cstForm = new Size(0, 0);

                int wide = clientsize.Width - 286;
                int hight = clientsize.Height - 286;
                
                int frmWide = 0;
                int frmHight = 0;


                // Forms are matched by Name. The three quote-style forms are sized from their own
                // content, and any other form fills the client area less 286 in each direction.
                switch (frm.Name)
                {
                    case "QuoteForm":
                        cstForm = ((QuoteForm)frm).GetContentsAreaSize();
                        // The width adds CASCADE_MAX, twice the horizontal frame metric and 5 to
                        // the content width.
                        frmWide = cstForm.Width + CASCADE_MAX + GetSystemMetrics(mdiParent.SystemMetric.SM_CXFRAME) * 2 + 5;
                        frmHight = cstForm.Height + 8;
                        break;
                    case "QuoteOtherForm":
                        cstForm = ((QuoteOtherForm)frm).GetContentsAreaSize();
                        frmWide = cstForm.Width + CASCADE_MAX + GetSystemMetrics(mdiParent.SystemMetric.SM_CXFRAME) * 2 + 5;
                        frmHight = cstForm.Height + 5;
                        break;
                    case "SnapshotForm":
                        cstForm = ((SnapshotForm)frm).GetContentsAreaSize();
                        frmWide = cstForm.Width + CASCADE_MAX + GetSystemMetrics(mdiParent.SystemMetric.SM_CXFRAME) * 2 + 5;
                        // A snapshot is at most hight tall; when its content is shorter, its
                        // height is the content height plus CASCADE_MAX.
                        frmHight = hight;
                        if (cstForm.Height < hight)
                        {
                            frmHight = cstForm.Height + CASCADE_MAX;
                        }
                        break;
                    default:
                        frmWide = wide;
                        frmHight = hight;
                        break;

                }

                frm.ClientSize = new Size(frmWide, frmHight);

                int openformappis = CASCADE_MAX;
                
                // The counter is incremented after its old value has positioned this form, and it
                // restarts at 0 once it passes CASCADE_MAX, so offsets run from 0 to CASCADE_MAX
                // margins and then repeat.
                int openformcount = ++lstWorkSpaceInfo[tabWorkSpace.SelectedIndex].openform;
                if (openformappis < openformcount)
                {
                    lstWorkSpaceInfo[tabWorkSpace.SelectedIndex].openform = 0;
                }

            }


        }


        /// <summary>
        /// 子フォーム取得.
        /// </summary>
        /// <param name="wsno">ワークスペース番号</param>
        /// <param name="order">順不動</param>
        /// <returns>順番に並んだフォームリスト</returns>
        public List<Form> GetStartUpOrderForms(int wsno, int order=1)
        {
            // Collects the workspace's children except view charts and minimized forms, then
            // orders them with an exchange sort on nStartupNo. Order 1 puts the largest first,
            // order 0 puts the smallest first, and any other value keeps enumeration order. For
            // start-up numbers 3, 1, 2, order 0 gives 1, 2, 3.
            List<Form> forms = new List<Form>();
            foreach (Form childForm in this.MdiChildren)
            {
                if(childForm.Name == "ViewChartFrm")        { continue; } // ビューチャートは除く。最小化しても数から除く。
                if(childForm.WindowState == FormWindowState.Minimized) { continue; } // ほか子フォームで、最小化は起動シーケンスから除く
                if(wsno == ((EpForm)childForm).nWorkSpace)
                {
                    forms.Add(childForm);
                }
            }
            // ソート
            for (int i = 0; i < forms.Count() - 1; i++)
            {
                // Each outer pass settles forms[i] by swapping in any later form that belongs
                // before it.
                for (int j = i + 1; j < forms.Count(); j++)
                {
                    // 起動順
                    if (order == 1 && ((EpForm)forms[i]).nStartupNo < ((EpForm)forms[j]).nStartupNo
                     || order == 0 && ((EpForm)forms[i]).nStartupNo > ((EpForm)forms[j]).nStartupNo )
                    {
                        Form wk = forms[i];
                        forms[i] = forms[j];
                        forms[j] = wk;
                    }
                }
            }
            return forms;
        }

        /// <summary>
        /// Works like GetStartUpOrderForms but sorts on nZOrder and keeps view charts and minimized
        /// forms; the default order 1 puts the largest nZOrder first.
        /// </summary>
        public List<Form> GetZOrderForms(int wsno, int order = 1)
        {
            List<Form> forms = new List<Form>();
            foreach (Form childForm in this.MdiChildren)
            {
                if (wsno == ((EpForm)childForm).nWorkSpace)
                {
                    forms.Add(childForm);
                }
            }
            // ソート
            for (int i = 0; i < forms.Count() - 1; i++)
            {
                for (int j = i + 1; j < forms.Count(); j++)
                {
                    // Z順
                    if (order == 1 && ((EpForm)forms[i]).nZOrder < ((EpForm)forms[j]).nZOrder
                     || order == 0 && ((EpForm)forms[i]).nZOrder > ((EpForm)forms[j]).nZOrder)
                    {
                        Form wk = forms[i];
                        forms[i] = forms[j];
                        forms[j] = wk;
                    }
                }
            }
            return forms;
        }

        /// <summary>
        /// ワークスペース入替.
        /// </summary>
        /// <param name="src">移動もとワークスペース番号</param>
        /// <param name="dst">移動先ワークスペース番号</param>
        public void SwapWorkSpace(int src, int dst)
        {
            // The workspace info entries trade places first. Then every child's nWorkSpace is
            // remapped, src to dst and dst to src, so each form follows its workspace to the new
            // tab position, while children of other workspaces are left alone.
            WORK_SPACE_INFO wk = this.lstWorkSpaceInfo[src];
            lstWorkSpaceInfo[src] = this.lstWorkSpaceInfo[dst];
            lstWorkSpaceInfo[dst] = wk;


            // 順番交換
            foreach (Form childForm in this.MdiChildren)
            {
                if (((EpForm)childForm).nWorkSpace == src) { 
                    ((EpForm)childForm).nWorkSpace = dst; }
                else if(((EpForm)childForm).nWorkSpace == dst) { 
                    ((EpForm)childForm).nWorkSpace = src; }
            }

            // タブ表示順変更で、再表示
            tabWorkSpace_SelectedIndexChanged(this.tabWorkSpace, null);
        }



        /// <summary>
        /// 選択中のワークスペースのフォームをCloseする
        /// </summary>
        public void CloseAllWindow()
        {
            // 全クローズ
            this.ForceCloseFlg = true;
            // ForceCloseFlg stays raised only while this loop closes the selected workspace's
            // children. Afterwards the workspace's openform counter is zeroed so the next cascade
            // starts at the origin.
            foreach (Form childForm in this.MdiChildren)
            {
                if (this.tabWorkSpace.SelectedIndex == ((EpForm)childForm).nWorkSpace)
                {
                    ((EpForm)childForm).Close();
                }
            }
            // openform初期化
            lstWorkSpaceInfo[this.tabWorkSpace.SelectedIndex].openform = 0;

            // 初期化
            this.ForceCloseFlg = false;
        }

        /// <summary>子フォーム再描画</summary>
        public void ChildrenRefresh()
        {
            // Only children of the selected tab are redrawn.
            foreach (Form frm in this.MdiChildren)
            {
                if (this.tabWorkSpace.SelectedIndex == ((EpForm)frm).nWorkSpace)
                {
                    ((EpForm)frm).ForceRedraw();
                }
            }
        }


        /// <summary>
        /// スクロールバー分の幅or高さをを調整する。
        /// </summary>
        /// <param name="frm">対象フォーム</param>
        public void AdjustScrollbarSize(Form frm)
        {

            // A DisplayRectangle wider than the client area means horizontal scrolling, and the
            // form's height is then reduced by the default height of a horizontal scroll bar. The
            // next check does the same for width, using a vertical scroll bar, when the content is
            // taller than the client area.
            if(frm.ClientSize.Width < frm.DisplayRectangle.Size.Width){
                frm.Height -= new HScrollBar().Height;
            }
            if (frm.ClientSize.Height < frm.DisplayRectangle.Size.Height)
            {
                frm.Width -= new VScrollBar().Width;
            }
        }

        /// <summary>
        /// リクエスト数表示
        /// </summary>
        public void DispRequestCount()
        {
            // The label reads open charts over the chart limit, then pending requests over the
            // user's realumax, for example "2/10, 35/100".
            this.lblSymbolCount.Text = string.Format("{0}/{1}, {2}/{3}",
                ChartFormOpenCount, Program.masterStorage.serverInfo.CHARTMAX,
                Program.commManage.listNeedRequest.Count(), Program.masterStorage.mstUsrId.realumax);
        }

        /// <summary>
        /// Invoke runs InformationProc on the UI thread and blocks the calling thread until it
        /// returns, including any modal dialog it shows.
        /// </summary>
        public void OnMsgEventInformation(object sender, MainCtrl.MsgEventInformationArgs e)
        {

            this.Invoke(new InformationDelegate(InformationProc), new object[] { e.refcd, e.ddate });
        }

        private void InformationProc(string refcd, string ddate)
        {
            Log4e.inf("お知らせ受信", DateTime.Now);

            // Random.Next excludes its upper bound, so delay is between 0 and CASCADE_MAX - 1
            // seconds.
            var delay = new Random().Next(0, CASCADE_MAX);
            var sw = new Stopwatch();
            sw.Start();
            while (true)
            {
                Application.DoEvents();
                // Elapsed.Seconds is the whole-second part and the comparison is strict, so with
                // delay 2 the loop ends once 3 seconds have passed. DoEvents keeps the window
                // responsive meanwhile.
                if (delay < sw.Elapsed.Seconds)
                {
                    break;
                }
                Thread.Sleep(100);



            }
            sw.Stop();

            Log4e.inf("お知らせ取得", DateTime.Now);
            // The request runs on the thread pool and is waited on. Because refcd and ddate are
            // captured and passed by ref, any value written back to them is what the key lookup
            // below uses.
            Task.Run(() => { return Program.dataStorage.requestLtct(ref refcd, ref ddate, "", "H", "E", ""); }).Wait();

            var cntTimeOut = 0;
            // The body is keyed by refcd followed by ddate. The loop sleeps 100 ms per pass and
            // gives up on the sixth pass, about 600 ms in all.
            while (!Program.dataStorage.dicLtrlBody.ContainsKey(refcd + ddate))
            {
                Thread.Sleep(100);
                if(5 < ++cntTimeOut){
                    break;
                }
            }

            if (!Program.dataStorage.dicLtrlBody.ContainsKey(refcd + ddate))
            {
                // The failure message is posted to the UI thread so this handler does not block on
                // the dialog (a dialog on another thread crashes Mono's WinForms).
                this.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show("お知らせ情報の取得に失敗しました。"
                    , "お知らせ情報取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);


                }));
                return;
            }

            // ShowDialog with this as owner keeps the information window modal to the main window.
            Information frm = new Information(Program.dataStorage.dicLtrlBody[refcd + ddate]);
            frm.ShowDialog(this);

        }

        /*-----------------------------------------------------------------------------
        *メッセージイベント　アプリケーション状態通知
        *---------------------------------------------------------------------------*/
        /// <summary>
        /// メッセージイベント　アプリケーション状態通知.
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">エージェント情報</param>
        public void OnMsgEventNotification(object sender, MainCtrl.MsgEventNotificationArgs e)
        {

            this.Invoke(new NotificationDelegate(NotificationProc), new object[] { e.NotificationCode, e.NotificationMessage });
        }

        /// <summary>
        /// Maps a notification code to a title, a message and flags. E113 is ignored. M004 is
        /// informational and shows the text from CheckInformation when that call succeeds. E114
        /// closes the active child. Every other code, unknown ones included, ends the application.
        /// </summary>
        private void NotificationProc(string nc, string nm)
        {

            bool exit = false;
            bool closeform = false;

            string message = "";
            string title = "";
            string icon = "E";
            switch (nc)
            {
                case "M001":
                    title = "サーバーメンテナンス";
                    message = "サーバーのメンテナンスが開始されます。\n\n" + Commons.GetAppTitle() + "を終了します。";
                    exit = true;
                    break;
                case "M002":
                    title = "サーバーメンテナンス";
                    message = "サーバーのメンテナンス中です。\n\n" + Commons.GetAppTitle() + "を終了します。";
                    exit = true;
                    break;
                case "M004":
                    title = "お知らせ";
                    message = "お知らせ情報の取得に失敗しました。";
                    icon = "I";
                    StringBuilder sb = new StringBuilder();
                    if (Program.dataStorage.CheckInformation(ref sb))
                    {
                        message = sb.ToString();
                    }
                    break;
                case "E111":
                    title = "データ長エラー";
                    message = "サーバーとの通信でエラーが発生しました。\n\n" + Commons.GetAppTitle() + "を終了します。";
                    exit = true;
                    break;
                case "E113":
                    return;
                case "E114":
                    title = "要求シンボル数オーバー";
                    message = "要求可能なシンボル数をオーバーした為、対象の画面を終了しました。";
                    closeform = true;
                    break;
                case "E201":
                    title = "サーバーエラー";
                    message = "サーバーでエラーが発生しました。\n\n" + Commons.GetAppTitle() + "を終了します。";
                    exit = true;
                    break;
                case "E202":
                    title = "タイムアウトエラー";
                    message = "サーバーでタイムアウトが発生しました。通信状態をご確認下さい。\n\n" + Commons.GetAppTitle() + "を終了します。";
                    exit = true;
                    break;
                case "E203":
                    title = "2重ログイン";
                    message = "他の場所でログインされました。\n\n" + Commons.GetAppTitle() + "を終了します。";
                    exit = true;
                    break;
                default:
                    title = "不明なエラー";
                    message = "未定義のエラーが発生しました。\n\n" + Commons.GetAppTitle() + "を終了します。";
                    exit = true;
                    break;
            }

            // The message box is posted to the UI thread (a dialog on another thread crashes Mono's
            // WinForms), so this handler returns at once.
            this.BeginInvoke(new Action(() =>
            {
                // The posted action runs only after NotificationProc has returned, since both
                // execute on the UI thread; an Invoke made from the UI thread runs CloseActiveForm
                // immediately.
                if (closeform) { this.Invoke(new CloseActiveFormDelegate(CloseActiveForm)); }

                var icon2 = MessageBoxIcon.Exclamation;
                if (icon == "I") { icon2 = MessageBoxIcon.Asterisk; }

                if (DialogResult.OK == MessageBox.Show(message
                     , title
                     , MessageBoxButtons.OK
                     , icon2
                     , MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly))
                {
                    // The main form closes only after the user confirms the box.
                    if (exit) { this.Invoke(new FormCloseDelegate(FormClose)); }
                }
            }));

            // These flags are set at once, before the posted box appears. The communication thread
            // is told to stop, and both OnMsgEventDisconnect and DisconnectProc return early on
            // m_exitFlag instead of retrying.
            if (exit)
            {
                this.blnForceExit = true;

                // 通信スレッド終了
                Program.commManage.m_exitFlag = true;
            }

        }
        private void FormClose()
        {
            this.Close();
        }
        private void CloseActiveForm()
        {
            // Closes the active child if there is one and it is not yet disposed; with no active
            // child nothing happens.
            EpForm frm = GetActiveFrm();
            if (frm == null)
            {
                return;
            }
            else if (frm.IsDisposed == false)
            {
                frm.Close();
            }
        }

        /*-----------------------------------------------------------------------------
        *メッセージイベント　サーバ切断によるイベント
        *---------------------------------------------------------------------------*/
        /// <summary>
        /// メッセージイベント　サーバ切断によるイベント.
        /// </summary>
        public void OnMsgEventDisconnect()
        {
            // スレッドを確実に終了
            // 通信スレッドを抜ける為
            Program.commManage.m_connectFlag = false; // 接続状態フラグ

            // Waits about two seconds while pumping messages, since Seconds must exceed 1, between
            // clearing the connect flag and checking the exit flag.
            var sw = new Stopwatch();
            sw.Start();
            while (true)
            {
                Application.DoEvents();
                if (1 < sw.Elapsed.Seconds)
                {
                    break;
                }
                Thread.Sleep(100);
            }
            sw.Stop();

            // An exit that has already been requested, for example by a fatal notification,
            // suppresses both the error log and any reconnect.
            if (Program.commManage.m_exitFlag == true)
            {
                return;
            }

            Log4e.err("切断検知", "サーバーとの接続が切断しました。");
            // The count label turns gray while disconnected, and DisconnectProc sets it back to
            // black on success.
            this.Invoke(new Action(() => this.lblSymbolCount.ForeColor = System.Drawing.Color.Gray));

            // 自動接続OFFならリトライなし
            if (!Program.masterStorage.mstUsrId.autonet) {
                return;
            }

            // The retries touch the status label and show an owned message box, so they run on
            // the UI thread. This blocks the caller until every retry has finished.
            ((Task)this.Invoke(new Func<Task>(() => DisconnectProc()))).Wait();
            // OtherConnect set by DisconnectProc means the connection came back during a pause
            // between attempts. It is reset here, and no reconnect processing follows.
            if (OtherConnect)
            {
                OtherConnect = false;
                return;
            }

            // Only a successful retry leads to ReconnectProc, which runs on the UI thread with two
            // empty strings, null and false.
            if (Program.commManage.m_connectFlag)
            {
                this.Invoke(new ReconnectProcDelegate(ReconnectProc), new object[] { "", "", null, false });
            }
        }


        /// <summary>切断時の再接続処理</summary>
        /// <param name="retryCount">筋金入りリトライ回数</param>
        /// <param name="mbshow">リトライ失敗メッセージbox表示フラグ ※最終的に失敗しても表示</param>
        public async Task DisconnectProc(int retryCount = 0, bool mbshow = false)
        {
            // Stops when the application is exiting. A call with retryCount 0 takes the automatic
            // path: it is skipped while another retry is running, waits a random 1 to CASCADE_MAX
            // - 1 seconds, takes its attempt count from RETRYCOUNT, and pauses RETRYDELAY seconds
            // after each failed attempt. A nonzero retryCount is used as the attempt count,
            // bypasses the isRetrying guard and has no pauses.
            if (Program.commManage.m_exitFlag) { return; }
            if (retryCount == 0 && isRetrying) { return; }
            isRetrying = true;

            Log4e.inf("接続リトライ", "サーバーとの再接続を開始しました。");

            int retry = retryCount;

            if (retry == 0)
            {
                await Task.Delay(new Random().Next(1, CASCADE_MAX) * 1000);
                retry = Program.masterStorage.serverInfo.RETRYCOUNT;
            }

            // 今の通信を止めてから接続し直す（残すと強制接続で二重ログイン通知を受ける）
            Program.commManage.Destruction();

            // リトライ幅が大きい(IISのタイムアウトに引っかかる場合がある)
            for (var i = 0; i < retry; ++i)
            {
                // 通信スレッド再生成
                Program.commManage = new zenlezo.CommManage("CNF");
                // Each attempt builds a fresh CommManage and polls its connect flag every 250 ms
                // for up to 3 seconds, breaking out as soon as it connects.
                Stopwatch swWait = new Stopwatch();
                swWait.Start();
                while (swWait.ElapsedMilliseconds < 3000)
                {
                    if (Program.commManage.m_connectFlag) { break; }
                    await Task.Delay(250);
                    Application.DoEvents();
                }
                swWait.Stop();
                if (Program.commManage.m_connectFlag) { break; }
                Program.commManage.Destruction();
               
                // インターバル時間は失敗時のみ
                if (retryCount == 0)
                {
                    Stopwatch sw = new Stopwatch();
                    sw.Start();
                    // With RETRYCOUNT 3 and RETRYDELAY 5, an automatic run that never connects
                    // makes three attempts of about 3 seconds each, each followed by a 5-second
                    // pause polled once per second.
                    while (sw.ElapsedMilliseconds < Program.masterStorage.serverInfo.RETRYDELAY * 1000)
                    {
                        if (Program.commManage.m_connectFlag)
                        {
                            // A connect flag seen during the pause is recorded in OtherConnect and
                            // ends the attempts; OnMsgEventDisconnect reads it and clears it.
                            OtherConnect = true;
                            break;
                        }
                        await Task.Delay(1000);
                        Application.DoEvents();
                    }
                    sw.Stop();
                }
                if (OtherConnect) { break; }
                Program.commManage.Destruction();
            }

            // 終了
            if (!Program.commManage.m_connectFlag)
            {
                // When every retry fails, the message box appears only if mbshow is set. isRetrying
                // is cleared so a later disconnect can retry again.
                Program.commManage.Destruction();
                if (mbshow)
                {
                    MessageBox.Show(this, "サーバーに接続出来ませんでした。"
                             , "再接続失敗", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                isRetrying = false;
                return;
            }


            // On success the label returns to black, forex info is requested again and the retry
            // guard is released.
            this.lblSymbolCount.ForeColor = System.Drawing.Color.Black;

            Program.dataStorage.requestForexInfo();
            isRetrying = false;
        }
    }
}
