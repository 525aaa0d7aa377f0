/*
 * Handles the events of a quote window that shows one reference code in one of several display
 * types: per delivery month, four prices, saya block, volume or open interest. Painting goes into
 * the off-screen bitmaps hbuff, dbuff and dbUsdJpy. The resize and combo handlers clear these to
 * the background colour and then call drawOtherData, and the resize path holds lockDraw while it
 * does so. setInitial is the central loader. It swaps the reference master and keeps the plugin
 * symbol subscription in listRequest, releasing symbols with TEGSEND_DLS and requesting them with
 * TEGSEND_ADS. It then awaits the quote data, fills the delivery-month list and sets blnPrepare
 * near its end so resizes may start drawing. Menu handlers either call setInitial again or open
 * sibling MDI children, while closing and disposal release the subscription, the linked view
 * chart, the bitmaps and the MainCtrl handlers.
 */
namespace zenlezo
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using System.Collections.Concurrent;
    using System.Linq;

    public partial class QuoteOtherForm : EpForm, QuoteFormIf
    {
        /// <summary>
        /// Rebuilds the bitmaps and repaints when the form is resized. The check below blocks this
        /// until setInitial has finished its first load and set blnPrepare.
        /// </summary>
        private void QuoteOtherForm_Resize(object sender, EventArgs e)
        {
            //　初期化処理が終わるまで処理させない
            if (!blnPrepare) return;

            // OnDisposed sets dbuff to null, so this check also keeps a resize that arrives after
            // disposal from drawing into freed bitmaps.
            if (dbuff == null) return;

            // Resizing runs before the lock is taken. Only the buffer replacement and the painting
            // below are serialized on lockDraw.
            Resizing(sender, e);
            // Replacing the bitmaps while other code draws into them would leave that code with a
            // disposed image. Holding lockDraw keeps the swap and the repaint apart from any other
            // code that takes the same lock.
            lock (lockDraw)
            {
                try
                {
                    // The font is refreshed before measuring so that GetContentsSize works with
                    // the current commonFont.
                    AdjustFont(false);
                    Size szText = GetContentsSize(commonFont, null);
                    // The buffers only grow, never shrink. They are rebuilt when they are smaller
                    // than either the content or the client area, and each side becomes the larger
                    // of those two. Example: a 800x600 buffer, a 1000x500 client and 900x700
                    // content give a new 1000x700 buffer.
                    if (szBuffer.Width < szText.Width || szBuffer.Width < this.ClientRectangle.Width ||
                        szBuffer.Height < szText.Height || szBuffer.Height < this.ClientRectangle.Height)
                    {
                        // Each old bitmap is disposed only after its replacement has been
                        // assigned, so the field never refers to a disposed image. All three
                        // buffers get the same size, and szBuffer records it for the next
                        // comparison.
                        Image oldHBuff = this.dbUsdJpy;
                        int newWidth = szText.Width > ClientSize.Width ? szText.Width : ClientSize.Width;
                        int newHeight = szText.Height > ClientSize.Height ? szText.Height : ClientSize.Height;
                        this.dbUsdJpy = new Bitmap(newWidth, newHeight);
                        oldHBuff.Dispose();
                        Image oldDBuff = this.hbuff;
                        this.hbuff = new Bitmap(newWidth, newHeight);
                        oldDBuff.Dispose();
                        Image oldDBuff2 = this.dbuff;
                        this.dbuff = new Bitmap(newWidth, newHeight);
                        this.szBuffer = new Size(newWidth, newHeight);
                        oldDBuff2.Dispose();

                    }

                    // For a spot reference in delivery-month mode, the function label and the
                    // delivery-month combo are hidden, because both are set to !tcmspot, which is
                    // false here. setInitial applies the same rule.
                    if (this.dispType == (int)Commons.DispType.LMT)
                    {
                        if (mstRefcd.tcmspot)
                        {
                            lblFunction.Visible = !mstRefcd.tcmspot;
                            cmbDlvm.Visible = !mstRefcd.tcmspot;
                        }
                    }

                    // The header controls are moved to fit the new client size before anything is
                    // painted.
                    LocationHeaderControl();

                    // 表示色をセット
                    BackColor = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND");

                    // 背景画像の作成
                    Graphics gf = Graphics.FromImage(hbuff);
                    // Each Graphics object is disposed right away. Only the cleared pixels matter
                    // here; drawOtherData draws the table content afterwards.
                    gf.Clear(BackColor);
                    gf.Dispose();
                    Graphics gdf = Graphics.FromImage(dbuff);
                    gdf.Clear(BackColor);
                    gdf.Dispose();

                    // The table is drawn first, then the two reverse redraws run over the freshly
                    // drawn buffers.
                    drawOtherData();

                    ReverseRedraw();
                    ReverseRedrawUsdJpy();

                    // The scroll panel's minimum size is set to the content size, so the panel
                    // shows scroll bars when the client area is smaller than the table.
                    pnlQuote.AutoScrollMinSize = szText;
                    pnlQuote.Invalidate();
                }
                catch (Exception ex)
                {
                    // Any drawing error is logged as message, source and stack trace and then
                    // swallowed, so the form stays open with whatever the buffers hold.
                    Log4e.err(ex.Message);
                    Log4e.err(ex.Source);
                    Log4e.err(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Returns the pixel height of the header row: two pixels above, the measured height of "0"
        /// in commonFont, one pixel of spacing, then two more. Example: a text height of 15.6 gives
        /// (int)(2+15.6+1)=18, plus 2 = 20. It needs hbuff to exist, because it measures on a
        /// Graphics taken from that bitmap.
        /// </summary>
        private int GetHeaderHeight()
        {
            AdjustFont(false);
            Graphics g = Graphics.FromImage(hbuff);
            SizeF szHeader = Commons.GetTextSize(g, "0", commonFont);
            g.Dispose();
            return (int)(2 + szHeader.Height + 1) + 2;
        }

        /// <summary>
        /// Clicking the brand label opens the brand selection dialog, seeded with the current
        /// reference code. A cancel or a null selection leaves the form unchanged.
        /// </summary>
        private void lblRefname_Click(object sender, EventArgs e)
        {
            QuoteBrandSelect frmBrandSelect = new QuoteBrandSelect(this.mstRefcd.refcd);
            if ( DialogResult.Cancel == frmBrandSelect.ShowDialog() ) return;
            if (frmBrandSelect.selectRefcd != null)
            {
                // If the form shows the current trade date of the old reference, "99999999" is
                // passed so the new reference opens at its own latest date. Otherwise the same
                // historical date is kept for the new reference.
                String setTargetDate = currTradeDate;
                if ( currTradeDate == Program.masterStorage.GetTradeDate( mstRefcd.refcd ))
                {
                    setTargetDate = "99999999";
                }
                // setInitial is async void and is not awaited. The view-chart close below
                // therefore runs as soon as setInitial reaches its first await or returns early.
                setInitial(frmBrandSelect.selectRefcd, setTargetDate);
                {
                    // The view chart found by quoteViewKey belongs to the previous reference, so
                    // it is closed, and the key is cleared so a later view_chart request creates a
                    // new window.
                    ViewChartFrm frmVChart = null;
                    if (Commons.GetChildForm(this.parentForm, this.quoteViewKey, ref frmVChart) && frmVChart != null)
                    {
                        frmVChart.Close();
                        frmVChart.Dispose();
                    }
                    this.quoteViewKey = "";
                }
            }
        }

        /// <summary>
        /// Stores the combo selection and repaints. In delivery-month mode the index also selects
        /// the month from lstDlvm. This works because setInitial adds the combo items in the same
        /// order as lstDlvm. In saya-block mode the index picks one of the four price kinds.
        /// </summary>
        private void cmbDlvm_SelectedIndexChanged(object sender, EventArgs e)
        {
            cmbIndex = cmbDlvm.SelectedIndex;
            if ((int)Commons.DispType.LMT == dispType) cmbSelDlvm = lstDlvm[cmbIndex];

            // 表示色をセット
            BackColor = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND");

            // 背景画像の作成
            Graphics gf = Graphics.FromImage(hbuff);
            // Unlike the resize handler, this path neither takes lockDraw nor resizes the buffers.
            // It only clears hbuff and dbuff and redraws into them at their current size.
            gf.Clear(BackColor);
            gf.Dispose();
            Graphics gdf = Graphics.FromImage(dbuff);
            gdf.Clear(BackColor);
            gdf.Dispose();

            drawOtherData();
            pnlQuote.Invalidate();
        }

        /// <summary>
        /// Adjusts which context-menu items are visible before the menu opens. The local
        /// currTradeDate holds the master's current trade date, while this.currTradeDate holds the
        /// date the form is showing.
        /// </summary>
        private void cmsQuote_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string currTradeDate = Program.masterStorage.GetTradeDate(mstRefcd.refcd);
            // When the form already shows the current trade date there is no later day to move to,
            // so "next day" and "latest" are hidden.
            if (this.currTradeDate == currTradeDate)
            {
                cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_NEXTDAY].Visible = false;
                cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_LATEST].Visible = false;
            }
            else
            {
                cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_NEXTDAY].Visible = true;
                cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_LATEST].Visible = true;
            }

            ToolStripItem chartOpen = cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_CHART];
            // For reftyp '1' or '2' the chart, market and quote items are shown. Each display-type
            // item is hidden when it matches the form's own type, so the menu offers only the
            // other types. Every other reftyp hides all of these except the quote item, which this
            // branch leaves as it was.
            if (this.mstRefcd.reftyp == '1' || this.mstRefcd.reftyp == '2')
            {
                chartOpen.Visible = true;
                cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_MARKET].Visible = true;
                cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_QUOTE].Visible = true;
                cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_LMTPRI].Visible = (dispType == (int)Commons.DispType.LMT) ? false : true;
                cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_FPRI].Visible = (dispType == (int)Commons.DispType.FOURPRI) ? false : true;
                cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_STOCK].Visible = (dispType == (int)Commons.DispType.SAYABLOCK) ? false : true;
                cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_VOLUME].Visible = (dispType == (int)Commons.DispType.VOLUME) ? false : true;
                cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_OI].Visible = (dispType == (int)Commons.DispType.OPENINT) ? false : true;
            }
            else
            {
                chartOpen.Visible = false;
                cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_MARKET].Visible = false;
                cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_LMTPRI].Visible = false;
                cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_FPRI].Visible = false;
                cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_STOCK].Visible = false;
                cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_VOLUME].Visible = false;
                cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_OI].Visible = false;
            }
            // References in the groups TCI_EQ, TCI_LS or TCI_CY never offer the chart item,
            // whatever the reftyp branch set.
            if (this.mstRefcd.gccd1 == Commons.TCI_EQ || this.mstRefcd.gccd1 == Commons.TCI_LS || this.mstRefcd.gccd1 == Commons.TCI_CY)
            {
                chartOpen.Visible = false;
            }
            // Spot references never offer the saya-block item.
            if( mstRefcd.tcmspot)
            {
                cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_STOCK].Visible = false;
            }

            // The chart-view item starts hidden. It is shown only when the form is on the current
            // trade date and the master's chtview flag is set.
            cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_CHARTVIEW].Visible = false;

            if (this.currTradeDate == currTradeDate)
            {
                if (this.mstRefcd.chtview)
                {
                    cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_CHARTVIEW].Visible = true;
                }
            }

            // The "CM" user level is checked last, so it overrides the earlier choices and always
            // hides the chart, alert and chart-view items.
            if ("CM" == Program.masterStorage.userlevel)
            {
                cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_CHART].Visible = false;
                cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_ALERT].Visible = false;
                cmsQuote.Items[(int)Commons.ContextMenuIndex.IDX_CHARTVIEW].Visible = false;
            }
        }

        /// <summary>
        /// Routes a context-menu click by the item's Name. A numeric name is a menu id looked up in
        /// parentForm.menuCtrl.dicMenuItem. Other names are fixed words or prefixes whose suffix
        /// carries a delivery month or chart key. The local dispType shadows the field and stays -1
        /// unless a display-type item was chosen.
        /// </summary>
        private void ContextMenu_Click(object sender, EventArgs e)
        {
            string name = (sender as ToolStripMenuItem).Name;
            long id = 0;
            int dispType = -1;
            string opeLog2 = "";
            MenuCtrl.MenuItem calledMenuItem = null;
            ViewChartFrm frm = null;

            // A numeric name that is not in the dictionary falls through to the switch. It matches
            // no case or prefix there, so the click does nothing.
            if (long.TryParse(name, out id))
            {
                calledMenuItem = new MenuCtrl.MenuItem();

                if (parentForm.menuCtrl.dicMenuItem.ContainsKey(id))
                {
                    calledMenuItem = parentForm.menuCtrl.dicMenuItem[id];
                    // The form switches to the menu's reference at its latest date. Any linked
                    // view chart belongs to the old reference and is closed.
                    setInitial(calledMenuItem.refcd);

                    if (Commons.GetChildForm(this.parentForm, this.quoteViewKey, ref frm) && frm != null)
                    {
                        frm.Close();
                        frm.Dispose();
                    }
                    this.quoteViewKey = "";
                    return;
                }
            }

            switch (name)
            {
                // setInitial reads the "L" or "G" prefix and asks NextOpenDate for the open day
                // before (-1) or after (+1) the date that follows the prefix.
                case "prev_day":
                    setInitial(this.mstRefcd.refcd, "L" + currTradeDate);
                    return;
                case "latest":
                    setInitial(this.mstRefcd.refcd);
                    return;
                case "next_day":
                    setInitial(this.mstRefcd.refcd, "G" + this.currTradeDate);
                    return;
                case "market":
                    // Builds a headline menu item for the reference's gccd1 group, filtered by a
                    // gccd1 expression with menu type "H".
                    calledMenuItem = new MenuCtrl.MenuItem();

                    calledMenuItem.gccd1 = this.mstRefcd.gccd1;
                    calledMenuItem.mlname = Program.masterStorage.GetGcname(this.mstRefcd.gccd1, this.mstRefcd.gccd1); ;
                    calledMenuItem.filelink = string.Format("gccd1='{0}'", this.mstRefcd.gccd1);
                    calledMenuItem.menutyp = "H";

                    if (false == this.parentForm.ConnectCheck(false)) return;

                    // A market headline window already open in the selected workspace tab is
                    // reused with the new item and focused, so a second one is not opened.
                    for (int i = 0; i < parentForm.MdiChildren.Length; i++)
                    {
                        if (((EpForm)this.parentForm.MdiChildren[i]).formIdent == mdiParent.FORM_IDENT.MARKET_HEADLINE
                            && ((EpForm)this.parentForm.MdiChildren[i]).nWorkSpace == parentForm.tabWorkSpace.SelectedIndex)
                        {
                            ((LiteralHeadFrm)this.parentForm.MdiChildren[i]).ChangeData(calledMenuItem);
                            ((EpForm)this.parentForm.MdiChildren[i]).Focus();
                            // Every path that opens or reuses a window calls ReconnectProc when
                            // ReconnectComplete is set, following the same pattern used by
                            // setInitial.
                            if (parentForm.ReconnectComplete) parentForm.ReconnectProc("", "", null);
                            return;
                        }
                    }

                    // ﾍｯﾄﾞﾗｲﾝ画面を開く
                    LiteralHeadFrm litheadFrm = new LiteralHeadFrm(parentForm, calledMenuItem);
                    // A new window is registered before Show. This sets its identity, attaches the
                    // menu controller's dispose handler, subscribes it to headline messages,
                    // assigns the current workspace tab and gives it the next startup number, with
                    // currStartupNo post-incremented. The window is then placed with AutoAlign.
                    litheadFrm.formIdent = mdiParent.FORM_IDENT.MARKET_HEADLINE;
                    litheadFrm.Disposed += new EventHandler(parentForm.menuCtrl.clientDisposed);
                    Program.mctrl.msgEventLthdHandler += new MainCtrl.MsgEventLthdHandler(litheadFrm.OnMsgEventLthd);
                    litheadFrm.nWorkSpace = parentForm.tabWorkSpace.SelectedIndex;
                    litheadFrm.nStartupNo = parentForm.currStartupNo++;
                    parentForm.AutoAlign(litheadFrm);
                    litheadFrm.Show();
                    if (parentForm.ReconnectComplete) parentForm.ReconnectProc("", "", null);
                    return;
                default:
                    // チャートIDと照会コードの完全一致を行うと期近のみなので、照会コード部分一致で判断
                    if (6 < name.Length && "chart_" == name.Substring(0, 6))
                    {
                        // Both the chart-open check and the connection check must pass before a
                        // chart window is created.
                        if (!parentForm.IsOpenChart(true)) return;

                        if (false == parentForm.ConnectCheck(false)) return;

                        List<Master.StockSelectInfo> lstStockInfo = new List<Master.StockSelectInfo>();
                        Master.StockSelectInfo stockInfo = new Master.StockSelectInfo();
                        stockInfo.Refcd = mstRefcd.refcd;
                        // The text after "chart_" is used as the delivery month. With the prefix
                        // match, each month's menu item opens its own month, not only the nearest
                        // one.
                        stockInfo.DeliveryMonth = name.Substring(6);
                        stockInfo.DispStyle = "candle";
                        lstStockInfo.Add(stockInfo);

                        // The chart starts as candles with the rbSMA overlay, the rbVolUp
                        // indicator and three option checkboxes turned on. Initial is called after
                        // Show.
                        ChartFrm chartFrm = new ChartFrm(parentForm, lstStockInfo, Master.ChartPluslist["rbSMA"], Master.Indicatorlist["rbVolUp"], null, new string[] { "cbDatePriceDisp", "cbExplan", "cbDispTips" });
                        chartFrm.formIdent = mdiParent.FORM_IDENT.CHART;
                        chartFrm.Disposed += new EventHandler(parentForm.menuCtrl.clientDisposed);
                        Program.mctrl.msgEventChartHandler += new MainCtrl.MsgEventChartHandler(chartFrm.OnMsgEventChart);
                        Program.mctrl.setChartAlertHandler += new MainCtrl.SetChartAlertHandler(chartFrm.SetEventChartAlert);
                        chartFrm.nWorkSpace = parentForm.tabWorkSpace.SelectedIndex;
                        chartFrm.nStartupNo = parentForm.currStartupNo++;
                        parentForm.AutoAlign(chartFrm);
                        chartFrm.Show();
                        chartFrm.Initial(true);
                        if (parentForm.ReconnectComplete) parentForm.ReconnectProc("", "", null);
                        return;
                    }
                    else if ( 11 < name.Length && "view_chart_" == name.Substring(0, 11))
                    {
                        ViewChartFrm viewFrm = null;
                        // When no window is found under quoteViewKey, a new key is generated from
                        // the date and time and stored on both forms. Later lookups and closes on
                        // this form then find the new window.
                        if (false == Commons.GetChildForm(this.parentForm, this.quoteViewKey, ref viewFrm))
                        {
                            if (false == parentForm.ConnectCheck(false)) return;

                            this.quoteViewKey = Commons.GetDateTimeKey();
                            viewFrm = new ViewChartFrm(parentForm, mstRefcd.refcd, name.Substring(11));

                            viewFrm.formIdent = mdiParent.FORM_IDENT.VIEW_CHART;
                            viewFrm.Disposed += new EventHandler(parentForm.menuCtrl.clientDisposed);
                            Program.mctrl.msgEventRealTickHandler += new MainCtrl.MsgEventRealTickHandler(viewFrm.OnMsgEventRealTick);
                            Program.mctrl.setColorHandler += new MainCtrl.SetColorHandler(viewFrm.SetEventColor);
                            viewFrm.nWorkSpace = parentForm.tabWorkSpace.SelectedIndex;
                            viewFrm.nStartupNo = parentForm.currStartupNo++;
                            viewFrm.quoteViewKey = quoteViewKey;
                            // The view chart is placed at this form's top-left corner and is not
                            // passed to AutoAlign.
                            viewFrm.Top = this.Top;
                            viewFrm.Left = this.Left;
                            viewFrm.Show();
                            viewFrm.Initial();

                            OpeLog.log(OpeLog.LV1["CHART"], OpeLog.C_LV2["VIEW"], mstRefcd.refcd);
                            if (parentForm.ReconnectComplete) parentForm.ReconnectProc("", "", null);

                            return;
                        }
                        else
                        {
                            // An existing view chart is reused. It receives the new data and is
                            // re-initialised, and this path skips both the connection check and
                            // ReconnectProc.
                            viewFrm.ChangeData(mstRefcd.refcd, name.Substring(11), true);
                            viewFrm.Initial();

                            OpeLog.log(OpeLog.LV1["CHART"], OpeLog.C_LV2["VIEW"], mstRefcd.refcd);
                            return;
                        }
                    }
                    else if (5 < name.Length && "dlvm_" == name.Substring(0, 5))
                    {
                        if (false == parentForm.ConnectCheck(false)) return;

                        QuoteOtherForm quoteFrm = new QuoteOtherForm(parentForm, (int)Commons.DispType.LMT, mstRefcd.refcd, name.Substring(5));
                        quoteFrm.formIdent = mdiParent.FORM_IDENT.QUOTE_OTHER;
                        quoteFrm.Disposed += new EventHandler(parentForm.menuCtrl.clientDisposed);
                        quoteFrm.nWorkSpace = parentForm.tabWorkSpace.SelectedIndex;
                        quoteFrm.nStartupNo = parentForm.currStartupNo++;
                        quoteFrm.Initial();
                        // Initial can leave the new form disposed, for example when it closes
                        // itself. Such a form is never aligned, shown or logged.
                        if (false == quoteFrm.IsDisposed)
                        {
                            parentForm.AutoAlign(quoteFrm);
                            quoteFrm.Show();
                            OpeLog.log(OpeLog.LV1["QUOTE"], OpeLog.Q_LV2["DLVM"], mstRefcd.refcd);
                        }
                        if (parentForm.ReconnectComplete) parentForm.ReconnectProc("", "", null);
                        return;
                    }
                    else if ("quote" == name)
                    {
                        if (false == parentForm.ConnectCheck(false)) return;

                        QuoteForm quoteFrm = new QuoteForm(parentForm, mstRefcd.refcd);
                        quoteFrm.formIdent = mdiParent.FORM_IDENT.QUOTE;
                        quoteFrm.Disposed += new EventHandler(parentForm.menuCtrl.clientDisposed);
                        quoteFrm.nWorkSpace = parentForm.tabWorkSpace.SelectedIndex;
                        quoteFrm.nStartupNo = parentForm.currStartupNo++;
                        quoteFrm.Initial();
                        if (false == quoteFrm.IsDisposed)
                        {
                            parentForm.AutoAlign(quoteFrm);
                            quoteFrm.Show();
                            OpeLog.log(OpeLog.LV1["QUOTE"], OpeLog.Q_LV2["QUOTE"], mstRefcd.refcd);
                        }
                        if (parentForm.ReconnectComplete) parentForm.ReconnectProc("", "", null);
                        return;
                    }
                    else if ("four_price" == name)
                    {
                        // Each of these four names sets a display type and the key used to look up
                        // its operation-log entry. They all share the open path below.
                        dispType = (int)Commons.DispType.FOURPRI;
                        opeLog2 = "FPRICE";
                    }
                    else if ("saya_block" == name)
                    {
                        dispType = (int)Commons.DispType.SAYABLOCK;
                        opeLog2 = "SAYABLOCK";
                    }
                    else if ("volume" == name)
                    {
                        dispType = (int)Commons.DispType.VOLUME;
                        opeLog2 = "VOLUME";
                    }
                    else if ("openint" == name)
                    {
                        dispType = (int)Commons.DispType.OPENINT;
                        opeLog2 = "OPENINT";
                    }

                    // Opens a new quote form of the chosen display type for the same reference. It
                    // follows the same connect, register, initialise and show-if-not-disposed
                    // order as the other quote branches.
                    if (dispType != -1)
                    {
                        if (false == parentForm.ConnectCheck(false)) return;

                        QuoteOtherForm quoteFrm = new QuoteOtherForm(parentForm, dispType, mstRefcd.refcd);
                        quoteFrm.formIdent = mdiParent.FORM_IDENT.QUOTE_OTHER;
                        quoteFrm.Disposed += new EventHandler(parentForm.menuCtrl.clientDisposed);
                        quoteFrm.nWorkSpace = parentForm.tabWorkSpace.SelectedIndex;
                        quoteFrm.nStartupNo = parentForm.currStartupNo++;
                        quoteFrm.Initial();
                        if (false == quoteFrm.IsDisposed)
                        {
                            parentForm.AutoAlign(quoteFrm);
                            quoteFrm.Show();
                            OpeLog.log(OpeLog.LV1["QUOTE"], OpeLog.Q_LV2[opeLog2], mstRefcd.refcd);
                        }
                        if (parentForm.ReconnectComplete) parentForm.ReconnectProc("", "", null);
                        return;
                    }
                    else if (name == "copy")
                    {
                        CopyCSVText();
                        return;
                    }
                    // A name that matches none of the branches leaves the form unchanged.
                    break;
            }
        }

        /// <summary>
        /// When the form closes, its subscribed symbols are released to the plugin, and the list is
        /// cleared so the same release is not sent twice. Any view chart linked through
        /// quoteViewKey is closed as well.
        /// </summary>
        private void QuoteOtherForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (0 < listRequest.Count())
            {
                Program.commManage.SendText(Commons.TEGSEND_DLS, listRequest);
                listRequest.Clear();
            }
            ViewChartFrm frmVChart = null;
            if (Commons.GetChildForm(this.parentForm, this.quoteViewKey, ref frmVChart) && frmVChart != null)
            {
                frmVChart.Close();
                frmVChart.Dispose();
            }
        }

        /// <summary>
        /// Frees hbuff and dbuff and sets both to null, which makes the resize handler return early
        /// from then on. It then unsubscribes from the three MainCtrl events and detaches itself.
        /// Removing a freshly created delegate works because delegate equality compares the target
        /// and the method.
        /// </summary>
        public void OnDisposed(object sender, EventArgs e)
        {
            if (this.hbuff != null)
            {
                this.hbuff.Dispose();
                this.hbuff = null;
            }
            if (dbuff != null)
            {
                dbuff.Dispose();
                dbuff = null;
            }
            Program.mctrl.msgEventRealTickHandler -= new MainCtrl.MsgEventRealTickHandler(OnMsgEventRealTick);
            Program.mctrl.msgEventPastTickHandler -= new MainCtrl.MsgEventPastTickHandler(OnMsgEventPastTick);
            Program.mctrl.setColorHandler -= new MainCtrl.SetColorHandler(SetEventColor);
            Disposed -= new EventHandler(OnDisposed);
        }

        /// <summary>
        /// Loads or reloads the form for refcd. tdate "99999999" means the latest data. A tdate of
        /// "L" or "G" followed by a date means the open day before or after that date. Being async
        /// void, callers cannot await it, and everything after the first await runs later on the UI
        /// thread.
        /// </summary>
        public async void setInitial(string refcd, string tdate = "99999999", bool dayChange = false)
        {
            // 約定日
            string targetDate = tdate;
            // A null date is treated as the latest date, and an informational entry is logged with
            // the display type and the reference.
            if (targetDate == null)
            {
                targetDate = "99999999";
                Log4e.inf(string.Format("相場表{0}：約定日がnullの為、最新日を適用しました[{1}]。", this.dispType, refcd));
            }

            // This check returns before the cursor or any state is changed, so a failed connection
            // leaves the form untouched.
            if (false == parentForm.ConnectCheck(false)) return;
            
            Cursor preCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            // Colour settings are reloaded on every call, so colour changes apply when the form is
            // reloaded.
            this.colorInfo = Program.masterStorage.GetUserRgbTrgData(Program.masterStorage.mstUsrId.colorid, "Q");

            bool bChangeRefcd = false;
            string orgRefcd = "";
            // The old reference code is kept so the master can be restored if the new code is
            // unknown or cannot be subscribed.
            if (refcd != this.mstRefcd.refcd)
            {
                orgRefcd = this.mstRefcd.refcd;
                bChangeRefcd = true;
            }
            this.mstRefcd = Program.masterStorage.GetRefMst(refcd);

            // GetRefMst returns a record with a null refcd when the code is unknown. When the
            // reference is being switched, the old master is restored and the form keeps its
            // display. On a first load with nothing to fall back to, the form closes instead.
            if ( null == this.mstRefcd.refcd)
            {
                Log4e.err("対象外[相場表他]", string.Format("照会コード:{0} 表示形式:{1}", refcd, this.dispType));
                if (bChangeRefcd)
                {
                    this.mstRefcd = Program.masterStorage.GetRefMst(orgRefcd);
                    return;
                }
                else
                {
                    Close();
                    Cursor.Current = preCursor;
                    if (parentForm.ReconnectComplete) parentForm.ReconnectProc("", "", null);
                    return;
                }
            }

            // The display is cleared only after the new reference has been confirmed to exist.
            ClearDisplay();

            List<CommManage.SYMBOLS> oldsymbols = null;
            // When switching references, the old symbols are released first so the new request
            // counts against the plugin's symbol limit without them. A copy is kept in oldsymbols
            // in case they must be restored.
            if (bChangeRefcd && 0 < listRequest.Count())
            {
                // 今回は照会不要なので、プラグインに連絡
                Program.commManage.SendText(Commons.TEGSEND_DLS, listRequest);
                oldsymbols = new List<CommManage.SYMBOLS>(listRequest);
                listRequest.Clear();
            }

            bool bRestoreRefcd = false;
            // References with datadisp 'H' never subscribe. A request is only built when
            // listRequest is empty, so reloading the same reference, for example for another date,
            // keeps its current subscription.
            if (this.mstRefcd.datadisp != 'H' && listRequest.Count() == 0)
            {
                listRequest = Commons.SetRequestParms(refcd);
                // A false result from SendText is handled as going over the symbol limit.
                // parentForm.obfrm is unblocked before any message box is shown.
                if (false == Program.commManage.SendText(Commons.TEGSEND_ADS, listRequest))
                {
                    parentForm.obfrm.Unblock();
                    // The switch is rolled back in these steps: the user is warned, the new
                    // symbols are released, and the old master and list are restored and requested
                    // again. bRestoreRefcd then skips the data load, and the rest of the method
                    // repaints with the quote data already held.
                    if (bChangeRefcd && null != oldsymbols && 0 < oldsymbols.Count)
                    {
                        MessageBox.Show(this, "変更したシンボルを要求すると要求可能なシンボル数を超える為、シンボルの変更が出来ませんでした。", "シンボル数オーバー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        int total = 0;
                        Program.commManage.NeedForRequest(Commons.TEGSEND_DLS, listRequest, ref total);
                        this.mstRefcd = Program.masterStorage.GetRefMst(orgRefcd);
                        listRequest = oldsymbols;
                        //プラグインにリクエストを送る
                        Program.commManage.SendText(Commons.TEGSEND_ADS, listRequest);
                        bRestoreRefcd = true;
                    }
                    else
                    {
                        // With nothing to roll back to, the form cannot show this reference at
                        // all, so it warns the user and closes.
                        MessageBox.Show(this, "要求可能なシンボル数を超えている為、これ以上相場表を開けません。", "シンボル数オーバー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Close();
                        Cursor.Current = preCursor;
                        if (parentForm.ReconnectComplete) parentForm.ReconnectProc("", "", null);
                        return;
                    }
                }
            }

            if (false == bRestoreRefcd)
            {
                // The returned trdkey is the key suffix used below to find this reference's data
                // in dicQuote.
                string trdkey = await Program.dataStorage.requestQuote(this.mstRefcd.disptyp, this.mstRefcd.refcd, targetDate, "");
                string workKey = targetDate;
                // workKey becomes the actual open day. Example: "G" plus a date D gives the first
                // open day after D on the reference's calendar, and "L" plus D gives the open day
                // before D.
                if (targetDate.Substring(0, 1) == "G")
                {
                    workKey = Program.masterStorage.NextOpenDate(this.mstRefcd.calrefcd, targetDate.Substring(1), 1);
                }
                else if (targetDate.Substring(0, 1) == "L")
                {
                    workKey = Program.masterStorage.NextOpenDate(this.mstRefcd.calrefcd, targetDate.Substring(1), -1);
                }
                {
                    // A computed day equal to the master's current trade date is treated as the
                    // latest date, so moving forward onto today behaves like the "latest" command.
                    if ((this.mstRefcd.datadisp != 'H') && (workKey == Program.masterStorage.GetTradeDate(refcd)))
                    {
                        Log4e.dbg("refcd, tradedate", refcd, Program.masterStorage.GetTradeDate(refcd));
                        workKey = "99999999";
                    }
                }

                // 日付分の初期値要求を送信
                if (workKey == "99999999")
                {
                    // For the latest date on a live reference, a GPS request is sent for the whole
                    // reference. The delivery month is six spaces rather than any single month.
                    if (this.mstRefcd.datadisp != 'H')
                    {
                        List<CommManage.SYMBOLS> lstReqIndex = new List<CommManage.SYMBOLS>();
                        CommManage.SYMBOLS reqIndex = new CommManage.SYMBOLS();
                        reqIndex.refcd = refcd;
                        reqIndex.dlvm = "      ";
                        lstReqIndex.Add(reqIndex);
                        Program.commManage.SendText(Commons.TEGSEND_GPS, lstReqIndex);
                    }
                }
                string formTitle = "";
                string title = "相場表[{0}] - ";
                // A display type outside these five cases leaves formTitle empty, so the title
                // shows only the reference name.
                switch (this.dispType)
                {
                    case (int)Commons.DispType.LMT:
                        formTitle = string.Format(title, "限月別情報");
                        break;
                    case (int)Commons.DispType.FOURPRI:
                        formTitle = string.Format(title, "４本値");
                        break;
                    case (int)Commons.DispType.SAYABLOCK:
                        formTitle = string.Format(title, "サヤブロック");
                        break;
                    case (int)Commons.DispType.VOLUME:
                        formTitle = string.Format(title, "出来高");
                        break;
                    case (int)Commons.DispType.OPENINT:
                        formTitle = string.Format(title, "取組高");
                        break;
                }
                this.Text = formTitle + this.mstRefcd.refname;

                // コントロールへの色の設定
                this.BackColor = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND");
                this.lblRefname.ForeColor = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "BRAND");
                this.lblFunction.ForeColor = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "BRAND");
                this.lblCBFlg.ForeColor = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "BRAND");

                // ４本値個別設定
                this.m_colorInfo_4p = Program.masterStorage.GetUserRgbTrgData("00000001", "Q");

                AdjustFont(false);
                lstDrawInfo.Clear();

                // currTradeDate defaults to today's date and is replaced below when data exists
                // under the returned key.
                currTradeDate = DateTime.Now.ToString("yyyyMMdd");

                // データ配置
                // <refcd＋ddate> -> <QUOTE_DATA.refcd, QUOTE_DATA.ddate, QUOTE_DATA.dtime, QUOTE_DATA.dlvm>
                if (Program.dataStorage.dicQuote.ContainsKey(this.mstRefcd.refcd + trdkey))
                {
                    // The scan keeps the largest tdate. Among the records whose tdate is at least
                    // the running maximum, it keeps the latest ddate, and for equal ddates the
                    // latest dtime. The string comparisons rely on these fields being fixed-width
                    // digit strings.
                    this.listQuoteData = Commons.SelectData(this.mstRefcd.refcd, trdkey);
                    currTradeDate = "";
                    currDataDate = "";
                    currDataTime = "";
                    foreach (DataStorage.QUOTE_DATA temp in this.listQuoteData)
                    {
                        if (currTradeDate.CompareTo(temp.tdate) <= 0)
                        {
                            currTradeDate = temp.tdate;
                            if (this.currDataDate.CompareTo(temp.ddate) < 0
                                || ((this.currDataDate == temp.ddate)
                                    && (this.currDataTime.CompareTo(temp.dtime) < 0)))
                            {
                                this.currDataDate = temp.ddate;
                                this.currDataTime = temp.dtime;
                            }
                        }
                    }
                    // blnRealFlag marks whether the loaded data belongs to the master's current
                    // trade date, which is live data, or to a past day.
                    if (currTradeDate == Program.masterStorage.GetTradeDate(this.mstRefcd.refcd))
                    {
                        blnRealFlag = true;
                    }
                    else
                    {
                        blnRealFlag = false;
                    }
                }
            }

            // From here on the steps run on both the load path and the rollback path.
            this.BackColor = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND");

            // 背景画像の作成
            Graphics gf = Graphics.FromImage(dbUsdJpy);
            gf.Clear(this.BackColor);
            gf.Dispose();
            Graphics gh = Graphics.FromImage(hbuff);
            gh.Clear(this.BackColor);
            gh.Dispose();
            Graphics gdf = Graphics.FromImage(dbuff);
            gdf.Clear(this.BackColor);
            gdf.Dispose();

            Invalidate();

            // 限月格納
            this.lstDlvm.Clear();
            // Delivery months are collected in data order until the first DLVM_SUM record. Months
            // that come after a sum row are never added.
            foreach (DataStorage.QUOTE_DATA temp in this.listQuoteData)
            {
                if (temp.dlvm == Commons.DLVM_SUM) break;

                this.lstDlvm.Add(temp.dlvm);
            }
            if ((int)Commons.DispType.LMT == dispType)
            {
                int index = 0;
                int nCmbIndex = -1;
                cmbDlvm.Items.Clear();
                // The combo items are added in the same order as lstDlvm, so a combo index is also
                // a valid lstDlvm index for cmbDlvm_SelectedIndexChanged. A previously chosen
                // month keeps its selection when it is still listed.
                foreach (string dlvm in this.lstDlvm)
                {
                    cmbDlvm.Items.Add(Commons.DlvmFormatYYMM("{0}/{1}", dlvm));
                    if (this.cmbSelDlvm == dlvm)
                    {
                        nCmbIndex = index;
                    }
                    ++index;
                }
                if (nCmbIndex == -1 && 0 < cmbDlvm.Items.Count)
                {
                    // 指定されたインデックスが限月別情報に無い場合は最近限を選択状態
                    cmbDlvm.SelectedIndex = 0;
                    cmbIndex = 0;
                }
                else
                {
                    // This branch also runs when the combo is empty, which leaves the index at -1.
                    // If cmbDlvm_SelectedIndexChanged is attached to this combo, setting
                    // SelectedIndex here runs it and repaints before the drawOtherData call below.
                    cmbDlvm.SelectedIndex = nCmbIndex;
                    cmbIndex = nCmbIndex;
                }
            }
            else  if ((int)Commons.DispType.SAYABLOCK == dispType)
            {
                // Saya-block mode reuses the combo for the price kind. Indexes 0 to 3 are latest,
                // open, high and low, and the form starts on latest.
                cmbDlvm.Items.Clear();
                cmbDlvm.Items.Add("最新値");
                cmbDlvm.Items.Add("始値");
                cmbDlvm.Items.Add("高値");
                cmbDlvm.Items.Add("安値");
                cmbDlvm.SelectedIndex = 0;
                cmbIndex = 0;

            }
            if ((int)Commons.DispType.LMT == dispType)
            {
                if (mstRefcd.tcmspot)
                {
                    lblFunction.Visible = !mstRefcd.tcmspot;
                    cmbDlvm.Visible = !mstRefcd.tcmspot;
                }
            }
            // The content is drawn and then measured, so the scroll panel's minimum size matches
            // the table just built.
            drawOtherData();

            Size szText = GetContentsSize(commonFont, null);
            pnlQuote.AutoScrollMinSize = szText;

            setTargetDate();

            CreateDlvmMenu();
            // 再描画の前に準備完了にする（データ取得の await 後はバッファを表の大きさにし直す）
            this.blnPrepare = true;
            // Setting blnPrepare first lets ForceRedraw and any resize that follows take the full
            // buffer-resizing path.
            ForceRedraw();

            lblTargetDate.Visible = true;
            lblRefname.Visible = true;
            // The function label is shown for every case except delivery-month mode on a spot
            // reference. This keeps it consistent with the hiding done above and in the resize
            // handler.
            if (!((int)Commons.DispType.LMT == dispType && mstRefcd.tcmspot))
            {
                lblFunction.Visible = true;
            }

            SetTitleText();

            // The cursor saved before the load is restored once the form is fully prepared.
            Cursor.Current = preCursor;
            if( parentForm.ReconnectComplete) parentForm.ReconnectProc("", "", null);
        }
    }
}
