/*
 * Draws the quote form's delivery-month cells and its saya block, and queues cell updates.
 * DrawCellDlvm and DrawCellSayaBlock write text onto the offscreen bitmap dbuff, or onto a
 * printing Graphics when one is passed, and dispose only a Graphics they created themselves.
 * drawDetailSayaBlock first stores one value per month in lngSayaValue. It then draws each cell
 * through DrawCellSayaBlock and mirrors the same grid as comma-separated text into m_StrBldr.
 * SetUpdateData draws nothing: it packs a value, its colors and its up/down signs into an
 * UPDATE_DATA and enqueues it, and setCBFlag briefly shows a label in reversed colors.
 */
using static zenlezo.DataStorage;
using zenlezo.Properties;
using static zenlezo.MasterStorage;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using static zenlezo.TDraw;

namespace zenlezo
{
    public partial class QuoteOtherForm : EpForm, QuoteFormIf
    {
        /// <summary>
        /// 限月セルを描画する
        /// </summary>
        /// <param name="dinfo">描画対象の描画情報</param>
        /// <param name="printg">描画対象のグラフィックス</param>
        private void DrawCellDlvm(TDraw.DrawInfo dinfo, bool reverse, Graphics printg = null, float py = 0, Brush brush = null)
        {
            // Returns as soon as the offscreen bitmap is missing, even when a printing Graphics
            // was supplied, because this check comes before printg is looked at.
            if (this.dbuff == null)
            {
                return;
            }
            PointF pt;
            SizeF[] tm;
            // When printing, the caller's Graphics replaces the buffer's.
            Graphics gc = printg ?? Graphics.FromImage(dbuff);
            float pbaseX = baseX;

            if (null != printg)
            {
                // When printing, cells shift right by one label-column width.
                pbaseX = baseX + Commons.GetTextSize(printg, new string('0', TypeList[0].width), commonFont).Width;
                Log4e.dbg("【DrawCell】", pbaseX, dinfo.baseX, dinfo.text);
            }
            pt = new PointF();
            tm = new SizeF[2];

            // The font is set before DrawCellDlvmPos runs, so the position and sizes it measures
            // match the font that DrawString uses below.
            dinfo.font = commonFont;
            TDraw.DrawCellDlvmPos(this.dbuff, dinfo, ref pt, ref tm, printg);
            // DrawCellDlvmPos fills pt with the start point and tm with two measured sizes. Adding
            // tm[1].Width - tm[0].Width moves the text right by their difference, so its right
            // edge lands where a text of width tm[1] would end.
            pt.X += tm[1].Width - tm[0].Width;    // 右寄せ

            // lockDraw serialises access to the shared buffer with other code that takes the same
            // lock. The Invalidate call makes pnlQuote repaint so the new text appears.
            lock (this.lockDraw)    //ロック
            {
                // A drawing failure is logged with its message, source and stack trace and then
                // swallowed, so the caller goes on to the next cell.
                try
                {
                    gc.DrawString(dinfo.text, commonFont, brush, pt);
                    this.pnlQuote.Invalidate();
                }
                catch (Exception ex)
                {
                    Log4e.err(ex.Message);
                    Log4e.err(ex.Source);
                    Log4e.err(ex.StackTrace);
                }
            }
            // Only a Graphics created here from dbuff is disposed, because a printing Graphics
            // belongs to the caller.
            if (printg == null) gc.Dispose();
        }

