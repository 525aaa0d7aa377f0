/*
 * Draws a commodity quote table for the current display type, either into the form's off-screen
 * bitmaps or onto a Graphics passed in for printing or image output. As it draws, it builds a
 * comma-separated text copy of everything drawn in m_StrBldr. drawOtherData is the on-screen path:
 * setTableType copies a column template into TypeList and sizes it, and drawHeader draws the title
 * and column headings, passing the LMT and SAYABLOCK layouts to drawHeaderDlvm or
 * drawHeaderSayaBlock. Next, updateUsdJpy gets the stored USD/JPY quote, and drawDetail reloads
 * listQuoteData and draws the rows. The header and detail code share lockDraw, TypeList widths,
 * listQuoteData, m_copyStrs and m_StrBldr, so setTableType must run first and the header must come
 * before the rows. A Graphics passed in stays the caller's to dispose; otherwise each method makes
 * and disposes its own Graphics over hbuff or dbuff.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections.Concurrent;

namespace zenlezo
{
    /// <summary>
    /// クォート表示クラス
    /// </summary>
    public partial class QuoteOtherForm : EpForm, QuoteFormIf
    {
        #region インタフェースの実装
        /// <summary>
        /// 表示をクリアする
        /// </summary>
        private void ClearDisplay()
        {
            // The title shows a loading placeholder and the header labels are hidden until the
            // next draw fills them in again.
            this.Text = "相場表 - データ取得中...";
            lblTargetDate.Visible = false;
            lblRefname.Visible = false;
            lblFunction.Visible = false;
            // 新規で直前のパターンと異なるときには確実非表示にしておく
            cmbDlvm.Visible = false;
            lblCBFlg.Visible = false;

            // The background colour for this refcd comes from colorInfo, and the three buffers
            // below are cleared to it so no old table pixels show while new data loads.
            this.BackColor = Commons.GetColorByName(colorInfo,mstRefcd.refcd, "Q",TDraw.CA.BASE,"BACKGROUND");
            // Each Graphics over a bitmap is disposed right after Clear, because only the bitmap
            // contents need to be kept.
            Graphics g = Graphics.FromImage(dbUsdJpy);
            g.Clear(this.BackColor);
            g.Dispose();
            Graphics h = Graphics.FromImage(hbuff);
            h.Clear(this.BackColor);
            h.Dispose();
            Graphics db = Graphics.FromImage(dbuff);
            db.Clear(this.BackColor);
            db.Dispose();
            // Refresh invalidates the form and repaints it at once, so the cleared buffers appear
            // straight away.
            this.Refresh();
            return;
        }
        #endregion
        #region クラスメソッド
        /// <summary>
        /// 画像描画
        /// </summary>
        private void drawOtherData()
        {
            // setTableType must come first: it rebuilds TypeList, and both drawHeader and
            // drawDetail size every column from its widths.
            setTableType();
            // The y below the header, or -1 on failure, is passed to drawDetail as py;
            // drawDetail's default branch only uses it when printing, while the LMT branch passes
            // it on to DrawCellDlvm.
            float cwidth = drawHeader();
            // ドル円描画
            quoteUsdJpy = Program.dataStorage.quoteUsdJpy;
            // The USD/JPY quote is taken from the shared data store before updateUsdJpy draws it,
            // so drawHeader's next text copy formats this same quote.
            updateUsdJpy(this.quoteUsdJpy, false);
            drawDetail(cwidth);
            return;
        }
        /// <summary>
        /// 各項目の幅を調整する
        /// </summary>
        private int SetItemWidth(List<TDraw.TypeAlloc> qts, int index, int dispmax, bool adjust = true)
        {
            // With adjust, the needed width is the label's Commons.GetByteCount result plus one;
            // without adjust, the label is ignored and dispmax is used.
            int len = adjust ? Commons.GetByteCount(qts[index].text) + 1 : dispmax;
            // The result is never below dispmax: for dispmax 10, a label count of 12 gives len 13,
            // which is returned, while a label count of 5 gives 6, so 10 is returned.
            if (len <= dispmax)
            {
                return dispmax;
            }
            return len;
        }
        /// <summary>
        /// テーブル要素を設定する
        /// </summary>
        private int setTableType()
        {
            bool dlvmVisible = false;
            string strType = "";
            int minRotCnt = 0;
            List<TDraw.TypeAlloc> workl = null;
            // TypeList is emptied and refilled on each call, so column widths from an earlier
            // display type cannot carry over.
            TypeList.Clear();
            switch (dispType)
            {
                // 単限月
                case (int)Commons.DispType.LMT:
                    // m_copyStrs is a 6-by-10 grid: drawHeaderDlvm writes labels into even columns
                    // and drawDetailDlvm writes values into columns 1, 3, 5, 7 and 9, and the grid
                    // is later flattened into the text copy.
                    this.m_copyStrs = new string[6, 10];
                    dlvmVisible = true;
                    // A tcmspot master hides the month selector even in the LMT layout.
                    if (mstRefcd.tcmspot)
                    {
                        dlvmVisible = false;
                    }
                    strType = "限月：";
                    // 幅の設定
                    workl = TYPE_DLVM;
                    // Value columns 1 and 3 pass adjust false, so they take dispmax and ignore
                    // label length; the width is written into the template entry itself, so it
                    // stays in TYPE_DLVM across calls.
                    workl[1].width = SetItemWidth(workl, 1, mstRefcd.dispmax, false);
                    workl[3].width = SetItemWidth(workl, 3, mstRefcd.dispmax, false);
                    break;
                // 四本値
                case (int)Commons.DispType.FOURPRI:
                    strType = "[四本値]";
                    workl = TYPE_FOUR_PRICE;
                    // Each FOURPRI column listed here widens to fit its label but never drops
                    // below dispmax; indexes 0 and 7 keep their template widths.
                    workl[1].width = SetItemWidth(workl, 1, mstRefcd.dispmax);
                    workl[2].width = SetItemWidth(workl, 2, mstRefcd.dispmax);
                    workl[3].width = SetItemWidth(workl, 3, mstRefcd.dispmax);
                    workl[4].width = SetItemWidth(workl, 4, mstRefcd.dispmax);
                    workl[5].width = SetItemWidth(workl, 5, mstRefcd.dispmax);
                    workl[6].width = SetItemWidth(workl, 6, mstRefcd.dispmax);
                    workl[8].width = SetItemWidth(workl, 8, mstRefcd.dispmax);
                    break;
                // サヤ・ブロック
                case (int)Commons.DispType.SAYABLOCK:
                    dlvmVisible = true;
                    strType = "[サヤ・ブロック]";
                    workl = TYPE_SAYA_BLOCK;
                    // The number of quote rows, capped at SAYABLOCK_MAX_DLVM, plus one, so the
                    // loop below covers template indexes 1 up to that count; with 4 rows and a cap
                    // of 6, minRotCnt becomes 5 and i runs 1 to 4. DLVM_SUM rows count here too.
                    minRotCnt = (this.listQuoteData.Count < SAYABLOCK_MAX_DLVM) ? this.listQuoteData.Count : SAYABLOCK_MAX_DLVM;
                    minRotCnt++;
                    for (int i = 1; i < minRotCnt; i++)
                    {
                        // Each month column is at least 12 wide, and TYPE_SAYA_BLOCK needs at
                        // least minRotCnt entries for this indexing.
                        workl[i].width = SetItemWidth(workl, i, 12, true);
                    }
                    break;
                // 出来高
                case (int)Commons.DispType.VOLUME:
                    // VOLUME and OPENINT keep their template widths unchanged.
                    strType = "[出来高]";
                    workl = TYPE_VOLUME;
                    break;
                // 取組高
                case (int)Commons.DispType.OPENINT:
                    strType = "[取組高]";
                    workl = TYPE_OPENINT;
                    break;
            }
            // Each template entry is copied field by field into a new TypeAlloc, so later changes
            // to TypeList entries leave the templates untouched.
            workl.ForEach(qta => {
                TDraw.TypeAlloc qt = new TDraw.TypeAlloc{
                    text        = qta.text,
                    alignment   = qta.alignment,
                    item        = qta.item,
                    width       = qta.width,
                };
                this.TypeList.Add(qt);
            });

            // Only SAYABLOCK sets minRotCnt above (always to at least 1); every other type returns
            // the column count.
            if (minRotCnt == 0)
            {
                minRotCnt = this.TypeList.Count;
            }

            // 選択制のボックスを操作する
            cmbDlvm.Visible = dlvmVisible;
            // lblCBFlg is only made visible here, never hidden; ClearDisplay is where it is hidden
            // again.
            if (dispType == (int)Commons.DispType.LMT)
            {
                lblCBFlg.Visible= true;
            }
            // drawHeader later reads lblFunction.Text back as the title string for the text copy
            // and for printing.
            lblFunction.Text = strType;
            return minRotCnt;
        }
        /// <summary>
        /// ヘッダを描画
        /// </summary>
        private float drawHeader(Graphics printg = null, float px = 0, float py = 0, float w =  0)
        {
            // ex scales border offsets: 1 on screen and 2 when printing.
            float ex = 1.0f;
            if (printg != null)
            {
                ex = 2;
            }
            // -1 means there is no buffer to draw into; drawOtherData passes this value on as
            // drawDetail's py.
            if (dbuff == null)
            {
                return -1;
            }
            // m_StrBldr restarts here, so the text copy begins with the header, and drawDetail's
            // rows must be appended after it.
            this.m_StrBldr.Clear();
            // The USD/JPY master gives the refcd and decimal places used to format the rate; the
            // quote time follows in brackets.
            MasterStorage.MstRefcd usdmst = Program.masterStorage.GetRefMst(Program.masterStorage.serverInfo.USDJPY);
            string usdStr = string.Format("ドル円 {0} ({1})",
                                        Commons.EditValueLatest(usdmst.refcd, usdmst.dispdecp, this.quoteUsdJpy.sett, this.quoteUsdJpy.close),
                                        Commons.TimeFormatHM("{0}:{1}", this.quoteUsdJpy.dtime, "-"));

            // The first text line holds the date label, the name label and the USD/JPY text, each
            // followed by a comma; selstr is added below.
            this.m_StrBldr.Append(this.lblTargetDate.Text).Append(",")
                        .Append(this.lblRefname.Text).Append(",")
                        .Append(usdStr).Append(",");
            // Shares lockDraw with drawDetail, so header and detail drawing never use the buffers
            // and m_StrBldr at the same time.
            lock (lockDraw)
            {
                Graphics g = null;
                try
                {
                    float x = baseX;
                    Brush brushHeader = new SolidBrush(Commons.GetColorByName(colorInfo,mstRefcd.refcd, "Q",TDraw.CA.BASE,"HEADER"));
                    Pen   penBorder   = new Pen(Commons.GetColorByName(colorInfo,mstRefcd.refcd, "Q",TDraw.CA.BASE,"BORDER"));
                    // On screen the column headings go into hbuff; a printer Graphics is used as
                    // given.
                    g = printg ?? Graphics.FromImage(hbuff);
                    string   name = mstRefcd.refname.Trim();
                    lblRefname.Text = name;
                    // DLVM_SUM rows are left out of the row count used for border lengths; 7 rows
                    // including one sum row gives 6.
                    int maxDataCnt = listQuoteData.Count();
                    foreach (var qd in listQuoteData)
                    {
                        if (qd.dlvm == Commons.DLVM_SUM)
                        {
                            maxDataCnt--;
                        }
                    }

                    // w1 is the running x of the next column and h1 the top y, 2 on screen;
                    // printing replaces both with px and py.
                    float w1 = x;
                    float h1 = 2;
                    float w2 = 0;
                    float h2 = 0;
                    string selstr = lblFunction.Text;
                    // When printing, the title (plus the selected month when the selector is
                    // visible) is centred across width w in the BRAND colour, and h1 moves down
                    // one text line.
                    if (printg != null)
                    {
                        w1 = px;
                        x  = px;
                        h1 = py;
                        Brush b = new SolidBrush(Commons.GetColorByName(colorInfo,
                                                                        mstRefcd.refcd,
                                                                        "Q",
                                                                        TDraw.CA.BASE,
                                                                        "BRAND"));
                        RectangleF rect  = new RectangleF(w1, h1, w, this.commonFont.Height);
                        StringFormat fmt = new StringFormat();
                        fmt.Alignment = StringAlignment.Center;
                        if (this.cmbDlvm.Visible)
                        {
                            // The selector must have a selected item while visible, because
                            // SelectedItem is dereferenced directly.
                            selstr += this.cmbDlvm.SelectedItem.ToString();
                        }
                        g.DrawString(selstr, this.commonFont, b, rect, fmt);
                        if (this.dispType == (int)Commons.DispType.LMT)
                        {
                            // The Static/Dynamic flag is drawn in the same centred format, with
                            // its rectangle shifted right by the title's measured width.
                            SizeF ssz = Commons.GetTextSize(g, selstr, this.commonFont);
                            rect = new RectangleF(w1 + ssz.Width, h1, w, this.commonFont.Height);
                            g.DrawString(this.lblCBFlg.Text, this.commonFont, b, rect, fmt);
                        }
                        SizeF sz  = Commons.GetTextSize(g, name, this.commonFont);
                        h1 += sz.Height + 1;
                    }
                    // On screen selstr is just lblFunction.Text; only the printing path above
                    // appends the month.
                    this.m_StrBldr.Append(selstr);
                    if (this.dispType == (int)Commons.DispType.LMT)
                    {
                        this.m_StrBldr.Append(",").Append(this.lblCBFlg.Text);
                    }
                    this.m_StrBldr.Append("\n");

                    // 単限月
                    if (dispType == (int)Commons.DispType.LMT)
                    {
                        // LMT and SAYABLOCK draw their own header into dbuff (or the printer
                        // Graphics) and return h1 early; the finally block still disposes the
                        // screen Graphics.
                        drawHeaderDlvm(printg, w1, h1, w);
                        return ((int)h1);
                    }
                    // サヤ・ブロック
                    else if (dispType == (int)Commons.DispType.SAYABLOCK)
                    {
                        drawHeaderSayaBlock(printg, w1, h1, w);
                        return ((int)h1);
                    }

                    // Each column is as wide as a run of qt.width '0' characters measured in
                    // commonFont; a width of 8 measures "00000000".
                    foreach (var qt in TypeList)
                    {
                        string   str = new string('0', qt.width);
                        SizeF    ds  = Commons.GetTextSize(g, str, this.commonFont);
                        SizeF    ts  = Commons.GetTextSize(g, qt.text, this.commonFont);
                        h2 = ds.Height + 1;
                        // Only at the first column is a vertical border drawn at its right edge:
                        // over maxDataCnt+1 rows for FOURPRI, and over maxDataCnt+2 for VOLUME and
                        // OPENINT to take in the total row. With 6 rows and h2 of 15, FOURPRI ends
                        // at h1+105.
                        if (w1 == x)
                        {
                            switch (this.dispType)
                            {
                                // 四本値はヘッダの罫線を下まで引く
                                case (int)Commons.DispType.FOURPRI:
                                    g.DrawLine(penBorder, w1 + ds.Width - 1, h1 - ex, w1 + ds.Width - 1, h1 + ((maxDataCnt + 1) * h2));
                                    break;
                                // 出来高・取組高は右が合計になるため、もう一列追加しておく
                                case (int)Commons.DispType.VOLUME:
                                case (int)Commons.DispType.OPENINT:
                                    g.DrawLine(penBorder, w1 + ds.Width - 1, h1 - ex, w1 + ds.Width - 1, h1 + ((maxDataCnt + 2) * h2));
                                    break;
                            }
                        }
                        // GetDrawXPos turns the column's alignment into the label's offset inside
                        // a cell of width ds.Width.
                        float offsetW = TDraw.GetDrawXPos(qt.alignment, ds.Width, ts.Width);
                        g.DrawString(qt.text, this.commonFont, brushHeader, w1 + offsetW, h1);
                        this.m_StrBldr.Append(qt.text).Append(",");
                        w1 += ds.Width;
                    }
                    // w2 is the right edge of the last column, which on screen is where the
                    // horizontal borders end.
                    w2 = w1;
                    h1 += h2;
                    this.m_StrBldr.Append("\n");
                    // イメージ出力時はサイズの横幅を表示サイズにあわせる
                    if (printg != null)
                    {
                        // When printing, the borders span the full output width w instead.
                        w2 = x + w;
                    }
                    // One line runs under the headings and one under the last data row at h1 +
                    // maxDataCnt*h2 + ex; h2 comes from the last measured column and stays 0 if
                    // TypeList is empty.
                    g.DrawLine(penBorder, x, h1 - 1, w2, h1 - 1);
                    g.DrawLine(penBorder, x, h1 + maxDataCnt * h2 + ex, w2, h1 + maxDataCnt * h2 + ex);
                    // イメージ出力時は罫線の後にちょっとマージンをつける
                    if (printg != null)
                    {
                        h1 += ex;
                    }
                    return h1;
                }
                catch (Exception e)
                {
                    // Exceptions are logged and swallowed, so the method falls through to return
                    // -1.
                    Log4e.err(e.Message);
                    Log4e.err(e.Source);
                    Log4e.err(e.StackTrace);
                }
                finally
                {
                    // A Graphics passed in by the caller is left for the caller to dispose.
                    if (printg == null) g?.Dispose();
                }
            }
            return -1;
        }
        /// <summary>
        /// 単限月のヘッダ
        /// </summary>
        private int drawHeaderDlvm(Graphics printg = null, float px = 0, float py = 0, float w =  0)
        {
            Brush brushHeader = new SolidBrush(Commons.GetColorByName(colorInfo,mstRefcd.refcd, "Q",TDraw.CA.BASE,"HEADER"));
            Pen   penBorder   = new Pen(Commons.GetColorByName(colorInfo,mstRefcd.refcd, "Q",TDraw.CA.BASE,"BORDER"));
            // On screen the LMT header is drawn into dbuff, the same bitmap the table uses.
            Graphics g        = printg ?? Graphics.FromImage(dbuff);
            float x = baseX;
            float y = 2;
            if (printg != null)
            {
                x = px;
                y = py;
            }
            // ヘッダ全体の幅を出す
            float headerWidth = 0;
            // Total header width is the sum of all column widths; a non-zero w from printing
            // overrides it.
            foreach (var qt in TypeList)
            {
                string   str = new string('0', qt.width);
                SizeF    ds  = Commons.GetTextSize(g, str, this.commonFont);
                headerWidth += ds.Width;
            }
            float startW = x;
            if (w != 0)
            {
                headerWidth = w;
            }
            // The top border sits 2 above the first label row.
            g.DrawLine(penBorder, startW, y - 2, startW + headerWidth, y - 2);
            SizeF strSize = new SizeF();
            int row = 0;
            // Each row of dlvmHeader puts its labels into even columns 0, 2, 4 and so on, and x
            // skips the label column plus the value column after it. TypeList needs col+1 entries,
            // and m_copyStrs allows at most 6 rows of 5 labels.
            foreach (var tcs in this.dlvmHeader)
            {
                int col = 0;
                x = startW;
                foreach (string tc in tcs)
                {
                    string   str = new string('0', TypeList[col].width);
                    SizeF    ds  = Commons.GetTextSize(g, str, this.commonFont);
                    str = new string('0', TypeList[col+1].width);
                    SizeF    ds2  = Commons.GetTextSize(g, str, this.commonFont);
                    strSize = Commons.GetTextSize(g, tc, this.commonFont);
                    // The label is right-aligned in its column: x plus the column width minus the
                    // text width.
                    g.DrawString(tc, this.commonFont, brushHeader, x + (ds.Width - strSize.Width), y);
                    this.m_copyStrs[row, col] = tc;
                    x += ds.Width + ds2.Width;
                    col += 2;
                }
                // The row height comes from the last label measured in that row.
                y += (strSize.Height + 1);
                row++;
            }
            g.DrawLine(penBorder, startW, y + 1, startW + headerWidth, y + 1);
            if (printg == null) g.Dispose();
            // Returns the y of the last row as an int.
            return ((int)y);
        }
        /// <summary>
        /// サヤ・ブロックヘッダ
        /// </summary>
        private int drawHeaderSayaBlock(Graphics printg = null, float px = 0, float py = 0, float w = 0)
        {
            Brush brushHeader = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "HEADER"));
            Pen penBorder = new Pen(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BORDER"));
            Graphics g = printg ?? Graphics.FromImage(dbuff);
            // The corner cell label is centred in column 0 and starts the header line of the text
            // copy.
            string str = "限月";
            float x = baseX;
            float y = 2;
            if (printg != null)
            {
                x = px;
                y = py;
            }
            float startx = x;

            // 項目名
            SizeF sz_alnd = Commons.GetTextSize(g, new string('0', TypeList[0].width), this.commonFont);
            SizeF sz_str = Commons.GetTextSize(g, str, this.commonFont);
            g.DrawString(str, this.commonFont, brushHeader, x + (sz_alnd.Width - sz_str.Width) / 2, y);
            this.m_StrBldr.Append(str).Append(",");
            x += sz_alnd.Width;

            // 限月
            int headeritem = 0;
            int headercnt = 0;
            // Months are taken in list order, skipping DLVM_SUM rows and stopping at
            // SAYABLOCK_MAX_DLVM; each one is right-aligned in a column as wide as TypeList[1].
            foreach (var item in this.listQuoteData.FindAll(
                        delegate(DataStorage.QUOTE_DATA t) { return t.dlvm != Commons.DLVM_SUM; }))
            {
                if (SAYABLOCK_MAX_DLVM <= headercnt)
                {
                    break;
                }
                sz_alnd = Commons.GetTextSize(g, new string('0', TypeList[1].width), this.commonFont);
                str = Commons.DlvmFormatYYMM("{0}/{1}", item.dlvm);
                sz_str = Commons.GetTextSize(g, str, this.commonFont);

                // For a tcmspot master, month labels are neither drawn nor copied, but x still
                // moves on, so column spacing stays the same.
                if (!mstRefcd.tcmspot)
                {
                    // brushHeader is replaced with the DLVM colour, and the row labels drawn
                    // further down reuse it whenever this branch ran at least once.
                    brushHeader = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "DLVM"));
                    g.DrawString(str, this.commonFont, brushHeader, x + (sz_alnd.Width - sz_str.Width), y);
                    this.m_StrBldr.Append(str).Append(",");
                }
                x += sz_alnd.Width;
                headercnt++;
                headeritem++;
            }

            // A vertical line after column 0 runs over headercnt+1 rows; with 3 months and a
            // measured height of 15 it is 64 long.
            sz_alnd = Commons.GetTextSize(g, new string('0', TypeList[0].width), this.commonFont);
            g.DrawLine(penBorder, startx + sz_alnd.Width, y, startx + sz_alnd.Width, y + (headercnt + 1) * (sz_alnd.Height + 1));
            float headerWidthAll = sz_alnd.Width;
            sz_alnd = Commons.GetTextSize(g, new string('0', TypeList[1].width), this.commonFont);
            for (int i = 0; i < headercnt; i++)
            {
                headerWidthAll += sz_alnd.Width;
            }
            // y moves below the month heading line, using TypeList[1]'s measured height.
            y += sz_alnd.Height + 1;
            this.m_StrBldr.Append("\n");
            float borderEndX = x;
            // イメージ出力時はサイズの横幅を表示サイズにあわせる
            if (w != 0)
            {
                // When printing, the border spans the full width w rather than ending after the
                // last month column.
                borderEndX = startx + w;
            }
            g.DrawLine(penBorder, startx, y - 2, borderEndX, y - 2);

            // The right edge of the month columns is kept for the bottom border.
            float worktableX = x;
            // The copy is cut to SAYABLOCK_MAX_DLVM entries before sum rows are filtered out, so a
            // sum row inside the first entries takes one of those places.
            List<DataStorage.QUOTE_DATA> workList = new List<DataStorage.QUOTE_DATA>(this.listQuoteData);
            if (SAYABLOCK_MAX_DLVM < workList.Count())
            {
                workList.RemoveRange(SAYABLOCK_MAX_DLVM, workList.Count() - SAYABLOCK_MAX_DLVM);
            }
            x = startx;

            // 3行目(項目名)
            workList.Sort(delegate(DataStorage.QUOTE_DATA a, DataStorage.QUOTE_DATA b)
            {
                return string.Compare(b.dlvm, a.dlvm);
            });
            int topitem = 0;
            foreach (var item in workList.FindAll(
                        delegate(DataStorage.QUOTE_DATA t) { return t.dlvm != Commons.DLVM_SUM; }))
            {
                // Each row label is the YY/MM month plus cbds, centred in column 0 using the width
                // of its GetDlvmString form.
                str = Commons.DlvmFormatYYMM("{0}/{1}", item.dlvm) + " " + item.cbds;
                sz_str = Commons.GetTextSize(g, Commons.GetDlvmString(str), this.commonFont);
                sz_alnd = Commons.GetTextSize(g, new string('0', TypeList[0].width), this.commonFont);
                
                if (!mstRefcd.tcmspot)
                {
                    g.DrawString(str, this.commonFont, brushHeader, x + (sz_alnd.Width - sz_str.Width) / 2, y);
                }
                // y moves on for every row even when tcmspot hides the label, so row heights still
                // match the grid.
                y += sz_str.Height + 1;
                topitem++;
            }
            borderEndX = worktableX;
            if (w != 0)
            {
                borderEndX = startx + w;
            }
            // The bottom border closes the grid at the last row's y.
            g.DrawLine(penBorder, startx, y, borderEndX, y);
            if (printg == null) g.Dispose();

            return ((int)y);
        }
        /// <summary>
        /// テーブルを描画する
        /// </summary>
        private void drawDetail(float py, Graphics printg = null, float px = 0, float w = 0)
        {
            // Without a buffer nothing is drawn and listQuoteData is left as it is.
            if (dbuff == null)
            {
                return;
            }
            lock (lockDraw)
            {
                try
                {
                    // exDate is empty for the current trading date; for any other date it is
                    // appended to refcd to form the dicQuote key.
                    string exDate = (currTradeDate == Program.masterStorage.GetTradeDate(mstRefcd.refcd)) ? "" : currTradeDate;
                    // If there is no data for that key, the method returns without drawing or
                    // appending rows.
                    if (!Program.dataStorage.dicQuote.ContainsKey(mstRefcd.refcd + exDate))
                    {
                        return;
                    }
                    // listQuoteData is replaced here for this refcd and date; the LMT and
                    // SAYABLOCK branches below index into this list.
                    listQuoteData = Commons.SelectData(mstRefcd.refcd, exDate);

                    switch (dispType)
                    {
                        case (int)Commons.DispType.LMT:
                            drawDetailDlvm(printg, new PointF(px, py), w);
                            break;
                        case (int)Commons.DispType.SAYABLOCK:
                            drawDetailSayaBlock(printg, new PointF(px, py), w);
                            break;
                        default:
                            Pen penBorder = new Pen(Commons.GetColorByName(colorInfo,mstRefcd.refcd, "Q",TDraw.CA.BASE,"BORDER"));
                            // The screen table starts 10 from the left and 2 from the top;
                            // printing uses px and py.
                            float xoffset = 10.0f;
                            float x = xoffset;
                            float y = 2.0f;
                            Brush brush = null;
                            Graphics g = printg ?? Graphics.FromImage(dbuff);
                            if (printg != null)
                            {
                                x = px;
                                y = py;
                            }
                            float startX = x;
                            // loopCnt is the row count minus one if any DLVM_SUM row exists; the
                            // break means at most one is subtracted, so 7 rows with 2 sum rows
                            // gives 6.
                            int loopCnt = listQuoteData.Count();
                            foreach (var x1 in listQuoteData.FindAll(
                                        delegate(DataStorage.QUOTE_DATA x2) { return x2.dlvm == Commons.DLVM_SUM; }))
                            {
                                loopCnt--;
                                break;
                            }
                            float height = 0;
                            float width = 0;
                            char cdp = mstRefcd.dispdecp;
                            // Rows are drawn in list order, skipping sum rows; j is the column
                            // index given to GetDrawText.
                            for (int i = 0; i < listQuoteData.Count(); i++)
                            {
                                var qdata = listQuoteData[i];
                                if (qdata.dlvm == Commons.DLVM_SUM)
                                {
                                    continue;
                                }

                                // 項目用ループ
                                int j = 0;
                                foreach (var qt in TypeList)
                                {
                                    string str = new string('0', qt.width);
                                    SizeF ds = Commons.GetTextSize(g, str, this.commonFont);
                                    height = ds.Height + 1;
                                    // Only on screen, a vertical border after the first column
                                    // runs from y 0 over loopCnt rows, or one more for VOLUME and
                                    // OPENINT to cover the totals.
                                    if (printg == null)
                                    {
                                        if (j == 0)
                                        {
                                            switch (dispType)
                                            {
                                                // 四本値はヘッダの罫線を下まで引く
                                                case (int)Commons.DispType.FOURPRI:
                                                    g.DrawLine(penBorder, x + ds.Width - 1, 0, x + ds.Width - 1, loopCnt * height);
                                                    break;
                                                // 出来高・取組高は右が合計になるため、もう一列追加しておく
                                                case (int)Commons.DispType.VOLUME:
                                                case (int)Commons.DispType.OPENINT:
                                                    g.DrawLine(penBorder, x + ds.Width - 1, 0, x + ds.Width - 1, (loopCnt+1) * height);
                                                    break;
                                            }
                                        }
                                    }
                                    // GetDrawText returns the cell text and may set brush, which
                                    // is disposed after each cell so that no brush carries over to
                                    // the next one.
                                    string drawstr = GetDrawText(dispType, j, listQuoteData[i], cdp, ref brush);
                                    SizeF ds2 = Commons.GetTextSize(g, drawstr, this.commonFont);
                                    // The first column is measured through GetDlvmString so the
                                    // month is aligned by that form's width.
                                    if (j == 0)
                                    {
                                        ds2 = Commons.GetTextSize(g, Commons.GetDlvmString(drawstr), this.commonFont);
                                    }
                                    float offsetW = TDraw.GetDrawXPos(qt.alignment, ds.Width, ds2.Width);
                                    g.DrawString(drawstr, this.commonFont, brush, x + offsetW, y);
                                    // Commas inside values are removed before appending, so each
                                    // cell stays one field in the comma-separated copy.
                                    this.m_StrBldr.Append(drawstr.Replace(",", "")).Append(",");
                                    if (brush != null)
                                    {
                                        brush.Dispose();
                                        brush = null;
                                    }
                                    j++;
                                    x += ds.Width;
                                }
                                // width records the right edge of the row for the bottom border.
                                width = x;
                                x = startX;
                                y += height;
                                this.m_StrBldr.Append("\n");
                            }
                            if (printg == null)
                            {
                                // On screen the bottom border sits 2 below loopCnt rows of height.
                                g.DrawLine(penBorder, startX, loopCnt * height + 1 + 1, width, loopCnt * height + 1 + 1);
                            }

                            // 出来高・取組高は合計分の要素を追加して描画する
                            switch (dispType)
                            {
                                // VOLUME and OPENINT add a totals row from GetDrawTextSum over the
                                // whole list, drawn 2 lower to clear the border above it.
                                case (int)Commons.DispType.VOLUME:
                                case (int)Commons.DispType.OPENINT:
                                    int table = 0;
                                    height = 0;
                                    foreach (var qt in TypeList)
                                    {
                                        string str = new string('0', qt.width);
                                        SizeF ds = Commons.GetTextSize(g, str, this.commonFont);
                                        height = ds.Height + 1;
                                        string drawstr = GetDrawTextSum(dispType, table, listQuoteData, ref brush);
                                        SizeF ds2 = Commons.GetTextSize(g, drawstr, this.commonFont);
                                        float offsetW = TDraw.GetDrawXPos(qt.alignment, ds.Width, ds2.Width);
                                        g.DrawString(drawstr, this.commonFont, brush, x + offsetW, y + 2);
                                        this.m_StrBldr.Append(drawstr.Replace(",", "")).Append(",");
                                        if (brush != null)
                                        {
                                            brush.Dispose();
                                            brush = null;
                                        }
                                        table++;
                                        x += ds.Width;
                                    }
                                    x = startX;
                                    y += height;
                                    break;
                            }
                            if (printg == null) g.Dispose();
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Any exception is logged and swallowed, and lockDraw is still released when
                    // the lock block exits.
                    Log4e.err(e.Message);
                    Log4e.err(e.Source);
                    Log4e.err(e.StackTrace);
                }
            }
            return;
        }
        /// <summary>
        /// 単限月のテーブルを描画する
        /// </summary>
        private void drawDetailDlvm(Graphics printg, PointF pos, float w)
        {
            // The selector's index is used directly as a listQuoteData index, so its items must be
            // in the same order as the list; an out-of-range index throws into drawDetail's catch.
            int idx = cmbDlvm.SelectedIndex;
            var qdata = listQuoteData[idx];
            // 静的動的の表示も行う
            if (qdata.cbds == "S")
            {
                // cbds "S" or "D" sets lblCBFlg to Static or Dynamic, and any other value clears
                // it; drawHeader prints this text.
                this.lblCBFlg.Text = "Static";
            }
            else if (qdata.cbds == "D")
            {
                this.lblCBFlg.Text = "Dynamic";
            }
            else
            {
                this.lblCBFlg.Text = "";
            }

            int wmax = 0;
            int vmax = 1;
            long tm  = 0;
            // One DrawInfo is reused for every cell; only col, row and text change before each
            // DrawCellDlvm call.
            TDraw.DrawInfo di = new TDraw.DrawInfo(qdata.refcd, qdata.dlvm, qdata.tdate, (int)Commons.DispType.LMT, TypeList, baseX, 2.0f, 0, wmax, vmax, tm, "", -1, -1);
            if (printg != null)
            {
                // When printing, the cell origin moves to the given position.
                di.baseX = pos.X;
                di.baseY = pos.Y;
            }
            char cdp = mstRefcd.dispdecp;
            string refcd = mstRefcd.refcd;

            #region 四本値
            // Column 1 holds open, high, low, latest and change in rows 0 to 4, beside the labels
            // in column 0.
            di.col = 1;
            this.m_copyStrs[0, 1] = Commons.EditPrice(refcd, Commons.PTYPE.PRICE, cdp, qdata.open,  qdata.opencd);
            this.m_copyStrs[1, 1] = Commons.EditPrice(refcd, Commons.PTYPE.PRICE, cdp, qdata.high,  qdata.highcd);
            this.m_copyStrs[2, 1] = Commons.EditPrice(refcd, Commons.PTYPE.PRICE, cdp, qdata.low,   qdata.lowcd);
            this.m_copyStrs[3, 1] = Commons.EditValueLatest(refcd, cdp, qdata.close, qdata.close, qdata.closecd);
            this.m_copyStrs[4, 1] = Commons.EditValueChg(Commons.PTYPE.PRICE, refcd, cdp, qdata.sett, qdata.close, qdata.psett, qdata.pclose);

            for (int i = 0; i < 5; i++)
            {
                di.row = i;
                di.text = this.m_copyStrs[i, di.col];
                Brush brush = null;

                switch (i)
                {
                    // OPEN
                    case 0:
                        brush = GetPriceColor(qdata.opencd, "OHL");
                        break;
                    // HIGH
                    case 1:
                        brush = GetPriceColor(qdata.highcd, "OHL");
                        break;
                    // LOW
                    case 2:
                        brush = GetPriceColor(qdata.lowcd, "OHL");
                        break;
                    // LATEST
                    case 3:
                        brush = GetPriceColor(qdata.closecd, "LATEST");
                        break;
                    // CHG
                    case 4:
                        // The change colour is picked from the same values as the change text.
                        brush = Commons.CreateChgBrush(this.colorInfo, "Q", mstRefcd.refcd, qdata.sett, qdata.close, qdata.psett, qdata.pclose);
                        break;
                }
                DrawCellDlvm(di, false, printg, pos.Y, brush);
            }
            #endregion

            #region 気配値
            di.col = 3;
            this.m_copyStrs[0, 3] = Commons.EditValueAskBid(refcd, cdp, qdata.sett, qdata.ask);
            this.m_copyStrs[1, 3] = Commons.EditValueAskBid(refcd, cdp, qdata.sett, qdata.bid);

            for (int i = 0; i < 2; i++)
            {
                di.row = i;
                di.text = this.m_copyStrs[i, di.col];
                // A new ASKBID brush is made for each of the two cells.
                Brush b = new SolidBrush(Commons.GetColorByName(this.colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "ASKBID"));
                DrawCellDlvm(di, false, printg, pos.Y, b);
            }
            #endregion

            #region MAX/MIN
            // Column 5 holds the max price, its date, the min price and its date in rows 0 to 3.
            di.col = 5;
            this.m_copyStrs[0, 5] = Commons.EditPrice(refcd, Commons.PTYPE.PRICE, cdp, qdata.maxprice);
            this.m_copyStrs[1, 5] = Commons.DateFormatYMD("{0}/{1}/{2}", qdata.maxpriced);
            this.m_copyStrs[2, 5] = Commons.EditPrice(refcd, Commons.PTYPE.PRICE, cdp, qdata.minprice);
            this.m_copyStrs[3, 5] = Commons.DateFormatYMD("{0}/{1}/{2}", qdata.minpriced);

            for (int i = 0; i < 4; i++)
            {
                di.row = i;
                di.text = this.m_copyStrs[i, di.col];
                Brush brush = null;

                switch (i)
                {
                    // 価格部分はOHLと同じ色
                    case 0:
                    case 2:
                        brush = new SolidBrush(Commons.GetColorByName(this.colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "OHL"));
                        break;
                    // 時刻部分はデフォルトの色を使用する
                    case 1:
                    case 3:
                        brush = new SolidBrush(Commons.GetColorByName(this.colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "DATETIME"));
                        break;
                }
                DrawCellDlvm(di, false, printg, pos.Y, brush);
            }
            #endregion
            #region 出来高/取組高
            // Column 7 holds volume, change, max, max date, min and min date in rows 0 to 5,
            // formatted with '0' decimal places.
            this.m_copyStrs[0, 7] = Commons.EditPrice(refcd, Commons.PTYPE.VOLINT, '0', qdata.volume, ' ');
            // The change is filled in only when both current and previous volume pass EnableValue;
            // 1200 against 1000 gives 200. Otherwise the cell keeps its old value, which is null
            // in a fresh grid from setTableType.
            if (Commons.EnableValue(refcd, Commons.PTYPE.VOLINT, qdata.volume) &&
                Commons.EnableValue(refcd, Commons.PTYPE.VOLINT, qdata.pvol))
            {
                this.m_copyStrs[1, 7] = Commons.EditPrice(refcd, Commons.PTYPE.CHG, '0', qdata.volume - qdata.pvol, ' ');
            }
            this.m_copyStrs[2, 7] = Commons.EditPrice(refcd, Commons.PTYPE.VOLINT, '0', qdata.maxvol, ' ');
            this.m_copyStrs[3, 7] = Commons.DateFormatYMD("{0}/{1}/{2}", qdata.maxvold);
            this.m_copyStrs[4, 7] = Commons.EditPrice(refcd, Commons.PTYPE.VOLINT, '0', qdata.minvol, ' ');
            this.m_copyStrs[5, 7] = Commons.DateFormatYMD("{0}/{1}/{2}", qdata.minvold);

            // Column 9 repeats the column 7 layout for open interest, with poi as the previous
            // value.
            this.m_copyStrs[0, 9] = Commons.EditPrice(refcd, Commons.PTYPE.VOLINT, '0', qdata.openint, ' ');
            if (Commons.EnableValue(refcd, Commons.PTYPE.VOLINT, qdata.openint) &&
                Commons.EnableValue(refcd, Commons.PTYPE.VOLINT, qdata.poi))
            {
                this.m_copyStrs[1, 9] = Commons.EditPrice(refcd, Commons.PTYPE.CHG, '0', qdata.openint - qdata.poi, ' ');
            }

            this.m_copyStrs[2, 9] = Commons.EditPrice(refcd, Commons.PTYPE.VOLINT, '0', qdata.maxoi, ' ');
            this.m_copyStrs[3, 9] = Commons.DateFormatYMD("{0}/{1}/{2}", qdata.maxoid);
            this.m_copyStrs[4, 9] = Commons.EditPrice(refcd, Commons.PTYPE.VOLINT, '0', qdata.minoi, ' ');
            this.m_copyStrs[5, 9] = Commons.DateFormatYMD("{0}/{1}/{2}", qdata.minoid);
            // For each row, cells in columns 7 and 9 are drawn only when they hold text, so a null
            // change cell is skipped.
            for (int i = 0; i < 6; i++)
            {
                di.row = i;
                if (this.m_copyStrs[i, 7] != null)
                {
                    di.col = 7;
                    di.text = this.m_copyStrs[i, di.col];
                    Brush brush = null;

                    switch (i)
                    {
                        // SET/TOTAL
                        case 0:
                        case 2:
                        case 4:
                            brush = new SolidBrush(Commons.GetColorByName(this.colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "VOL"));
                            break;
                        // CHG
                        case 1:
                            // CreateChgBrush is given volume as both current values and pvol as
                            // both previous values.
                            brush = Commons.CreateChgBrush(this.colorInfo, "Q", mstRefcd.refcd, qdata.volume, qdata.volume, qdata.pvol, qdata.pvol);
                            break;
                        // TIME
                        case 3:
                        case 5:
                            brush = new SolidBrush(Commons.GetColorByName(this.colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "DATETIME"));
                            break;
                    }
                    DrawCellDlvm(di, false, printg, pos.Y, brush);
                }

                if (this.m_copyStrs[i, 9] != null)
                {
                    di.col = 9;
                    di.text = this.m_copyStrs[i, di.col];
                    Brush brush = null;

                    switch (i)
                    {
                        // SET/TOTAL
                        case 0:
                        case 2:
                        case 4:
                            brush = new SolidBrush(Commons.GetColorByName(this.colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "VOL"));
                            break;
                        // CHG
                        case 1:
                            brush = Commons.CreateChgBrush(this.colorInfo, "Q", mstRefcd.refcd, qdata.openint, qdata.openint, qdata.poi, qdata.poi);
                            break;
                        // TIME
                        case 3:
                        case 5:
                            brush = new SolidBrush(Commons.GetColorByName(this.colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "DATETIME"));
                            break;
                    }
                    DrawCellDlvm(di, false, printg, pos.Y, brush);
                }
            }
            #endregion

            // The whole 6-by-10 grid is flattened row by row after the header: nulls become empty
            // fields and commas are removed, so every line has exactly ten fields.
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    string str = this.m_copyStrs[i, j];
                    if (str == null)
                    {
                        str = "";
                    }
                    m_StrBldr.Append(str.Replace(",", "")).Append(",");
                }
                m_StrBldr.Append("\n");
            }
        }
        #endregion
    }
}
