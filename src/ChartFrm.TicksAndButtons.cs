/*
 * Takes real-time quote ticks for a chart form, filters them, and applies them to the form's
 * stored bar lists and TeeChart series; the same partial class also handles the price grid edits
 * and toolbar buttons. OnMsgEventChart runs on the thread that raises the tick event. It waits out
 * waitFlg through GetRealDelay, checks the tick with ChkRealData and a price check, and decides
 * whether the tick belongs to the first or second symbol in stockInfoList. It then queues
 * UpdateChartData on the UI thread with BeginInvoke. UpdateChartData compares the rounded time key
 * of the last stored bar with the tick's key and either appends a bar (AddChart) or revises the
 * last one (UpdChart); both then refresh series, the CPInf overlay, both indicators, axes,
 * last-data display and alerts. The button handlers check the connection first, open a modal
 * sub-form, and afterwards run the parent's reconnect procedure when it reports a completed
 * reconnect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Steema.TeeChart;
using Steema.TeeChart.Drawing;
using Steema.TeeChart.Styles;
using Steema.TeeChart.Tools;
using static zenlezo.DataStorage;
using System.Drawing.Drawing2D;
using System.Threading;
using static zenlezo.Master;
using static zenlezo.CommManage;
using System.Windows.Forms;
using static zenlezo.MasterStorage;

namespace zenlezo
{
    public partial class ChartFrm : EpForm
    {
        /// <summary>
        /// Only filters on the calling thread; chart objects are touched later, inside
        /// UpdateChartData on the UI thread. Any exception is logged with the tick's identifiers
        /// and not rethrown to the sender.
        /// </summary>
        public override void OnMsgEventChart(object sender, MainCtrl.MsgEventRealTickArgs e)
        {
            try
            {
                // Ticks can still arrive after the form is closed, and a disposed form cannot
                // BeginInvoke.
                if (IsDisposed) return;
                // A "T" tick whose close and sett both equal Commons.VALUE_7F carries no usable
                // price, so it is dropped before any other check.
                if (e.RealTick.qflag == "T" && e.RealTick.close == Commons.VALUE_7F && e.RealTick.sett == Commons.VALUE_7F)
                {
                    return;
                }
                // ChkRealData also handles "M" ticks itself (day-roll resubscription) and returns
                // false for them; errFlg stops all real-time updates while it is set.
                if (!ChkRealData(e.RealTick) || errFlg) return;
                // Blocks this thread until waitFlg is clear, so no tick is queued while the flag
                // is raised.
                GetRealDelay();
                // mainFlg selects the target: true means stockInfoList[0], viewVolumeData and
                // mstRefcd; false means stockInfoList[1], viewVolumeDataSub and mstRefcdSub.
                bool mainFlg = true;
                if (stockInfoList.Count > 1)
                {
                    // The tick goes to the second symbol when its refcd matches the second entry
                    // and either the sub master's tbltyp is '1' (dlvm is then not compared) or the
                    // delivery months also match. Example: entries (A, m1) and (A, m2) with tbltyp
                    // not '1': a tick (A, m2) sets mainFlg false, and a tick (A, m1) stays main.
                    if (stockInfoList[1].ReqSymbol.refcd == e.RealTick.refcd)
                    {
                        if (mstRefcdSub.tbltyp == '1' || (mstRefcdSub.tbltyp != '1' && stockInfoList[1].ReqSymbol.dlvm == e.RealTick.dlvm))
                        {
                            mainFlg = false;
                        }
                    }
                }
                if (frmInf.DType == "0")
                {
                    // With DType "0" the price tested is the one Commons.ValueLatest derives from
                    // sett and close, checked against the master chosen by mainFlg; if that check
                    // fails, the tick is not drawn.
                    if (mainFlg && (!Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, Commons.ValueLatest(mstRefcd.refcd, e.RealTick.sett, e.RealTick.close, true), true)) ||
                        (!mainFlg && (!Commons.EnableValue(mstRefcdSub.refcd, Commons.PTYPE.PRICE, Commons.ValueLatest(mstRefcdSub.refcd, e.RealTick.sett, e.RealTick.close, true), true))))
                    {
                        return;
                    }
                }
                else
                {
                    // Other DType values test the raw close against the chosen master.
                    if (mainFlg && (!Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, e.RealTick.close, true)) ||
                        (!mainFlg && (!Commons.EnableValue(mstRefcdSub.refcd, Commons.PTYPE.PRICE, e.RealTick.close, true))))
                        return;
                    // These ticks also need a non-blank dtime, because UpdateChartData passes
                    // dtime into the bar key; a blank one is logged and dropped.
                    if (e.RealTick.dtime == null || string.IsNullOrEmpty(e.RealTick.dtime.Trim()))
                    {
                        Log4e.dbg("リアル更新(Chart)", "データ時刻が空白のためイントラ不採用", string.Format("ref:{0} dlvm:{1} tdate:{2}", e.RealTick.refcd, e.RealTick.dlvm, e.RealTick.tdate));
                        return;
                    }
                }
                // BeginInvoke returns at once, so this thread does not wait for drawing; the tick
                // and mainFlg travel as the delegate's arguments.
                BeginInvoke(new SetUpdateChartDelegate(UpdateChartData), new object[] { e.RealTick, mainFlg });
            }
            catch (Exception ex)
            {
                // The tick's keys are logged before the message so the failing tick can be
                // identified.
                Log4e.inf("リアル更新(Chart)", string.Format("{0}, {1}, {2}, {3}, {4}", e.RealTick.refcd, e.RealTick.dlvm, e.RealTick.tdate, e.RealTick.ddate, e.RealTick.dtime));
                Log4e.inf("リアル更新(Chart)", ex.Message);
            }
        }

        /// <summary>
        /// Waits 10 ms at a time while waitFlg is set, on the thread that delivers ticks, without
        /// pumping the UI's messages (under Mono that would take the UI thread's X events). After
        /// about 1000 rounds (at least 10 s), it clears waitFlg itself so a stuck flag cannot hold
        /// the handler forever.
        /// </summary>
        private static void GetRealDelay()
        {
            int cnt = 0;
                while (waitFlg)
                {
                    System.Threading.Thread.Sleep(10);
                    cnt++;
                    if (cnt > 1000)
                    {
                        // waitFlg is read from static code, so clearing it here also releases any
                        // other form waiting on the same flag.
                        waitFlg = false;
                    }
                }
        }

        /// <summary>
        /// Returns true only when the tick matches a requested symbol (refcd and dlvm) of the first
        /// or second entry and, for a span-limited chart, falls inside the first entry's date
        /// range. "M" ticks are never drawn: they move continuous-month entries whose trade date
        /// changed onto the new date by unsubscribing ("DLS"), updating the entry through
        /// Master.SetSymbol and subscribing again ("ADS").
        /// </summary>
        private bool ChkRealData(QUOTE_DATA rt)
        {
            // Non-time-series charts take no real-time ticks at all.
            if (frmInf.FunctionInfo.ChartTypeNm == "非時系列")
            {
                return false;
            }
            if (rt.qflag == "M")
            {
                List<SYMBOLS> li = new List<SYMBOLS>();
                for (int j = 0; j < stockInfoList.Count; j++)
                {
                    // An entry is rolled only if it requests this refcd, is the continuous month
                    // (Commons.DLVM_TUNAGI), has TblTyp other than '1', and its stored Tdate
                    // differs from the tick's tdate.
                    if (stockInfoList[j].ReqSymbol.refcd == rt.refcd &&
                        stockInfoList[j].DeliveryMonth == Commons.DLVM_TUNAGI &&
                        stockInfoList[j].TblTyp != '1' && 
                        stockInfoList[j].Tdate != rt.tdate)
                    {
                        // If the requested dlvm already equals the active month GetActDlvm gives
                        // for the new trade date, the entry is skipped and its Tdate is left
                        // unchanged, so later "M" ticks for that date test it again. The last
                        // argument to GetActDlvm is false here and true for other DType values.
                        if (frmInf.DType == "0")
                        {
                            if (stockInfoList[j].ReqSymbol.dlvm == Commons.GetActDlvm(rt.refcd, rt.tdate, false))
                            {
                                continue;
                            }
                        }
                        if (frmInf.DType != "0")
                        {
                            if (stockInfoList[j].ReqSymbol.dlvm == Commons.GetActDlvm(rt.refcd, rt.tdate, true))
                            {
                                continue;
                            }
                        }
                        // The subscription for the current refcd and dlvm is cancelled before the
                        // entry is changed.
                        SYMBOLS sym = new SYMBOLS();
                        sym.refcd = stockInfoList[j].ReqSymbol.refcd;
                        sym.dlvm = stockInfoList[j].ReqSymbol.dlvm;
                        li.Add(sym);
                        Program.commManage.SendText("DLS", li);
                        Log4e.inf("チャート日替わり受信DLS：", string.Format("refcd：{0}　dlvm：{1}　", sym.refcd, sym.dlvm));
                        // Each message gets a new list instead of reusing the one just handed to
                        // SendText.
                        li = new List<SYMBOLS>();

                        // Tdate is stored before SetSymbol receives the entry, and the "ADS"
                        // message reads ReqSymbol only after SetSymbol returns, so it carries
                        // whatever symbol the entry holds at that point.
                        stockInfoList[j].Tdate = rt.tdate;
                        Master.SetSymbol(stockInfoList[j], frmInf);

                        sym = new SYMBOLS();
                        sym.refcd = stockInfoList[j].ReqSymbol.refcd;
                        sym.dlvm = stockInfoList[j].ReqSymbol.dlvm;
                        li.Add(sym);
                        Program.commManage.SendText("ADS", li);
                        li = new List<SYMBOLS>();
                        Log4e.inf("チャート日替わり受信ADS：", string.Format("refcd：{0}　dlvm：{1}　", sym.refcd, sym.dlvm));
                    }
                }
                // An "M" tick never reaches the symbol match below.
                return false;
            }

            // Until the first entry, and the second if there is one, has reqFlg set, every tick is
            // rejected.
            if (!stockInfoList[0].ReqSymbol.reqFlg)
            {
                return false;
            }
            if (stockInfoList.Count > 1)
            {
                if (!stockInfoList[1].ReqSymbol.reqFlg)
                {
                    return false;
                }
            }
            // The tick passes if its refcd and dlvm match entry 0 or entry 1. Example: entries (A,
            // m1) and (A, m2): tick (A, m2) fails entry 0's dlvm, then matches entry 1 and passes;
            // tick (B, m1) with a single entry returns false.
            if (stockInfoList[0].ReqSymbol.refcd == rt.refcd)
            {
                if (stockInfoList[0].ReqSymbol.dlvm == rt.dlvm)
                {
                }
                else
                {
                    if (stockInfoList.Count > 1)
                    {
                        if (stockInfoList[1].ReqSymbol.refcd == rt.refcd)
                        {
                            if (stockInfoList[1].ReqSymbol.dlvm == rt.dlvm)
                            {
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                if (stockInfoList.Count > 1)
                {
                    if (stockInfoList[1].ReqSymbol.refcd == rt.refcd)
                    {
                        if (stockInfoList[1].ReqSymbol.dlvm == rt.dlvm)
                        {
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            // Only the first entry's Span, Start and End are consulted, even for a tick routed to
            // the second symbol. Bounds are inclusive: a date equal to Start or End passes. DType
            // "0" compares tdate, other types ddate.
            if (stockInfoList[0].Span)
            {
                if (frmInf.DType == "0")
                {
                    if (stockInfoList[0].Start.CompareTo(Commons.StrToDateTime(rt.tdate)) > 0 ||
                        stockInfoList[0].End.CompareTo(Commons.StrToDateTime(rt.tdate)) < 0)
                    {
                        return false;
                    }
                }
                else
                {
                    if (stockInfoList[0].Start.CompareTo(Commons.StrToDateTime(rt.ddate)) > 0 ||
                        stockInfoList[0].End.CompareTo(Commons.StrToDateTime(rt.ddate)) < 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Keys come from Commons.ChkRoundDate with the form's DataCnt.Key, so ticks that round to
        /// the same key fall into one bar. Only the last bar can change; no earlier bar is edited
        /// here.
        /// </summary>
        private void UpdateChartData(QUOTE_DATA rt, bool mainFlg)
        {
            string storedd = "";
            string targetdd = "";
            string key = frmInf.DataCnt.Key;
            // dataidx is the last index of the chosen list, or -1 when it is empty; the later
            // increment turns -1 into 0 for the first bar.
            int dataidx = (mainFlg == true ? viewVolumeData.Count - 1 : viewVolumeDataSub.Count - 1);
            if (dataidx != -1)
            {
                CHART_DATA storeData = new CHART_DATA();
                if (mainFlg)
                {
                    storeData = viewVolumeData[dataidx];
                }
                else
                {
                    storeData = viewVolumeDataSub[dataidx];
                }
                storedd = Commons.ChkRoundDate(key, storeData.ddate, storeData.dtime, storeData.tdate, storeData.excseq);
            }
            targetdd = Commons.ChkRoundDate(key, rt.ddate, rt.dtime, rt.tdate, rt.excseq);
            // Key later than the last bar's: append at dataidx + 1. Equal: revise the last bar.
            // Earlier: the tick is ignored, so a late tick never alters a finished bar. Example:
            // last bar key K2, tick K3 appends, tick K2 updates, tick K1 is dropped.
            if (storedd.CompareTo(targetdd) < 0)
            {
                dataidx++;
                AddChart(rt, key, dataidx, mainFlg);
            }
            else if (storedd.CompareTo(targetdd) == 0)
            {
                UpdChart(rt, key, dataidx, mainFlg);
            }
        }

        /// <summary>
        /// Builds the new bar with Commons.AddChartData from the tick and the previous bar and
        /// appends it. The list must hold exactly dataidx items beforehand, because series points
        /// and indicators are addressed by the same index.
        /// </summary>
        private void AddChart(QUOTE_DATA rt, string dist, int dataidx, bool mainFlg)
        {
            try
            {
                // Evaluated before the add: rePaint is false only when the bottom axis is visible
                // and ends before the last existing point. In that case only the scrollbar is
                // adjusted further down, instead of re-running SetInitLoad.
                bool rePaint = !(chartPnl.Axes.Bottom.Visible && chartPnl.Axes.Bottom.Maximum < chartPnl.Axes.Bottom.MaxXValue);
                CHART_DATA tmpChart;
                // For the first bar (dataidx 0) beforeData stays a default CHART_DATA and its
                // datedisp gives an empty label string.
                CHART_DATA beforeData = new CHART_DATA();
                decimal dispdcmcnt = 1;
                // On two-symbol charts dispdcmcnt is parsed from the chosen entry's Option1; a
                // non-numeric value throws into the catch block below. Single-symbol charts use 1.
                if (mainFlg)
                {
                    if (stockInfoList.Count > 1)
                    {
                        dispdcmcnt = decimal.Parse(stockInfoList[0].Option1);
                    }
                    if (dataidx != 0)
                    {
                        beforeData = viewVolumeData[dataidx - 1];
                    }
                    tmpChart = Commons.AddChartData(dist, rt, beforeData, dispdcmcnt);
                    viewVolumeData.Add(tmpChart);
                }
                else
                {
                    if (stockInfoList.Count > 1)
                    {
                        dispdcmcnt = decimal.Parse(stockInfoList[1].Option1);
                    }
                    if (dataidx != 0)
                    {
                        beforeData = viewVolumeDataSub[dataidx - 1];
                    }
                    tmpChart = Commons.AddChartData(dist, rt, beforeData, dispdcmcnt);
                    viewVolumeDataSub.Add(tmpChart);
                }
                // Two-symbol charts redraw through SetSayaDataUpdate with the last argument true
                // (append); single-symbol charts feed each series directly.
                if (stockInfoList.Count > 1)
                {
                    SetSayaDataUpdate(stockInfoList[0].DispStyle, frmInf.DType, mainFlg, dataidx, true);
                }
                else
                {
                    foreach (Series series in chartPnl.Series)
                    {
                        // Series bound to a custom vertical axis are skipped in this loop.
                        if (series.CustomVertAxis != null)
                        {
                            continue;
                        }
                        else
                        {
                            // A series is fed only if its Title matches a DispStyle in
                            // Master.FunctionList or equals "candle" followed by the mark for the
                            // current Asi type.
                            if (Master.FunctionList.FindIndex(x => x.DispStyle == series.Title) != -1 ||
                                series.Title == "candle" + Chartinf.GetAsiTypeMark(frmInf.Asi))
                            {
                                string labelxstr = "";
                                if (!string.IsNullOrEmpty(beforeData.datedisp))
                                {
                                    labelxstr = beforeData.datedisp;
                                }
                                // BeginUpdate and EndUpdate wrap the point changes of each series.
                                series.BeginUpdate();
                                switch (series)
                                {
                                    case OHLC ohlcSeries:
                                        // Only mainSeries takes the raw OHLC values; another OHLC
                                        // series is recalculated by AveCandleDataUpdate, and only
                                        // when Asi is average.
                                        if (series == mainSeries)
                                        {
                                            ((OHLC)series).Add(dataidx, tmpChart.open, tmpChart.high, tmpChart.low, tmpChart.close);
                                        }
                                        else if (frmInf.Asi == Chartinf.AsiType.average)
                                        {
                                            AveCandleDataUpdate((Candle)series, dataidx);
                                        }
                                        break;
                                    case FastLine fastlineSeries:
                                        // Tick data (key "T"), area and line charts plot one close
                                        // per bar; range charts feed high to the series tagged
                                        // RGB01 and low to RGB02.
                                        if (frmInf.DataCnt.Key == "T" ||
                                            frmInf.Asi == Chartinf.AsiType.area ||
                                            frmInf.Asi == Chartinf.AsiType.line)
                                        {
                                            fastlineSeries.Add(dataidx, tmpChart.close);
                                        }
                                        else if (frmInf.Asi == Chartinf.AsiType.range)
                                        {
                                            if ((RGBNo)series.Tag == RGBNo.RGB01)
                                            {
                                                fastlineSeries.Add(dataidx, tmpChart.high);
                                            }
                                            else if ((RGBNo)series.Tag == RGBNo.RGB02)
                                            {
                                                fastlineSeries.Add(dataidx, tmpChart.low);
                                            }
                                        }
                                        break;
                                }
                                // Only series listed in Master.FunctionList set the axis label,
                                // given the new bar's datedisp and the previous bar's datedisp.
                                if (Master.FunctionList.FindIndex(x => x.DispStyle == series.Title) != -1)
                                {
                                    Labelset(tmpChart.datedisp, frmInf.DataCnt, labelxstr, dataidx);
                                }
                                series.EndUpdate();
                            }
                        }
                    }
                }
                // The casts match the rbName value, so CPInf must have been created as the type
                // that rbName selects.
                if (cpParam.rbName == "rbIchi")
                {
                    ((Itimoku)CPInf).DataUpdate(this, cpParam, dataidx);
                }
                else if (cpParam.rbName == "rbPara")
                {
                    ((Parabolic)CPInf).DataUpdate(this, cpParam, dataidx);
                }
                // On append, OBV and Dekidaka use DataAdd with the tick's dlvm, while VR and RCI
                // use the same DataUpdate as in UpdChart.
                if (indParam1.dispChk)
                {
                    if (indParam1.rbName == "rbVRUp")
                    {
                        ((VR)indicator1).DataUpdate(this, indParam1, dataidx);
                    }
                    else if (indParam1.rbName == "rbOBVUp")
                    {
                        ((OBV)indicator1).DataAdd(this, dataidx, rt.dlvm);
                    }
                    else if (indParam1.rbName == "rbVolUp")
                    {
                        ((Dekidaka)indicator1).DataAdd(this, dataidx, rt.dlvm);
                    }
                    else if (indParam1.rbName == "rbRCIUp")
                    {
                        ((RCI)indicator1).DataUpdate(this, dataidx);
                    }
                }
                if (indParam2.dispChk)
                {
                    if (indParam2.rbName == "rbVRDn")
                    {
                        ((VR)indicator2).DataUpdate(this, indParam2, dataidx);
                    }
                    else if (indParam2.rbName == "rbOBVDn")
                    {
                        ((OBV)indicator2).DataAdd(this, dataidx, rt.dlvm);
                    }
                    else if (indParam2.rbName == "rbVolDn")
                    {
                        ((Dekidaka)indicator2).DataAdd(this, dataidx, rt.dlvm);
                    }
                    else if (indParam2.rbName == "rbRCIDn")
                    {
                        ((RCI)indicator2).DataUpdate(this, dataidx);
                    }
                }
                // SetInitLoad is passed candleStick regardless of the current Asi.
                if (rePaint)
                {
                    SetInitLoad(Chartinf.AsiType.candleStick);
                }
                else
                {
                    SetHorScrollBar();
                }
                // With only one bar (index 0), SetChartNonData and SetMargin are called instead of
                // SetYrangeView.
                if (dataidx == 0)
                {
                    SetChartNonData("該当データなし", false);
                    SetMargin(true);
                }
                else
                {
                    SetYrangeView();
                }
                // The tail shared with UpdChart: the last-data display from the tick time, the
                // alert check against the new close, and Invalidate for a repaint.
                SetLastData(rt.dtime, false);
                UpdChartAlert(rt.refcd, rt.dlvm, tmpChart.close);
                chartPnl.Invalidate();
            }
            catch (Exception ex)
            {
                // The dist key and tick fields are logged, then the error is shown to the user
                // through Program.ShowError.
                Log4e.inf("リアル更新(AddChart)", string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}", dist, rt.refcd, rt.dlvm, rt.tdate, rt.ddate, rt.dtime, rt.excseq));
                Program.ShowError(ex, "リアル更新(AddChart)");
            }
        }

        /// <summary>
        /// Revises the bar at dataidx in place: Commons.UpdChartData merges the tick into the
        /// stored bar (last argument false), and the result is written back to the same index. The
        /// series and indicators are then updated at that index without adding points.
        /// </summary>
        private void UpdChart(QUOTE_DATA rt, string dist, int dataidx, bool mainFlg)
        {
            try
            {
                decimal dispdcm = Commons.DispDecpList[mainFlg == true ? mstRefcd.dispdecp : mstRefcdSub.dispdecp];
                CHART_DATA tmpChart;
                decimal dispdcmcnt = 1;
                // dispdcmcnt comes from the chosen entry's Option1 on two-symbol charts, as in
                // AddChart.
                if (mainFlg)
                {
                    tmpChart = viewVolumeData[dataidx];
                    if (stockInfoList.Count > 1)
                    {
                        dispdcmcnt = decimal.Parse(stockInfoList[0].Option1);
                    }
                    tmpChart = Commons.UpdChartData(dist, rt, tmpChart, dispdcmcnt, false);
                    viewVolumeData[dataidx] = tmpChart;
                }
                else
                {
                    tmpChart = viewVolumeDataSub[dataidx];
                    if (stockInfoList.Count > 1)
                    {
                        dispdcmcnt = decimal.Parse(stockInfoList[1].Option1);
                    }
                    tmpChart = Commons.UpdChartData(dist, rt, tmpChart, dispdcmcnt, false);
                    viewVolumeDataSub[dataidx] = tmpChart;
                }
                // SetSayaDataUpdate is called with the last argument false here, against true in
                // AddChart.
                if (stockInfoList.Count > 1)
                {
                    SetSayaDataUpdate(stockInfoList[0].DispStyle, frmInf.DType, mainFlg, dataidx, false);
                }
                else
                {
                    foreach (Series series in chartPnl.Series)
                    {
                        if (series.CustomVertAxis != null)
                        {
                            continue;
                        }
                        else
                        {
                            if (Master.FunctionList.FindIndex(x => x.DispStyle == series.Title) != -1 ||
                                series.Title == "candle" + Chartinf.GetAsiTypeMark(frmInf.Asi))
                            {
                                series.BeginUpdate();
                                if (series is OHLC)
                                {
                                    // Only High, Low and Close are rewritten on mainSeries; Open
                                    // keeps the value set when the bar was appended.
                                    if (series == mainSeries)
                                    {
                                        ((OHLC)series)[dataidx].High = tmpChart.high;
                                        ((OHLC)series)[dataidx].Low = tmpChart.low;
                                        ((OHLC)series)[dataidx].Close = tmpChart.close;
                                    }
                                    else if (frmInf.Asi == Chartinf.AsiType.average)
                                    {
                                        AveCandleDataUpdate((Candle)series, dataidx);
                                    }
                                }
                                else if (series is FastLine)
                                {
                                    // Same choice of close, high or low by key and Asi as in
                                    // AddChart, but the existing point's Y is overwritten instead
                                    // of adding a point.
                                    if (frmInf.DataCnt.Key == "T" ||
                                        frmInf.Asi == Chartinf.AsiType.area ||
                                        frmInf.Asi == Chartinf.AsiType.line)
                                    {
                                        ((FastLine)series)[dataidx].Y = tmpChart.close;
                                    }
                                    else if (frmInf.Asi == Chartinf.AsiType.range)
                                    {
                                        if ((RGBNo)series.Tag == RGBNo.RGB01)
                                        {
                                            ((FastLine)series)[dataidx].Y = tmpChart.high;
                                        }
                                        else if ((RGBNo)series.Tag == RGBNo.RGB02)
                                        {
                                            ((FastLine)series)[dataidx].Y = tmpChart.low;
                                        }
                                    }
                                }
                                series.EndUpdate();
                            }
                        }
                    }
                }
                if (cpParam.rbName == "rbIchi")
                {
                    ((Itimoku)CPInf).DataUpdate(this, cpParam, dataidx);
                }
                else if (cpParam.rbName == "rbPara")
                {
                    ((Parabolic)CPInf).DataUpdate(this, cpParam, dataidx);
                }
                // Unlike AddChart, OBV and Dekidaka get DataUpdate here, because the point at
                // dataidx already exists.
                if (indParam1.dispChk)
                {
                    if (indParam1.rbName == "rbVRUp")
                    {
                        ((VR)indicator1).DataUpdate(this, indParam1, dataidx);
                    }
                    else if (indParam1.rbName == "rbOBVUp")
                    {
                        ((OBV)indicator1).DataUpdate(this, dataidx, rt.dlvm);
                    }
                    else if (indParam1.rbName == "rbVolUp")
                    {
                        ((Dekidaka)indicator1).DataUpdate(this, dataidx, rt.dlvm);
                    }
                    else if (indParam1.rbName == "rbRCIUp")
                    {
                        ((RCI)indicator1).DataUpdate(this, dataidx);
                    }
                }
                if (indParam2.dispChk)
                {
                    if (indParam2.rbName == "rbVRDn")
                    {
                        ((VR)indicator2).DataUpdate(this, indParam2, dataidx);
                    }
                    else if (indParam2.rbName == "rbOBVDn")
                    {
                        ((OBV)indicator2).DataUpdate(this, dataidx, rt.dlvm);
                    }
                    else if (indParam2.rbName == "rbVolDn")
                    {
                        ((Dekidaka)indicator2).DataUpdate(this, dataidx, rt.dlvm);
                    }
                    else if (indParam2.rbName == "rbRCIDn")
                    {
                        ((RCI)indicator2).DataUpdate(this, dataidx);
                    }
                }
                // The bar count does not change, so there is no scroll or SetInitLoad step; only
                // the Y range is recalculated.
                SetYrangeView();
                SetLastData(rt.dtime, false);
                UpdChartAlert(rt.refcd, rt.dlvm, tmpChart.close);
                chartPnl.Invalidate();
            }
            catch (Exception ex)
            {
                Log4e.inf("リアル更新(UpdChart)", string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}", dist, rt.refcd, rt.dlvm, rt.tdate, rt.ddate, rt.dtime, rt.excseq));
                Program.ShowError(ex, "リアル更新(UpdChart)");
            }
        }

        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            // Clearing on every selection change keeps the grid showing no selected cell.
            dataGridView1.ClearSelection();
        }

        /// <summary>
        /// Edits to columns 2 to 5 are debounced per column. Each column has its own
        /// CancellationTokenSource, so a new edit cancels only that column's pending
        /// DelayAsyncMethod run. Example: two quick edits in column 3 cancel the first ctsH run and
        /// leave one run pending.
        /// </summary>
        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // textChgFlg off means the change came from code, not the user; empty or hidden grids
            // are ignored.
            if (textChgFlg == false) return;
            if (dataGridView1.RowCount == 0) return;
            if (!Visible) return;

            if (e.ColumnIndex == 2)
            {
                // The highlight is applied to row 0 for the edited column, whatever row raised the
                // event.
                dataGridView1.Rows[0].Cells[e.ColumnIndex].Style.BackColor = TxtRvrsBackColor;
                ctsO.Cancel();  // 実行をキャンセル
                ctsO = new CancellationTokenSource(); // このオブジェクトはキャンセルメソッドを２回実行できないため作り直す
                DelayAsyncMethod(e.ColumnIndex, ctsO); //非同期メソッドを実行
            }
            if (e.ColumnIndex == 3)
            {
                dataGridView1.Rows[0].Cells[e.ColumnIndex].Style.BackColor = TxtRvrsBackColor;
                ctsH.Cancel();  // 実行をキャンセル
                ctsH = new CancellationTokenSource(); // このオブジェクトはキャンセルメソッドを２回実行できないため作り直す
                DelayAsyncMethod(e.ColumnIndex, ctsH); //非同期メソッドを実行
            }
            if (e.ColumnIndex == 4)
            {
                dataGridView1.Rows[0].Cells[e.ColumnIndex].Style.BackColor = TxtRvrsBackColor;
                ctsL.Cancel();  // 実行をキャンセル
                ctsL = new CancellationTokenSource(); // このオブジェクトはキャンセルメソッドを２回実行できないため作り直す
                DelayAsyncMethod(e.ColumnIndex, ctsL); //非同期メソッドを実行
            }
            if (e.ColumnIndex == 5)
            {
                dataGridView1.Rows[0].Cells[e.ColumnIndex].Style.BackColor = TxtRvrsBackColor;
                ctsC.Cancel();  // 実行をキャンセル
                ctsC = new CancellationTokenSource(); // このオブジェクトはキャンセルメソッドを２回実行できないため作り直す
                DelayAsyncMethod(e.ColumnIndex, ctsC); //非同期メソッドを実行
            }
        }

        private void BtnChartCnf_Click(object sender, EventArgs e)
        {
            // dispFlg blocks re-entry while the panel is being toggled.
            if (!dispFlg) return;
            dispFlg = false;

            panelCtrl.Visible = !panelCtrl.Visible;

            dispFlg = true;
        }

        private void BtnStockChg_Click(object sender, EventArgs e)
        {
            // No sub-form is opened if the parent's connection check fails.
            if (!((mdiParent)MdiParent).ConnectCheck(false)) return;

            Form frm;
            // "チャート" opens StockSelectFrm, "非時系列" opens StockSelectNonTimeFrm, and any other
            // ChartTypeNm opens StockSelectSayaFrm; each gets this form, stockInfoList and the
            // DataCnt key.
            if (frmInf.FunctionInfo.ChartTypeNm == "チャート")
            {
                frm = new StockSelectFrm(this, stockInfoList, frmInf.DataCnt.Key);
            }
            else if (frmInf.FunctionInfo.ChartTypeNm == "非時系列")
            {
                frm = new StockSelectNonTimeFrm(this, stockInfoList, frmInf.DataCnt.Key);
            }
            else
            {
                frm = new StockSelectSayaFrm(this, stockInfoList, frmInf.DataCnt.Key);
            }

            frm.Owner = this;
            // Mono の ShowDialog は MDI 子の Owner を親に置き換えるので、表示後にこのチャートへ戻す
            frm.Shown += (o, a) => frm.Owner = this;
            // ShowDialog blocks until the sub-form closes, and the form is then disposed.
            frm.ShowDialog();
            frm.Dispose();

            // A reconnect may complete while the dialog is open, so the parent's ReconnectProc
            // runs here with empty arguments.
            if (((mdiParent)MdiParent).ReconnectComplete)
            {
                ((mdiParent)MdiParent).ReconnectProc("", "", null, false);
            }
        }

        private void BtnChartPlus_Click(object sender, EventArgs e)
        {
            if (!((mdiParent)MdiParent).ConnectCheck(false)) return;

            ChartPlusSubFrm frm;
            // The rbStyleSayaCandle style passes false instead of mstRefcd.volflg.
            if (stockInfoList[0].DispStyle == "rbStyleSayaCandle")
            {
                frm = new ChartPlusSubFrm(cpParam, false, frmInf.DataCnt.Key);
            }
            else
            {
                frm = new ChartPlusSubFrm(cpParam, mstRefcd.volflg, frmInf.DataCnt.Key);
            }
            frm.Owner = this;
            // Mono の ShowDialog は MDI 子の Owner を親に置き換えるので、表示後にこのチャートへ戻す
            frm.Shown += (o, a) => frm.Owner = this;
            frm.ShowDialog();
            frm.Dispose();

            if (((mdiParent)MdiParent).ReconnectComplete)
            {
                ((mdiParent)MdiParent).ReconnectProc("", "", null, false);
            }
        }

        private void BtnIndicator_Click(object sender, EventArgs e)
        {
            if (!((mdiParent)MdiParent).ConnectCheck(false)) return;
            IndicatorSubFrm frm;
            // The rbStyleSayaCandle style passes false for both volflg and oiflg; otherwise the
            // first symbol's master flags are used.
            if (stockInfoList[0].DispStyle == "rbStyleSayaCandle")
            {
                frm = new IndicatorSubFrm(indParam1, indParam2, false, false, frmInf.DataCnt.Key);
            }
            else
            {
                frm = new IndicatorSubFrm(indParam1, indParam2, mstRefcd.volflg, mstRefcd.oiflg, frmInf.DataCnt.Key);
            }
            frm.Owner = this;
            // Mono の ShowDialog は MDI 子の Owner を親に置き換えるので、表示後にこのチャートへ戻す
            frm.Shown += (o, a) => frm.Owner = this;
            frm.ShowDialog();
            frm.Dispose();

            if (((mdiParent)MdiParent).ReconnectComplete)
            {
                ((mdiParent)MdiParent).ReconnectProc("", "", null, false);
            }
        }

        /// <summary>
        /// Fills one ScaleParam for the left axis, plus one for a second scale in combo and up/down
        /// styles, and passes them to the scale dialog. Axis bounds are rounded down to the step
        /// that Commons.GetTransUnit derives from dispdecp and minmove. Existing entries of
        /// scaleParamList are reused as the starting values.
        /// </summary>
        private void BtnScale_Click(object sender, EventArgs e)
        {
            if (!((mdiParent)MdiParent).ConnectCheck(false)) return;

            Form frm;
            ScaleParam _scaleParam = new ScaleParam();
            ScaleParam _secScaleParam = new ScaleParam();
            if (scaleParamList.Count > 0)
            {
                _scaleParam = scaleParamList[0];
            }
            if (scaleParamList.Count > 1)
            {
                _secScaleParam = scaleParamList[1];
            }

            decimal interval = Commons.GetTransUnit(mstRefcd.dispdecp, mstRefcd.minmove);
            _scaleParam.txtMax = Commons.RoundDown(Convert.ToDecimal(chartPnl.Axes.Left.Maximum), interval).ToString();
            _scaleParam.txtMin = Commons.RoundDown(Convert.ToDecimal(chartPnl.Axes.Left.Minimum), interval).ToString();
            // With no bars the sample range is 0 to 0 and the scale is 1.
            if (viewVolumeData.Count == 0)
            {
                _scaleParam.txtSmplMax = "0";
                _scaleParam.txtSmplMin = "0";
                _scaleParam.txtScale = "1";
            }
            else
            {
                // For rbStyleSayaCandle the sample range comes from the left axis's data extent;
                // other styles use the highest high and lowest low in viewVolumeData.
                if (frmInf.FunctionInfo.DispStyle == "rbStyleSayaCandle")
                {
                    _scaleParam.txtSmplMax = Commons.RoundDown(Convert.ToDecimal(chartPnl.Axes.Left.MaxYValue), interval).ToString();
                    _scaleParam.txtSmplMin = Commons.RoundDown(Convert.ToDecimal(chartPnl.Axes.Left.MinYValue), interval).ToString();
                }
                else
                {
                    _scaleParam.txtSmplMax = viewVolumeData.Select(x => x.high).Max().ToString();
                    _scaleParam.txtSmplMin = viewVolumeData.Select(x => x.low).Min().ToString();
                }
                _scaleParam.txtScale = chartPnl.Axes.Left.CalcIncrement.ToString();
            }

            // A 0 to 0 axis range is widened to a maximum of 1 so the dialog does not get equal
            // bounds.
            if (_scaleParam.txtMax == "0" && _scaleParam.txtMin == "0")
            {
                _scaleParam.txtMax = "1";
            }
            // tabName is the first space-separated word of the entry's Caption.
            _scaleParam.tabName = stockInfoList[0].Caption.Split(' ')[0];
            // These three styles need a second symbol: stockInfoList[1] and mstRefcdSub are read
            // below.
            if (frmInf.FunctionInfo.DispStyle == "rbStyleCombo" ||
                frmInf.FunctionInfo.DispStyle == "rbStyleComboSaya" ||
                frmInf.FunctionInfo.DispStyle == "rbStyleUpDn")
            {
                decimal interval2 = Commons.GetTransUnit(mstRefcdSub.dispdecp, mstRefcdSub.minmove);
                // Combo styles read the right axis; rbStyleUpDn reads the first custom axis.
                if (frmInf.FunctionInfo.DispStyle == "rbStyleCombo" ||
                    frmInf.FunctionInfo.DispStyle == "rbStyleComboSaya")
                {
                    _secScaleParam.txtMax = Commons.RoundDown(Convert.ToDecimal(chartPnl.Axes.Right.Maximum), interval2).ToString();
                    _secScaleParam.txtMin = Commons.RoundDown(Convert.ToDecimal(chartPnl.Axes.Right.Minimum), interval2).ToString();
                    _secScaleParam.txtScale = chartPnl.Axes.Right.CalcIncrement.ToString();
                }
                else if (frmInf.FunctionInfo.DispStyle == "rbStyleUpDn")
                {
                    Axis axis = chartPnl.Axes.Custom[0];
                    _secScaleParam.txtMax = Commons.RoundDown(Convert.ToDecimal(axis.Maximum), interval2).ToString();
                    _secScaleParam.txtMin = Commons.RoundDown(Convert.ToDecimal(axis.Minimum), interval2).ToString();
                    _secScaleParam.txtScale = axis.CalcIncrement.ToString();
                }
                if (_secScaleParam.txtMax == "0" && _secScaleParam.txtMin == "0")
                {
                    _secScaleParam.txtMax = "1";
                }
                _secScaleParam.tabName = stockInfoList[1].Caption.Split(' ')[0];
                // When the sub list is empty, txtScale is reset to "1", replacing the increment
                // read from the axis above.
                if (viewVolumeDataSub.Count == 0)
                {
                    _secScaleParam.txtSmplMax = "0";
                    _secScaleParam.txtSmplMin = "0";
                    _secScaleParam.txtScale = "1";
                }
                else
                {
                    _secScaleParam.txtSmplMax = viewVolumeDataSub.Select(x => x.high).Max().ToString();
                    _secScaleParam.txtSmplMin = viewVolumeDataSub.Select(x => x.low).Min().ToString();
                }

                // scaleParamList is replaced by the list handed to the dialog, so the form keeps
                // the same entries the dialog receives.
                scaleParamList = new List<ScaleParam>() { _scaleParam, _secScaleParam };
                frm = new ScaleSayaSubFrm(scaleParamList, interval, interval2);
            }
            else
            {
                scaleParamList = new List<ScaleParam>() { _scaleParam };
                frm = new ScaleSubFrm(scaleParamList, interval);
            }

            frm.Owner = this;
            // Mono の ShowDialog は MDI 子の Owner を親に置き換えるので、表示後にこのチャートへ戻す
            frm.Shown += (o, a) => frm.Owner = this;
            frm.ShowDialog();
            frm.Dispose();

            if (((mdiParent)MdiParent).ReconnectComplete)
            {
                ((mdiParent)MdiParent).ReconnectProc("", "", null, false);
            }
        }
    }
}