        #region IF_サイコロ描画
        /// <summary>サイコロ</summary>
        /// <param name="printg">グラフィックス</param>
        /// <param name="pos">描画の起点となるポジション情報</param>
        /// <param name="w">幅</param>
        private void drawDetailSayaBlock(Graphics printg, PointF pos, float w)
        {
            // The summary row is left out, so every remaining entry is a real delivery month.
            List<QUOTE_DATA> pList = listQuoteData.FindAll(x => x.dlvm != Commons.DLVM_SUM);
            if (SAYABLOCK_MAX_DLVM < pList.Count())
            {
                // Truncation happens before sorting, so the months that are kept follow the order
                // of listQuoteData, not dlvm order.
                pList.RemoveRange(SAYABLOCK_MAX_DLVM, pList.Count() - SAYABLOCK_MAX_DLVM);
            }
            // Sorts descending by ordinal string comparison with b before a, so larger dlvm
            // strings come first and become the top rows.
            pList.Sort((QUOTE_DATA a, QUOTE_DATA b) => { return string.Compare(b.dlvm, a.dlvm); });
            int sayaCount = pList.Count();
            int idx = 0;
            Brush brush = null;
            // refdp holds each month's price code, which later picks the cell color and is passed
            // to the price formatter.
            char[] refdp = new char[sayaCount];

            foreach (QUOTE_DATA dat in pList)
            {
                if (dat.dlvm == Commons.DLVM_SUM)
                {
                    sayaCount--;
                    continue;
                }

                // The combo selection picks the value source. For OPEN/HIGH/LOW a value that
                // EnableValue rejects is stored as -1, and a selection matching no case leaves
                // that slot's previous value unchanged.
                switch (this.cmbDlvm.SelectedIndex)
                {
                    case (int)ROW_SAYA_BLOCK.LATEST: //時系列
                        this.lngSayaValue[idx] = Commons.ValueLatest(mstRefcd.refcd, dat.close, dat.close, true);
                        refdp[idx] = dat.closecd;
                        break;
                    case (int)ROW_SAYA_BLOCK.OPEN: //始値
                        this.lngSayaValue[idx] = (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, dat.open, true)) ? dat.open : -1;
                        refdp[idx] = dat.opencd;
                        break;
                    case (int)ROW_SAYA_BLOCK.HIGH: //高値
                        this.lngSayaValue[idx] = (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, dat.high, true)) ? dat.high : -1;
                        refdp[idx] = dat.highcd;
                        break;
                    case (int)ROW_SAYA_BLOCK.LOW: //安値
                        this.lngSayaValue[idx] = (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, dat.low, true)) ? dat.low : -1;
                        refdp[idx] = dat.lowcd;
                        break;
                }
                // idx advances once per kept month, so lngSayaValue[k] and refdp[k] line up with
                // pList[k]. lngSayaValue must therefore have at least sayaCount slots.
                idx++;
            }

            char dispdp = mstRefcd.dispdecp;
            // On screen the block always starts at baseX, y = 2. When printing, the caller's pos
            // is kept.
            if (null == printg)
            {
                pos.X = baseX;
                pos.Y = 2;
            }
            StringBuilder buff = new StringBuilder();
            // For sayaCount = 3, row 0 has only its own value, placed in column 3. Row 2 has
            // differences in columns 3 and 2 and its own value in column 1. The diagonal therefore
            // runs from the right edge on the top row to the left edge on the bottom row.
            for (int i = 0; i < sayaCount; i++)
            {//行
                // The row label is the month as formatted by DlvmFormatYYMM. When cbds is not
                // blank, it is appended after a space.
                string cxdlvm = Commons.DlvmFormatYYMM("{0}/{1}", pList[i].dlvm) + ((pList[i].cbds.Trim() != "") ? " " + pList[i].cbds : "");
                m_StrBldr.Append(cxdlvm.Replace(",", ""));

                for (int j = 0; j < sayaCount; j++)
                {//列

                    string pstr = "";

                    // A diagonal cell shows the month's own value, colored by its price code using
                    // the LATEST or OHL palette to match the selected mode.
                    if (i == j)
                    {
                        switch (this.cmbDlvm.SelectedIndex)
                        {
                            case (int)ROW_SAYA_BLOCK.LATEST:
                                brush = GetPriceColor(refdp[i], "LATEST");
                                break;
                            default:
                                brush = GetPriceColor(refdp[i], "OHL");
                                break;
                        }
                        pstr = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, dispdp, this.lngSayaValue[i], refdp[i], "");
                        DrawCellSayaBlock(i, sayaCount - j, pstr, false, brush, printg, pos);
                    }
                    else if (i > j)
                    {
                        // A cell below the diagonal shows the change computed by EditValueChg from
                        // column month j's value to row month i's value, colored by CreateChgBrush
                        // from the same pair.
                        pstr = Commons.EditValueChg(Commons.PTYPE.PRICE, mstRefcd.refcd, dispdp, this.lngSayaValue[j], this.lngSayaValue[j], this.lngSayaValue[i], this.lngSayaValue[i], "");
                        DrawCellSayaBlock(i, sayaCount - j, pstr, false, Commons.CreateChgBrush(colorInfo, "Q", mstRefcd.refcd, this.lngSayaValue[j], this.lngSayaValue[j], this.lngSayaValue[i], this.lngSayaValue[i]), printg, pos);
                    }
                    else
                    {
                        // Cells above the diagonal stay empty, but they still add an empty field
                        // to the text row.
                        pstr = "";
                    }
                    // Prepending both the text and its comma reverses the order. For sayaCount = 3
                    // the row ends as ",p2,p1,p0", which matches the left-to-right screen columns
                    // 1..3 given by sayaCount - j. Commas inside values are removed so they cannot
                    // split fields.
                    buff.Insert(0, pstr.Replace(",", "")).Insert(0, ",");
                    pstr = "";
                }
                // One text line is added per row: the label followed by all its fields. The row
                // buffer is then cleared for the next row.
                m_StrBldr.Append(buff.ToString()).Append("\n");
                buff.Clear();
            }
        }
        // 詳細表示形式：サヤが位置するブロックを描く
        private void DrawCellSayaBlock(int r, int c, string text, bool reverse, Brush brush, Graphics printg, PointF pos)
        {
            // When drawing on screen, a fresh Graphics is taken from dbuff for each cell.
            Graphics gc = printg ?? Graphics.FromImage(dbuff);
            float pbaseX = pos.X;
            float py = pos.Y;

            float ty = py;
            // Advances x past columns 0..c-1. Column 0 is as wide as TypeList[0].width zeros, and
            // each later column as wide as TypeList[1].width zeros. For c = 1 this adds only the
            // label column, leaving x at the left edge of the first data column.
            for (int i = 0; i < c; i++)
            {
                SizeF dtimesz = Commons.GetTextSize(gc, new string('0', TypeList[(i == 0) ? 0 : 1].width), commonFont);
                pbaseX += dtimesz.Width;
            }

            SizeF textSz = Commons.GetTextSize(gc, text, commonFont);
            // Width of column c. Adding it and subtracting the text width puts the text's right
            // edge on that column's right edge.
            SizeF zeroSize = Commons.GetTextSize(gc, new string('0', TypeList[(c == 0) ? 0 : 1].width), commonFont);
            pbaseX += zeroSize.Width - textSz.Width;    // 右寄せ
            SizeF hSz = Commons.GetTextSize(gc, new string('0', 1), commonFont);
            // Row r is drawn r + 1 lines below pos.Y, one line being a "0" height plus one pixel,
            // so the line at pos.Y itself stays free.
            py = ty + (r + 1) * (hSz.Height + 1);
            gc.DrawString(text, commonFont, brush, pbaseX, py);
            // Only the Graphics created here is disposed, never the caller's printing Graphics.
            if (printg == null) gc.Dispose();
        }

        #endregion

        #region IF_スレッドでの描画情報更新

        /// <summary>
        /// Records one cell change instead of drawing it. The colors are stored as ARGB ints:
        /// revFore/revBack for the reversed highlight, nrmFore/nrmBack for normal display.
        /// </summary>
        private void SetUpdateData(OTHER_ITEMS oi, long val, long pval, long pprice, char prcd = ' '
                                                                , int r = -1, int c = -1, int fd = -1, int td = -1)
        {
            UPDATE_DATA upd = new UPDATE_DATA();
            upd.items = (int)oi;
            upd.value = val;
            upd.prcd = prcd;

            #region IF_変更色＋変化色作成

            // An item that matches no case gets no colors, pm or chg set here, so those fields
            // keep the values UPDATE_DATA starts with.
            switch (oi)
            {
                case OTHER_ITEMS.DLVM:
                    //当月
                    upd.revFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.REV, "REV_VONL_TX").ToArgb();
                    upd.revBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.REV, "REV_VONL_BG").ToArgb();
                    upd.nrmFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "VOL").ToArgb();
                    upd.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "BACKGROUND").ToArgb();
                    break;
                case OTHER_ITEMS.ASK:
                case OTHER_ITEMS.BID:
                    //ASK/BID
                    upd.revFore = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", true, pval, val);
                    upd.revBack = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", false, pval, val);
                    upd.nrmFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "ASKBID").ToArgb();
                    upd.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "BACKGROUND").ToArgb();
                    // pm is the direction from the previous value: pval = 100 and val = 105 give
                    // 1, 105 to 100 gives -1, and equal values give 0.
                    upd.pm = pval < val ? 1 : pval > val ? -1 : 0;
                    break;
                case OTHER_ITEMS.OPEN:
                case OTHER_ITEMS.HIGH:
                case OTHER_ITEMS.LOW:
                    //始値/高値/安値
                    upd.revFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.REV, "REV_VONL_TX").ToArgb();
                    upd.revBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.REV, "REV_VONL_BG").ToArgb();
                    upd.nrmFore = GetPriceColor(prcd, "OHL").Color.ToArgb();
                    upd.nrmFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "OHL").ToArgb();

                    upd.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "BACKGROUND").ToArgb();
                    break;
                case OTHER_ITEMS.LATEST:
                    //時系列
                    upd.revFore = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", true, pval, val);
                    upd.revBack = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", false, pval, val);
                    upd.nrmFore = GetPriceColor(prcd, "LATEST").Color.ToArgb();
                    upd.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "BACKGROUND").ToArgb();
                    upd.pm = pval < val ? 1 : pval > val ? -1 : 0;
                    break;
                case OTHER_ITEMS.CHG:
                    //変化
                    upd.revFore = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", true, pval, val);
                    upd.revBack = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", false, pval, val);
                    upd.nrmFore = Commons.CreateChgColor(colorInfo, "Q", mstRefcd.refcd, val, val, pprice, pprice, true, false).ToArgb();
                    upd.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "BACKGROUND").ToArgb();
                    upd.pm = pval < val ? 1 : pval > val ? -1 : 0;
                    // For CHG, chg is the raw difference from pprice: val 1050 and pprice 1000
                    // give 50.
                    upd.chg = (val - pprice);
                    break;
                case OTHER_ITEMS.VOL_CHG:
                case OTHER_ITEMS.OI_CHG:
                    //出来高変化/未決済変化
                    upd.revFore = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", true, pval, val);
                    upd.revBack = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", false, pval, val);
                    upd.nrmFore = Commons.CreateChgColor(colorInfo, "Q", mstRefcd.refcd, val, val, pprice, pprice, true, false).ToArgb();
                    upd.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "BACKGROUND").ToArgb();
                    upd.pm = pval < val ? 1 : pval > val ? -1 : 0;
                    // For these items chg holds only the sign of val against pprice, not the
                    // difference.
                    upd.chg = pprice < val ? 1 : pprice > val ? -1 : 0;
                    break;
                case OTHER_ITEMS.VOL_CHG_SUM:
                case OTHER_ITEMS.OI_CHG_SUM:
                    //出来高変化集計/未決済変化集計
                    upd.revFore = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", true, pval, val);
                    upd.revBack = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", false, pval, val);
                    upd.nrmFore = Commons.CreateChgColor(colorInfo, "Q", mstRefcd.refcd, val, val, pprice, pprice, true, true).ToArgb();
                    upd.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "BACKGROUND").ToArgb();
                    upd.pm = pval < val ? 1 : pval > val ? -1 : 0;
                    upd.chg = pprice < val ? 1 : pprice > val ? -1 : 0;
                    break;
                case OTHER_ITEMS.SAYA:
                    //サヤ
                    upd.revFore = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", true, pval, val);
                    upd.revBack = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", false, pval, val);
                    upd.nrmFore = Commons.CreateChgColor(colorInfo, "Q", mstRefcd.refcd, val, val, 0, 0, true, true).ToArgb();
                    upd.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "BACKGROUND").ToArgb();
                    // A saya update also carries the from/to month indexes fd and td. chg holds
                    // the value itself, cast to int.
                    upd.frdlvm = fd;
                    upd.todlvm = td;
                    upd.pm = pval < val ? 1 : pval > val ? -1 : 0;
                    upd.chg = (int)(val);
                    break;
                case OTHER_ITEMS.VOL:
                case OTHER_ITEMS.VOL_SUM:
                case OTHER_ITEMS.VOL_MAX:
                case OTHER_ITEMS.VOL_MIN:
                case OTHER_ITEMS.OI:
                case OTHER_ITEMS.OI_SUM:
                case OTHER_ITEMS.OI_MAX:
                case OTHER_ITEMS.OI_MIN:
                case OTHER_ITEMS.DEAL_HIGH:
                case OTHER_ITEMS.DEAL_LOW:
                    upd.revFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.REV, "REV_VONL_TX").ToArgb();
                    upd.revBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.REV, "REV_VONL_BG").ToArgb();
                    upd.nrmFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "VOL").ToArgb();
                    upd.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "BACKGROUND").ToArgb();
                    break;
                case OTHER_ITEMS.VOL_MAX_DATE:
                case OTHER_ITEMS.VOL_MIN_DATE:
                case OTHER_ITEMS.OI_MAX_DATE:
                case OTHER_ITEMS.OI_MIN_DATE:
                case OTHER_ITEMS.DEAL_HIGH_DATE:
                case OTHER_ITEMS.DEAL_LOW_DATE:
                    upd.revFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.REV, "REV_VONL_TX").ToArgb();
                    upd.revBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.REV, "REV_VONL_BG").ToArgb();
                    upd.nrmFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "DATETIME").ToArgb();
                    upd.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "BACKGROUND").ToArgb();
                    break;
            }
            #endregion
            // The target row and column are set last. Their defaults are -1 when the caller gives
            // none.
            upd.setRC(r, c);

            // The update is only enqueued here, and the caller does no drawing of its own.
            queUpdateData.Enqueue(upd);

        }
        #endregion


        /// <summary>
        /// async void, so callers cannot await it and any exception after the await is not returned
        /// to them.
        /// </summary>
        private async void setCBFlag(string flg)
        {
            lblCBFlg.ForeColor = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.REV, "REV_VONL_TX");
            lblCBFlg.BackColor = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.REV, "REV_VONL_BG");
            // Unknown flags show blank spaces instead of an empty string.
            lblCBFlg.Text = (flg == "S") ? "Static" : (flg == "D") ? "Dynamic" : "       ";
            // Task.Delay takes REVERSESEC as milliseconds. If the method is called on the UI
            // thread, execution resumes there, so touching the label afterwards stays on that
            // thread.
            await Task.Delay(Program.masterStorage.serverInfo.REVERSESEC);
            // Only the colors are restored and the text stays. When calls overlap, an earlier
            // call's restore can end a later call's highlight early.
            lblCBFlg.ForeColor = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "VOL");
            lblCBFlg.BackColor = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "BACKGROUND");
        }

    }
}
