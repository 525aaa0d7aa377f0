/*
 * Applies one incoming quote record to a quote board form. It compares the record with the stored
 * row for its delivery month and queues one update entry per changed field. It then stores the new
 * values and drains the queue, drawing each entry whose item has a column in the layout. A
 * strictly newer trading date first reloads the list, rebuilds the delivery-month menu and
 * requests added or removed months. State shared across calls is listQuoteData, lstDlvm, the
 * current trade/data date and time, and queUpdateData; the stored row is written back before
 * drawing, so the next call compares against it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace zenlezo {
    public partial class QuoteForm : EpForm, QuoteFormIf {
        /// <summary>
        /// Processes one quote record rt and returns nothing. It returns without drawing in two
        /// cases: a qflag "M" record that opens a newer trading day, and a record whose delivery
        /// month has no row and is not DLVM_SUM.
        /// </summary>
        private void updateQuoteData(DataStorage.QUOTE_DATA rt) {
            // 営業日更新のチェック
            if (int.Parse(this.currTradeDate) < int.Parse(rt.tdate)) {
                // リストの初期化
                this.listQuoteData = Commons.SelectData(mstRefcd.refcd, "");

                // lstDlvm holds only the real delivery months, with the DLVM_SUM row excluded. Its
                // count later places the total-volume row just below them.
                this.lstDlvm.Clear();
                foreach (DataStorage.QUOTE_DATA dt in this.listQuoteData.FindAll(x => x.dlvm != Commons.DLVM_SUM)) {
                    this.lstDlvm.Add(dt.dlvm);
                }
                // Menu and resize work is posted with BeginInvoke rather than run inline, so it
                // executes later on the form's UI thread; the menu is built from the freshly
                // rebuilt lstDlvm.
                this.BeginInvoke((QuoteForm.CreateDlvmMenuDelegate)CreateDlvmMenu);
                // 営業日を更新
                this.currTradeDate = rt.tdate;
                // Data date and time are reset along with the trading date, so the max-tracking
                // below starts again from this record.
                this.currDataDate = rt.ddate;
                this.currDataTime = rt.dtime;

                // 期限変更は先物のみ
                if (mstRefcd.tbltyp != '1') {
                    // IsDlvmChange fills these through ref: addDlvm with months to add and chDlvm
                    // with months to remove. Each non-empty list goes out as its own request,
                    // additions first, and neither is sent when IsDlvmChange returns false.
                    List<string> chDlvm = new List<string>();
                    List<string> addDlvm = new List<string>();
                    if (Commons.IsDlvmChange(rt.refcd, rt.tdate, ref chDlvm, ref addDlvm)) {
                        if (0 < addDlvm.Count()) {
                            // 期限追加
                            Commons.RequestSymbol("DLS", rt.refcd, addDlvm, ref this.listRequest);
                        }
                        if (0 < chDlvm.Count()) {
                            // 期限削除
                            Commons.RequestSymbol("ADS", rt.refcd, chDlvm, ref this.listRequest);
                        }
                    }
                }
                // Resize is requested after the list and menu change, so the layout follows the
                // new number of rows. The handler receives this form as sender and null event
                // args.
                this.BeginInvoke(new ResizeDelegate(this.QuoteForm_Resize), new object[] { this, null });
                // A qflag "M" record ends processing once the new day is set up; a record with any
                // other flag on a new day still goes on to update its row.
                if (rt.qflag == "M") {
                    return;
                }
            }
            // 日別の場合は紙面内の最大値をリストに保持
            if (this.currTradeDate.CompareTo(rt.tdate) <= 0) {
                this.currTradeDate = rt.tdate;
                if (this.currDataDate.CompareTo(rt.ddate) < 0 || (this.currDataDate == rt.ddate && this.currDataTime.CompareTo(rt.dtime) < 0)) {
                    this.currDataDate = rt.ddate;
                    this.currDataTime = rt.dtime;
                }
            }

            // 返信データ処理
            // 取得したデータを銘柄月リストから対象をを取得。
            int ix = -1;
            // ix is a 1-based row number (list index + 1) that also serves as the board row, and
            // -1 means no match. savingQtData is replaced by the matched row, compared against
            // throughout, and written back at index ix - 1.
            DataStorage.QUOTE_DATA savingQtData = new DataStorage.QUOTE_DATA();
            for (int i = 0; i < this.listQuoteData.Count(); i++) {
                if (this.listQuoteData[i].dlvm == rt.dlvm) {
                    savingQtData = this.listQuoteData[i];
                    // 該当のリストindexを取得
                    ix = i + 1;
                    break;
                }
            }
            // A DLVM_SUM record without a row gets one appended, so the total row appears on first
            // arrival. Example: with 3 rows and no match, Add makes Count 4, ix becomes 4 and
            // savingQtData is the element at index 3. Records for any other unknown month are
            // dropped at the ix check below.
            if (ix == -1 && rt.dlvm == Commons.DLVM_SUM) {
                this.listQuoteData.Add(rt);
                ix = this.listQuoteData.Count();
                savingQtData = this.listQuoteData[ix - 1];
            }

            // Conversion rewrites rt's price fields in place before any comparison, so change
            // checks and stored values are in converted terms. Volume is not converted.
            if (chkExchange.Checked) {
                // 為替レート換算値表示
                rt.open = calcExchangeValue(rt.open);
                rt.high = calcExchangeValue(rt.high);
                rt.low = calcExchangeValue(rt.low);
                rt.close = calcExchangeValue(rt.close);
                rt.ask = calcExchangeValue(rt.ask);
                rt.bid = calcExchangeValue(rt.bid);
                rt.sett = calcExchangeValue(rt.sett);
            }

            // 値上がり・値下がり判定
            TDraw.UPDATE_DATA upData = new TDraw.UPDATE_DATA();
            // This check comes after the exchange conversion. An unmatched record leaves the list,
            // the queue and the stored row untouched.
            if (ix == -1) {
                // 該当が見つからない場合は処理しない
                return;
            }

            // クリア指示の場合は表示をクリア
            if (rt.qflag == "C") {
                // Item 0 has no case in the draw switch, so this preformatted text is drawn as it
                // stands. The text is the delivery month from DlvmFormatYYMM plus cbds, or empty
                // for tcmspot. Only cbds is kept from a clear record; all stored prices stay.
                upData = new TDraw.UPDATE_DATA();
                upData.items = 0;
                upData.text = "";
                if (!this.mstRefcd.tcmspot) {
                    upData.text = Commons.DlvmFormatYYMM("{0}/{1}", rt.dlvm) + " " + rt.cbds;
                }
                upData.revFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_VONL_TX").ToArgb();
                upData.revBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_VONL_BG").ToArgb();
                upData.nrmFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "VOL").ToArgb();
                upData.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND").ToArgb();
                this.queUpdateData.Enqueue(upData);
                savingQtData.cbds = rt.cbds;
            } else {
                // 前回値判定
                long lastValue = Commons.ValueLatest(this.mstRefcd.refcd, savingQtData.psett, savingQtData.pclose, true);
                // 最終値判定
                if (rt.closecd == 'C' || (Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.PRICE, rt.close, true) && (savingQtData.close != rt.close || rt.closecd != savingQtData.closecd))) {
                    upData = new TDraw.UPDATE_DATA();
                    upData.items = 1;
                    upData.prcd = rt.closecd;
                    upData.value = rt.close;
                    upData.revFore = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", true, savingQtData.close, rt.close);
                    upData.revBack = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", false, savingQtData.close, rt.close);
                    upData.nrmFore = GetPriceColor(rt.closecd, "LATEST").Color.ToArgb();
                    upData.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND").ToArgb();
                    upData.pm = (savingQtData.close < rt.close) ? 1 : ((savingQtData.close > rt.close) ? -1 : 0);
                    this.queUpdateData.Enqueue(upData);
                    // The change entry is fed from the close only when ValueLatest of the new and
                    // stored settlement yields no valid price. Otherwise the change comes from the
                    // settlement block below.
                    long newValue = Commons.ValueLatest(this.mstRefcd.refcd, rt.sett, savingQtData.sett, true);
                    if (!Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.PRICE, newValue, true)) {
                        // 差引更新
                        upData = new TDraw.UPDATE_DATA();
                        // The change entry carries the close as its value and close minus
                        // lastValue as chg, e.g. lastValue 100 and close 103 give chg 3.
                        upData.items = 2;
                        upData.value = rt.close;
                        upData.revFore = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", true, savingQtData.close, rt.close);
                        upData.revBack = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", false, savingQtData.close, rt.close);
                        upData.nrmFore = Commons.CreateChgColor(colorInfo, "Q", this.mstRefcd.refcd, rt.sett,rt.close, savingQtData.psett, savingQtData.pclose, true, false).ToArgb();
                        upData.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND").ToArgb();
                        upData.pm = (savingQtData.close < rt.close) ? 1 : ((savingQtData.close > rt.close) ? -1 : 0);
                        upData.chg = (lastValue < rt.close) ? 1 : ((lastValue>rt.close)? -1:0);
                        upData.chg = rt.close - lastValue;
                        this.queUpdateData.Enqueue(upData);
                    }
                }
                // 売気配判定
                if (Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.ASKBID, rt.ask, true) && savingQtData.ask != rt.ask) {
                    // 売気配更新
                    upData = new TDraw.UPDATE_DATA();
                    // Ask is redrawn only for a valid value that differs from the stored one,
                    // colored by its direction against the stored ask. An invalid ask neither
                    // draws nor overwrites the stored value.
                    upData.items = 3;
                    upData.value = rt.ask;
                    upData.revFore = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", true, savingQtData.ask, rt.ask);
                    upData.revBack = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", false, savingQtData.ask, rt.ask);
                    upData.nrmFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "ASKBID").ToArgb();
                    upData.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND").ToArgb();
                    upData.pm = (savingQtData.ask < rt.ask) ? 1 : ((savingQtData.ask > rt.ask) ? -1 : 0);
                    this.queUpdateData.Enqueue(upData);
                }
                // 買気配判定
                if (Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.ASKBID, rt.bid, true) && savingQtData.bid != rt.bid) {
                    // 買気配更新
                    upData = new TDraw.UPDATE_DATA();
                    // Bid follows the same rule as the ask, on item 4.
                    upData.items = 4;
                    upData.value = rt.bid;
                    upData.revFore = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", true, savingQtData.bid, rt.bid);
                    upData.revBack = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", false, savingQtData.bid, rt.bid);
                    upData.nrmFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "ASKBID").ToArgb();
                    upData.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND").ToArgb();
                    upData.pm = (savingQtData.bid < rt.bid) ? 1 : ((savingQtData.bid > rt.bid) ? -1 : 0);
                    this.queUpdateData.Enqueue(upData);
                }
                // 始値判定
                if (rt.opencd == 'C' || (Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.PRICE, rt.open, true) && (savingQtData.open != rt.open || rt.opencd != savingQtData.opencd))) {
                    // 始値更新
                    upData = new TDraw.UPDATE_DATA();
                    // Open, high and low use the same redraw rule as the close, but with fixed
                    // reverse colours and no pm, so no direction is passed for them.
                    upData.items = 5;
                    upData.prcd = rt.opencd;
                    upData.value = rt.open;
                    upData.revFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_VONL_TX").ToArgb();
                    upData.revBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_VONL_BG").ToArgb();
                    upData.nrmFore = GetPriceColor(rt.opencd, "OHL").Color.ToArgb();
                    upData.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND").ToArgb();
                    this.queUpdateData.Enqueue(upData);
                }
                // 高値判定
                if (rt.highcd == 'C' || (Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.PRICE, rt.high, true) && (savingQtData.high != rt.high || rt.highcd != savingQtData.highcd))) {
                    // 高値更新
                    upData = new TDraw.UPDATE_DATA();
                    upData.items = 6;
                    upData.prcd = rt.highcd;
                    upData.value = rt.high;
                    upData.revFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_VONL_TX").ToArgb();
                    upData.revBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_VONL_BG").ToArgb();
                    upData.nrmFore = GetPriceColor(rt.highcd, "OHL").Color.ToArgb();
                    upData.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND").ToArgb();
                    this.queUpdateData.Enqueue(upData);
                }
                // 安値判定
                if (rt.lowcd == 'C' || (Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.PRICE, rt.low, true) && (savingQtData.low != rt.low || rt.lowcd != savingQtData.lowcd))) {
                    // 安値更新
                    upData = new TDraw.UPDATE_DATA();
                    upData.items = 7;
                    upData.prcd = rt.lowcd;
                    upData.value = rt.low;
                    upData.revFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_VONL_TX").ToArgb();
                    upData.revBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_VONL_BG").ToArgb();
                    upData.nrmFore = GetPriceColor(rt.lowcd, "OHL").Color.ToArgb();
                    upData.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND").ToArgb();
                    this.queUpdateData.Enqueue(upData);
                }
                // 出来高判定(強制更新)
                if (rt.dlvm == Commons.DLVM_SUM) {
                    // For the total row a valid volume is queued even when unchanged. It is item
                    // 11, which the draw loop puts in the volume column of the total row.
                    if (Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.VOLINT, rt.volume, true)) {
                        // 出来高
                        upData = new TDraw.UPDATE_DATA();
                        upData.items = 11;
                        upData.value = rt.volume;
                        upData.revFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_VONL_TX").ToArgb();
                        upData.revBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_VONL_BG").ToArgb();
                        upData.nrmFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "VOL").ToArgb();
                        upData.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND").ToArgb();
                        this.queUpdateData.Enqueue(upData);
                    } else {
                        // With no valid total volume and tbltyp '2', the total is summed from the
                        // stored volumes of every real month, skipping invalid ones. For example,
                        // months holding 10, 20 and an invalid value give 30.
                        if (this.mstRefcd.tbltyp == '2') {
                            upData = new TDraw.UPDATE_DATA();
                            upData.value = 0;
                            foreach (DataStorage.QUOTE_DATA dd in this.listQuoteData.FindAll(x => x.dlvm != Commons.DLVM_SUM)) {
                                if (Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.VOLINT, dd.volume, true)) {
                                    upData.value += dd.volume;
                                }
                            }
                            upData.items = 11;
                            upData.revFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_VONL_TX").ToArgb();
                            upData.revBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_VONL_BG").ToArgb();
                            upData.nrmFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "VOL").ToArgb();
                            upData.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND").ToArgb();
                            this.queUpdateData.Enqueue(upData);
                        }
                    }
                } else {
                    // 出来高判定
                    if (Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.VOLINT, rt.volume, true) && savingQtData.volume != rt.volume) {
                        // 出来高
                        upData = new TDraw.UPDATE_DATA();
                        // A month row's volume is item 8 and is drawn only when valid and changed.
                        upData.items = 8;
                        upData.value = rt.volume;
                        upData.revFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_VONL_TX").ToArgb();
                        upData.revBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_VONL_BG").ToArgb();
                        upData.nrmFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "VOL").ToArgb();
                        upData.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND").ToArgb();
                        this.queUpdateData.Enqueue(upData);

                        // For Q1/Q2 layouts without a sum record and with tbltyp '2', the total
                        // row is recomputed as well. rt.volume is added once, and the loop skips
                        // the same month because its stored row still holds the old volume until
                        // the write-back. Example: rows A=10 and B=20, with A updated to 15, give
                        // 15 + 20 = 35.
                        if (this.mstRefcd.disptyp=="Q1" || this.mstRefcd.disptyp=="Q2" ) {
                            if( !Commons.IsContainSumRecord(this.mstRefcd.refcd,this.listQuoteData,0)) {
                                if (this.mstRefcd.tbltyp == '2') {
                                    upData = new TDraw.UPDATE_DATA();
                                    upData.value = rt.volume;
                                    foreach (DataStorage.QUOTE_DATA dd in this.listQuoteData.FindAll(x => x.dlvm != Commons.DLVM_SUM)) {
                                        if (Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.VOLINT, dd.volume, true)&& dd.dlvm!=rt.dlvm) {
                                            upData.value += dd.volume;
                                        }
                                    }
                                    upData.items = 11;
                                    upData.revFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_VONL_TX").ToArgb();
                                    upData.revBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_VONL_BG").ToArgb();
                                    upData.nrmFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "VOL").ToArgb();
                                    upData.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND").ToArgb();
                                    this.queUpdateData.Enqueue(upData);
                                }
                            }
                        }
                    }
                }
                // 清算値判定
                {
                    // latestSett comes from the stored settlement and close via ValueLatest. It is
                    // the base for the settlement colours and pm, and is read before the stored
                    // row is overwritten.
                    long latestSett = Commons.ValueLatest(this.mstRefcd.refcd, savingQtData.sett, savingQtData.close, true);
                    // A settlement is drawn only when it is a valid price and differs from the
                    // stored one.
                    if (Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.PRICE, rt.sett, true) && savingQtData.sett != rt.sett) {
                        // 清算値更新
                        upData = new TDraw.UPDATE_DATA();
                        upData.items = 9;
                        upData.value = rt.sett;
                        upData.revFore = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", true, latestSett, rt.sett);
                        upData.revBack = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", false, latestSett, rt.sett);
                        upData.nrmFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "SETT").ToArgb();
                        upData.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND").ToArgb();
                        upData.pm = (latestSett < rt.sett) ? 1 : ((latestSett > rt.sett) ? -1 : 0);
                        this.queUpdateData.Enqueue(upData);
                        // A change entry from the settlement is queued only when lastValue is a
                        // valid price. Its chg is sett minus lastValue, e.g. lastValue 100 and
                        // sett 98 give -2.
                        if (Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.PRICE, lastValue, true)) {
                            // 差引更新
                            upData = new TDraw.UPDATE_DATA();
                            upData.items = 2;
                            upData.value = rt.sett;
                            upData.revFore = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", true, latestSett, rt.sett);
                            upData.revBack = Commons.GetUpDownColor(colorInfo, mstRefcd.refcd, "Q", false, latestSett, rt.sett);
                            upData.nrmFore = Commons.CreateChgColor(colorInfo, "Q", this.mstRefcd.refcd, rt.sett, rt.close, savingQtData.psett, savingQtData.pclose, true, false).ToArgb();
                            upData.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND").ToArgb();
                            upData.pm = (latestSett < rt.sett) ? 1 : ((latestSett > rt.sett) ? -1 : 0);
                            upData.chg = (lastValue < rt.sett) ? 1 : ((lastValue > rt.sett) ? -1 : 0);
                            upData.chg = rt.sett - lastValue;
                            this.queUpdateData.Enqueue(upData);
                        }
                        // When the stored settlement was not a valid price before this one, ask
                        // and bid both get the value -1. The draw switch renders that marker as
                        // "****".
                        if (!Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.PRICE, savingQtData.sett, true)) {
                            // 売気配を****表示
                            upData = new TDraw.UPDATE_DATA();
                            upData.items = 3;
                            upData.value = -1;
                            upData.revFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_VONL_TX").ToArgb();
                            upData.revBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_VONL_BG").ToArgb();
                            upData.nrmFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "ASKBID").ToArgb();
                            upData.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND").ToArgb();
                            this.queUpdateData.Enqueue(upData);
                            // 買気配を****表示
                            upData = new TDraw.UPDATE_DATA();
                            upData.items = 4;
                            upData.value = -1;
                            upData.revFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_VONL_TX").ToArgb();
                            upData.revBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.REV, "REV_VONL_BG").ToArgb();
                            upData.nrmFore = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "ASKBID").ToArgb();
                            upData.nrmBack = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "BACKGROUND").ToArgb();
                            this.queUpdateData.Enqueue(upData);
                        }
                    }
                }
                // 保存用のデータを更新
                savingQtData.tdate = rt.tdate;
                // Dates and times are always copied. Each price with its code, and the volume, is
                // copied only when valid, so an invalid field keeps the last valid value for the
                // next comparison.
                savingQtData.ddate = rt.ddate;
                savingQtData.dtime = rt.dtime;
                if (Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.ASKBID, rt.ask, true))
                {
                    savingQtData.ask = rt.ask;
                }
                if (Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.ASKBID, rt.bid, true))
                {
                    savingQtData.bid = rt.bid;
                }
                if (Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.PRICE, rt.open, true))
                {
                    savingQtData.opencd = rt.opencd;
                    savingQtData.open = rt.open;
                }
                if (Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.PRICE, rt.high, true))
                {
                    savingQtData.highcd = rt.highcd;
                    savingQtData.high = rt.high;
                }
                if (Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.PRICE, rt.low, true))
                {
                    savingQtData.lowcd = rt.lowcd;
                    savingQtData.low = rt.low;
                }
                if (Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.PRICE, rt.close, true))
                {
                    savingQtData.closecd = rt.closecd;
                    savingQtData.close = rt.close;
                }
                if (Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.PRICE, rt.sett, true))
                {
                    savingQtData.sett = rt.sett;
                }
                // The total row stores its volume even when invalid, while a month row keeps its
                // last valid volume.
                if (Commons.EnableValue(this.mstRefcd.refcd, Commons.PTYPE.VOLINT, rt.volume, true) || rt.dlvm == Commons.DLVM_SUM)
                {
                    savingQtData.volume = rt.volume;
                }
            }
            // The row must be stored before the draw loop. For a clear record, cbds is the only
            // field that differs from before.
            this.listQuoteData[ix - 1] = savingQtData;

            TDraw.UPDATE_DATA ud;
            // 依存情報
            char dispdecp = this.mstRefcd.dispdecp;
            if (chkExchange.Checked) {
                dispdecp = Program.masterStorage.GetRefMst(this.mstRefcd.djerefcd).dispdecp;
            }
            List<TDraw.TypeAlloc> qt=this.QuoteTypeList;

            // キューの最後まで
            while (0 < this.queUpdateData.Count) {
                // row is reset to this record's row on each pass, because total-volume entries
                // move it.
                int row = ix;
                this.queUpdateData.TryDequeue(out ud);
                // 更新時計用に列情報を保持
                int col = TDraw.GetDrawColumn(qt, ud.items);
                // Item 11 has no column of its own: it uses the volume column of item 8 and the
                // row after the last delivery month, e.g. 3 months put it in row 4. A negative
                // column means the layout lacks that column, and the dequeued entry is dropped.
                if (ud.items == 11) {
                    col = TDraw.GetDrawColumn(qt, 8);
                }
                if (0 <= col) {
                    // 出来高の場合は合計値を表ずる
                    if (ud.items == 11) {
                        row = this.lstDlvm.Count() + 1;
                    }
                    // disp defaults to the entry's text, which items 0 and any item without a case
                    // below draw unchanged.
                    string disp = ud.text;
                    switch (ud.items) {
                        // Settlement and item 10 are formatted with a blank price code. Close,
                        // open, high and low (items 1, 5, 6 and 7) pass their own code from prcd.
                        case 9:
                            disp = Commons.EditPrice(this.mstRefcd.refcd, Commons.PTYPE.PRICE, dispdecp, ud.value, ' ', "");
                            break;
                        case 10:
                            disp = Commons.EditPrice(this.mstRefcd.refcd, Commons.PTYPE.PRICE, dispdecp, ud.value, ' ', "");
                            break;
                        case 1:
                            disp = Commons.EditPrice(this.mstRefcd.refcd, Commons.PTYPE.PRICE, dispdecp, ud.value, ud.prcd, "");
                            break;
                        case 5:
                            disp = Commons.EditPrice(this.mstRefcd.refcd, Commons.PTYPE.PRICE, dispdecp, ud.value, ud.prcd, "");
                            break;
                        case 6:
                            disp = Commons.EditPrice(this.mstRefcd.refcd, Commons.PTYPE.PRICE, dispdecp, ud.value, ud.prcd, "");
                            break;
                        case 7:
                            disp = Commons.EditPrice(this.mstRefcd.refcd, Commons.PTYPE.PRICE, dispdecp, ud.value, ud.prcd, "");
                            break;
                        // Ask and bid show a formatted price only when positive, "****" for the -1
                        // marker from the settlement block, and blank for anything else, such as
                        // 0.
                        case 3:
                        case 4:
                            disp = "";
                            if (0<ud.value) {
                                disp = Commons.EditPrice(this.mstRefcd.refcd, Commons.PTYPE.ASKBID, dispdecp, ud.value, ' ', "");
                            }else if (-1==ud.value) {
                                disp = "****";
                            }
                            break;
                        // The change cell is formatted from the price in ud.value together with
                        // the stored previous settlement and close, not from ud.chg. ud.chg
                        // reaches DrawInfo separately.
                        case 2:
                            disp = Commons.EditValueChg(Commons.PTYPE.PRICE, this.mstRefcd.refcd, dispdecp, ud.value, ud.value, savingQtData.psett, savingQtData.pclose, "");
                            break;
                        // Month-row and total-row volumes both use the VOLINT format.
                        case 8:
                            disp = Commons.EditPrice(this.mstRefcd.refcd, Commons.PTYPE.VOLINT, dispdecp, ud.value, ' ', "");
                            break;
                        case 11:
                            disp = Commons.EditPrice(this.mstRefcd.refcd, Commons.PTYPE.VOLINT, dispdecp, ud.value, ' ', "");
                            break;
                    }
                    // DrawInfo carries the cell's row and column, raw value, formatted text, pm
                    // and chg. ReverseDraw then paints it with the four colours set below.
                    TDraw.DrawInfo di = new TDraw.DrawInfo(rt.refcd, rt.dlvm, rt.tdate, 0, qt, baseX, 2f, ud.items, row, col, ud.value, disp, -1, -1, -1, -1, ud.pm, ud.chg);
                    di.SetRefname("");
                    // 色は反転色の文字色、反転色の背景色、ノーマル色の文字色、ノーマル色の背景色の順番で設定
                    Color[] ca = new Color[] { Color.FromArgb(ud.revFore), Color.FromArgb(ud.revBack), Color.FromArgb(ud.nrmFore), Color.FromArgb(ud.nrmBack) };
                    di.SetGraphicsResource(this.ctrlFont, ca[0], ca[1], ca[2], ca[3]);
                    this.ReverseDraw(di);
                }
            }
            // setTargetDate runs after drawing unless is4regp is set. Called from a non-UI thread,
            // it is posted with BeginInvoke, and it is skipped once the form is disposed.
            if (!this.is4regp) {
                if (this.InvokeRequired) {
                    if (!this.IsDisposed) {
                        this.BeginInvoke(new setTargetDateDelegate(this.setTargetDate));
                    }
                } else {
                    this.setTargetDate();
                }
            }
        }

    }
}
