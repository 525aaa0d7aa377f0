/*
 * Applies one real-time quote record to the form's per-month cache and redraws only the cells it
 * changes. A record from a later trading day first resets the date/time tracking. It may also
 * reload the form, request delivery-month changes and queue a resize. The record is then matched
 * to its cached month and compared with that month's stored values under the active layout
 * (dispType), which produces update entries. The cache is written back, the layout's column widths
 * are refreshed, and queUpdateData is drained: each entry is formatted, wrapped in a
 * TDraw.DrawInfo and passed to ReverseDraw. The method may run off the UI thread, so its form
 * calls are marshalled with BeginInvoke. Shared state read and written here includes
 * currTradeDate, currDataDate, currDataTime, listQuoteData, queUpdateData and listRequest.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static zenlezo.DataStorage;
using static zenlezo.TDraw;
using static zenlezo.MasterStorage;
using static zenlezo.QuoteOtherForm;
namespace zenlezo
{
    public partial class QuoteOtherForm : EpForm, QuoteFormIf
    {
        /// <summary>
        /// Handles one tick end to end. currTradeDate and rt.tdate must both parse as int, or
        /// int.Parse throws before anything else happens. A qflag of "M" or "C" takes the special
        /// paths below; any other flag is treated as a price/volume update.
        /// </summary>
        private void updateQuoteData(DataStorage.QUOTE_DATA rt)
        {
            // 銘柄切り替わりタイミングを検知させるため、
            if (int.Parse(currTradeDate) < int.Parse(rt.tdate))
            {
                // All three trackers are overwritten together, even if rt's data date/time is
                // older than the stored one, so a new day restarts the tracking from this record.
                currTradeDate = rt.tdate;
                currDataDate = rt.ddate;
                currDataTime = rt.dtime;

                // An "M" record is handled as a day-change marker. It reinitialises the form only
                // when its trade date agrees with the master's trade date for this reference code.
                if (rt.qflag == "M")
                {
                    if (rt.tdate == Program.masterStorage.GetTradeDate(mstRefcd.refcd))
                    {
                        // setInitial runs later on the UI thread with the fixed arguments shown.
                        // This method does not wait for it and carries on with the current cache.
                        this.BeginInvoke(new setInitialDelegate(setInitial), new object[] { mstRefcd.refcd, "99999999", false });
                    }
                }

                // The delivery-month check is skipped only for tbltyp '1'; every other table type
                // checks for months that started or ended.
                if (mstRefcd.tbltyp != '1')
                {
                    List<string> chg_brfr_dlvm = new List<string>();
                    List<string> chg_aftr_dlvm = new List<string>();
                    // IsDlvmChange fills the two lists through ref. Requests are sent only when it
                    // returns true, and only for a list that is not empty.
                    if (Commons.IsDlvmChange(rt.refcd, rt.tdate, ref chg_brfr_dlvm, ref chg_aftr_dlvm))
                    {
                        // DLS / ADS を送信する
                        if (0 < chg_aftr_dlvm.Count())
                        {
                            // Months in the "after" list are sent as "DLS" and months in the
                            // "before" list as "ADS". Both calls add to listRequest through ref.
                            Commons.RequestSymbol("DLS", rt.refcd, chg_aftr_dlvm, ref listRequest);
                        }
                        if (0 < chg_brfr_dlvm.Count())
                        {
                            Commons.RequestSymbol("ADS", rt.refcd, chg_brfr_dlvm, ref listRequest);
                        }
                    }
                }

                // The resize handler is queued with null sender and event args, so it must not
                // depend on either.
                this.BeginInvoke(new ResizeDelegate(QuoteOtherForm_Resize), new object[] { null, null });
                if (rt.qflag == "M")
                {
                    // A new-day "M" record stops here: no row lookup, no cache write, no drawing.
                    // A new-day record with any other flag falls through and is processed like a
                    // normal tick.
                    return;
                }
            }
            // This comparison is on strings, which matches numeric order only while both values
            // have the same number of digits. An older trading day leaves all three trackers
            // unchanged but is still drawn below.
            if (currTradeDate.CompareTo(rt.tdate) <= 0)
            {
                currTradeDate = rt.tdate;
                // The data date/time pair only moves forward. The time is compared only when the
                // dates are equal, and an equal date with an equal time changes nothing.
                if (currDataDate.CompareTo(rt.ddate) < 0 || (currDataDate == rt.ddate && currDataTime.CompareTo(rt.dtime) < 0))
                {
                    currDataDate = rt.ddate;
                    currDataTime = rt.dtime;
                }
            }

            // Row is 1-based, leaving 0 free for the header. It stays -1 when no cached month
            // matches rt.dlvm (a month outside the user's months), and such a tick is not
            // processed, as in QuoteForm.
            int row = -1;
            int col = -1;
            DataStorage.QUOTE_DATA subData = default(DataStorage.QUOTE_DATA);
            // Linear search. If two cached entries had the same dlvm, the first one wins.
            for (int i = 0; i < listQuoteData.Count(); i++)
            {
                DataStorage.QUOTE_DATA data = listQuoteData[i];
                if (data.dlvm == rt.dlvm)
                {
                    subData = listQuoteData[i];
                    row = i + 1;
                    break;
                }
            }
            // Returning here keeps the date tracking updated above, but the tick changes no cell
            // and no cached value.
            if (row == -1) return;
            // Decimal-place setting passed to the price, ask/bid and volume formatters in the
            // drawing loop.
            char decp = mstRefcd.dispdecp;

            // Placeholder only; the value is replaced by each TryDequeue in the drawing loop.
            TDraw.UPDATE_DATA uData = new TDraw.UPDATE_DATA();

            // Every branch compares rt against subData, which still holds the values from before
            // this tick. The cache write-back comes after these comparisons so the differences can
            // be detected. Nothing is drawn in these branches; drawing happens only in the queue
            // loop at the end.
            if (dispType == DATA_DSP_TYPE.ONE_PRICE)
            {
                // Only the month chosen in the combo box is shown in this layout. Returning here
                // also skips the cache write-back, so the other months' cached values are left as
                // they were while this layout is active.
                if (cmbSelDlvm != rt.dlvm)
                {
                    return;
                }
                if (rt.qflag == "C")
                {
                    // 売買停止
                    if (subData.cbds != rt.cbds)
                    {
                        // In this layout the halt state goes to setCBFlag on the UI thread rather
                        // than into a cell update.
                        this.BeginInvoke(new setCBFlagDelegate(setCBFlag), new object[] { rt.cbds });
                    }
                }
                else
                {
                    // A change of the open code forces an update even when the new value is not
                    // valid. A change of value counts only when EnableValue accepts it for this
                    // reference code.
                    if (rt.opencd != subData.opencd || (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, rt.open) && subData.open != rt.open))
                    {
                        // The last two arguments are a position pair for this layout. The first
                        // runs from 0 to 4 within a group, and the second picks the group: 1 (four
                        // prices and change), 3 (ask/bid), 5 (deal high/low), 7 (volume) or 9
                        // (open interest).
                        SetUpdateData(OTHER_ITEMS.OPEN, rt.open, subData.open, -1, rt.opencd, 0, 1);
                    }
                    if (rt.highcd != subData.highcd || (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, rt.high) && subData.high != rt.high))
                    {
                        SetUpdateData(OTHER_ITEMS.HIGH, rt.high, subData.high, -1, rt.highcd, 1, 1);
                    }
                    if (rt.lowcd != subData.lowcd || (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, rt.low) && subData.low != rt.low))
                    {
                        SetUpdateData(OTHER_ITEMS.LOW, rt.low, subData.low, -1, rt.lowcd, 2, 1);
                    }

                    // ValueLatest picks the displayed latest price from sett and close. prevSett
                    // is picked the same way from the previous-day fields and is the base for the
                    // change cell.
                    long showSett = Commons.ValueLatest(mstRefcd.refcd, rt.sett, rt.close);
                    long prevSett = Commons.ValueLatest(mstRefcd.refcd, subData.psett, subData.pclose);

                    // A close code of 'C' always redraws. Otherwise the chosen price must be valid
                    // and must differ from the cached close, or the close code must have changed.
                    if (rt.closecd == 'C' || (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, showSett)
                        && (subData.close != showSett || rt.closecd != subData.closecd)))
                    {
                        SetUpdateData(OTHER_ITEMS.LATEST, showSett, subData.close, -1, rt.closecd, 3, 1);
                        // The change cell receives the same current value together with the cached
                        // close and the previous-day base, so LATEST and CHG always update
                        // together.
                        SetUpdateData(OTHER_ITEMS.CHG, showSett, subData.close, prevSett, ' ', 4, 1);
                    }
                    if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.ASKBID, rt.ask) && subData.ask != rt.ask)
                    {
                        SetUpdateData(OTHER_ITEMS.ASK, rt.ask, subData.ask, -1, ' ', 0, 3);
                    }
                    if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.ASKBID, rt.bid) && subData.bid != rt.bid)
                    {
                        SetUpdateData(OTHER_ITEMS.BID, rt.bid, subData.bid, -1, ' ', 1, 3);
                    }
                    // A deal high is recorded only when the tick's high goes above the stored
                    // maximum. The date cell receives rt.tdate as a number, which DateFormatYMD
                    // turns back into text in the loop.
                    if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, rt.high) && subData.maxprice < rt.high)
                    {
                        SetUpdateData(OTHER_ITEMS.DEAL_HIGH, rt.high, subData.high, -1, rt.highcd, 0, 5);
                        SetUpdateData(OTHER_ITEMS.DEAL_HIGH_DATE, long.Parse(rt.tdate), -1, -1, ' ', 1, 5);
                    }
                    if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, rt.low) && subData.minprice > rt.low)
                    {
                        SetUpdateData(OTHER_ITEMS.DEAL_LOW, rt.low, subData.low, -1, rt.lowcd, 2, 5);
                        SetUpdateData(OTHER_ITEMS.DEAL_LOW_DATE, long.Parse(rt.tdate), -1, -1, ' ', 3, 5);
                    }
                    if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, rt.volume) && subData.volume != rt.volume)
                    {
                        // Volume gets no previous value (-1). The change cell gets the cached
                        // volume and the previous-day volume as its two bases.
                        SetUpdateData(OTHER_ITEMS.VOL, rt.volume, -1, -1, ' ', 0, 7);
                        SetUpdateData(OTHER_ITEMS.VOL_CHG, rt.volume, subData.volume, subData.pvol, ' ', 1, 7);
                    }
                    // This uses the same running-maximum rule as the deal high. The open-interest
                    // pair below follows the identical pattern with openint, poi and maxoi.
                    if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, rt.volume) && subData.maxvol < rt.volume)
                    {
                        SetUpdateData(OTHER_ITEMS.VOL_MAX, rt.volume, -1, -1, ' ', 2, 7);
                        SetUpdateData(OTHER_ITEMS.VOL_MAX_DATE, long.Parse(rt.tdate), -1, -1, ' ', 3, 7);
                    }
                    if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, rt.openint) && subData.openint != rt.openint)
                    {
                        SetUpdateData(OTHER_ITEMS.OI, rt.openint, -1, -1, ' ', 0, 9);
                        SetUpdateData(OTHER_ITEMS.OI_CHG, rt.openint, subData.openint, subData.poi, ' ', 1, 9);
                    }
                    if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, rt.openint) && subData.maxoi < rt.openint)
                    {
                        SetUpdateData(OTHER_ITEMS.OI_MAX, rt.openint, -1, -1, ' ', 2, 9);
                        SetUpdateData(OTHER_ITEMS.OI_MAX_DATE, long.Parse(rt.tdate), -1, -1, ' ', 3, 9);
                    }
                }
            }
            else if (dispType == DATA_DSP_TYPE.FOUR_PRICE)
            {
                // This layout shows every month row, so positions are passed as -1. The drawing
                // loop then finds the column through GetDrawColumn and uses the month's row.
                if (rt.qflag == "C")
                {
                    // 売買停止
                    if (rt.cbds != subData.cbds)
                    {
                        // The delivery-month item carries no value. Its text is built in the loop
                        // from subData.cbds after the cache write-back has stored the new halt
                        // state.
                        SetUpdateData(OTHER_ITEMS.DLVM, -1, -1, -1, ' ', -1, -1);
                    }
                }
                else
                {
                    // Unlike the one-price layout, a code of 'C' forces the redraw, and a change
                    // of code counts only when the value is valid.
                    if (rt.opencd == 'C' || (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, rt.open) && (subData.open != rt.open || rt.opencd != subData.opencd)))
                    {
                        SetUpdateData(OTHER_ITEMS.OPEN, rt.open, subData.open, -1, rt.opencd, -1, -1);
                    }
                    if (rt.highcd == 'C' || (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, rt.high) && (subData.high != rt.high || rt.highcd != subData.highcd)))
                    {
                        SetUpdateData(OTHER_ITEMS.HIGH, rt.high, subData.high, -1, rt.highcd, -1, -1);
                    }
                    if (rt.lowcd == 'C' || (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, rt.low) && (subData.low != rt.low || rt.lowcd != subData.lowcd)))
                    {
                        SetUpdateData(OTHER_ITEMS.LOW, rt.low, subData.low, -1, rt.lowcd, -1, -1);
                    }

                    long showSett = Commons.ValueLatest(mstRefcd.refcd, rt.sett, rt.close);
                    long prevSett = Commons.ValueLatest(mstRefcd.refcd, subData.psett, subData.pclose);
                    
                    if (rt.closecd == 'C' || (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, showSett)
                        && (subData.close != showSett || rt.closecd != subData.closecd)))
                    {
                        SetUpdateData(OTHER_ITEMS.LATEST, showSett, subData.close, -1, rt.closecd, -1, -1);
                        SetUpdateData(OTHER_ITEMS.CHG, showSett, subData.close, prevSett, ' ', -1, -1);
                    }
                    if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, rt.high) && subData.maxprice < rt.high)
                    {
                        SetUpdateData(OTHER_ITEMS.DEAL_HIGH, rt.high, subData.high, -1, rt.highcd, -1, -1);
                        SetUpdateData(OTHER_ITEMS.DEAL_HIGH_DATE, long.Parse(rt.tdate), -1, -1, ' ', -1, -1);
                    }
                    if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, rt.low) && subData.minprice > rt.low)
                    {
                        SetUpdateData(OTHER_ITEMS.DEAL_LOW, rt.low, subData.low, -1, rt.lowcd, -1, -1);
                        SetUpdateData(OTHER_ITEMS.DEAL_LOW_DATE, long.Parse(rt.tdate), -1, -1, ' ', -1, -1);
                    }
                }
            }
            else if (dispType == DATA_DSP_TYPE.SAYA_BLOCK)
            {
                // A copy of the cache without the aggregate (DLVM_SUM) row. Only its count is
                // used, to size the block.
                List<DataStorage.QUOTE_DATA> tmpQuoteData = new List<DataStorage.QUOTE_DATA>(listQuoteData).FindAll(x => x.dlvm != Commons.DLVM_SUM);
                // The number of month columns, capped at SAYABLOCK_MAX_DLVM. For example, 7 months
                // with a cap of 6 gives 6.
                int anSayaItems = (SAYABLOCK_MAX_DLVM < tmpQuoteData.Count() ? SAYABLOCK_MAX_DLVM : tmpQuoteData.Count());
                if (rt.qflag == "C")
                {
                    // 売買停止
                    if (subData.cbds != rt.cbds)
                    {
                        // Months are placed in reverse order. With anSayaItems = 4, row 1 gives
                        // position 4 and row 4 gives position 1. A month past the cap gives 0 or
                        // less.
                        SetUpdateData(OTHER_ITEMS.DLVM, -1, -1, -1, ' ', anSayaItems - (row - 1), -1);
                    }
                }
                else
                {
                    // cmbIndex picks the one price field this block shows. Any other value queues
                    // nothing.
                    switch (cmbIndex)
                    {
                        case (int)ROW_SAYA_BLOCK.LATEST:
                            {
                                long showSett = Commons.ValueLatest(mstRefcd.refcd, rt.sett, rt.close);
                                // The comparison uses ValueLatest on both sides so that like
                                // values are compared, but SetUpdateData still receives the raw
                                // cached close as the previous value.
                                long showSubSett = Commons.ValueLatest(mstRefcd.refcd, subData.sett, subData.close);
                                if (rt.closecd == 'C' || (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, showSett)
                                    && (showSubSett != showSett || rt.closecd != subData.closecd)))
                                {
                                    SetUpdateData(OTHER_ITEMS.LATEST, showSett, subData.close, -1, rt.closecd, anSayaItems - (row - 1), row);
                                    // SetUpdateDataSaya gets the 0-based cache index together with
                                    // the new and old values of the selected field.
                                    SetUpdateDataSaya((row - 1), showSett, showSubSett);
                                }
                            }
                            break;
                        case (int)ROW_SAYA_BLOCK.OPEN:
                            if (rt.opencd == 'C' || (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, rt.open) && (subData.open != rt.open || rt.opencd != subData.opencd)))
                            {
                                SetUpdateData(OTHER_ITEMS.OPEN, rt.open, subData.open, -1, rt.opencd, anSayaItems - (row - 1), row);
                                SetUpdateDataSaya((row - 1), rt.open, subData.open);
                            }
                            break;
                        case (int)ROW_SAYA_BLOCK.HIGH:
                            if (rt.highcd == 'C' || (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, rt.high) && (subData.high != rt.high || rt.highcd != subData.highcd)))
                            {
                                SetUpdateData(OTHER_ITEMS.HIGH, rt.high, subData.high, -1, rt.highcd, anSayaItems - (row - 1), row);
                                SetUpdateDataSaya((row - 1), rt.high, subData.high);
                            }
                            break;
                        case (int)ROW_SAYA_BLOCK.LOW:
                            if (rt.lowcd == 'C' || (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, rt.low) && (subData.low != rt.low || rt.lowcd != subData.lowcd)))
                            {
                                SetUpdateData(OTHER_ITEMS.LOW, rt.low, subData.low, -1, rt.lowcd, anSayaItems - (row - 1), row);
                                SetUpdateDataSaya((row - 1), rt.low, subData.low);
                            }
                            break;
                    }
                }
            }
            else if (dispType == DATA_DSP_TYPE.VOLUME)
            {
                if (rt.qflag == "C")
                {
                    // 売買停止
                    if (rt.cbds != subData.cbds)
                    {
                        SetUpdateData(OTHER_ITEMS.DLVM, -1, -1, -1, ' ', -1, -1);
                    }
                }
                else
                {
                    // Both the aggregate row and the month rows update their own cell and the
                    // combined totals.
                    if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, rt.volume) && rt.volume != subData.volume)
                    {
                        // The aggregate row supplies its own total volume. The loop below only
                        // gathers the previous-day base and the per-month current total.
                        if (rt.dlvm == Commons.DLVM_SUM)
                        {
                            SetUpdateData(OTHER_ITEMS.VOL_SUM, rt.volume, -1, -1, ' ', -1, -1);
                            
                            long subSum = 0, curSum = 0;
                            // Only months whose current and previous volumes are both valid count
                            // toward either sum. For example, volumes 100 and 200 with previous
                            // volumes 80 and 150 give curSum 300 and subSum 230. A total of 320
                            // then yields 90 and 70.
                            foreach (DataStorage.QUOTE_DATA q in listQuoteData.FindAll(x => x.dlvm != Commons.DLVM_SUM))
                            {
                                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, q.volume) &&
                                    Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, q.pvol))
                                {
                                    curSum += q.volume;
                                    subSum += q.pvol;
                                }
                            }
                            SetUpdateData(OTHER_ITEMS.VOL_CHG_SUM, rt.volume - subSum, curSum - subSum, -1, ' ', -1, -1);
                        }
                        else
                        {
                            SetUpdateData(OTHER_ITEMS.VOL, rt.volume, -1, -1, ' ', -1, -1);
                            SetUpdateData(OTHER_ITEMS.VOL_CHG, rt.volume, subData.volume, subData.pvol, ' ', -1, -1);

                            // The cache for this month still holds the old volume, so the tick's
                            // volume replaces it in the sum.
                            long subSum = 0, curSum = 0, totalCurSum = 0;
                            foreach (DataStorage.QUOTE_DATA q in listQuoteData.FindAll(x => x.dlvm != Commons.DLVM_SUM))
                            {
                                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, q.volume))
                                {
                                    if (q.dlvm == rt.dlvm)
                                    {
                                        // The substitution sits inside the validity check on the
                                        // cached volume. If the cached volume is not valid, this
                                        // month adds nothing, even when rt.volume is valid.
                                        curSum += rt.volume;
                                    }
                                    else
                                    {
                                        curSum += q.volume;
                                    }
                                }
                                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, q.pvol))
                                {
                                    totalCurSum += q.pvol;
                                }
                            }
                            // subSum stays 0 in this branch, so the total is curSum with a base of
                            // 0.
                            SetUpdateData(OTHER_ITEMS.VOL_SUM, curSum, subSum, -1, ' ', -1, -1);
                            // For example, month A at 100 (previous 80) and a tick for month B at
                            // 250 (previous 150) give a total of 350 and a change of 350 − 230 =
                            // 120.
                            SetUpdateData(OTHER_ITEMS.VOL_CHG_SUM, curSum - totalCurSum, subSum - totalCurSum, -1, ' ', -1, -1);
                        }
                    }
                    // The record maximum is kept per month only; the aggregate row never sets it.
                    if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, rt.volume) && subData.maxvol < rt.volume && rt.dlvm != Commons.DLVM_SUM)
                    {
                        SetUpdateData(OTHER_ITEMS.VOL_MAX, rt.volume, -1, -1, ' ', -1, -1);
                        SetUpdateData(OTHER_ITEMS.VOL_MAX_DATE, long.Parse(rt.tdate), -1, -1, ' ', -1, -1);
                    }
                }
            }
            else if (dispType == DATA_DSP_TYPE.OPENINT)
            {
                if (rt.qflag == "C")
                {
                    // 売買停止
                    if (rt.cbds != subData.cbds)
                    {
                        SetUpdateData(OTHER_ITEMS.DLVM, -1, -1, -1, ' ', -1, -1);
                    }
                }
                else
                {
                    if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, rt.openint) && rt.openint != subData.openint)
                    {
                        // The aggregate row supplies its own total open interest, and the change
                        // is measured against the sum of the valid previous-day values.
                        if (rt.dlvm == Commons.DLVM_SUM)
                        {
                            SetUpdateData(OTHER_ITEMS.OI_SUM, rt.openint, -1, -1, ' ', -1, -1);

                            long subSum = 0;
                            foreach (DataStorage.QUOTE_DATA q in listQuoteData.FindAll(x => x.dlvm != Commons.DLVM_SUM))
                            {
                                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, q.poi))
                                {
                                    subSum += q.poi;
                                }
                            }
                            // For example, previous values of 500 and 300 and a total of 900 give
                            // a change of 100.
                            SetUpdateData(OTHER_ITEMS.OI_CHG_SUM, rt.openint - subSum, -1, -1, ' ', -1, -1);
                        }
                        else
                        {
                            SetUpdateData(OTHER_ITEMS.OI, rt.openint, -1, -1, ' ', -1, -1);
                            SetUpdateData(OTHER_ITEMS.OI_CHG, rt.openint, subData.openint, subData.poi, ' ', -1, -1);

                            // As in the volume case, the tick's open interest replaces the stale
                            // cached value for its own month. It too is counted only if the cached
                            // value is valid.
                            long curOpenint = 0, subSum = 0;
                            foreach (DataStorage.QUOTE_DATA q in listQuoteData.FindAll(x => x.dlvm != Commons.DLVM_SUM))
                            {
                                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, q.openint))
                                {
                                    if (q.dlvm == rt.dlvm)
                                    {
                                        curOpenint += rt.openint;
                                    }
                                    else
                                    {
                                        curOpenint += q.openint;
                                    }
                                }
                                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, q.poi))
                                {
                                    subSum += q.poi;
                                }
                            }
                            SetUpdateData(OTHER_ITEMS.OI_SUM, curOpenint, -1, -1, ' ', -1, -1);
                            // For example, months at 400 and a tick of 520, with previous values
                            // 380 and 500, give a total of 920 and a change of 40.
                            SetUpdateData(OTHER_ITEMS.OI_CHG_SUM, curOpenint - subSum, -1, -1, ' ', -1, -1);
                        }
                    }
                    // As with volume, the record open interest is tracked only for month rows.
                    if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, rt.openint) && subData.maxoi < rt.openint && rt.dlvm != Commons.DLVM_SUM)
                    {
                        SetUpdateData(OTHER_ITEMS.OI_MAX, rt.openint, -1, -1, ' ', -1, -1);
                        SetUpdateData(OTHER_ITEMS.OI_MAX_DATE, long.Parse(rt.tdate), -1, -1, ' ', -1, -1);
                    }
                }
            }

            // 気配の場合は $cbds をセットしておしまい
            if (rt.qflag == "C")
            {
                // A halt record changes only the halt state. Its prices are not stored.
                subData.cbds = rt.cbds;
            }
            else
            {
                // The dates and flag are copied unconditionally. Each value below is copied only
                // when valid, so an invalid field keeps the last valid cached value.
                subData.tdate = rt.tdate;
                subData.ddate = rt.ddate;
                subData.dtime = rt.dtime;
                subData.qflag = rt.qflag;
                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.ASKBID, rt.ask))
                {
                    subData.ask = rt.ask;
                }
                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.ASKBID, rt.bid))
                {
                    subData.bid = rt.bid;
                }
                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, rt.open))
                {
                    subData.opencd = rt.opencd;
                    subData.open = rt.open;
                }
                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, rt.high))
                {
                    subData.highcd = rt.highcd;
                    subData.high = rt.high;
                    // The running maximum and minimum are kept here, and the next tick compares
                    // against them for the deal high/low cells.
                    subData.maxprice = subData.maxprice < rt.high ? rt.high : subData.maxprice;
                }
                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, rt.low))
                {
                    subData.lowcd = rt.lowcd;
                    subData.low = rt.low;
                    subData.minprice = subData.minprice > rt.low ? rt.low : subData.minprice;
                }
                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, rt.close))
                {
                    subData.closecd = rt.closecd;
                    subData.close = rt.close;
                }
                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, rt.sett))
                {
                    subData.sett = rt.sett;
                }
                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, rt.volume))
                {
                    subData.volume = rt.volume;
                    if (subData.maxvol < rt.volume)
                    {
                        subData.maxvol = rt.volume;
                        // The date is stored only when a new maximum is reached, so it always
                        // matches the stored maximum.
                        subData.maxvold = rt.tdate;
                    }
                }
                if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.VOLINT, rt.openint))
                {
                    subData.openint = rt.openint;
                    if (subData.maxoi < rt.openint)
                    {
                        subData.maxoi = rt.openint;
                        subData.maxoid = rt.tdate;
                    }
                }
            }

            // row is at least 1 here, since −1 returned earlier. The check guards the index
            // against the cache having changed size.
            if (0 <= (row - 1) && (row - 1) < listQuoteData.Count())
            {
                // This write-back must come before the drawing loop, because DLVM text and change
                // formatting read the updated subData. Later ticks also compare against these
                // values.
                listQuoteData[row - 1] = subData;
            }

            // The empty list is the fallback if dispType matches no case.
            List<TDraw.TypeAlloc> tmpTypeAlloc = new List<TDraw.TypeAlloc>();
            switch (dispType)
            {
                case DATA_DSP_TYPE.ONE_PRICE:
                    // The list itself is assigned, not a copy. The width updates below change the
                    // TypeAlloc objects it holds.
                    tmpTypeAlloc = TYPE_DLVM;
                    // Only columns 1 and 3 are resized to the reference code's maximum display
                    // width in this layout.
                    tmpTypeAlloc[1].width = SetItemWidth(tmpTypeAlloc, 1, mstRefcd.dispmax, false);
                    tmpTypeAlloc[3].width = SetItemWidth(tmpTypeAlloc, 3, mstRefcd.dispmax, false);
                    break;
                case DATA_DSP_TYPE.FOUR_PRICE:
                    tmpTypeAlloc = TYPE_FOUR_PRICE;
                    // The four-price layout resizes columns 1 to 6 and 8, with the flag passed as
                    // true.
                    tmpTypeAlloc[1].width = SetItemWidth(tmpTypeAlloc, 1, mstRefcd.dispmax, true);
                    tmpTypeAlloc[2].width = SetItemWidth(tmpTypeAlloc, 2, mstRefcd.dispmax, true);
                    tmpTypeAlloc[3].width = SetItemWidth(tmpTypeAlloc, 3, mstRefcd.dispmax, true);
                    tmpTypeAlloc[4].width = SetItemWidth(tmpTypeAlloc, 4, mstRefcd.dispmax, true);
                    tmpTypeAlloc[5].width = SetItemWidth(tmpTypeAlloc, 5, mstRefcd.dispmax, true);
                    tmpTypeAlloc[6].width = SetItemWidth(tmpTypeAlloc, 6, mstRefcd.dispmax, true);
                    tmpTypeAlloc[8].width = SetItemWidth(tmpTypeAlloc, 8, mstRefcd.dispmax, true);
                    break;
                case DATA_DSP_TYPE.SAYA_BLOCK:
                    tmpTypeAlloc = TYPE_SAYA_BLOCK;
                    // Block columns 1 to 6 are resized.
                    for (int i = 1; i < 7; i++)
                    {
                        tmpTypeAlloc[i].width = SetItemWidth(tmpTypeAlloc, i, mstRefcd.dispmax, true);
                    }
                    break;
                case DATA_DSP_TYPE.VOLUME:
                    // Volume and open-interest layouts keep their fixed widths.
                    tmpTypeAlloc = TYPE_VOLUME;
                    break;
                case DATA_DSP_TYPE.OPENINT:
                    tmpTypeAlloc = TYPE_OPENINT;
                    break;
            }

            // Every entry produced above is drawn in queue order until the queue is empty.
            while (0 < queUpdateData.Count)
            {
                queUpdateData.TryDequeue(out uData);

                col = -1;
                // The one-price and block layouts leave col at −1 and place the cell through the
                // entry's own row/col. The other layouts look up the column from the item number.
                if (dispType != DATA_DSP_TYPE.ONE_PRICE && dispType != DATA_DSP_TYPE.SAYA_BLOCK)
                {
                    col = GetDrawColumn(tmpTypeAlloc, uData.items);
                    // Items 9, 11, 17 and 19 are drawn in the column found for items 8, 10, 16 and
                    // 18 respectively.
                    if (uData.items == 9)
                    {
                        col = GetDrawColumn(tmpTypeAlloc, 8);
                    }
                    if (uData.items == 11)
                    {
                        col = GetDrawColumn(tmpTypeAlloc, 10);
                    }
                    if (uData.items == 17)
                    {
                        col = GetDrawColumn(tmpTypeAlloc, 16);
                    }
                    if (uData.items == 19)
                    {
                        col = GetDrawColumn(tmpTypeAlloc, 18);
                    }
                    // An item with no column in the current layout is skipped, without drawing.
                    if (col < 0)
                    {
                        continue;
                    }
                }

                int disprow = row;
                if (uData.items == 9 || uData.items == 11 || uData.items == 17 || uData.items == 19)
                {
                    // These four items go on the row after the last month. With 3 months in
                    // lstDlvm, for example, that is row 4.
                    disprow = lstDlvm.Count + 1;
                }

                // Items not listed in the switch keep this empty text.
                string newSt = "";
                switch (uData.items)
                {
                    case (int)OTHER_ITEMS.DLVM:
                        // Delivery month formatted as year/month, followed by the halt state just
                        // stored in subData.
                        newSt = Commons.DlvmFormatYYMM("{0}/{1}", subData.dlvm) + " " + subData.cbds;
                        break;
                    case (int)OTHER_ITEMS.ASK:
                        // Ask and bid are formatted against the cached settlement price.
                        newSt = Commons.EditValueAskBid(mstRefcd.refcd, decp, subData.sett, uData.value);
                        break;
                    case (int)OTHER_ITEMS.BID:
                        newSt = Commons.EditValueAskBid(mstRefcd.refcd, decp, subData.sett, uData.value);
                        break;
                    case (int)OTHER_ITEMS.OPEN:
                        newSt = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, decp, uData.value, uData.prcd);
                        break;
                    case (int)OTHER_ITEMS.HIGH:
                        newSt = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, decp, uData.value, uData.prcd);
                        break;
                    case (int)OTHER_ITEMS.LOW:
                        newSt = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, decp, uData.value, uData.prcd);
                        break;
                    case (int)OTHER_ITEMS.LATEST:
                        newSt = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, decp, uData.value, uData.prcd);
                        break;
                    case (int)OTHER_ITEMS.CHG:
                        // The same value is passed as both current arguments, with the
                        // previous-day settlement and close as bases.
                        newSt = Commons.EditValueChg(Commons.PTYPE.PRICE, mstRefcd.refcd, decp, uData.value, uData.value, subData.psett, subData.pclose); // 前日比
                        break;
                    case (int)OTHER_ITEMS.VOL:
                        newSt = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.VOLINT, decp, uData.value); // 出来高
                        break;
                    case (int)OTHER_ITEMS.VOL_SUM:
                        newSt = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.VOLINT, decp, uData.value);
                        break;
                    case (int)OTHER_ITEMS.VOL_MAX:
                        newSt = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.VOLINT, decp, uData.value); // 最高出来高
                        break;
                    case (int)OTHER_ITEMS.VOL_CHG:
                        newSt = Commons.EditValueChg(Commons.PTYPE.VOLINT, mstRefcd.refcd, decp, uData.value, uData.value, subData.pvol, subData.pvol); // 前日比
                        break;
                    case (int)OTHER_ITEMS.VOL_CHG_SUM:
                        // Totals of change are formatted as a change type with decimal place '0',
                        // not the reference code's setting.
                        newSt = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.CHG, '0', uData.value);
                        break;
                    case (int)OTHER_ITEMS.VOL_MAX_DATE:
                        // The number stored from rt.tdate is turned back into text and split into
                        // three parts, with "-" as the last argument.
                        newSt = Commons.DateFormatYMD("{0}/{1}/{2}", uData.value.ToString(), true, "-");
                        break;
                    case (int)OTHER_ITEMS.OI_MAX_DATE:
                        newSt = Commons.DateFormatYMD("{0}/{1}/{2}", uData.value.ToString(), true, "-");
                        break;
                    case (int)OTHER_ITEMS.OI:
                        newSt = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.VOLINT, decp, uData.value); // 建玉
                        break;
                    case (int)OTHER_ITEMS.OI_SUM:
                        newSt = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.VOLINT, decp, uData.value);
                        break;
                    case (int)OTHER_ITEMS.OI_MAX:
                        newSt = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.VOLINT, decp, uData.value);
                        break;
                    case (int)OTHER_ITEMS.OI_CHG:
                        newSt = Commons.EditValueChg(Commons.PTYPE.VOLINT, mstRefcd.refcd, decp, uData.value, uData.value, subData.poi, subData.poi);
                        break;
                    case (int)OTHER_ITEMS.OI_CHG_SUM:
                        newSt = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.CHG, '0', uData.value);
                        break;
                    case (int)OTHER_ITEMS.DEAL_HIGH:
                        newSt = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, decp, uData.value); // 最高価格
                        break;
                    case (int)OTHER_ITEMS.DEAL_HIGH_DATE:
                        newSt = Commons.DateFormatYMD("{0}/{1}/{2}", uData.value.ToString(), true, "-");
                        break;
                    case (int)OTHER_ITEMS.DEAL_LOW:
                        newSt = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, decp, uData.value); // 最安価格
                        break;
                    case (int)OTHER_ITEMS.DEAL_LOW_DATE:
                        newSt = Commons.DateFormatYMD("{0}/{1}/{2}", uData.value.ToString(), true, "-");
                        break;
                    case (int)OTHER_ITEMS.SAYA:
                        // The spread cell uses change formatting with the reference code's decimal
                        // place.
                        newSt = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.CHG, decp, uData.value);
                        break;
                }
                // DrawInfo receives both positions: the looked-up disprow/col and the entry's own
                // row/col, plus its month range and sign fields.
                TDraw.DrawInfo dinfo = new TDraw.DrawInfo(
                    rt.refcd, rt.dlvm, rt.tdate, dispType, tmpTypeAlloc, baseX, 2f,
                    uData.items, disprow, col, uData.value, newSt, uData.row, uData.col,
                    uData.frdlvm, uData.todlvm, uData.pm, uData.chg);
                dinfo.SetRefname("");
                if (dispType == DATA_DSP_TYPE.SAYA_BLOCK)
                {
                    // The block view passes its selected price field through fprice.
                    dinfo.fprice = cmbIndex; // 切り替え
                }
                // The entry stores colours as ARGB integers. The reverse pair comes first and the
                // normal pair second, in the order SetGraphicsResource takes them.
                Color[] colors = new Color[]
                {
                    Color.FromArgb(uData.revFore), Color.FromArgb(uData.revBack),
                    Color.FromArgb(uData.nrmFore), Color.FromArgb(uData.nrmBack)
                };
                dinfo.SetGraphicsResource(commonFont, colors[0], colors[1], colors[2], colors[3]);
                // ReverseDraw is called once per entry, directly on the current thread.
                ReverseDraw(dinfo);
            }

            // setTargetDate runs on the UI thread. From another thread it is queued only while the
            // form is not disposed, and otherwise called directly.
            if (this.InvokeRequired)
            {
                if (!this.IsDisposed)
                {
                    this.BeginInvoke(new setTargetDateDelegate(setTargetDate));
                }
            }
            else
            {
                setTargetDate();
            }
        }
    }
}
