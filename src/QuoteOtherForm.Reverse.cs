/*
 * Draws quote cells in reverse for a set time after an update, builds each grid cell's text and
 * brush, and computes spread values between delivery months. ReverseDraw records a DrawInfo in
 * lstDrawInfo and draws it reversed through Reverse. It then waits the server's REVERSESEC delay,
 * asks IsClearCancel whether the stored value has changed since, and if not redraws the cell
 * normally through Clear. Reverse and Clear use the same filters and draw into dbuff under
 * lockDraw before invalidating pnlQuote. ReverseRedraw replays the pending entries, GetDrawText
 * and GetPriceColor pick text and colour per display type and column, and SetUpdateDataSaya passes
 * pairwise spreads to SetUpdateData.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using CA = zenlezo.TDraw.CA;

namespace zenlezo
{
    public partial class QuoteOtherForm : EpForm
                                        , QuoteFormIf
    {
        /// <summary>
        /// サヤを計算
        /// </summary>
        /// <param name="cprice">現在の値段</param>
        /// <param name="mprice">比較値</param>
        /// <param name="dlvmIndex">どこのdlvmの価格か</param>
        private void SetUpdateDataSaya(int dlvmIndex, long cprice, long mprice)
        {
            // Works on a copy of listQuoteData so the filter never touches the shared list, and
            // drops the sum row so indexes count only real months.
            var listQuote = new System.Collections.Generic.List<DataStorage.QUOTE_DATA>(this.listQuoteData);
            listQuote = listQuote.FindAll(x => x.dlvm != Commons.DLVM_SUM);         // 合計を除く

            // Caps the months at SAYABLOCK_MAX_DLVM; for example, with 7 months and a cap of 5,
            // count is 5 and months past the fifth take no part.
            var count = System.Linq.Enumerable.Count(listQuote) >= SAYABLOCK_MAX_DLVM ? SAYABLOCK_MAX_DLVM : System.Linq.Enumerable.Count(listQuote);

            for (int i = 0; i < count; i++)
            {
                // A month is never paired with itself, so each pass pairs dlvmIndex with one other
                // month i.
                if (i != dlvmIndex)
                {
                    // Stays -1 when cmbIndex matches none of the four cases below, and the
                    // EnableValue check then decides whether this pair is sent at all.
                    long compareValue = -1;

                    switch (cmbIndex)
                    {
                        // Uses month i's latest value, chosen by Commons.ValueLatest from its
                        // settlement and close.
                        case (int)ROW_SAYA_BLOCK.LATEST:       // 最近値
                            compareValue = Commons.ValueLatest(mstRefcd.refcd,
                                                               listQuote[i].sett,
                                                               listQuote[i].close,
                                                               true);
                            break;
                        case (int)ROW_SAYA_BLOCK.OPEN:       // 始値
                            compareValue = listQuote[i].open;
                            break;
                        case (int)ROW_SAYA_BLOCK.HIGH:       // 高値
                            compareValue = listQuote[i].high;
                            break;
                        case (int)ROW_SAYA_BLOCK.LOW:       // 安値
                            compareValue = listQuote[i].low;
                            break;
                    }

                    // num1 always ends up as the larger index of the pair, and num0 as count minus
                    // one minus the smaller index. For example, with count 4 and dlvmIndex 2, i 0
                    // gives num0 3 and num1 2, sent as 4 and 3; i 3 gives num0 1 and num1 3, sent
                    // as 2 and 4.
                    int num0 = count - (i + 1);
                    int num1 = dlvmIndex;
                    if (dlvmIndex <= i)
                    {
                        num0 = count - dlvmIndex - 1;
                        num1 = i;
                    }
                    // No update is sent for this pair when the other month's value is not a valid
                    // price.
                    if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, compareValue))
                    {
                        // The spread is always the higher-index month minus the lower-index one.
                        // Here dlvmIndex is higher, so the spread is cprice - compareValue and the
                        // last two arguments are ordered (dlvmIndex, i).
                        if (dlvmIndex > i)
                        {
                            if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, cprice) &&
                                Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, compareValue))
                            {
                                this.SetUpdateData(OTHER_ITEMS.SAYA, cprice - compareValue, mprice - compareValue, 0, ' ', num0 + 1, num1 + 1, dlvmIndex, i);
                            }
                            else
                            {
                                // An invalid current price is sent as Commons.VALUE_7F in place of
                                // the spread, while mprice - compareValue is still passed as the
                                // second value.
                                this.SetUpdateData(OTHER_ITEMS.SAYA, Commons.VALUE_7F, mprice - compareValue, 0, ' ', num0 + 1, num1 + 1, dlvmIndex, i);
                            }
                        }
                        else
                        {
                            if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, cprice) &&
                                Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, compareValue))
                            {
                                // Here i is higher, so the spread is compareValue - cprice and the
                                // indexes become (i, dlvmIndex). For example, cprice 1000 and
                                // compareValue 1030 give 30.
                                this.SetUpdateData(OTHER_ITEMS.SAYA, compareValue - cprice, mprice - compareValue, 0, ' ', num0 + 1, num1 + 1, i, dlvmIndex);
                            }
                            else
                            {
                                this.SetUpdateData(OTHER_ITEMS.SAYA, Commons.VALUE_7F, mprice - compareValue, 0, ' ', num0 + 1, num1 + 1, i, dlvmIndex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 受信した変更情報を元に設定された時間反転描画する
        /// </summary>
        /// <param name="di"></param>
        private async void ReverseDraw(TDraw.DrawInfo di)
        {
            // Records and draws under lockDraw; Reverse takes the same lock again, which Monitor
            // allows on the same thread.
            lock (lockDraw)
            {
                try
                {
                    // Adding the entry before drawing lets ReverseRedraw repaint this cell while
                    // its timer is still running.
                    this.lstDrawInfo.Add(di);
                    this.Reverse(di);
                }
                catch (Exception e)
                {
                    // An async void method has no task to carry an exception back to a caller, so
                    // errors are logged and dropped here.
                    Log4e.err(e.Message);
                    Log4e.err(e.Source);
                    Log4e.err(e.StackTrace);
                }
            }

            // The wait sits between two separate lock blocks because await cannot be used inside a
            // lock statement. Each call waits on its own, so overlapping updates keep separate
            // timers.
            await System.Threading.Tasks.Task.Delay(Program.masterStorage.serverInfo.REVERSESEC);

            lock (lockDraw)
            {
                try
                {
                    // An entry with item -1 is never redrawn normally here; only its list entry is
                    // removed.
                    if (di.item != -1)
                    {
                        // When IsClearCancel finds that the stored value no longer matches this
                        // DrawInfo, the cell is left reversed.
                        if (!this.IsClearCancel(di))
                        {
                            this.Clear(di);
                        }
                    }

                    try
                    {
                        // Removing the entry stops ReverseRedraw from replaying it; a failure here
                        // is also shown to the user through Program.ShowError.
                        if (this.lstDrawInfo.Contains(di))
                            this.lstDrawInfo.Remove(di);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                        Program.ShowError(e, "反転描画");
                    }
                }
                catch (Exception e)
                {
                    Log4e.err(e.Message);
                    Log4e.err(e.Source);
                    Log4e.err(e.StackTrace);
                }
            }
        }

        private void Reverse(TDraw.DrawInfo di)
        {
            // Each check drops an update that does not belong to the grid as shown: another
            // symbol, another trade date, or a month or compare index not selected.
            if (di.refcd != this.mstRefcd.refcd)        // 銘柄一致しない場合
                return;

            if (this.currTradeDate != di.tdate)         // 取引日一致しない場合
                return;

            // In LMT mode only the selected month is shown; in SAYABLOCK mode di.fprice is
            // compared with cmbIndex.
            if (this.dispType == (int)Commons.DispType.LMT)                     // 限月別の場合
            {
                if (di.dlvm != this.cmbSelDlvm)         // 限月一致しない場合
                    return;
            }
            else if (this.dispType == (int)Commons.DispType.SAYABLOCK)                // 任意部通貨の場合
            {
                if (di.fprice != this.cmbIndex)         // 任意通貨一致しない場合
                    return;
            }

            // Without an off-screen buffer there is nothing to draw into, so the update is
            // skipped.
            if (this.dbuff == null)
                return;

            lock (lockDraw)
                try
                {
                    // The flag true draws the cell reversed into dbuff, and Invalidate makes
                    // pnlQuote repaint from that buffer.
                    TDraw.DrawCell(this.dbuff, commonFont, di, true);
                    this.pnlQuote.Invalidate();
                }
                catch (Exception e)
                {
                    Log4e.err(e.Message);
                    Log4e.err(e.Source);
                    Log4e.err(e.StackTrace);
                }
        }

        private void Clear(TDraw.DrawInfo di)
        {
            // Uses the same filters as Reverse, so Clear only reaches cells that Reverse could
            // have drawn.
            if (di.refcd != this.mstRefcd.refcd)        // 銘柄一致しない場合
                return;

            if (this.currTradeDate != di.tdate)         // 取引日一致しない場合
                return;

            if (this.dispType == (int)Commons.DispType.LMT)                     // 限月別の場合
            {
                if (di.dlvm != this.cmbSelDlvm)         // 限月一致しない場合
                    return;
            }
            else if (this.dispType == (int)Commons.DispType.SAYABLOCK)                // 任意部通貨の場合
            {
                if (di.fprice != this.cmbIndex)         // 任意部通貨一致しない場合
                    return;
            }

            if (this.dbuff == null)
                return;

            lock (lockDraw)
                try
                {
                    // The flag false redraws the cell in its normal state.
                    TDraw.DrawCell(this.dbuff, commonFont, di, false);
                    this.pnlQuote.Invalidate();
                }
                catch (Exception e)
                {
                    Log4e.err(e.Message);
                    Log4e.err(e.Source);
                    Log4e.err(e.StackTrace);
                }
        }

        /// <summary>
        /// 反転時のみ例外的に増減において同値の場合反転をキャンセルする
        /// </summary>
        private bool IsClearCancel(TDraw.DrawInfo di)
        {
            // Reads a copy of the quote list, so the lookups and sums below use one snapshot.
            var listQuote = new System.Collections.Generic.List<DataStorage.QUOTE_DATA>(this.listQuoteData);
            // row is taken as one-based, so row 1 reads list entry 0; LMT mode reads the entry at
            // cmbIndex instead.
            var index = di.row - 1;

            if (dispType == (int)Commons.DispType.LMT)
            {
                index = cmbIndex;
            }

            // A negative index returns false, so the clear goes ahead.
            if (0 > index) return false;

            // When index is past the end of the list, data stays a newly constructed QUOTE_DATA
            // and the comparisons use its default fields.
            DataStorage.QUOTE_DATA data = new DataStorage.QUOTE_DATA();

            if (index < System.Linq.Enumerable.Count(listQuote))
            {
                data = listQuote[index];
            }

            long preValue = -1;

            // item selects the cell kind. True means the stored value differs from di.value, so
            // the cell has changed since it was drawn and stays reversed; equal values fall
            // through to false.
            switch (di.item)
            {
                case 6:           // 終値
                    // A di.value of -1 never cancels the clear, and neither does a stored close
                    // equal to Commons.VALUE_7F.
                    if (di.value == -1) return false;              // 比較値に-1以下のものがある場合一致判定しない
                    if (data.close != Commons.VALUE_7F &&
                        data.close != di.value)
                        return true;
                    break;

                case 7:           // 終値比較
                    if (di.value == -1) return false;              // 比較値に-1以下のものがある場合一致判定しない
                    // The change is recomputed as latest(sett, close) minus latest(psett, pclose)
                    // and compared with di.chg, not di.value.
                    var psettCompareBase = Commons.ValueLatest(di.refcd, data.psett, data.pclose, true);
                    var closeCompareBase = Commons.ValueLatest(di.refcd, data.sett, data.close, true);
                    if (closeCompareBase - psettCompareBase != di.chg)
                        return true;
                    break;

                // High and low are compared directly, with no -1 guard.
                case 4:           // 高値
                    preValue = data.high;
                    if (data.high != di.value)
                        return true;
                    break;

                case 5:           // 安値
                    preValue = data.low;
                    if (data.low != di.value)
                        return true;
                    break;

                // Item 2 is checked against bid and item 1 against ask, both with the -1 guard.
                case 2:           // 売気配
                    if (di.value == -1) return false;              // 比較値に-1以下のものがある場合一致判定しない
                    if (data.bid != di.value)
                        return true;
                    break;

                case 1:           // 買気配
                    if (di.value == -1) return false;              // 比較値に-1以下のものがある場合一致判定しない
                    if (data.ask != di.value)
                        return true;
                    break;

                case 8:
                // Volume and volume change both compare the stored volume with di.value.
                case 12:          // 出来高と出来高比較はキャンセルチェック同値
                    if (data.volume != di.value)
                        return true;
                    break;

                // When IsContainSumRecord reports a sum row (flag 0), the volume of the last sum
                // row with a valid value is used. Otherwise the valid volumes of all month rows
                // are added; for example, 100, 250 and one invalid value give 350.
                case 9:           // 出来商品の合計合
                    preValue = 0;
                    if (Commons.IsContainSumRecord(mstRefcd.refcd, listQuote, 0))
                    {
                        listQuote.FindAll(x => x.dlvm == Commons.DLVM_SUM).ForEach(x =>
                        {
                            if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, x.volume)) // 一つでも有効値がある場合
                                preValue = x.volume;
                        });
                    }
                    else
                    {
                        listQuote.FindAll(x => x.dlvm != Commons.DLVM_SUM).ForEach(x =>
                        {
                            if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, x.volume)) // 一つでも有効値がある場合
                                preValue += x.volume;
                        });
                    }

                    if (preValue != di.value)
                        return true;

                    break;

                // Open interest and its change both compare the stored openint.
                case 16:          // 建玉
                case 20:          // 建玉比較
                    if (data.openint != di.value)
                        return true;
                    break;

                // Same rule as item 9, using flag 1 and openint instead of volume.
                case 17:          // 建玉の商品の合計
                    preValue = 0;
                    if (Commons.IsContainSumRecord(mstRefcd.refcd, listQuote, 1))     // 合算を含む場合
                    {
                        listQuote.FindAll(x => x.dlvm == Commons.DLVM_SUM)
                                 .ForEach(x =>
                                 {
                                     if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, x.openint)) // 一つでも有効値がある場合
                                         preValue = x.openint;
                                 });
                    }
                    else
                    {                                                               // 合算を除く限月
                        listQuote.FindAll(x => x.dlvm != Commons.DLVM_SUM)
                                 .ForEach(x =>
                                 {
                                     if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, x.openint)) // 一つでも有効値がある場合
                                         preValue += x.openint;
                                 });
                    }

                    if (preValue != di.value)
                        return true;
                    break;
            }

            // Items not listed, and values that still match, return false, so the cell is redrawn
            // normally.
            return false;
        }

        private void ReverseRedraw()
        {
            // Loops over a copy, so the loop reads a fixed snapshot of lstDrawInfo.
            var listDrawInfo = new System.Collections.Generic.List<TDraw.DrawInfo>(this.lstDrawInfo);
            for (int i = 0; i < System.Linq.Enumerable.Count(listDrawInfo); ++i)
            {
                // Nulls are removed from the copy only; decrementing i keeps the entry that
                // RemoveAt shifts down from being skipped.
                if (listDrawInfo[i] == null)
                {
                    listDrawInfo.RemoveAt(i);
                    --i;
                    continue;
                }
                // A first symbol and month filter; Reverse then applies its full set of checks,
                // including trade date and compare index.
                if (listDrawInfo[i].refcd != this.mstRefcd.refcd)     // 表示銘柄のみ
                    continue;

                if (this.dispType == (int)Commons.DispType.LMT)                     // 限月別の場合
                {
                    if (listDrawInfo[i].dlvm != this.cmbSelDlvm)   // 表示対象の限月のみ
                        continue;
                }

                this.Reverse(listDrawInfo[i]);
            }
        }

        private string GetDrawText(int disptype, int item, DataStorage.QUOTE_DATA data, char frid, ref System.Drawing.Brush brsDetail)
        {
            // Because brsDetail is reset first, an unmatched display type or item returns an empty
            // string with a null brush.
            var retValue = "";
            brsDetail = null;

            // Each display type maps column numbers to one field. Most cases create a new
            // SolidBrush that is handed to the caller and not kept here.
            switch (disptype)
            {
                case (int)Commons.DispType.FOURPRI:
                    switch (item)
                    {
                        case 0:    // ｺｰﾄﾞ
                            // For tcmspot symbols the code column text stays empty but still gets
                            // its brush. Otherwise the text is the month formatted with "{0}/{1}",
                            // a space, and cbds.
                            if (!this.mstRefcd.tcmspot)
                            {
                                retValue = Commons.DlvmFormatYYMM("{0}/{1}", data.dlvm) + " " + data.cbds;
                            }
                            brsDetail = new System.Drawing.SolidBrush(Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "DLVM"));
                            break;
                        case 1:    // 始値
                            // Price columns pass their status code to GetPriceColor, so the codes
                            // 'H' and 'L' override the "OHL" colour.
                            retValue = Commons.EditPrice(this.mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.open, data.opencd);
                            brsDetail = this.GetPriceColor(data.opencd, "OHL");
                            break;
                        case 2:    // 高値
                            retValue = Commons.EditPrice(this.mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.high, data.highcd);
                            brsDetail = this.GetPriceColor(data.highcd, "OHL");
                            break;
                        case 3:    // 安値
                            retValue = Commons.EditPrice(this.mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.low, data.lowcd);
                            brsDetail = this.GetPriceColor(data.lowcd, "OHL");
                            break;
                        case 4:    // 終値
                            // close is passed for both value arguments of EditValueLatest.
                            retValue = Commons.EditValueLatest(this.mstRefcd.refcd, frid, data.close, data.close, data.closecd);
                            brsDetail = this.GetPriceColor(data.closecd, "LATEST");

                            break;
                        case 5:    // 終値比較
                            // The text and the brush are built from the same four values, so the
                            // colour follows the same sett/close against psett/pclose comparison.
                            retValue = Commons.EditValueChg(Commons.PTYPE.PRICE, this.mstRefcd.refcd, frid, data.sett, data.close, data.psett, data.pclose);
                            brsDetail = Commons.CreateChgBrush(colorInfo, "Q", mstRefcd.refcd, data.sett, data.close, data.psett, data.pclose);
                            break;
                        case 6:    // 高値１年
                            retValue = Commons.EditPrice(this.mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.maxprice);
                            brsDetail = new System.Drawing.SolidBrush(Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "OHL"));
                            break;
                        case 7:    // 高値１年の日付
                            retValue = Commons.DateFormatYMD("{0}/{1}/{2}", data.maxpriced);
                            brsDetail = new System.Drawing.SolidBrush(Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "DATETIME"));
                            break;
                        case 8:    // 安値１年
                            retValue = Commons.EditPrice(this.mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.minprice);
                            brsDetail = new System.Drawing.SolidBrush(Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "OHL"));
                            break;
                        case 9:    // 安値の日付
                            retValue = Commons.DateFormatYMD("{0}/{1}/{2}", data.minpriced);
                            brsDetail = new System.Drawing.SolidBrush(Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "DATETIME"));
                            break;
                    }
                    break;

                case (int)Commons.DispType.VOLUME:
                    switch (item)
                    {
                        case 0:    // ｺｰﾄﾞ
                            if (!this.mstRefcd.tcmspot)
                            {
                                retValue = Commons.DlvmFormatYYMM("{0}/{1}", data.dlvm) + " " + data.cbds;
                            }
                            brsDetail = new System.Drawing.SolidBrush(Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "DLVM"));
                            break;
                        case 1:   // 出来高
                            retValue = Commons.EditPrice(this.mstRefcd.refcd, Commons.PTYPE.VOLINT, frid, data.volume);
                            brsDetail = new System.Drawing.SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "VOL"));
                            break;
                        case 2:   // 出来高比較
                            // Volume change passes volume twice and pvol twice, with '0' in place
                            // of frid.
                            retValue = Commons.EditValueChg(Commons.PTYPE.VOLINT, this.mstRefcd.refcd, '0', data.volume, data.volume, data.pvol, data.pvol);
                            brsDetail = Commons.CreateChgBrush(colorInfo, "Q", mstRefcd.refcd, data.volume, data.volume, data.pvol, data.pvol);
                            break;
                        case 3:   // 出来高１年
                            retValue = Commons.EditPrice(this.mstRefcd.refcd, Commons.PTYPE.VOLINT, frid, data.maxvol);
                            brsDetail = new System.Drawing.SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "VOL"));
                            break;
                        case 4:   // 出来高１年日付
                            retValue = Commons.DateFormatYMD("{0}/{1}/{2}", data.maxvold);
                            brsDetail = new System.Drawing.SolidBrush(Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "DATETIME"));
                            break;
                        case 5:   // 出来高過去１年
                            retValue = Commons.EditPrice(this.mstRefcd.refcd, Commons.PTYPE.VOLINT, frid, data.minvol);
                            brsDetail = new System.Drawing.SolidBrush(Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "VOL"));
                            break;
                        case 6:   // 出来高過去１年日付
                            retValue = Commons.DateFormatYMD("{0}/{1}/{2}", data.minvold);
                            brsDetail = new System.Drawing.SolidBrush(Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "DATETIME"));
                            break;
                    }
                    break;

                case (int)Commons.DispType.OPENINT:
                    switch (item)
                    {
                        case 0:      // ｺｰﾄﾞ
                            if (!this.mstRefcd.tcmspot)
                            {
                                retValue = Commons.DlvmFormatYYMM("{0}/{1}", data.dlvm) + " " + data.cbds;
                            }
                            brsDetail = new System.Drawing.SolidBrush(Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "DLVM"));
                            break;
                        case 1:     // 建玉
                            retValue = Commons.EditPrice(this.mstRefcd.refcd, Commons.PTYPE.VOLINT, frid, data.openint);
                            brsDetail = new System.Drawing.SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "OI"));
                            break;
                        case 2:     // 建玉比較
                            // Open interest change follows the same pattern with openint against
                            // poi.
                            retValue = Commons.EditValueChg(Commons.PTYPE.VOLINT, this.mstRefcd.refcd, '0', data.openint, data.openint, data.poi, data.poi);
                            brsDetail = Commons.CreateChgBrush(colorInfo, "Q", mstRefcd.refcd, data.openint, data.openint, data.poi, data.poi);
                            break;
                        case 3:     // 建玉１年
                            retValue = Commons.EditPrice(this.mstRefcd.refcd, Commons.PTYPE.VOLINT, frid, data.maxoi);
                            brsDetail = new System.Drawing.SolidBrush(Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "OI"));
                            break;
                        case 4:     // 建玉１年日付
                            retValue = Commons.DateFormatYMD("{0}/{1}/{2}", data.maxoid);
                            brsDetail = new System.Drawing.SolidBrush(Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "DATETIME"));
                            break;
                        case 5:     // 建玉過去１年
                            retValue = Commons.EditPrice(this.mstRefcd.refcd, Commons.PTYPE.VOLINT, frid, data.minoi);
                            brsDetail = new System.Drawing.SolidBrush(Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "OI"));
                            break;
                        case 6:     // 建玉過去１年日付
                            retValue = Commons.DateFormatYMD("{0}/{1}/{2}", data.minoid);
                            brsDetail = new System.Drawing.SolidBrush(Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "DATETIME"));
                            break;
                    }
                    break;
            }

            return retValue;
        }

        private System.Drawing.SolidBrush GetPriceColor(char prcd, string name)
        {
            // The codes 'H' and 'L' select the STOP_H and STOP_L colours whatever name is; any
            // other code uses name, so opencd with "OHL" gives the OHL colour.
            if (prcd == 'H')
            {
                return new System.Drawing.SolidBrush(Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "STOP_H"));
            }
            else if (prcd == 'L')
            {
                return new System.Drawing.SolidBrush(Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, "STOP_L"));
            }
            return new System.Drawing.SolidBrush(Commons.GetColorByName(this.colorInfo, this.mstRefcd.refcd, "Q", TDraw.CA.BASE, name));
        }
    }
}
