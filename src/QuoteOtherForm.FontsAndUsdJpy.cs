/*
 * Builds the cell text and brushes for the total volume and open interest summary rows, keeps the
 * target-date label current, chooses fonts that fit the client area, lays out the header controls
 * and briefly highlights a USD/JPY quote line. The methods share form state: listQuoteData,
 * dispType, the commonFont/ctrlFont/refnamFont trio, the dbuff and dbUsdJpy bitmaps and the
 * lockDraw lock. setInitFont or AdjustFont must set commonFont first, because
 * LocationHeaderControl and ReverseUsdJpy measure the contents with it. setTargetDate calls
 * LocationHeaderControl when the date label changes width. updateUsdJpy decides whether to start a
 * timed highlight through ReverseDrawUsdJpy, which draws, waits and then clears.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace zenlezo
{
    public partial class QuoteOtherForm : EpForm, QuoteFormIf
    {
        /// <summary>
        /// Returns the text of one summary cell and passes its brush back through brsDetail.
        /// disptype picks volume or open interest. item picks the row: 0 is the header label, 1 the
        /// total, 2 the total with its change, 3 and 5 the maximum and minimum, 4 and 6 their
        /// dates. Any other disptype or item returns "" with the header brush.
        /// </summary>
        private string GetDrawTextSum(int disptype, int item, List<DataStorage.QUOTE_DATA> list, ref Brush brsDetail)
        {
            string strDispVal = "";
            brsDetail = null;
            long volume = 0;
            long pvol = 0;
            bool blnVol = false;

            // Sets a default brush first, so the caller gets a brush even when no case below
            // matches.
            brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "HEADER"));

            // サマリー表示処理
            if (disptype == (int)Commons.DispType.VOLUME)
            {
                switch (item)
                {
                    case 0:
                        strDispVal = "総出来高";
                        brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "HEADER"));
                        break;
                    case 1:
                        // When a sum record exists (flag 0 for volume), its volume is used.
                        // Otherwise the valid volumes of the individual delivery months are added
                        // up: months with 100 and 250 plus one with an invalid value give 350.
                        if (Commons.IsContainSumRecord(mstRefcd.refcd, list, 0))
                        {
                            // If more than one sum record has a valid volume, the last one in list
                            // order wins.
                            foreach (DataStorage.QUOTE_DATA qdat in list.FindAll(x => x.dlvm == Commons.DLVM_SUM))
                            {
                                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, qdat.volume))
                                {
                                    volume = qdat.volume;
                                    blnVol = true;
                                }
                            }
                        }
                        else
                        {
                            foreach (DataStorage.QUOTE_DATA qdat in list.FindAll(x => x.dlvm != Commons.DLVM_SUM))
                            {
                                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, qdat.volume))
                                {
                                    volume += qdat.volume;
                                    blnVol = true;
                                }
                            }
                        }
                        // With no valid volume anywhere, -1 goes to EditPrice in place of a
                        // misleading total of 0.
                        if (!blnVol)
                        {
                            volume = -1;
                        }
                        strDispVal = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.VOLINT, '0', volume);
                        brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "VOL"));
                        break;
                    case 2:
                        volume = 0;
                        // The sum record is used only when both its volume and its previous volume
                        // (pvol) are valid. In every other case the code falls back to summing the
                        // months, whatever IsContainSumRecord returned.
                        if (Commons.IsContainSumRecord(mstRefcd.refcd, list, 0))
                        {
                            foreach (DataStorage.QUOTE_DATA qdat in list.FindAll(x => x.dlvm == Commons.DLVM_SUM))
                            {
                                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, qdat.volume))
                                {
                                    if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, qdat.pvol))
                                    {
                                        volume = qdat.volume;
                                        pvol = qdat.pvol;
                                        blnVol = true;
                                    }
                                }
                            }
                        }
                        if (!blnVol)
                        {
                            // volume and pvol are added up independently. Months (100, 80) and
                            // (50, invalid pvol) give volume 150 and pvol 80. A month with a valid
                            // pvol but an invalid volume still adds to pvol.
                            foreach (DataStorage.QUOTE_DATA qdat in list.FindAll(x => x.dlvm != Commons.DLVM_SUM))
                            {
                                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, qdat.volume))
                                {
                                    volume += qdat.volume;
                                    blnVol = true;
                                }
                                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, qdat.pvol))
                                {
                                    pvol += qdat.pvol;
                                }
                            }
                        }
                        if (!blnVol)
                        {
                            volume = -1;
                        }
                        // The same value is passed twice for current and previous because
                        // EditValueChg and CreateChgBrush take two pairs. Here both pairs describe
                        // one day-over-day change.
                        strDispVal = Commons.EditValueChg(Commons.PTYPE.VOLINT, mstRefcd.refcd, '0', volume, volume, pvol, pvol);
                        brsDetail = Commons.CreateChgBrush(this.colorInfo, "Q", mstRefcd.refcd, volume, volume, pvol, pvol);
                        break;
                    case 3:
                        // The maximum is read only from the sum record. The -1 preset is kept when
                        // there is no sum record or its maxvol is invalid.
                        volume = -1;
                        foreach (DataStorage.QUOTE_DATA qdat in list.FindAll(x => x.dlvm == Commons.DLVM_SUM))
                        {
                            if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, qdat.maxvol))
                            {
                                volume = qdat.maxvol;
                            }
                        }
                        strDispVal = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.VOLINT, '0', volume);
                        brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "VOL"));
                        break;
                    case 4:
                        // The date comes from the last sum record. With none, strDispVal stays ""
                        // but the date-time brush is still returned.
                        foreach (DataStorage.QUOTE_DATA qdat in list.FindAll(x => x.dlvm == Commons.DLVM_SUM))
                        {
                            strDispVal = Commons.DateFormatYMD("{0}/{1}/{2}", qdat.maxvold, true, "-");
                        }
                        brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "DATETIME"));
                        break;
                    case 5:
                        volume = -1;
                        foreach (DataStorage.QUOTE_DATA qdat in list.FindAll(x => x.dlvm == Commons.DLVM_SUM))
                        {
                            if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, qdat.minvol))
                            {
                                volume = qdat.minvol;
                            }
                        }
                        strDispVal = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.VOLINT, '0', volume);
                        brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "VOL"));
                        break;
                    case 6:
                        foreach (DataStorage.QUOTE_DATA qdat in list.FindAll(x => x.dlvm == Commons.DLVM_SUM))
                        {
                            strDispVal = Commons.DateFormatYMD("{0}/{1}/{2}", qdat.minvold, true, "-");
                        }
                        brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "DATETIME"));
                        break;
                }
            }
            else if (disptype == (int)Commons.DispType.OPENINT)
            {
                // Mirrors the volume cases for open interest. It passes flag 1 to
                // IsContainSumRecord and reads openint, poi, maxoi, minoi and their dates.
                switch (item)
                {
                    case 0:
                        strDispVal = "総取組高";
                        brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "HEADER"));
                        break;
                    case 1:
                        // As with volume, a sum record supplies openint directly; otherwise the
                        // valid openint values of the individual months are added up.
                        if (Commons.IsContainSumRecord(mstRefcd.refcd, list, 1))
                        {
                            foreach (DataStorage.QUOTE_DATA qdat in list.FindAll(x => x.dlvm == Commons.DLVM_SUM))
                            {
                                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, qdat.openint))
                                {
                                    volume = qdat.openint;
                                    blnVol = true;
                                }
                            }
                        }
                        else
                        {
                            foreach (DataStorage.QUOTE_DATA qdat in list.FindAll(x => x.dlvm != Commons.DLVM_SUM))
                            {
                                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, qdat.openint))
                                {
                                    volume += qdat.openint;
                                    blnVol = true;
                                }
                            }
                        }
                        if (!blnVol)
                        {
                            volume = -1;
                        }
                        strDispVal = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.VOLINT, '0', volume);
                        brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "OI"));
                        break;
                    case 2:
                        // The sum record counts only when both openint and poi are valid;
                        // otherwise the months are summed with poi added up independently, as in
                        // the volume change case.
                        if (Commons.IsContainSumRecord(mstRefcd.refcd, list, 1))
                        {
                            foreach (DataStorage.QUOTE_DATA qdat in list.FindAll(x => x.dlvm == Commons.DLVM_SUM))
                            {
                                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, qdat.openint))
                                {
                                    if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, qdat.poi))
                                    {
                                        volume = qdat.openint;
                                        pvol = qdat.poi;
                                        blnVol = true;
                                    }
                                }
                            }
                        }
                        if (!blnVol)
                        {
                            foreach (DataStorage.QUOTE_DATA qdat in list.FindAll(x => x.dlvm != Commons.DLVM_SUM))
                            {
                                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, qdat.openint))
                                {
                                    volume += qdat.openint;
                                    blnVol = true;
                                }
                                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, qdat.poi))
                                {
                                    pvol += qdat.poi;
                                }
                            }
                        }
                        if (!blnVol)
                        {
                            volume = -1;
                        }
                        strDispVal = Commons.EditValueChg(Commons.PTYPE.VOLINT, mstRefcd.refcd, '0', volume, volume, pvol, pvol);
                        brsDetail = Commons.CreateChgBrush(this.colorInfo, "Q", mstRefcd.refcd, volume, volume, pvol, pvol);
                        break;
                    case 3:
                        volume = -1;
                        foreach (DataStorage.QUOTE_DATA qdat in list.FindAll(x => x.dlvm == Commons.DLVM_SUM))
                        {
                            if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, qdat.maxoi))
                            {
                                volume = qdat.maxoi;
                            }
                        }
                        strDispVal = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.VOLINT, '0', volume);
                        // The open-interest maximum and minimum use the same "VOL" color key as
                        // the volume extremes.
                        brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "VOL"));
                        break;
                    case 4:
                        foreach (DataStorage.QUOTE_DATA qdat in list.FindAll(x => x.dlvm == Commons.DLVM_SUM))
                        {
                            strDispVal = Commons.DateFormatYMD("{0}/{1}/{2}", qdat.maxoid, true, "-");
                        }
                        brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "DATETIME"));
                        break;
                    case 5:
                        volume = -1;
                        foreach (DataStorage.QUOTE_DATA qdat in list.FindAll(x => x.dlvm == Commons.DLVM_SUM))
                        {
                            if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, qdat.minoi))
                            {
                                volume = qdat.minoi;
                            }
                        }
                        strDispVal = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.VOLINT, '0', volume);
                        brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "VOL"));
                        break;
                    case 6:
                        foreach (DataStorage.QUOTE_DATA qdat in list.FindAll(x => x.dlvm == Commons.DLVM_SUM))
                        {
                            strDispVal = Commons.DateFormatYMD("{0}/{1}/{2}", qdat.minoid, true, "-");
                        }
                        brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "DATETIME"));
                        break;
                }
            }
            return strDispVal;
        }

        /// <summary>
        /// Rebuilds the target-date text from the quote data and the current trade and data dates,
        /// and re-lays out the header when the label width changes. Any exception is logged at info
        /// level rather than passed on.
        /// </summary>
        private void setTargetDate()
        {
            try
            {
                if (this.IsDisposed)
                {
                    return;
                }

                // Records the width before the text changes, so the comparison below can tell
                // whether the new text resized the label.
                int curdiv = lblTargetDate.Width;
                string str;
                string strDatetime = ""; // データの日時
                // Iterates over a copy, so changes to listQuoteData during the loop do not break
                // the enumerator. Starting from "" lets any non-empty dtime replace it; if every
                // dtime is empty, strDatetime stays "".
                foreach (DataStorage.QUOTE_DATA dat in new List<DataStorage.QUOTE_DATA>(this.listQuoteData))
                {
                    if (strDatetime.CompareTo(dat.dtime) < 0)
                    {
                        strDatetime = dat.dtime;
                    }
                }

                // With no quote data, a trade date of "99999999" shows today's local date; any
                // other trade date is shown as is.
                if (this.listQuoteData.Count() == 0)
                {
                    if ("99999999" == currTradeDate)
                    {
                        DateTime now = DateTime.Now;
                        str = string.Format("{0}年{1}月{2}日", now.Year, now.Month, now.Day);
                    }
                    else
                    {
                        str = Commons.DateFormatYMD("{0}年{1}月{2}日", currTradeDate, false, "-");
                    }
                }
                else
                {
                    // Only datadisp 'R' on the master's current trade date shows the data date. A
                    // time is added only when some record has a dtime, but the time shown comes
                    // from currDataTime, not strDatetime. prevnext 'E' leaves out the "(M/D)"
                    // trade-date suffix; every other case shows the trade date alone.
                    if (mstRefcd.datadisp == 'R')
                    {
                        if (currTradeDate == Program.masterStorage.GetTradeDate(mstRefcd.refcd))
                        {
                            if (mstRefcd.prevnext == 'E') // 次会社日付時
                            {
                                if (strDatetime.Trim() == "")
                                {
                                    str = Commons.DateFormatYMD("{0}年{1}月{2}日", currDataDate, false, "-");
                                }
                                else
                                {
                                    str = string.Format("{0} {1}", Commons.DateFormatYMD("{0}年{1}月{2}日", currDataDate, false, "-"), 
                                        Commons.TimeFormatHM("{0}時{1}分", currDataTime, "-"));
                                }
                            }
                            else
                            {
                                if (strDatetime.Trim() == "")
                                {
                                    str = string.Format("{0} {1}", Commons.DateFormatYMD("{0}年{1}月{2}日", currDataDate, false, "-"),
                                        Commons.DateFormatMD("({0}/{1})", currTradeDate));
                                }
                                else
                                {
                                    str = string.Format("{0} {1} {2}", Commons.DateFormatYMD("{0}年{1}月{2}日", currDataDate, false, "-"), 
                                        Commons.TimeFormatHM("{0}時{1}分", currDataTime, "-"), Commons.DateFormatMD("({0}/{1})", currTradeDate));
                                }
                            }
                        }
                        else
                        {
                            str = Commons.DateFormatYMD(@"{0}年{1}月{2}日", currTradeDate, false, "-");
                        }
                    }
                    else
                    {
                        str = Commons.DateFormatYMD(@"{0}年{1}月{2}日", currTradeDate, false, "-");
                    }
                }

                // Assigns only when the text differs, which avoids needless relayout. The relayout
                // runs under lockDraw, the same lock ReverseUsdJpy holds while drawing. A failure
                // there is logged and the new text is kept.
                if (lblTargetDate.Text != str)
                {
                    lblTargetDate.Text = str;
                    if (curdiv != lblTargetDate.Width)
                    {
                        lock (lockDraw)
                        {
                            try
                            {
                                // ヘッダー移動
                                LocationHeaderControl();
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
            }
            catch (Exception ex)
            {
                Log4e.inf("日付更新(QuoteOther)", ex.Message);
                Log4e.inf("日付更新(QuoteOther)", ex.StackTrace);
                Log4e.inf("日付更新(QuoteOther)", ex.Source);
            }
        }

        /// <summary>
        /// フォントを設定します（現在のフォントの大きさで）
        /// </summary>
        /// <param name="name"></param>
        /// <param name="size"></param>
        public void setInitFont(string name, float size, FontStyle style)
        {
            // commonFont takes the requested size as is. ctrlFont and refnamFont are capped at
            // fontPoints[MAX_CTRL_FONT_INDEX]. refnamFont uses brandStyle instead of style.
            commonFont = new Font(name, size, style);

            this.ctrlFont = new Font(name, size, style);
            this.refnamFont = new Font(name, size, this.brandStyle);
            if (parentForm.fontPoints[MAX_CTRL_FONT_INDEX] < size)
            {
                this.ctrlFont = new Font(name, parentForm.fontPoints[MAX_CTRL_FONT_INDEX], style);
                this.refnamFont = new Font(name, parentForm.fontPoints[MAX_CTRL_FONT_INDEX], this.brandStyle);
            }
            this.lblTargetDate.Font = this.ctrlFont;
            this.lblRefname.Font = this.refnamFont;
            this.lblFunction.Font = this.ctrlFont;
            this.cmbDlvm.Font = this.ctrlFont;
            this.lblCBFlg.Font = this.ctrlFont;

            // Finds the step i with fontPoints[i] <= size < fontPoints[i+1], which relies on
            // fontPoints being ascending; points 8, 9, 10, 12 and size 9.5 give 1. A size below
            // the first point, or at or above the last one, matches nothing and leaves fontIndex
            // unchanged.
            for (int i = 0; i < parentForm.fontPoints.Count() - 1; i++)
            {
                if (parentForm.fontPoints[i] <= size && size < parentForm.fontPoints[i + 1])
                {
                    this.fontIndex = i;
                    break;
                }
            }

            this.fontName = name;
            this.fontSize = size;
            this.fontStyle = style;
        }

        /// <summary>
        /// 文字フォントの調整を行います
        /// </summary>
        /// <returns></returns>
        public bool AdjustFont(bool force = false)
        {
            // Does nothing and returns false unless automatic font sizing is on or force is set.
            if (!parentForm.blnAutoFont && !force)
            {
                return false;
            }

            Size cs = ClientSize;

            Graphics g = Graphics.FromImage(dbuff);
            int fontindex;
            Font fo = null;
            // Tries fonts from MAX_CTRL_FONT_INDEX downward and stops at the first, largest one
            // whose contents fit.
            for (fontindex = MAX_CTRL_FONT_INDEX; fontindex >= 0; fontindex--)
            {
                fo = new Font(fontName, parentForm.fontPoints[fontindex], fontStyle);

                Size size;
                if (dispType == (int)Commons.DispType.SAYABLOCK)
                {
                    size = GetSayaBlockContentsSize(fo);
                }
                else
                {
                    size = GetContentsSize(fo);
                }
                int seabaren = 0;
                // When the contents are taller than the space below pnlQuote.Top, the width of a
                // default vertical scroll bar is kept free for the width check.
                if (ClientSize.Height - pnlQuote.Top < size.Height)
                {
                    seabaren = new VScrollBar().Width;
                }
                // The block and summary layouts must fit both across and down. The other layouts
                // only need to fit across, and their overflow downward is left to scrolling.
                if ((dispType == (int)Commons.DispType.SAYABLOCK) || (dispType == (int)Commons.DispType.VOLUME) || (dispType == (int)Commons.DispType.OPENINT))
                {
                    // 斜め罫の場合と集計系の場合はみ出ても文字を縮小しない
                    // 縦にはみ出た場合スクロールで対応
                    if ((size.Width < cs.Width - seabaren) && (size.Height + pnlQuote.Top < cs.Height))
                    {
                        break;
                    }
                }
                else
                {
                    // 通常の場合は横にはみ出た場合のみ文字を縮小
                    // 縦がはみ出た場合もスクロールで対応
                    if ((size.Width < cs.Width - seabaren))
                    {
                        break;
                    }
                }
            }
            // When nothing fits, the loop ends at -1 while fo still holds the index-0 font from
            // its last pass. Setting the index to 0 makes refnamFont and fontIndex match that
            // smallest font.
            if (0 > fontindex)
            {
                // フォント適用の際はみ出ず、しかもフォントが小さすぎて文字がつぶれるとき
                // ここでは最小フォントで表示するように
                // はみ出た場合はスクロールバー
                fontindex = 0;
            }
            // commonFont and ctrlFont share one Font instance here.
            commonFont = fo;
            ctrlFont = fo;
            refnamFont = new Font(fontName, parentForm.fontPoints[fontindex], this.brandStyle);
            if (fontindex > MAX_CTRL_FONT_INDEX)
            {
                ctrlFont = new Font(fontName, parentForm.fontPoints[MAX_CTRL_FONT_INDEX], fontStyle);
                refnamFont = new Font(fontName, parentForm.fontPoints[MAX_CTRL_FONT_INDEX], this.brandStyle);
            }
            lblTargetDate.Font = ctrlFont;
            lblRefname.Font = refnamFont;
            lblFunction.Font = ctrlFont;
            this.cmbDlvm.Font = ctrlFont;
            this.lblCBFlg.Font = ctrlFont;

            // Returns true only when the font step changed, so the caller can tell whether the
            // layout needs redrawing.
            bool blnchg = false;
            if (this.fontIndex != fontindex)
            {
                blnchg = true;
            }
            this.fontIndex = fontindex;

            return blnchg;
        }

        /// <summary>
        /// Width is baseX + 5, plus the first column measured as TYPE_SAYA_BLOCK[0].width zeros,
        /// plus a 12-zero column for each delivery month, with the month count kept between 4 and
        /// SAYABLOCK_MAX_DLVM, plus 5. Two months with a 60-pixel column still add 240. Height is 2
        /// + row height × (1 + capped months) + 5: a 15-pixel row and 2 months give 52.
        /// </summary>
        public Size GetSayaBlockContentsSize(Font font)
        {
            Graphics g = Graphics.FromImage(dbuff);
            float dx = baseX + 5;

            // Counts delivery months only; sum records are left out.
            int maxdlvmcd = this.listQuoteData.FindAll(x => x.dlvm != Commons.DLVM_SUM).Count();
            // 文字の高さ、幅を計算
            float dy = 0;
            string str = new string('0', TYPE_SAYA_BLOCK[0].width);
            SizeF size = Commons.GetTextSize(g, str, font);
            dx += size.Width;

            str = new string('0', 12);
            size = Commons.GetTextSize(g, str, font);
            dx += size.Width * (maxdlvmcd < 4 ? 4 : (maxdlvmcd < SAYABLOCK_MAX_DLVM ? maxdlvmcd : SAYABLOCK_MAX_DLVM));
            dy = size.Height + 1;
            int _maxdlvmcd = maxdlvmcd;
            if (maxdlvmcd >= SAYABLOCK_MAX_DLVM)
            {
                _maxdlvmcd = SAYABLOCK_MAX_DLVM;
            }

            return new Size((int)dx + 5, (int)(2 + dy + (_maxdlvmcd * dy)) + 5);
        }

        /// <summary>
        /// Measures the contents width from each column's width in zeros and the row height from
        /// the last measurement. The row count is the number of non-sum records, with per-layout
        /// adjustments. A Graphics can be passed in to reuse an existing one.
        /// </summary>
        public Size GetContentsSize(Font font, Graphics g = null)
        {
            if (g == null)
            {
                g = Graphics.FromImage(dbuff);
            }

            float dx = baseX + 5;

            int maxdlvmcd = this.listQuoteData.FindAll(x => x.dlvm != Commons.DLVM_SUM).Count();
            // 文字の高さ、幅を計算
            float dy = 0;
            // The block layout here uses TYPE_SAYA_BLOCK[1].width for its columns and has no
            // minimum of 4 columns, so it can differ from GetSayaBlockContentsSize.
            if (dispType == (int)Commons.DispType.SAYABLOCK)
            {
                string str = new string('0', TYPE_SAYA_BLOCK[0].width);
                SizeF size = Commons.GetTextSize(g, str, font);
                dx += size.Width;

                str = new string('0', TYPE_SAYA_BLOCK[1].width);
                size = Commons.GetTextSize(g, str, font);
                dx += size.Width * (maxdlvmcd < SAYABLOCK_MAX_DLVM ? maxdlvmcd : SAYABLOCK_MAX_DLVM);
                dy = size.Height + 1;
            }
            else
            {
                int i = 0;
                // All columns use one font, so the row height from the last column stands for
                // every row. An empty TypeList leaves dy at 0 and the height at 7.
                foreach (TDraw.TypeAlloc type in TypeList)
                {
                    string str = new string('0', type.width);
                    SizeF size = Commons.GetTextSize(g, str, font);
                    dx += size.Width;
                    dy = size.Height + 1;
                    i++;
                }

            }

            int _maxdlvmcd = maxdlvmcd;
            if (dispType == (int)Commons.DispType.SAYABLOCK)
            {
                if (maxdlvmcd >= SAYABLOCK_MAX_DLVM)
                {
                    _maxdlvmcd = SAYABLOCK_MAX_DLVM;
                }
            }
            // LMT always reserves 5 rows; FOURPRI reserves one row fewer than there are delivery
            // months.
            if (dispType == (int)Commons.DispType.LMT)
            {
                _maxdlvmcd = 5;
            }
            if (dispType == (int)Commons.DispType.FOURPRI)
            {
                _maxdlvmcd -= 1;
            }

            return new Size((int)dx, (int)(2 + dy + (_maxdlvmcd * dy)) + 5);
        }

        /// <summary>
        /// Centers lblRefname over the narrower of the contents and the client area, arranges the
        /// function label and month combo below it, and places the header and quote panels under
        /// them.
        /// </summary>
        private void LocationHeaderControl()
        {
            int cx = 1;
            int dx = -1;

            Size constsize;
            if (dispType == (int)Commons.DispType.SAYABLOCK)
            {
                constsize = GetSayaBlockContentsSize(this.commonFont);
            }
            else
            {
                constsize = GetContentsSize(this.commonFont);
            }
            if (constsize.Width < ClientSize.Width)
            {
                cx = constsize.Width;
            }
            else
            {
                cx = ClientSize.Width;
            }
            // Centering example: with cx 400 and a 100-wide name, dx is 150. If lblTargetDate ends
            // at 200, the name moves to 210 to keep a 10-pixel gap.
            dx = (cx - lblRefname.Width) / 2;

            if (dx < lblTargetDate.Right + 10)
            {
                dx = lblTargetDate.Right + 10;
            }
            lblRefname.Left = dx;

            // 関数の位置について
            if (dispType == (int)Commons.DispType.LMT || dispType == (int)Commons.DispType.SAYABLOCK)
            {
                // Sizes the combo to its longest item plus 25 pixels, then centers the
                // label-and-combo pair under the name, with lblCBFlg just to the right of the
                // combo.
                Graphics g = Graphics.FromImage(this.dbUsdJpy);
                cx = 0;
                foreach (string str in cmbDlvm.Items)
                {
                    cx = (int)Math.Max(cx, Commons.GetTextSize(g, str, cmbDlvm.Font).Width);
                }
                cmbDlvm.Width = cx + 25;
                lblFunction.Left = lblRefname.Left + (lblRefname.Width - (lblFunction.Width + cmbDlvm.Width)) / 2;
                cmbDlvm.Left = lblFunction.Right;
                lblCBFlg.Left = cmbDlvm.Right + 2;
                cmbDlvm.Top = lblRefname.Bottom + 4;
                lblFunction.Top = cmbDlvm.Top + (cmbDlvm.Height - lblFunction.Height) / 2;
                lblCBFlg.Top = lblFunction.Top;
            }
            else
            {
                lblFunction.Left = lblRefname.Left + (lblRefname.Width - lblFunction.Width) / 2;
                lblFunction.Top = lblRefname.Bottom + 4;
            }

            // LMT and the block layout have no column header, so pnlQuote starts directly under
            // the function label and pnlHeader is hidden. Other layouts put a header of
            // GetHeaderHeight above pnlQuote.
            if (dispType == (int)Commons.DispType.LMT || dispType == (int)Commons.DispType.SAYABLOCK)
            {
                //ヘッダーは存在しないので、5行分まで表示可能
                pnlQuote.Top = lblFunction.Bottom + 8;
                pnlQuote.Left = 0;
                pnlQuote.Width = ClientSize.Width;
                pnlQuote.Height = ClientSize.Height - pnlQuote.Top;
                pnlHeader.Visible = false;
            }
            else
            {
                int headheight = GetHeaderHeight();
                pnlHeader.Top = lblFunction.Bottom + 8;
                pnlHeader.Left = 0;
                pnlHeader.Width = ClientSize.Width;
                pnlHeader.Height = headheight;

                pnlQuote.Top = pnlHeader.Bottom;
                pnlQuote.Left = 0;
                pnlQuote.Width = ClientSize.Width;
                pnlQuote.Height = ClientSize.Height - pnlQuote.Top;
                pnlHeader.Visible = true;
            }
        }

        /// <summary>
        /// Shows the USD/JPY line only for codes with usjyflg set and only when blnRealFlag is
        /// true.
        /// </summary>
        private void updateUsdJpy(DataStorage.QUOTE_DATA rt, bool reverse)
        {
            if (!mstRefcd.usjyflg)
            {
                // ドル円相場使に用フラグがなければ終了
                return;
            }

            if (!blnRealFlag)
            {
                // 朝特の上書き欄表示は不要
                return;
            }

            List<TDraw.TypeAlloc> tyList = new List<TDraw.TypeAlloc>();
            // The block layout draws the line over the first column plus exactly 7 block columns.
            // The loop bound is at least 7 and the break after i = 6 stops it there, so tyList
            // ends with 8 entries. Other layouts reuse TypeList itself.
            if (dispType == (int)Commons.DispType.SAYABLOCK)
            {
                tyList.Clear();
                tyList.Add(TYPE_SAYA_BLOCK[0]);
                for (int i = 0; i < (lstDlvm.Count() < 7 ? 7 : lstDlvm.Count()); i++)
                {
                    if (i > 6)
                    {
                        break;
                    }
                    tyList.Add(TYPE_SAYA_BLOCK[1]);
                }
            }
            else
            {
                tyList = TypeList;
            }

            // A highlight starts only when rt.dtime differs from the last quote, so a repeated
            // tick is not highlighted again. A non-highlight call always clears. quoteUsdJpy is
            // updated in both paths.
            if (!reverse || quoteUsdJpy.dtime != rt.dtime)
            {
                MasterStorage.MstRefcd mstRefcdUsdJpy = Program.masterStorage.GetRefMst(Program.masterStorage.serverInfo.USDJPY);
                // The price is formatted with the USD/JPY master's refcd and decimal setting from
                // rt.sett and rt.close; the time comes from rt.dtime.
                string strUsdJpy = string.Format(@"ドル円 {0} ({1})", Commons.EditValueLatest(mstRefcdUsdJpy.refcd, mstRefcdUsdJpy.dispdecp, rt.sett, rt.close), Commons.TimeFormatHM("{0}:{1}", rt.dtime, "-"));
                TDraw.DrawInfo di = new TDraw.DrawInfo(Program.masterStorage.serverInfo.USDJPY, "", "", -1, tyList, baseX, 2f, -1, -1, -1, -1, strUsdJpy, -1, -1);
                di.SetRefname("");
                // The four colors are the highlight text, highlight background, normal forex text
                // and background, in the order SetGraphicsResource takes them.
                Color[] color = new Color[4];
                color[0] = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_FOREX_TX");
                color[1] = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_FOREX_BG");
                color[2] = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "FOREX");
                color[3] = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND");
                di.SetGraphicsResource(this.ctrlFont, color[0], color[1], color[2], color[3]);
                if (reverse)
                {
                    ReverseDrawUsdJpy(di);
                }
                else
                {
                    ClearUsdJpy(di);
                }
            }
            quoteUsdJpy = rt;
        }

        /// <summary>
        /// As async void, this returns to the caller at the await. The later clear and list removal
        /// run after the delay, and exceptions from that part never reach the caller. Overlapping
        /// calls each remove only their own DrawInfo from lstUsdJpyDrawInfo.
        /// </summary>
        private async void ReverseDrawUsdJpy(TDraw.DrawInfo di)
        {
            lstUsdJpyDrawInfo.Add(di);

            ReverseUsdJpy(di);

            await System.Threading.Tasks.Task.Delay(Program.masterStorage.serverInfo.REVERSESEC);

            ClearUsdJpy(di);
            lstUsdJpyDrawInfo.Remove(di);
        }

        /// <summary>
        /// Clears dbUsdJpy to the background color and draws the highlighted line right-aligned
        /// under lockDraw. Exceptions are logged rather than thrown.
        /// </summary>
        private void ReverseUsdJpy(TDraw.DrawInfo di)
        {
            if (dbuff == null)
            {
                return;
            }

            lock (lockDraw)
            {
                try
                {
                    Graphics g = Graphics.FromImage(dbUsdJpy);
                    this.BackColor = Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND");
                    g.Clear(this.BackColor);

                    // Right edge example: a 600-wide client with no scrolling gives 595, and
                    // 400-wide contents then give 390. A 150-wide text beside a name ending at 300
                    // would start at 240, which overlaps, so the edge moves to 460.
                    int maxrightend = ClientSize.Width;
                    if (ClientSize.Height < this.DisplayRectangle.Size.Height)
                    {
                        maxrightend -= new VScrollBar().Width;
                    }
                    maxrightend -= 5;

                    Size retsize;
                    if (this.dispType == (int)Commons.DispType.SAYABLOCK)
                    {
                        retsize = GetSayaBlockContentsSize(this.commonFont);
                    }
                    else
                    {
                        retsize = GetContentsSize(this.commonFont);
                    }
                    if (retsize.Width < maxrightend)
                    {
                        maxrightend = retsize.Width - 10;
                    }
                    SizeF strsize = Commons.GetTextSize(g, di.text, ctrlFont);
                    if (lblRefname.Right + 10 > maxrightend - strsize.Width)
                    {
                        maxrightend = lblRefname.Right + 10 + (int)strsize.Width;
                    }
                    // 罫線枠と伝送枠と銘柄名
                    TDraw.DrawUsdJpy(dbUsdJpy, maxrightend, this.commonFont, this.ctrlFont, lblRefname, di, true);

                    // Invalidate only requests a repaint; the paint code shows the updated
                    // dbUsdJpy later.
                    this.Invalidate();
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
}
