/*
 * Handles the quote-table form's events and loads a symbol's quote data into three off-screen
 * bitmaps (dbuff, hbuff, dbUsdJpy) that the drawing code paints from. setInitial is the central
 * path. It resolves the symbol's master record, manages the symbol subscriptions held in
 * listRequest, and either waits for a snapshot or awaits stored quote data. It then clears the
 * bitmaps, draws and sets blnPrepare, and the resize and exchange-checkbox handlers do nothing
 * until that flag is set. Menu and label handlers call setInitial again with a new symbol or date,
 * or open related child forms, while disposal and closing release bitmaps, event subscriptions,
 * symbol requests and the linked view chart.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace zenlezo
{
    public partial class QuoteForm : EpForm, QuoteFormIf
    {
        /// <summary>
        /// Rebuilds the drawing after a resize. The buffers only ever grow: they are recreated when
        /// the needed content size or the client area exceeds szBuffer, and are never shrunk.
        /// Example: szBuffer 800x600, content 1000x500, client 900x700 gives nWidth 1000 and
        /// nHeight 700, so dbuff becomes 1000x700 while dbUsdJpy and hbuff become 1000x500.
        /// </summary>
        private void QuoteForm_Resize(object sender, EventArgs e)
        {
            // setInitial sets blnPrepare only at the end of a non-print load, so resizes that
            // happen during construction or loading are ignored here.
            if (!blnPrepare)
            {
                return;
            }

            // 相場表作図用のバッファが初期化済みで
            if (dbuff != null)
            {
               // Resizing runs before the lock is taken, so it is not serialized with drawing.
               Resizing(sender, e);

                // 作図のロック開始
                lock (lockDraw)
                {
                    // Any exception is only logged, so a failed redraw leaves the form open with
                    // whatever the buffers held.
                    try
                    {
                        // The font is adjusted first because GetContentsSize measures the content
                        // with commonFont.
                        AdjustFont(false);

                        //最大サイズを計算する
                        Size maxSize = GetContentsSize(commonFont, null);

                        // r_mainのサイズ（最大サイズとクライアントサイズの大小を比較する）
                        // サイズが、より大きいもの、を選択する
                        int nWidth = (maxSize.Width < this.ClientSize.Width) ? this.ClientSize.Width : maxSize.Width ;
                        // Each dimension takes the larger of the content size and the client size,
                        // so the main buffer always fills the visible area even when the content
                        // is smaller.
                        int nHeight = (maxSize.Height < this.ClientSize.Height) ? this.ClientSize.Height : maxSize.Height ;

                        // リサイズ後のサイズで、既に初期化済みのときは再初期化する
                        // 1回でもサイズよりも大きい状態になっていれば、この処理は行わない
                        if (szBuffer.Width < maxSize.Width
                           || szBuffer.Width < ClientRectangle.Width
                           || szBuffer.Height < maxSize.Height
                           || szBuffer.Height < ClientRectangle.Height)
                        {
                            // Each field is pointed at its new bitmap before the old one is
                            // disposed, so the field never holds a disposed image.
                            Image preImg;

                            // 描画オブジェクトのサイズを、最初の画面の出力サイズと比較して
                            // 大きい方を使用
                            preImg = dbUsdJpy;
                            // The exchange and header buffers use only the content height, not the
                            // client height, because only dbuff has to cover the visible client
                            // area.
                            dbUsdJpy = new Bitmap(nWidth, maxSize.Height);
                            preImg.Dispose();

                            preImg = hbuff;
                            hbuff = new Bitmap(nWidth, maxSize.Height);
                            preImg.Dispose();

                            preImg = dbuff;
                            dbuff = new Bitmap(nWidth, nHeight);
                            // szBuffer records the main buffer's size; the growth test above
                            // compares against it on the next resize.
                            szBuffer = new Size(nWidth, nHeight);
                            preImg.Dispose();
                        }

                        // Header controls are repositioned on every resize, even when the buffers
                        // were not recreated.
                        LocationHeaderControl();
                        
                        // The background colour is looked up again so that all three buffers are
                        // cleared to the current theme colour before redrawing.
                        this.BackColor = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND");
                        //===== 背景色を塗る
                        Graphics g = Graphics.FromImage(dbUsdJpy);
                        g.Clear(this.BackColor);
                        g.Dispose();

                        g = Graphics.FromImage(hbuff);
                        g.Clear(this.BackColor);
                        g.Dispose();

                        g = Graphics.FromImage(dbuff);
                        g.Clear(this.BackColor);
                        g.Dispose();

                        // The table is redrawn into the freshly cleared buffers. Its returned size
                        // is not used here because maxSize was already computed above.
                        drawQuoteData(false);

                        // blnRealFlag is set by setInitial only when the displayed trade date
                        // equals the master's current trade date. Only then are the reverse-video
                        // highlights redrawn after the plain redraw.
                        if (blnRealFlag)
                        {
                            ReverseRedraw();
                            ReverseRedrawUsdJpy();
                        }
                        
                        // The panel's scroll range follows the content size, not the buffer size,
                        // so scrollbars appear only when the content is larger than the panel.
                        pnlQuote.AutoScrollMinSize = maxSize;

                        pnlHeader.Invalidate();
                        pnlQuote.Invalidate();
                    }
                    catch (Exception ex)
                    {
                        // Only the message, source and stack trace are logged; the exception does
                        // not propagate to the WinForms resize dispatch.
                        Log4e.err(ex.Message);
                        Log4e.err(ex.Source);
                        Log4e.err(ex.StackTrace);
                    }
                }
            }

            return;
        }

        /// <summary>
        /// ヘッダ部の高さを計算します。
        /// </summary>
        /// <returns></returns>
        private int GetHeaderHeight()
        {
            // フォントを調整
            AdjustFont(false);

            // 文字列作画イメージへのGraphicsオブジェクトを生成
            Graphics g = Graphics.FromImage(hbuff);

            // テキストサイズを取得（ヘッダ項目は、現状、横サイズを算出する必要はないので高さ情報のみ取得）
            SizeF szf = Commons.GetTextSize(g, "0", commonFont);
            // The Graphics object is disposed here, after the height is measured; the bitmap it
            // draws on belongs to the form.
            g.Dispose();

            // 作図するための描画領域の高さを計算する
            return (int)(2f + szf.Height + 1f) + 2;
        }

        /// <summary>
        /// Opens the symbol selector modally. On a selection it reloads this form for the new
        /// symbol and closes the linked view chart. If the form is showing the master's current
        /// trade date, the 99999999 marker is passed instead, so the new symbol opens on its own
        /// live data rather than on a fixed date. Because setInitial is async void, the code after
        /// it runs as soon as setInitial returns or reaches its await.
        /// </summary>
        private void lblRefname_Click(object sender, EventArgs e)
        {
            QuoteBrandSelect frm = new QuoteBrandSelect(mstRefcd.refcd);

            if (DialogResult.Cancel == frm.ShowDialog())
            {
                return;
            }

            // A non-Cancel result with no selected symbol changes nothing.
            if (frm.selectRefcd != null)
            {
                string tradeDate = currTradeDate;
                if (currTradeDate == Program.masterStorage.GetTradeDate(mstRefcd.refcd))
                {
                    tradeDate = "99999999";
                }

                setInitial(frm.selectRefcd, tradeDate);

                ViewChartFrm viewFrm = null;
                if (Commons.GetChildForm(parentForm, quoteViewKey, ref viewFrm) && viewFrm != null)
                {
                    // Any view chart linked through quoteViewKey belongs to the previous symbol,
                    // so it is closed and the key is cleared.
                    viewFrm.Close();
                    viewFrm.Dispose();
                }
                quoteViewKey = "";
            }
        }

        /// <summary>
        /// Releases the three drawing buffers and detaches this form from the shared message and
        /// colour events on Program.mctrl. The null checks make a second call harmless.
        /// </summary>
        public void OnDisposed(object sender, EventArgs e)
        {
            if (dbUsdJpy != null)
            {
                dbUsdJpy.Dispose();
                dbUsdJpy = null;
            }

            if (hbuff != null)
            {
                hbuff.Dispose();
                hbuff = null;
            }

            if (dbuff != null)
            {
                dbuff.Dispose();
                dbuff = null;
            }

            Program.mctrl.msgEventRealTickHandler -= OnMsgEventRealTick;
            Program.mctrl.msgEventPastTickHandler -= OnMsgEventPastTick;
            Program.mctrl.msgEventSnapshotHandler -= OnMsgEventSnapshot;
            Program.mctrl.setColorHandler -= SetEventColor;

            // The handler unsubscribes itself last, so it cannot run twice for the same form.
            this.Disposed -= OnDisposed;
        }

        /// <summary>
        /// Loads or reloads the table for refcd. tdate is either the 99999999 marker (use the live
        /// snapshot), a plain date, or a date prefixed with G or L (the next or previous open day
        /// after that date). is4print prepares the buffers for printing without finishing the
        /// on-screen setup. dayChange forces the snapshot path.
        /// </summary>
        public async void setInitial(string refcd, string tdate = "99999999", bool is4print = false, bool dayChange = false)
        {
            // A null date is replaced with the 99999999 marker, and the substitution is logged
            // with the symbol code.
            if (tdate == null)
            {
                tdate = "99999999";
                Log4e.inf($"相場表：約定日がnullの為、最新日を適用しました[{refcd}]。");
            }

            // The print flag and date are stored before the connection check, so they change even
            // when the method returns early.
            isPrint = is4print;
            printTdate = tdate;

            // When the connection check fails, the method returns before the cursor is changed or
            // any state is reset.
            if (!parentForm.ConnectCheck(false))
            {
                return;
            }

            //  cSIV0140 マウスカーソル(砂時計)の状態を保存
            Cursor preCursor = Cursor.Current;
            //  砂時計のマウスカーソルに設定
            Cursor.Current = Cursors.WaitCursor;

            // The colour table for the user's colour id is reloaded on every call, so a colour
            // change is picked up on the next load.
            colorInfo = Program.masterStorage.GetUserRgbTrgData(Program.masterStorage.mstUsrId.colorid, "Q");

            // The symbol-change test and beforeRefcd must be captured before mstRefcd is
            // overwritten below. They are used to roll back when the new symbol cannot be loaded
            // or requested.
            bool IsSymbolChange = false;
            if (refcd != mstRefcd.refcd)
            {
                IsSymbolChange = true;
            }
            string beforeRefcd = mstRefcd.refcd;

            // マスタ情報を取得
            mstRefcd = Program.masterStorage.GetRefMst(refcd);

            // データがない場合は終了
            if (mstRefcd.refcd == null)
            {
                if (IsSymbolChange == true)
                {
                    mstRefcd = Program.masterStorage.GetRefMst(beforeRefcd);
                    return;
                }
                Close();
                // Every path that ends the load calls ReconnectProc when the parent reports
                // ReconnectComplete. This includes the failure paths here and the successful end
                // of a non-print load.
                if (parentForm.ReconnectComplete)
                {
                    parentForm.ReconnectProc("", "", null);
                }

                //  cSIV0140 マウスカーソル(砂時計)の状態を元に戻す
                Cursor.Current = preCursor;
                return;
            }

            // 表示をクリアする
            ClearDisplay();

            // ダウ平均株価・市場気配は表示しない1
            if (mstRefcd.refcd.StartsWith("2DJX0"))
            {
                // Symbols whose code starts with 2DJX0 are refused: the refusal is logged and the
                // form closes.
                Log4e.inf("ダウ平均株価", "ダウ平均株価の相場表は参照出来ません。");
                Close();
                if (parentForm.ReconnectComplete)
                {
                    parentForm.ReconnectProc("", "", null);
                }

                //  cSIV0140 マウスカーソル(砂時計)の状態を元に戻す
                Cursor.Current = preCursor;
                return;
            }

            // スナップショット要求時に、登録済みのシンボル要求
            // 相場表ではスナップショット要求時に、即時サーバへ送信しているのを先に削除
            List<CommManage.SYMBOLS> revBackup = null;

            // When the symbol changes, the old symbol's subscriptions are released with DLS and
            // kept in revBackup. The list is then cleared, which lets the request block below send
            // ADS for the new symbol.
            if (IsSymbolChange && 0 < listRequest.Count())
            {
                Program.commManage.SendText("DLS", listRequest);
                revBackup = new List<CommManage.SYMBOLS>(listRequest);
                listRequest.Clear();
            }

            bool blnRestored = false;
            // 変化率付き市場気配表示ではない場合はスナップショット要求
            if (mstRefcd.datadisp != 'H' && is4print == false && listRequest.Count() == 0)
            {
                // シンボルの生成、スナップデータ要求
                listRequest = Commons.SetRequestParms(refcd);
                // A false result from SendText is treated as the symbol-count limit being
                // exceeded, as the following messages state.
                if (Program.commManage.SendText("ADS", listRequest) == false)
                {
                    parentForm.obfrm.Unblock();

                    // When switching symbols with a backup available, the user is warned, the old
                    // master is restored and revBackup is re-sent with ADS. blnRestored then skips
                    // the data load, so the previous data is redrawn.
                    if (IsSymbolChange && revBackup != null && 0 < revBackup.Count())
                    {
                        // シンボル変更時 かつ かつ 元のデータがある場合
                        // → 新しいデータは要求できないが、復帰ではない（メニュー画面で通知しているので、それを信じる）
                        MessageBox.Show(this, "変更したシンボルを要求すると要求可能なシンボル数を超える為、シンボルの変更が出来ませんでした。",
                            "シンボル数オーバー", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                        // 元のシンボルを要求しなおす
                        int nowReqcount =0;
                        // NeedForRequest is called with the new symbol's list before listRequest
                        // is switched back to the backup.
                        Program.commManage.NeedForRequest("DLS", listRequest, ref nowReqcount);
                        mstRefcd = Program.masterStorage.GetRefMst(beforeRefcd);
                        listRequest = revBackup;
                        Program.commManage.SendText("ADS", listRequest);
                        this.Text = "相場表 - " + mstRefcd.refname;
                        blnRestored = true;

                    }
                    else
                    {

                        // With nothing to roll back to, a new form that cannot subscribe is
                        // closed.
                        MessageBox.Show(this, "要求可能なシンボル数を超えている為、これ以上相場表を開けません。",
                            "シンボル数オーバー", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                        Close();
                        if (parentForm.ReconnectComplete)
                        {
                            parentForm.ReconnectProc("", "", null);
                        }

                        //  cSIV0140 マウスカーソル(砂時計)の状態を元に戻す
                        Cursor.Current = preCursor;
                        return;
                    }
                }
            }

            if (!blnRestored)
            {
                // targetDateによって、データが含まれているかどうかの判断方法が異なるのでここで対応する
                string targetDate = tdate;
                // A G or L prefix asks the master calendar for the next (+1) or previous (-1) open
                // day after the date that follows the prefix. The prev_day and next_day menu items
                // build these values from currTradeDate.
                if (tdate.Substring(0, 1) == "G")
                {
                    targetDate = Program.masterStorage.NextOpenDate(mstRefcd.calrefcd, tdate.Substring(1), 1);
                }
                else if (tdate.Substring(0, 1) == "L")
                {
                    targetDate = Program.masterStorage.NextOpenDate(mstRefcd.calrefcd, tdate.Substring(1), -1);
                }

                // A target equal to the master's current trade date is turned into the 99999999
                // marker. This routes a request for "today" to the live snapshot path, except for
                // display type H, which never takes that path.
                if (mstRefcd.datadisp != 'H' && targetDate == Program.masterStorage.GetTradeDate(refcd))
                {
                    Log4e.dbg("refcd, tradedate", refcd, Program.masterStorage.GetTradeDate(refcd));
                    targetDate = "99999999";
                }

                string pickupTdate = "";
                // blnSnapWait is cleared first so that the wait loop below exits at once when no
                // snapshot is sent, for example for display type H with the marker date.
                this.blnSnapWait = false;

                if (dayChange || (targetDate == "99999999" && mstRefcd.datadisp != 'H'))
                {
                    // The snapshot path clears the current rows and sends one GPS request for the
                    // symbol, with six spaces as dlvm. The wait loop below spins until blnSnapWait
                    // is cleared by code outside this method.
                    listQuoteData.Clear();
                    this.blnSnapWait = true;

                    List<CommManage.SYMBOLS> listSymbol = new List<CommManage.SYMBOLS>();
                    CommManage.SYMBOLS r = new CommManage.SYMBOLS();
                    r.refcd = refcd;
                    r.dlvm = "      ";
                    listSymbol.Add(r);

                    Program.commManage.SendText("GPS", listSymbol);

                    // requestSnapshotRefcd records which symbol the pending snapshot is for; the
                    // timeout message below logs it.
                    this.requestSnapshotRefcd = refcd;
                }
                else
                {
                    // 確定日でデータを取得
                    pickupTdate = await Program.dataStorage.requestQuote(mstRefcd.disptyp, mstRefcd.refcd, targetDate);

                    if (pickupTdate == "" && targetDate != "99999999")
                    {
                        pickupTdate = targetDate;
                    }
                }


                // The title is set here, after the data request, replacing the loading text that
                // ClearDisplay set.
                this.Text = "相場表 - " + mstRefcd.refname;

                // フォーマットに沿って型分け
                QuoteTypeList = selectQuoteType(mstRefcd.disptyp);

                // 為替Excel取得処理
                if (mstRefcd.djerefcd.Trim() != "")
                {
                    this.chkExchange.Visible = true;
                }
                else
                {
                    this.chkExchange.Checked = false;
                    this.chkExchange.Visible = false;
                }

                // ユーザーの色情報を取得

                m_colorInfo_4p = Program.masterStorage.GetUserRgbTrgData("00000001", "Q");

                this.BackColor = Commons.GetColorByName(this.colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND");
                chkExchange.ForeColor = Commons.GetColorByName(this.colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BRAND");
                lblRefname.ForeColor = Commons.GetColorByName(this.colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BRAND");

                // dayChangeフラグがtrue、もしくは約定日が最新日の場合
                if (dayChange || targetDate == "99999999")
                {
                    Stopwatch responseTime = new Stopwatch();
                    responseTime.Start();
                    while (this.blnSnapWait)
                    {
                        Application.DoEvents();
                        if (3 < responseTime.Elapsed.Seconds)
                        {
                            responseTime.Stop();
                            parentForm.obfrm.Unblock();

                            // On timeout the error is logged and shown, and the method returns
                            // without drawing; ClearDisplay has already blanked the form.
                            Log4e.err("相場表情報の取得に失敗しました", requestSnapshotRefcd);
                            MessageBox.Show(parentForm, "相場表情報の取得に失敗しました。\n\nもう一度実行して下さい。",
                                "相場表情報取得エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            if (parentForm.ReconnectComplete)
                            {
                                parentForm.ReconnectProc("", "", null);
                            }

                            //  cSIV0140 マウスカーソル(砂時計)の状態を元に戻す
                            Cursor.Current = preCursor;
                            return;
                        }

                        Thread.Sleep(100);
                    }
                    responseTime.Stop();
                }

                // Print mode keeps whatever font the print path set; only on-screen loads
                // re-adjust the font.
                if (is4print == false)
                {
                    // フォントを設定する
                    AdjustFont(false);
                }

                // currTradeDate starts as today's local date in yyyyMMdd form and is replaced
                // below by the data's own date when data is found.
                lstDrawInfo.Clear();
                currTradeDate = DateTime.Now.ToString("yyyyMMdd");



                // On the snapshot path pickupTdate is empty, so the lookup key is the bare refcd.
                // On the stored-data path, the key is refcd followed by the returned date.
                if (Program.dataStorage.dicQuote.ContainsKey(mstRefcd.refcd + pickupTdate))
                {
                    // 画面描画用のデータを取得する
                    listQuoteData = Commons.SelectData(mstRefcd.refcd, pickupTdate);

                    // 最終更新日時を検索して、画面の左上に表示する
                    currTradeDate = "";
                    currDataDate = "";
                    currDataTime = "";
                    // Finds the latest trade date, compared as fixed-width digit strings. Only
                    // rows on or after the latest trade date seen so far can move the last update
                    // date and time forward. Example: for rows with trade dates A < B, an update
                    // time from a later row dated A is ignored once a B row has been seen.
                    foreach (DataStorage.QUOTE_DATA quote in listQuoteData)
                    {
                        if (currTradeDate.CompareTo(quote.tdate) <= 0)
                        {
                            currTradeDate = quote.tdate;
                            if (currDataDate.CompareTo(quote.ddate) < 0
                                || (currDataDate == quote.ddate && currDataTime.CompareTo(quote.dtime) < 0))
                            {
                                currDataDate = quote.ddate;
                                currDataTime = quote.dtime;
                            }
                        }
                    }
                }
                else
                {
                    // With no matching data, the displayed date is the picked date, which can be
                    // empty on the snapshot path.
                    currTradeDate = pickupTdate;
                }
            }

            // Comparing with the master's trade date decides whether the form counts as live. The
            // resize handler uses this flag to redraw highlights, and the context menu compares
            // the same dates.
            if (currTradeDate == Program.masterStorage.GetTradeDate(mstRefcd.refcd))
            {
                // リアルの相場表であるかどうかを設定
                blnRealFlag = true;
            }
            else
            {
                blnRealFlag = false;
            }

            // This also runs for a rolled-back symbol change. The buffers are cleared and redrawn
            // even though the data load above was skipped.
            this.BackColor = Commons.GetColorByName(this.colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND");
            //===== 背景色を塗る
            Graphics g = Graphics.FromImage(dbUsdJpy);
            g.Clear(this.BackColor);
            g.Dispose();

            g = Graphics.FromImage(hbuff);
            g.Clear(BackColor);
            g.Dispose();

            g = Graphics.FromImage(dbuff);
            g.Clear(this.BackColor);
            g.Dispose();

            this.Invalidate();

            SizeF maxSize = drawQuoteData(false);

            // The scroll range is set from drawQuoteData's returned size, with the fractional
            // parts truncated.
            pnlQuote.AutoScrollMinSize = new Size((int)maxSize.Width, (int)maxSize.Height);

            // The delivery-month list is rebuilt from the current rows, excluding the summary rows
            // marked with DLVM_SUM, and then turned into menu entries by CreateDlvmMenu.
            lstDlvm.Clear();
            // 納会を持出し
            setTargetDate();

            foreach(DataStorage.QUOTE_DATA item in listQuoteData.FindAll(x => x.dlvm != Commons.DLVM_SUM))
            {
                lstDlvm.Add(item.dlvm);
            }

            CreateDlvmMenu();

            // Print mode leaves blnPrepare unchanged and the labels hidden, so resize and checkbox
            // events still do nothing.
            if (is4print)
            {
                setTargetDate();
            }
            else
            {
                // 画面を再描画する（データ取得の await 後はバッファを表の大きさにし直す）
                blnPrepare = true;
                // Setting blnPrepare before ForceRedraw enables the resize and checkbox handlers
                // from this point on.
                ForceRedraw();

                lblTargetDate.Visible = true;
                lblRefname.Visible = true;

                if (parentForm.ReconnectComplete)
                {
                    parentForm.ReconnectProc("", "", null);
                }

                //  cSIV0140 マウスカーソル(砂時計)の状態を元に戻す
                Cursor.Current = preCursor;
            }

        }
        /// <summary>
        /// Blanks the form while a load is in progress. It sets a loading title, hides the labels
        /// and exchange checkbox, and clears all three buffers to the background colour. Refresh,
        /// unlike Invalidate, repaints at once, so the blank state shows before the slower data
        /// request begins.
        /// </summary>
        private void ClearDisplay()
        {
            this.Text = "相場表 - データ取得中...";
            lblTargetDate.Visible = false;
            lblRefname.Visible = false;
            chkExchange.Visible = false;

            this.BackColor = Commons.GetColorByName(this.colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND");

            Graphics g = Graphics.FromImage(dbUsdJpy);
            g.Clear(this.BackColor);
            g.Dispose();

            g = Graphics.FromImage(hbuff);
            g.Clear(this.BackColor);
            g.Dispose();

            g = Graphics.FromImage(dbuff);
            g.Clear(this.BackColor);
            g.Dispose();

            this.Refresh();
        }

        /// <summary>
        /// Redraws the table when the exchange checkbox changes. Unlike the resize handler, it
        /// neither resizes the buffers nor adjusts the font. It is ignored until setInitial has set
        /// blnPrepare, so unchecking the box during a load does not draw.
        /// </summary>
        private void chkExchange_CheckedChanged(object sender, EventArgs e)
        {
            if (!blnPrepare)
            {
                return;
            }

            // 画面をクリアして再描画
            this.BackColor = Commons.GetColorByName(this.colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND");
            Graphics g = Graphics.FromImage(dbUsdJpy);
            g.Clear(this.BackColor);
            g.Dispose();

            g = Graphics.FromImage(hbuff);
            g.Clear(this.BackColor);
            g.Dispose();

            g = Graphics.FromImage(dbuff);
            g.Clear(this.BackColor);
            g.Dispose();

            drawQuoteData(false);
            pnlHeader.Invalidate();
            pnlQuote.Invalidate();
        }

        /// <summary>
        /// Sets context-menu item visibility by index each time the menu opens, so the indices must
        /// match the menu's item order. The checks run in sequence and later ones override earlier
        /// ones: tcmspot hides item 11 even when reftyp shows it, and user level CM hides items 4
        /// to 6 regardless of the checks before it.
        /// </summary>
        private void cmsQuote_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string currDate = Program.masterStorage.GetTradeDate(mstRefcd.refcd);

            // とりはだしている場合は「最新日」をEnableにしておく
            // ユーザがじぶんで移動させた場合に非活性化
            if (currTradeDate == currDate)
                {
                // Items 1 and 2 are hidden while the form shows the master's current trade date
                // and shown when it shows any other date.
                this.cmsQuote.Items[1].Visible = false;
                this.cmsQuote.Items[2].Visible = false;
            }
            else
            {
                this.cmsQuote.Items[1].Visible = true;
                this.cmsQuote.Items[2].Visible = true;
            }

            ToolStripItem tsi = (this.cmsQuote.Items[4]);
            // Item 4 is only made visible here for reftyp 1 or 2; for other types its visibility
            // is left as it was. Items 8 to 13 are shown or hidden together by the same test.
            if (mstRefcd.reftyp == '1' || mstRefcd.reftyp == '2')
            {
                tsi.Visible = true;
                cmsQuote.Items[8].Visible = true;
                cmsQuote.Items[9].Visible = true;
                cmsQuote.Items[10].Visible = true;
                cmsQuote.Items[11].Visible = true;
                cmsQuote.Items[12].Visible = true;
                cmsQuote.Items[13].Visible = true;

            }
            else
            {
                cmsQuote.Items[8].Visible = false;
                cmsQuote.Items[9].Visible = false;
                cmsQuote.Items[10].Visible = false;
                cmsQuote.Items[11].Visible = false;
                cmsQuote.Items[12].Visible = false;
                cmsQuote.Items[13].Visible = false;
            }

            // 市場気配を表示している場合はそちらへ、
            // チャート日付範囲指定とチャート表示は非表示へ
            switch (mstRefcd.gccd1)
            {
                // Groups EQ, LS and CY hide item 4 even when their reftyp showed it.
                case "EQ":
                case "LS":
                case "CY":
                    tsi.Visible = false;
                    break;
                default:
                    break;
            }

            if (mstRefcd.tcmspot)
            {
                cmsQuote.Items[11].Visible = false;
            }

            if (mstRefcd.chtday)
            {
                cmsQuote.Items[5].Visible = true;
            }
            else
            {
                cmsQuote.Items[5].Visible = false;
            }

            // Item 6 needs both the chtview flag and the live trade date.
            if (mstRefcd.chtview && (currTradeDate == currDate))
            {
                cmsQuote.Items[6].Visible = true;
            }
            else
            {
                cmsQuote.Items[6].Visible = false;
            }

            if ("CM" == Program.masterStorage.userlevel)
            {
                cmsQuote.Items[4].Visible = false;
                cmsQuote.Items[5].Visible = false;
                cmsQuote.Items[6].Visible = false;
            }

        }

        /// <summary>
        /// Dispatches a context-menu click by the clicked item's Name. A numeric name is a key into
        /// the parent's dicMenuItem and switches this form to that symbol at the latest date. Other
        /// names are fixed actions, or prefixes (chart_, view_chart_, dlvm_) followed by a
        /// delivery-month or chart argument. Each branch that opens a window checks the connection
        /// first.
        /// </summary>
        private void ContextMenu_Click(object sender, EventArgs e)
        {
            string strTag = ((ToolStripMenuItem)sender).Name;

            long val;
            if (long.TryParse(strTag, out val))
            {
                MenuCtrl.MenuItem item = new MenuCtrl.MenuItem();

                // Numeric names missing from dicMenuItem are ignored.
                if (parentForm.menuCtrl.dicMenuItem.ContainsKey(val))
                {
                    item = parentForm.menuCtrl.dicMenuItem[val];
                    // setInitial is not awaited, so the linked view chart is closed as soon as
                    // setInitial returns or reaches its await.
                    setInitial(item.refcd);

                    ViewChartFrm viewFrm = null;
                    if (Commons.GetChildForm(parentForm, quoteViewKey, ref viewFrm) && viewFrm != null)
                    {
                        viewFrm.Close();
                        viewFrm.Dispose();
                    }
                    quoteViewKey = "";
                }
            }
            else
            {
                int idx;
                MenuCtrl.MenuItem item;
                switch (strTag)
                {
                    case "prev_day":
                        // The L and G prefixes ask setInitial for the previous or next open day
                        // after the currently shown date.
                        setInitial(mstRefcd.refcd, "L" + currTradeDate);
                        break;
                    case "latest":
                        setInitial(mstRefcd.refcd, "99999999");
                        break;
                    case "next_day":
                        setInitial(mstRefcd.refcd, "G" + currTradeDate);
                        break;
                    case "market":
                        // Builds a headline menu item for this symbol's gccd1 group, filtered with
                        // a gccd1 condition string and marked with menutyp H.
                        item = new MenuCtrl.MenuItem();
                        item.gccd1 = mstRefcd.gccd1;
                        item.mlname = Program.masterStorage.GetGcname(mstRefcd.gccd1, mstRefcd.gccd1);
                        item.filelink = string.Format("gccd1='{0}'", mstRefcd.gccd1);
                        item.menutyp = "H";

                        if (!parentForm.ConnectCheck(false))
                        {
                            return;
                        }

                        // 「マーケットヘッドライン」の状態をチェックする
                        for (idx = 0; idx < parentForm.MdiChildren.Length; idx++)
                        {
                            if (((EpForm)parentForm.MdiChildren[idx]).formIdent == mdiParent.FORM_IDENT.MARKET_HEADLINE
                                && ((EpForm)parentForm.MdiChildren[idx]).nWorkSpace == parentForm.tabWorkSpace.SelectedIndex)
                            {
                                ((LiteralHeadFrm)parentForm.MdiChildren[idx]).ChangeData(item);
                                ((EpForm)parentForm.MdiChildren[idx]).Focus();

                                if (parentForm.ReconnectComplete)
                                {
                                    parentForm.ReconnectProc("", "", null);
                                }
                                return;
                            }
                        }

                        // マーケットヘッドライン画面を呼び出す
                        LiteralHeadFrm headLineFrm = new LiteralHeadFrm(parentForm, item);

                        // A new headline form is registered like other child forms: Disposed goes
                        // to the menu controller, and it subscribes to headline messages. It gets
                        // the current workspace and the next startup number, which the
                        // post-increment advances on the parent.
                        headLineFrm.formIdent = mdiParent.FORM_IDENT.MARKET_HEADLINE;
                        headLineFrm.Disposed += parentForm.menuCtrl.clientDisposed;
                        Program.mctrl.msgEventLthdHandler += headLineFrm.OnMsgEventLthd;

                        headLineFrm.nWorkSpace = parentForm.tabWorkSpace.SelectedIndex;
                        headLineFrm.nStartupNo = parentForm.currStartupNo++;

                        parentForm.AutoAlign(headLineFrm);
                        headLineFrm.Show();
                        headLineFrm.Focus();

                        if (parentForm.ReconnectComplete)
                        {
                            parentForm.ReconnectProc("", "", null);
                        }
                        break;
                    default:
                        // The length check needs at least one character after chart_, so a bare
                        // chart_ name falls through to the final branch and does nothing. The
                        // suffix is used as the delivery month of a single candle chart with the
                        // SMA and volume presets.
                        if (6 < strTag.Length && "chart_" == strTag.Substring(0, 6))
                        {
                            // IsOpenChart is checked before the connection; if either fails, no
                            // chart is created.
                            if (!parentForm.IsOpenChart(true))
                            {
                                return;
                            }

                            if (!parentForm.ConnectCheck(false))
                            {
                                return;
                            }

                            List<Master.StockSelectInfo> ssilist = new List<Master.StockSelectInfo>();
                            Master.StockSelectInfo ssi = new Master.StockSelectInfo();
                            ssi.Refcd = mstRefcd.refcd;
                            ssi.DeliveryMonth = strTag.Substring(6);
                            ssi.DispStyle = "candle";
                            ssilist.Add(ssi);

                            ChartFrm frmChart = new ChartFrm(parentForm, ssilist,
                                Master.ChartPluslist["rbSMA"],
                                Master.Indicatorlist["rbVolUp"],
                                null,
                                new string[] { "cbDatePriceDisp", "cbExplan", "cbDispTips" });

                            frmChart.formIdent = mdiParent.FORM_IDENT.CHART;
                            frmChart.Disposed += parentForm.menuCtrl.clientDisposed;
                            Program.mctrl.msgEventChartHandler += frmChart.OnMsgEventChart;
                            Program.mctrl.setChartAlertHandler += frmChart.SetEventChartAlert;

                            frmChart.nWorkSpace = parentForm.tabWorkSpace.SelectedIndex;
                            frmChart.nStartupNo = parentForm.currStartupNo++;

                            parentForm.AutoAlign(frmChart);
                            frmChart.Show();
                            // Initial runs after Show.
                            frmChart.Initial(true);
                            frmChart.Focus();

                            if (parentForm.ReconnectComplete)
                            {
                                parentForm.ReconnectProc("", "", null);
                            }
                        }
                        else if (11 < strTag.Length && "view_chart_" == strTag.Substring(0, 11))
                        {
                            ViewChartFrm frmViewChart = null;
                            // quoteViewKey links this quote form to at most one view chart. If
                            // none is found under the key, a new chart is created with a fresh key
                            // and placed at this form's top-left corner. Otherwise the existing
                            // chart is switched to the new argument and re-initialised without a
                            // new connection check.
                            if (!Commons.GetChildForm(parentForm, quoteViewKey, ref frmViewChart))
                            {
                                if (!parentForm.ConnectCheck(false))
                                {
                                    return;
                                }

                                // The key is stored both here and on the new chart so that later
                                // lookups, symbol changes and closing can find the same chart.
                                quoteViewKey = Commons.GetDateTimeKey();
                                frmViewChart = new ViewChartFrm(parentForm, mstRefcd.refcd, strTag.Substring(11));

                                frmViewChart.formIdent = mdiParent.FORM_IDENT.VIEW_CHART;
                                frmViewChart.Disposed += parentForm.menuCtrl.clientDisposed;
                                Program.mctrl.msgEventRealTickHandler += frmViewChart.OnMsgEventRealTick;
                                Program.mctrl.setColorHandler += frmViewChart.SetEventColor;

                                frmViewChart.nWorkSpace = parentForm.tabWorkSpace.SelectedIndex;
                                frmViewChart.nStartupNo = parentForm.currStartupNo++;

                                frmViewChart.quoteViewKey = quoteViewKey;
                                frmViewChart.Top = this.Top;
                                frmViewChart.Left = this.Left;
                                frmViewChart.Show();
                                frmViewChart.Initial();

                                OpeLog.log(OpeLog.LV1["CHART"], OpeLog.C_LV2["VIEW"], mstRefcd.refcd, "", "0", "0");
                                if (parentForm.ReconnectComplete)
                                {
                                    parentForm.ReconnectProc("", "", null);
                                }
                            }
                            else
                            {
                                frmViewChart.ChangeData(mstRefcd.refcd, strTag.Substring(11), true);
                                frmViewChart.Initial();
                                OpeLog.log(OpeLog.LV1["CHART"], OpeLog.C_LV2["VIEW"], mstRefcd.refcd, "", "0", "0");
                            }

                        }
                        else if (5 < strTag.Length && "dlvm_" == strTag.Substring(0, 5))
                        {
                            if (!parentForm.ConnectCheck(false))
                            {
                                return;
                            }

                            // Opens a limit-price view for the delivery month after dlvm_.
                            QuoteOtherForm otherForm = new QuoteOtherForm(parentForm, (int)Commons.DispType.LMT, mstRefcd.refcd, strTag.Substring(5));

                            otherForm.formIdent = mdiParent.FORM_IDENT.QUOTE_OTHER;
                            otherForm.Disposed += parentForm.menuCtrl.clientDisposed;
                            otherForm.nWorkSpace = parentForm.tabWorkSpace.SelectedIndex;
                            otherForm.nStartupNo = parentForm.currStartupNo++;

                            // Initial can dispose the form, so it is shown and logged only if it
                            // survived. ReconnectProc runs either way.
                            otherForm.Initial();
                            if (otherForm.IsDisposed == false)
                            {
                                parentForm.AutoAlign(otherForm);
                                otherForm.Show();

                                OpeLog.log(OpeLog.LV1["QUOTE"], OpeLog.Q_LV2["DLVM"], mstRefcd.refcd, "", "0", "0");
                            }

                            if (parentForm.ReconnectComplete)
                            {
                                parentForm.ReconnectProc("", "", null);
                            }
                        }
                        else
                        {
                            // Maps the four fixed names to a display type and the operation-log
                            // key used for that view. idx stays -1 for any other name, so only
                            // copy has an effect after that.
                            idx = -1;
                            string statement = "";
                            switch (strTag)
                            {
                                case "four_price":
                                    idx = (int)Commons.DispType.FOURPRI;
                                    statement = "FPRICE";
                                    break;
                                case "saya_block":
                                    idx = (int)Commons.DispType.SAYABLOCK;
                                    statement = "SAYABLOCK";
                                    break;
                                case "volume":
                                    idx = (int)Commons.DispType.VOLUME;
                                    statement = "VOLUME";
                                    break;
                                case "openint":
                                    idx = (int)Commons.DispType.OPENINT;
                                    statement = "OPENINT";
                                    break;
                                default:
                                    break;
                            }

                            if (idx != -1)
                            {
                                if (!parentForm.ConnectCheck(false))
                                {
                                    return;
                                }

                                QuoteOtherForm otherForm = new QuoteOtherForm(parentForm, idx, mstRefcd.refcd);

                                otherForm.formIdent = mdiParent.FORM_IDENT.QUOTE_OTHER;
                                otherForm.Disposed += parentForm.menuCtrl.clientDisposed;
                                otherForm.nWorkSpace = parentForm.tabWorkSpace.SelectedIndex;
                                otherForm.nStartupNo = parentForm.currStartupNo++;

                                otherForm.Initial();
                                if (otherForm.IsDisposed == false)
                                {
                                    parentForm.AutoAlign(otherForm);
                                    otherForm.Show();
                                    OpeLog.log(OpeLog.LV1["QUOTE"], OpeLog.Q_LV2[statement], mstRefcd.refcd, "", "0", "0");
                                }

                                if (parentForm.ReconnectComplete)
                                {
                                    parentForm.ReconnectProc("", "", null);
                                }
                            }
                            else if (strTag == "copy")
                            {
                                CopyCSVText();
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Closes and then disposes the given form; FormClosed uses it for the linked view chart.
        /// </summary>
        private void ViewChartClose(Form frm)
        {
            frm.Close();
            frm.Dispose();
        }

        /// <summary>
        /// On close, the symbol subscriptions this form still holds are released with DLS and the
        /// list is cleared, so they are not left registered after the form is gone.
        /// </summary>
        private void QuoteForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (0 < listRequest.Count())
            {
                Program.commManage.SendText("DLS", listRequest);
                listRequest.Clear();
            }

            ViewChartFrm viewFrm = null;
            if (Commons.GetChildForm(parentForm, quoteViewKey, ref viewFrm) && viewFrm != null)
            {
                // FormClosed は UI スレッドで来るので直接閉じる（Mono では終了時にこの画面のハンドルが既に無く Invoke できない）
                ViewChartClose(viewFrm);
            }
        }
    }
}
