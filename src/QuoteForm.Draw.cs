/*
 * Draws a quote table for the reference code in mstRefcd, either onto the form's off-screen
 * bitmaps or onto a Graphics passed in for printing, and records every drawn cell as
 * comma-separated text in m_StrBldr. SetAllocationTable and selectQuoteType pick a column layout
 * for a display type, widen chosen columns to fit their headers, and return a copy of it.
 * drawQuoteData runs drawHeader first, which clears m_StrBldr and measures the column headings. It
 * then draws the rows with drawFuture for Q1 and Q2 or drawSpot for the other listed types,
 * passing on the header's size. Each drawing method holds lockDraw and disposes only the Graphics
 * it created from a bitmap, never one passed in.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static zenlezo.Commons;
using static zenlezo.TDraw;
using static zenlezo.MasterStorage;
using static zenlezo.DataStorage;
namespace zenlezo
{
    public partial class QuoteForm : EpForm, QuoteFormIf
    {
        /// <summary>デフォルト値定義
        /// /// </summary>
        private void SetAllocationTable(string qt, ref List<TDraw.TypeAlloc> qts)
        {
            // Picks the shared QT_ layout list for display type qt and resizes only the columns
            // whose index is in di. Q4 and G4 share one layout. For a code no case matches, di
            // stays null and qts is left unchanged.
            int[] di = null;

            // Each case pairs a layout list with the column indexes whose width is recomputed from
            // its header text. Other columns keep the width already stored in the list.
            switch (qt)
            {
                case "Q1":
                    qts = QT_Q1;
                    di = new int[] { 1, 2, 3, 4, 5, 6, 7, 9, 10 };
                    break;
                case "Q2":
                    qts = QT_Q2;
                    di = new int[] { 1, 2, 3, 4, 5, 7, 8 };
                    break;
                case "Q3":
                    qts = QT_Q3;
                    di = new int[] { 0, 1, 2, 3, 4, 5, 6, 8 };
                    break;
                case "Q4":
                case "G4":
                    qts = QT_Q4;
                    di = new int[] { 0, 1, 2, 3, 4, 5, 6, 7 };
                    break;
                case "Q5":
                    qts = QT_Q5;
                    di = new int[] { 0, 1, 2, 3, 4, 6 };
                    break;
                case "Q6":
                    qts = QT_Q6;
                    di = new int[] { 0, 1, 2, 3, 4, 5 };
                    break;
                case "Q7":
                    qts = QT_Q7;
                    di = new int[] { 0, 1 };
                    break;
                case "G3":
                    qts = QT_G3;
                    di = new int[] { 0, 1, 2, 3, 4, 5, 6, 8 };
                    break;
            }

            // Indexes in di at or beyond qts.Count are never reached, because the loop runs only
            // over the existing columns.
            if (di != null)
            {
                for (int i = 0; i < qts.Count; i++)
                {
                    if (di.Contains(i))
                    {
                        // This writes to the element object held in the shared QT_ list, since a
                        // list indexer can only be assigned through when the element type is a
                        // reference type. Repeated calls therefore recompute the same stored
                        // widths.
                        qts[i].width = SetItemWidth(qts, i, mstRefcd.dispmax);
                    }
                }
            }

        }

        /// <summary>
        /// Returns a column width in characters: dispmax, or the header's byte count plus one when
        /// that is larger. Example: with dispmax 8, a byte count of 5 gives 8, and a byte count of
        /// 9 gives 10.
        /// </summary>
        int SetItemWidth(List<TDraw.TypeAlloc> qts, int index, int dispmax)
        {
            // 7/17 ダブル対応 全角は+2にする
            int len = Commons.GetByteCount(qts[index].text);
            if (len + 1 <= dispmax)
            {
                return dispmax;
            }
            else
            {
                return len + 1;
            }
        }


        /// <summary> 銘柄種別によってフォーマットを分ける</summary>
        List<TDraw.TypeAlloc> selectQuoteType(string qt)
        {

            // Stays null if qt matches no case in SetAllocationTable, and retQt.Count below then
            // throws.
            List<TDraw.TypeAlloc> retQt = null;

            SetAllocationTable(qt, ref retQt);

            // Copies each entry into a new TypeAlloc, so callers can change widths or text without
            // touching the shared layout lists.
            List<TDraw.TypeAlloc> newList = new List<TDraw.TypeAlloc>(retQt.Count);
            retQt.ForEach(qta =>
            {
                TDraw.TypeAlloc qq = new TDraw.TypeAlloc
                {
                    text = qta.text,
                    alignment = qta.alignment,
                    item = qta.item,
                    width = qta.width
                };
                newList.Add(qq);
            });

            return newList;
        }

        // 指定位置と表示内容を編集して描画
        private SizeF drawQuoteData(bool exchangeDraw = false)
        {
            // resout[0] is the overall size of the table and resout[1] is the header's right edge
            // and the y at which data rows start. Both are empty on early exit or error.
            SizeF[] resout = drawHeader();

            // When exchangeDraw is true, the stored quoteUsdJpy is kept and updateUsdJpy is not
            // called.
            if (exchangeDraw == false)
            {
                quoteUsdJpy = Program.dataStorage.quoteUsdJpy;
                updateUsdJpy(quoteUsdJpy, false);
            }

            // Q1 and Q2 go through drawFuture, which adds a volume total row. A display type not
            // listed here draws no rows, but the header size is still returned.
            switch (mstRefcd.disptyp)
            {
                case "Q1":
                case "Q2":
                    drawFuture(resout[1]);
                    break;
                case "Q3":
                case "Q4":
                case "Q5":
                case "Q6":
                case "Q7":
                case "G3":
                case "G4":
                    drawSpot(resout[1]);
                    break;
            }
            // Only the size from drawHeader is returned, and the float that drawFuture or drawSpot
            // returns is discarded.
            return resout[0];
        }

        /// <summary>ヘッダ描画</summary>
        private SizeF[] drawHeader(Graphics printg = null, float px = 0, float py = 0, float w = 0)
        {
            // Clearing here makes the header the first text in m_StrBldr, and drawFuture and
            // drawSpot then append their rows after it.
            m_StrBldr.Clear();
            MstRefcd usdjpyref = Program.masterStorage.GetRefMst(Program.masterStorage.serverInfo.USDJPY);
            // The USD/JPY text is built from quoteUsdJpy as it stands at this point, with the time
            // formatted by TimeFormatHM.
            string USDJPY = "ドル円 " + EditValueLatest(usdjpyref.refcd, usdjpyref.dispdecp, quoteUsdJpy.sett, quoteUsdJpy.close) + " (" + (Commons.TimeFormatHM("{0}:{1}", quoteUsdJpy.dtime, "-")) + ")";
            // The first text line holds the target date label, the reference name label and the
            // USD/JPY text, joined by commas.
            m_StrBldr.Append(lblTargetDate.Text).Append(",").Append(lblRefname.Text).Append(",").Append(USDJPY).Append("\n");

            // Without the data bitmap or the font, nothing is drawn and two empty sizes are
            // returned. The text line above has already been written.
            if (dbuff == null)
            {
                return new SizeF[] { new SizeF(), new SizeF() };
            }

            Graphics g = null;
            Brush brush;
            Pen penborder;
            SizeF drawPos = new SizeF(0, 0), drawMax;
            float linePos = baseX, x = linePos, y;
            float workX, fontPos;
            int linecnt;

            if (commonFont == null)
            {
                return new SizeF[] { new SizeF(), new SizeF() };
            }

            // ロック
            lock (lockDraw)
            {
                // 描画
                try
                {
                    // When printing, drawing goes to the caller's Graphics at px, py. Otherwise it
                    // goes to the header bitmap hbuff, starting at baseX, 2.
                    g = printg ?? Graphics.FromImage(hbuff);

                    brush = new SolidBrush(GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "HEADER"));
                    penborder = new Pen(GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "BORDER"));

                    string refname = mstRefcd.refname.Trim();
                    lblRefname.Text = refname;

                    // DLVM最大
                    linecnt = listQuoteData.Count();
                    // Counts the rows that will be drawn: every total row (DLVM_SUM) is
                    // subtracted.
                    foreach (QUOTE_DATA q in listQuoteData)
                    {
                        if (q.dlvm == DLVM_SUM)
                        {
                            // 合計の場合
                            linecnt--;
                            continue;
                        }
                    }
                    // Only a count above the reference's dlvmsmax is capped, and then to the
                    // smaller of dlvmsmax and the user's dlvmumax. Example: 11 rows, dlvmsmax 10
                    // and dlvmumax 6 give 6. 11 rows with dlvmsmax 5 give 5. 4 rows stay 4.
                    linecnt = (linecnt > mstRefcd.dlvmsmax) ? ((mstRefcd.dlvmsmax > Program.masterStorage.mstUsrId.dlvmumax) ? Program.masterStorage.mstUsrId.dlvmumax : mstRefcd.dlvmsmax) : linecnt;

                    x = linePos;

                    float itemWidth;
                    y = 2;
                    fontPos = 0;
                    // 最大サイズ
                    itemWidth = 0;
                    // In print mode, the caller's origin replaces baseX and the top margin of 2.
                    if (printg != null)
                    {
                        x = px;
                        linePos = px;
                        y = py;
                    }
                    foreach (TDraw.TypeAlloc item in QuoteTypeList)
                    {
                        // A column's pixel width is the rendered width of item.width zero
                        // characters in commonFont, and each row's height is that text height plus
                        // 1. drawFuture and drawSpot measure columns the same way, so cells line
                        // up under the headings.
                        String workstr = new string('0', item.width);
                        SizeF QuoteTypeMax = GetTextSize(g, workstr, commonFont);

                        fontPos = QuoteTypeMax.Height + 1;

                        // For Q1 and Q2, a vertical border is drawn after the first column only,
                        // tall enough for linecnt data rows plus two more rows. It starts 4 pixels
                        // above the heading text in print and 1 pixel above on screen.
                        if (x == linePos && (mstRefcd.disptyp == "Q1" || mstRefcd.disptyp == "Q2"))
                        {
                            // 種類：国内商品先物・指数先物
                            // タテ線処理
                            if (printg != null)
                            {
                                g.DrawLine(penborder, x + QuoteTypeMax.Width, y - 4, x + QuoteTypeMax.Width, y + (linecnt + 2) * fontPos);
                            }
                            else
                            {
                                g.DrawLine(penborder, x + QuoteTypeMax.Width, y - 1, x + QuoteTypeMax.Width, y + (linecnt + 2) * fontPos);
                            }
                        }
                        // 見出し
                        SizeF itemMax = GetTextSize(g, item.text, commonFont);
                        // 描画開始位置算出(位置，最大文字，文字位置）
                        workX = GetDrawXPos(item.alignment, QuoteTypeMax.Width, itemMax.Width);
                        // GetDrawXPos gives the offset of the heading inside its column from the
                        // column's alignment, the column width and the text width.
                        g.DrawString(item.text, commonFont, brush, x + workX, y);
                        // Commas are removed from the text so that each heading stays a single
                        // comma-separated field.
                        m_StrBldr.Append(item.text.Replace(",", "")).Append(",");
                        x += QuoteTypeMax.Width;
                        itemWidth = x;

                    }


                    // itemWidth now holds the right edge of the last column, and y moves down one
                    // row below the headings.
                    y += fontPos;
                    m_StrBldr.Append("\n");
                    // The line under the headings ends at the last column on screen. In print it
                    // ends at linePos + w, using the caller's width.
                    float wiw = itemWidth;
                    if (printg != null)
                    {
                        wiw = linePos + w;
                    }

                    g.DrawLine(penborder, linePos, y - 1, wiw, y - 1);

                    if (printg != null)
                    {
                        // In print mode, an extra 4-pixel gap separates the headings from the
                        // first data row.
                        y += 4;
                    }

                    // Adds one row of height for Q1 and Q2, matching the total row that drawFuture
                    // draws for those types.
                    int offsetF = (mstRefcd.disptyp == "Q1" || mstRefcd.disptyp == "Q2") ? 1 : 0;
                    // Example: y = 17 after the headings, row height 15, linecnt 6 and type Q1
                    // give a height of 17 + 7 × 15 + 5 = 127, and the width is the last column
                    // edge plus 5.
                    drawMax = new SizeF(itemWidth + 5, y + (linecnt + offsetF) * fontPos + 5);
                    // The row drawing methods read only the Width of this value, as the right end
                    // of the line drawn under the rows.
                    drawPos = new SizeF(itemWidth, y);
                    return new SizeF[] { drawMax, drawPos };
                }
                catch (Exception ee)
                {
                    // Any failure while drawing is logged, and the method falls through to return
                    // two empty sizes.
                    Log4e.err(ee.Message);
                    Log4e.err(ee.Source);
                    Log4e.err(ee.StackTrace);
                }
                finally
                {
                    // Only a Graphics created from the bitmap here is disposed. The print Graphics
                    // remains the caller's to dispose.
                    if (printg == null) g?.Dispose();
                }

                return new SizeF[] { new SizeF(), new SizeF() };
            }
        }

        /// <summary>
        /// Draws one row per non-total quote row of the current reference, then, for Q1 and Q2, a
        /// row of volume totals under a border line. It returns the y reached. dlvmRectangle is
        /// rebuilt with the on-screen rectangle of each row's first-column text.
        /// </summary>
        private float drawFuture(SizeF drawPos, Graphics printg = null, int px = 0, int py = 0, float pw = 0)
        {
            // Cleared before any early return, so no rectangles from an earlier draw remain when
            // nothing is drawn.
            dlvmRectangle.Clear();
            float y = 2;
            if (dbuff == null)
            {
                return y;
            }
            if (commonFont == null)
            {
                return y;
            }
            // ロック
            lock (lockDraw)
            {
                Graphics g = null;
                try
                {
                    Brush brush;
                    Pen penborder;
                    // 描画
                    g = printg ?? Graphics.FromImage(dbuff);

                    penborder = new Pen(GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "BORDER"));

                    float linePos = baseX, x = baseX, fontPos, workX;
                    // Unlike drawHeader, this body is drawn into dbuff starting at y = 2, or at
                    // px, py when printing.
                    if (printg != null)
                    {
                        x = px;
                        linePos = px;
                        y = py;
                    }
                    // リアルの場合はnull、過去の場合(return)は前営業日
                    String tradeDate;
                    // Real-time data is stored under the plain reference code, and past data under
                    // the reference code followed by currTradeDate. The key built below therefore
                    // has to match how dicQuote was filled.
                    if (blnRealFlag == true)
                    {
                        tradeDate = "";
                    }
                    else
                    {
                        tradeDate = currTradeDate;
                    }
                    // 全銘柄対象
                    if (Program.dataStorage.dicQuote.ContainsKey(mstRefcd.refcd + tradeDate) == false)
                    {
                        // 子銘柄見つからないので正常終了
                        return y;
                    }
                    // Replaces the shared listQuoteData field, which drawHeader also reads when it
                    // counts rows.
                    listQuoteData = SelectData(mstRefcd.refcd, tradeDate);

                    char dispdecp = mstRefcd.dispdecp;
                    // With the exchange box checked, calcExchange converts the rows in place using
                    // the master of djerefcd. That master's decimal places are then used for every
                    // price in this draw.
                    if (chkExchange.Checked == true)
                    {
                        // 切替チェックボックスON
                        MstRefcd djejpy = Program.masterStorage.GetRefMst(mstRefcd.djerefcd);
                        calcExchange(ref listQuoteData, djejpy);

                        dispdecp = djejpy.dispdecp;
                    }

                    //------------------------------------------------
                    // 中心値の場合はデータキーがセットされている
                    //------------------------------------------------
                    int sumCnt = -1;
                    // Records the index of the first total row, or -1 if there is none. Its volume
                    // values feed the total row below.
                    for (int i = 0; i < listQuoteData.Count(); i++)
                    {
                        QUOTE_DATA q = listQuoteData[i];
                        if (q.dlvm == DLVM_SUM)
                        {
                            sumCnt = i;
                            break;
                        }
                    }

                    // 文字列
                    brush = null;

                    // wはサイズ、iは縦位置
                    for (int i = 0; i < listQuoteData.Count(); i++)
                    {
                        QUOTE_DATA q = listQuoteData[i];
                        // 中心値は除く
                        if (q.dlvm == DLVM_SUM)
                        {
                            continue;
                        }

                        int pos = 0;
                        // x軸方向(データ値で回って長さ補正してるかな)
                        fontPos = 0;

                        //先物
                        foreach (TDraw.TypeAlloc item in QuoteTypeList)
                        {
                            String workstr = new string('0', item.width);
                            SizeF QuoteTypeMax = GetTextSize(g, workstr, commonFont);

                            fontPos = QuoteTypeMax.Height + 1;
                            // 一個目
                            if (pos == 0 && (mstRefcd.disptyp == "Q1" || mstRefcd.disptyp == "Q2") && printg == null)
                            {
                                // 種類：国内商品先物・指数先物
                                // タテ線処理
                                g.DrawLine(penborder, x + QuoteTypeMax.Width, 0, x + QuoteTypeMax.Width, listQuoteData.Count() * fontPos);
                            }
                            // GetDrawText chooses the cell text for column pos by display type and
                            // may assign a brush through ref. That brush is disposed and set back
                            // to null after the cell, so each cell starts without one.
                            string s = GetDrawText(mstRefcd.disptyp, pos, listQuoteData[i], dispdecp, ref brush);

                            SizeF itemMax = GetTextSize(g, s, commonFont);

                            // 項目:限月 はMaxに日付データが入って算出された最大サイズが来る
                            if (pos == 0)
                            {
                                // For the first column, alignment and the hit rectangle use the
                                // width of GetDlvmString(s) rather than the full text.
                                itemMax = GetTextSize(g, GetDlvmString(s), commonFont);
                            }

                            // 描画開始位置算出(位置，最大文字，文字位置）
                            workX = GetDrawXPos(item.alignment, QuoteTypeMax.Width, itemMax.Width);
                            g.DrawString(s, commonFont, brush, x + workX, y);
                            m_StrBldr.Append(s.Replace(",", "")).Append(",");

                            //投影
                            if (pos == 0)
                            {
                                // One rectangle is added per drawn row, in the same order as the
                                // non-total rows of listQuoteData.
                                dlvmRectangle.Add(new RectangleF(x + workX, y, itemMax.Width, itemMax.Height));
                            }

                            if (brush != null)
                            {
                                brush.Dispose();
                                brush = null;
                            }
                            pos++;
                            x += QuoteTypeMax.Width;
                        }
                        // Returns to the left edge for the next row; in print mode that edge is
                        // px.
                        x = linePos;
                        y += fontPos;
                        m_StrBldr.Append("\n");
                        if (printg != null)
                        {
                            x = px;
                        }
                    }
                    // On screen, the line under the rows ends at the header's right edge passed in
                    // as drawPos. In print, it ends at linePos + pw.
                    float wiw = drawPos.Width;
                    if (printg != null)
                    {
                        wiw = linePos + pw;
                    }

                    // 線の描画は値リストの描画後に
                    g.DrawLine(penborder, linePos, y, wiw, y);
                    // The gap between the line and the total row is 4 pixels in print and 2 on
                    // screen.
                    if (printg != null)
                    {
                        y += 4;
                    }
                    else
                    {
                        y += 2;
                    }

                    //-------------------------------------------------------
                    // 計を出力(出来高と建玉)
                    //-------------------------------------------------------
                    Int64 vol = -1;
                    Int64 pvol = -1;
                    // -1 marks a total not yet known. The total row's volume and pvol are used
                    // only if EnableValue accepts them as VOL values.
                    if (sumCnt != -1)
                    {
                        if (EnableValue(mstRefcd.refcd, PTYPE.VOL, listQuoteData[sumCnt].volume))
                        {
                            vol = listQuoteData[sumCnt].volume;
                        }
                        if (EnableValue(mstRefcd.refcd, PTYPE.VOL, listQuoteData[sumCnt].pvol))
                        {
                            pvol = listQuoteData[sumCnt].pvol;
                        }
                    }

                    // 銘柄表でVOLを再計算する
                    if (mstRefcd.tbltyp == '2' && vol == -1)
                    {
                        // For table type '2' with no usable total, the volume is summed from the
                        // rows. vol is -1 when this is reached, so EnableValue alone decides.
                        if (!EnableValue(mstRefcd.refcd, PTYPE.VOLINT, vol) || vol == 0)
                        {
                            for (int i = 0; i < listQuoteData.Count(); i++)
                            {
                                QUOTE_DATA q2 = listQuoteData[i];
                                // 中心値は除く
                                if (q2.dlvm == DLVM_SUM)
                                {
                                    continue;
                                }

                                // The first accepted row value starts the sum, and later rejected
                                // values add 0. Example: volumes rejected, 100 and 250 give -1,
                                // then 100, then 350. If every value is rejected, vol stays -1.
                                if (vol == -1)
                                {
                                    vol = (EnableValue(mstRefcd.refcd, PTYPE.VOL, listQuoteData[i].volume) != true) ? -1 : listQuoteData[i].volume;
                                }
                                else
                                {
                                    vol += (EnableValue(mstRefcd.refcd, PTYPE.VOL, listQuoteData[i].volume) != true) ? 0 : listQuoteData[i].volume;
                                }
                            }
                        }
                    }
                    // 銘柄表でPVOLを再計算する
                    if (mstRefcd.tbltyp == '2' && pvol == -1)
                    {
                        // Same summing as for vol, applied to the pvol column of each non-total
                        // row.
                        if (!EnableValue(mstRefcd.refcd, PTYPE.VOLINT, pvol) || pvol == 0)
                        {
                            for (int i = 0; i < listQuoteData.Count(); i++)
                            {
                                QUOTE_DATA q2 = listQuoteData[i];
                                // 中心値は除く
                                if (q2.dlvm == DLVM_SUM)
                                {
                                    continue;
                                }

                                if (pvol == -1)
                                {
                                    pvol = (EnableValue(mstRefcd.refcd, PTYPE.VOL, listQuoteData[i].pvol) != true) ? -1 : listQuoteData[i].pvol;
                                }
                                else
                                {
                                    pvol += (EnableValue(mstRefcd.refcd, PTYPE.VOL, listQuoteData[i].pvol) != true) ? 0 : listQuoteData[i].pvol;
                                }
                            }
                        }
                    }
                    // Spot-like types end here; the y returned is just below the line under the
                    // rows.
                    if (mstRefcd.disptyp != "Q1" && mstRefcd.disptyp != "Q2")
                    {
                        return y;
                    }
                    x = linePos;
                    SizeF QuoteTypeMax2;
                    int cnt = 0;
                    // cnt counts the columns of the total row; Q1 and Q2 place their values at
                    // different column indexes.
                    foreach (TDraw.TypeAlloc item in QuoteTypeList)
                    {
                        // 項目幅
                        String env = "";
                        // Builds the same zero string used elsewhere, so the total row's columns
                        // match the heading widths.
                        for (int i = 0; i < item.width; i++)
                        {
                            env += "0";
                        }
                        QuoteTypeMax2 = GetTextSize(g, env, commonFont);

                        string s = "";
                        switch (mstRefcd.disptyp)
                        {
                            case "Q1":
                                switch (cnt)
                                {
                                    case 0:
                                        s = "出来高";
                                        brush = new SolidBrush(GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "HEADER"));
                                        break;
                                    // For Q1, vol goes in column 8 and pvol in column 10, both
                                    // formatted as VOLINT with the decimals chosen above.
                                    case 8:
                                        s = EditPrice(mstRefcd.refcd, PTYPE.VOLINT, dispdecp, vol);
                                        brush = new SolidBrush(GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "VOL"));
                                        break;
                                    case 10:
                                        s = EditPrice(mstRefcd.refcd, PTYPE.VOLINT, dispdecp, pvol);
                                        brush = new SolidBrush(GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "VOL"));
                                        break;
                                    // Empty columns draw with whatever brush the previous column
                                    // set, so columns 1 to 7 reuse the header brush made for
                                    // column 0.
                                    default:
                                        s = "";
                                        break;
                                }
                                break;
                            case "Q2":
                                switch (cnt)
                                {
                                    case 0:
                                        s = "出来高";
                                        brush = new SolidBrush(GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "HEADER"));
                                        break;
                                    // For Q2, vol goes in column 6 and pvol in column 8.
                                    case 6:
                                        s = EditPrice(mstRefcd.refcd, PTYPE.VOLINT, dispdecp, vol);
                                        brush = new SolidBrush(GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "VOL"));
                                        break;
                                    case 8:
                                        s = EditPrice(mstRefcd.refcd, PTYPE.VOLINT, dispdecp, pvol);
                                        brush = new SolidBrush(GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "VOL"));
                                        break;
                                    default:
                                        s = "";
                                        break;
                                }
                                break;
                        }

                        // 描画開始位置算出(位置，最大文字，文字位置）
                        SizeF strSize = GetTextSize(g, s, commonFont);
                        float pox = GetDrawXPos(item.alignment, QuoteTypeMax2.Width, strSize.Width);
                        g.DrawString(s, commonFont, brush, x + pox, y);
                        m_StrBldr.Append(s.Replace(",", "")).Append(",");
                        cnt++;
                        x += QuoteTypeMax2.Width;
                    }
                    // y is not advanced past the total row, so the value returned is that row's
                    // top edge.
                    return y;
                }
                catch (Exception ee)
                {
                    Log4e.err(ee.Message);
                    Log4e.err(ee.Source);
                    Log4e.err(ee.StackTrace);
                }
                finally
                {
                    // As in drawHeader, a print Graphics is left for its owner to dispose.
                    if (printg == null) g?.Dispose();
                }
                return y;
            }
        }

        /// <summary>
        /// Draws every row of the current reference's quote data cell by cell, with no total row,
        /// no exchange conversion and no border lines, and returns the y reached. Cell text comes
        /// from GetDrawText using the master's own decimal places.
        /// </summary>
        private float drawSpot(SizeF drawPos, Graphics printg = null, int px = 0, int py = 0)
        {
            // Cleared here, and no hit rectangles are added by this method.
            dlvmRectangle.Clear();

            float x = 0;
            float y = 2;
            if (dbuff == null)
            {
                return y;
            }

            // ロック
            lock (lockDraw)
            {
                /// 描画
                Graphics g = null;
                try
                {
                    // 描画
                    g = printg ?? Graphics.FromImage(dbuff);
                    // Rows start at baseX and y = 2 on dbuff, or at px, py on a print Graphics.
                    float linePos = baseX;
                    x = linePos;
                    if (printg != null)
                    {
                        x = px;
                        linePos = px;
                        y = py;
                    }
                    // リアルの場合はnull、過去の場合(return)は前営業日
                    String tradeDate;
                    // Uses the same trade-date key rule as drawFuture: an empty suffix for
                    // real-time data, currTradeDate otherwise.
                    if (blnRealFlag == true)
                    {
                        tradeDate = "";
                    }
                    else
                    {
                        tradeDate = currTradeDate;
                    }
                    // 全銘柄対象
                    if (Program.dataStorage.dicQuote.ContainsKey(mstRefcd.refcd + tradeDate) == false)
                    {
                        // 子銘柄見つからないので正常終了
                        return y;
                    }
                    // Unlike drawFuture, no row is skipped here, so rows are drawn in list order
                    // as SelectData returns them.
                    listQuoteData = SelectData(mstRefcd.refcd, tradeDate);

                    // wはサイズ、iは縦位置
                    for (int i = 0; i < listQuoteData.Count(); i++)
                    {
                        Brush brush = null;
                        int pos = 0;
                        float fontHeight = 0;

                        foreach (TDraw.TypeAlloc item in QuoteTypeList)
                        {
                            string s;
                            String workstr = new string('0', item.width);
                            SizeF QuoteTypeMax = GetTextSize(g, workstr, commonFont);
                            fontHeight = QuoteTypeMax.Height + 1;

                            // Alignment uses the trimmed text width, but the untrimmed string is
                            // drawn, so leading or trailing spaces shift the text within its
                            // column.
                            s = GetDrawText(mstRefcd.disptyp, pos, listQuoteData[i], mstRefcd.dispdecp, ref brush);

                            // 項目幅
                            SizeF itemMax = GetTextSize(g, s.Trim(), commonFont);
                            // 描画開始位置算出(位置，最大文字，文字位置）
                            float workX = GetDrawXPos(item.alignment, QuoteTypeMax.Width, itemMax.Width);
                            g.DrawString(s, commonFont, brush, x + workX, y);
                            m_StrBldr.Append(s.Replace(",", "")).Append(",");

                            // Each cell's brush from GetDrawText is disposed before the next cell
                            // asks for a new one.
                            if (brush != null)
                            {
                                brush.Dispose();
                                brush = null;
                            }
                            pos++;
                            x += QuoteTypeMax.Width;
                        }
                        // Moves to the start of the next row; the row height is that of the last
                        // column measured.
                        x = linePos;
                        y += fontHeight;
                        m_StrBldr.Append("\n");
                        if (printg != null)
                        {
                            x = px;
                        }

                    }
                    // The y returned is the bottom edge of the last drawn row.
                    return y;
                }
                catch (Exception ee)
                {
                    Log4e.err(ee.Message);
                    Log4e.err(ee.Source);
                    Log4e.err(ee.StackTrace);
                }
                finally
                {
                    // Disposes only the Graphics created from dbuff in this method.
                    if (printg == null) g?.Dispose();
                }
                return y;
            }
        }
    }
}
