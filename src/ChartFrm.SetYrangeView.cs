/*
 * Sets the vertical range, tick increment, margins and visibility of the chart panel's left (main)
 * and right (sub) axes, and sizes candles, markers and volume bars to the current horizontal
 * spacing. The per-axis settings in scaleParamList choose the range: index 0 drives the left axis
 * and index 1 the right. A setting can ask for user-entered bounds, the extremes of all loaded
 * data, or the extremes of the series between PosMin and PosMax. Time-series charts take the full
 * path in SetYrangeView, which ends by recalculating price volume and calling SetSubRangeView. The
 * non-time-series chart type is handed to SetYrangeViewNontime, which reads its range from the
 * PnfSet list, the renko bricks or the kagi point groups. SetSeriesWidth gets its pixel sizes from
 * GetSeriesWidth and GetSeriesHeight.
 */
using Steema.TeeChart.Styles;
using System;
using System.Linq;
using System.Windows.Forms;

namespace zenlezo
{
    partial class ChartFrm
    {
        /// <summary>
        /// The range is chosen in up to three passes: user bounds, all data, then screen range.
        /// Their entry conditions can overlap, so a later pass can overwrite what an earlier one
        /// set. Next, when a second setting exists, left and right visibility are reconciled.
        /// Increments are then set, and a zero-height range is widened. Any exception, including a
        /// failed Double.Parse, is logged in the catch block and ends the method, leaving the axes
        /// as they were at that point.
        /// </summary>
        private void SetYrangeView()
        {
            try
            {
                double dblyMin;
                double dblyMax;
                double dblSubyMin;
                double dblSubyMax;
                // The screen-range pass only widens these running values from series extremes. It
                // then treats a pair still equal to AXIS_MIN/AXIS_MAX, or still 0..0, as "no
                // series contributed" and falls back to 0..1.
                dblyMin = AXIS_MIN;
                dblyMax = AXIS_MAX;
                dblSubyMin = AXIS_MIN;
                dblSubyMax = AXIS_MAX;

                // bLeft and bRight record whether a pass produced a range from real data for that
                // axis. They decide the final visibility, the 0..1 fallback for the other axis,
                // and the screen-pass cleanup.
                bool bLeft = false;
                bool bRight = false;
                if (frmInf.Asi == Chartinf.AsiType.kagi)
                {   //始めに必ずリセットしておく（データが無い場合、Leftが表示されるので）
                    chartPnl.Axes.Left.Automatic = true;
                }
                chartPnl.Draw(); // GetLeftGridIntervalで描画されていないとMax表示区間でエラーになることがあるため


                // Every non-time-series type except shinne goes to SetYrangeViewNontime. That path
                // skips the increment, price-volume and SetSubRangeView steps below; shinne stays
                // on the time-series path.
                if (frmInf.FunctionInfo.ChartTypeNm == "非時系列" && frmInf.Asi != Chartinf.AsiType.shinne)
                {
                    SetYrangeViewNontime();
                }
                else
                {
                    // The user-bounds pass runs when either axis uses entered min/max. The right
                    // axis is considered only when a second setting exists and the style is not
                    // rbStyleSayaCandle, which is handled on the left axis alone here.
                    if ((scaleParamList.Count > 0 && scaleParamList[0].scaleCnf == "rbUserCnf") ||
                        ((scaleParamList.Count > 1 && scaleParamList[1].scaleCnf == "rbUserCnfSub") &&
                            frmInf.FunctionInfo.DispStyle != "rbStyleSayaCandle"))
                    {
                        if (scaleParamList[0].scaleCnf == "rbUserCnf")
                        {
                            bLeft = true;
                            // The bounds come straight from the entered text. Text that does not
                            // parse throws and lands in the catch block, so nothing after this
                            // line runs for that call.
                            dblyMax = Double.Parse(scaleParamList[0].txtMax);
                            dblyMin = Double.Parse(scaleParamList[0].txtMin);
                            chartPnl.Axes.Left.SetMinMax(dblyMin, dblyMax);
                            // The axis is hidden when the dataset it would show is empty. With
                            // rbStyleSayaCandle and non-empty viewVolumeDataSaya, the else-if
                            // still checks viewVolumeData, so both lists must hold data for the
                            // axis to be shown.
                            if (frmInf.FunctionInfo.DispStyle == "rbStyleSayaCandle" &&
                                (viewVolumeDataSaya == null || viewVolumeDataSaya.Count == 0))
                            {
                                chartPnl.Axes.Left.Visible = false;
                            }
                            else if (viewVolumeData == null || viewVolumeData.Count == 0)
                            {
                                chartPnl.Axes.Left.Visible = false;
                            }
                            else
                            {
                                chartPnl.Axes.Left.Visible = true;
                            }
                            // Fixed margins: one pixel at the minimum end and none at the maximum
                            // end. The parabolic case below uses a marker-sized margin instead.
                            chartPnl.Axes.Left.MinimumOffset = 1;
                            chartPnl.Axes.Left.MaximumOffset = 0;
                        }

                        if (scaleParamList.Count > 1 && scaleParamList[1].scaleCnf == "rbUserCnfSub" && frmInf.FunctionInfo.DispStyle != "rbStyleSayaCandle")
                        {
                            bRight = true;
                            dblSubyMax = Double.Parse(scaleParamList[1].txtMax);
                            dblSubyMin = Double.Parse(scaleParamList[1].txtMin);
                            chartPnl.Axes.Right.SetMinMax(dblSubyMin, dblSubyMax);
                            if (viewVolumeDataSub == null || viewVolumeDataSub.Count == 0)
                            {
                                chartPnl.Axes.Right.Visible = false;
                            }
                            else
                            {
                                chartPnl.Axes.Right.Visible = true;
                            }
                        }
                    }

                    // The all-data pass takes the highest high and lowest low of the whole loaded
                    // dataset, not only the visible window. rbStyleSayaCandle reads
                    // viewVolumeDataSaya, and other styles read viewVolumeData.
                    if ((scaleParamList.Count > 0 && scaleParamList[0].scaleCnf == "rbAllData") ||
                        ((scaleParamList.Count > 1 && scaleParamList[1].scaleCnf == "rbAllDataSub") &&
                        frmInf.FunctionInfo.DispStyle != "rbStyleSayaCandle"))
                    {
                        if (scaleParamList[0].scaleCnf == "rbAllData")
                        {
                            if (frmInf.FunctionInfo.DispStyle == "rbStyleSayaCandle")
                            {
                                if (viewVolumeDataSaya == null || viewVolumeDataSaya.Count == 0)
                                {
                                    // An empty dataset gets a placeholder 0..1 range and a hidden
                                    // axis. bLeft stays false, so the reconciliation step later
                                    // treats the left axis as having no data.
                                    dblyMax = 1d;
                                    dblyMin = 0d;
                                    chartPnl.Axes.Left.Visible = false;
                                }
                                else
                                {
                                    bLeft = true;
                                    // Example: highs 120 and 135 with lows 98 and 101 give a left
                                    // range of 98..135.
                                    dblyMax = viewVolumeDataSaya.Select(x => x.high).Max();
                                    dblyMin = viewVolumeDataSaya.Select(x => x.low).Min();
                                    chartPnl.Axes.Left.Visible = true;
                                    // When the parabolic indicator (rbPara) is active and CPInf
                                    // exists, both margins are set to the vertical size of its
                                    // down-line marker, so markers at the extreme prices keep room
                                    // inside the plot.
                                    if (cpParam.rbName != "" && cpParam.rbName == "rbPara" && CPInf != null)
                                    {
                                        chartPnl.Axes.Left.MinimumOffset = ((Parabolic)CPInf).LnDn.Pointer.VertSize;
                                        chartPnl.Axes.Left.MaximumOffset = ((Parabolic)CPInf).LnDn.Pointer.VertSize;
                                    }
                                    else
                                    {
                                        chartPnl.Axes.Left.MinimumOffset = 1;
                                        chartPnl.Axes.Left.MaximumOffset = 0;
                                    }
                                }
                            }
                            else
                            {
                                if (viewVolumeData == null || viewVolumeData.Count == 0)
                                {
                                    dblyMax = 1d;
                                    dblyMin = 0d;
                                    chartPnl.Axes.Left.Visible = false;
                                }
                                else
                                {
                                    bLeft = true;
                                    dblyMax = viewVolumeData.Select(x => x.high).Max();
                                    dblyMin = viewVolumeData.Select(x => x.low).Min();
                                    chartPnl.Axes.Left.Visible = true;
                                    if (cpParam.rbName != "" && cpParam.rbName == "rbPara" && CPInf != null)
                                    {
                                        chartPnl.Axes.Left.MinimumOffset = ((Parabolic)CPInf).LnDn.Pointer.VertSize;
                                        chartPnl.Axes.Left.MaximumOffset = ((Parabolic)CPInf).LnDn.Pointer.VertSize;
                                    }
                                    else
                                    {
                                        chartPnl.Axes.Left.MinimumOffset = 1;
                                        chartPnl.Axes.Left.MaximumOffset = 0;
                                    }
                                }
                            }

                            // Applied after both branches, so the empty case also ends with its
                            // 0..1 placeholder range set on the axis.
                            chartPnl.Axes.Left.SetMinMax(dblyMin, dblyMax);
                        }

                        if (scaleParamList.Count > 1 && scaleParamList[1].scaleCnf == "rbAllDataSub" && frmInf.FunctionInfo.DispStyle != "rbStyleSayaCandle")
                        {
                            if (viewVolumeDataSub == null || viewVolumeDataSub.Count == 0)
                            {
                                dblSubyMax = 1d;
                                dblSubyMin = 0d;
                                chartPnl.Axes.Right.Visible = false;
                            }
                            else
                            {
                                bRight = true;
                                dblSubyMax = viewVolumeDataSub.Select(x => x.high).Max();
                                dblSubyMin = viewVolumeDataSub.Select(x => x.low).Min();
                                chartPnl.Axes.Right.Visible = true;
                                // When the sub data makes the right axis visible while the left
                                // axis is hidden, the left axis is shown again with a dummy 0..1
                                // range.
                                if (chartPnl.Axes.Left.Visible == false)
                                {
                                    chartPnl.Axes.Left.Visible = true;
                                    chartPnl.Axes.Left.SetMinMax(0d, 1d);
                                }
                            }
                            chartPnl.Axes.Right.SetMinMax(dblSubyMin, dblSubyMax);
                        }
                    }
                    // 縦軸に表示するだけのデータが１つもない場合・・・最小値、最大値は任意に(0,1)
                    if (scaleParamList.Count == 0 || // 初回
                        (scaleParamList.Count > 0 && (scaleParamList[0].scaleCnf == null || scaleParamList[0].scaleCnf == "rbScreenDisp")) ||
                        ((scaleParamList.Count > 1 && (scaleParamList[1].scaleCnf == null || scaleParamList[1].scaleCnf == "rbScreenDispSub")) &&
                            frmInf.FunctionInfo.DispStyle != "rbStyleSayaCandle"))
                    {
                        // The screen-range pass runs on first display (no settings) or when either
                        // axis uses rbScreenDisp or has no setting yet. A series counts only if it
                        // sits on the plain left or right axis (no custom vertical axis), is
                        // active or titled "candle", has Y values, and is not the rbPriVol series.
                        // It contributes its extremes between PosMin and PosMax, as computed by
                        // FindMinMax.
                        double dbl_max = 0; // 最大値
                        double dbl_min = 0; // 最小値
                        double dblSub_max = 0; // 最大値
                        double dblSub_min = 0; // 最小値
                        foreach (Steema.TeeChart.Styles.Series series in this.chartPnl.Series)
                        {
                            if (series.CustomVertAxis == null &&
                                (series.Active ||
                                series.Title == "candle")) // サブの表示は「あり」になっていること
                            {
                                if (series.YValues.Count > 0)
                                {
                                    if (series.Title != "rbPriVol")
                                    {
                                        if (series.VertAxis == VerticalAxis.Left)
                                        {
                                            if (scaleParamList.Count == 0 ||
                                                (scaleParamList.Count > 0 && (scaleParamList[0].scaleCnf == null || scaleParamList[0].scaleCnf == "rbScreenDisp")))
                                            {
                                                bLeft = true;
                                                FindMinMax(series, PosMin, PosMax, out dbl_min, out dbl_max);
                                                // bLeft is set before the check, so a series whose
                                                // visible min and max are both 0 still marks the
                                                // axis as used. Its values are ignored, though, and
                                                // continue moves on to the next series.
                                                if (dbl_max == 0 && dbl_min == 0)
                                                    continue;

                                                // The running range only widens. After series
                                                // windows 100..150 and then 90..140, the range
                                                // covers at least 90..150.
                                                if (dbl_max > dblyMax)
                                                    dblyMax = dbl_max;
                                                if (dbl_min < dblyMin)
                                                    dblyMin = dbl_min;
                                            }
                                        }

                                        // Right-axis series count only on first display or when
                                        // setting 1 is screen-range. Unlike the outer condition,
                                        // the rbStyleSayaCandle style is not checked here.
                                        if (series.VertAxis == VerticalAxis.Right)
                                        {
                                            if (scaleParamList.Count == 0 ||
                                                (scaleParamList.Count > 1 && (scaleParamList[1].scaleCnf == null || scaleParamList[1].scaleCnf == "rbScreenDispSub")))
                                            {
                                                bRight = true;
                                                FindMinMax(series, PosMin, PosMax, out dblSub_min, out dblSub_max);
                                                if (dblSub_max == 0 && dblSub_min == 0)
                                                    continue;

                                                if (dblSub_max > dblSubyMax)
                                                    dblSubyMax = dblSub_max;
                                                if (dblSub_min < dblSubyMin)
                                                    dblSubyMin = dblSub_min;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // bLeft can be true while every series was skipped as 0..0. In that case
                        // the range is still the starting pair or 0..0, and 0..1 is used instead.
                        if (bLeft)
                        {
                            if ((dblyMin == 0 && dblyMax == 0) || (dblyMin == AXIS_MIN && dblyMax == AXIS_MAX))
                            {
                                dblyMin = 0;
                                dblyMax = 1;
                            }
                            chartPnl.Axes.Left.SetMinMax(dblyMin, dblyMax);
                            chartPnl.Axes.Left.Visible = true;
                            if (cpParam.rbName != "" && cpParam.rbName == "rbPara" && CPInf != null)
                            {
                                chartPnl.Axes.Left.MinimumOffset = ((Parabolic)CPInf).LnDn.Pointer.VertSize;
                                chartPnl.Axes.Left.MaximumOffset = ((Parabolic)CPInf).LnDn.Pointer.VertSize;
                            }
                            else
                            {
                                chartPnl.Axes.Left.MinimumOffset = 1;
                                chartPnl.Axes.Left.MaximumOffset = 0;
                            }
                        }
                        else
                        {
                            chartPnl.Axes.Left.Visible = false;
                        }
                        // The right axis follows the same rule as the left one. A sub axis marked
                        // used but with no contributing series gets 0..1, and an unused one is
                        // hidden.
                        if (bRight)
                        {
                            if ((dblSubyMin == 0 && dblSubyMax == 0) || (dblSubyMin == AXIS_MIN && dblSubyMax == AXIS_MAX))
                            {   // 表示データ0個
                                dblSubyMin = 0;
                                dblSubyMax = 1;
                            }
                            chartPnl.Axes.Right.SetMinMax(dblSubyMin, dblSubyMax);
                            chartPnl.Axes.Right.Visible = true;
                        }
                        else
                        {
                            chartPnl.Axes.Right.Visible = false;
                        }
                    }

                    // Reconciliation runs only when both settings exist and the style is not
                    // rbStyleSayaCandle. If neither dataset has rows, both axes are hidden. If
                    // only one axis got a real range, the other gets 0..1 and both stay visible.
                    if (scaleParamList.Count > 1 && (frmInf.FunctionInfo.DispStyle != "rbStyleSayaCandle"))
                    {
                        if ((viewVolumeData == null || viewVolumeData.Count == 0) &&
                            (viewVolumeDataSub == null || viewVolumeDataSub.Count == 0))  // メイン、サブ両方にデータがない：軸設定をrbScreenDisp⇒rbAllDisp（全データ）に変更したとき
                        {
                            chartPnl.Axes.Left.Visible = false;
                            chartPnl.Axes.Right.Visible = false;
                        }
                        else if (bLeft || bRight)
                        {
                            // Example: the left axis found 98..135 and the sub axis found nothing.
                            // The right axis is then set to 0..1 and shown next to the left one.
                            if (!bLeft)
                            {
                                dblyMin = 0d;
                                dblyMax = 1d;
                                chartPnl.Axes.Left.SetMinMax(dblyMin, dblyMax);
                            }
                            if (!bRight)
                            {
                                dblSubyMin = 0;
                                dblSubyMax = 1;
                                chartPnl.Axes.Right.SetMinMax(dblSubyMin, dblSubyMax);
                            }
                            chartPnl.Axes.Left.Visible = true;
                            chartPnl.Axes.Right.Visible = true;
                        }
                    }
                    // A user-entered step in setting 0 takes precedence. Otherwise CalcIncrement
                    // derives the step from the local dblyMax/dblyMin, which are the values the
                    // passes above computed, not values read back from the axis.
                    if (scaleParamList.Count != 0 && scaleParamList[0].scale)
                    {
                        chartPnl.Axes.Left.Increment = Double.Parse(scaleParamList[0].txtScale);
                    }
                    else
                    {
                        chartPnl.Axes.Left.Increment = CalcIncrement(dblyMax, dblyMin, true);
                    }
                    // The axis bounds are compared as decimals. A zero-height range is widened by
                    // one increment on each side of the local values. Example: every visible value
                    // 100 with increment 5 gives 95..105.
                    if (Convert.ToDecimal(chartPnl.Axes.Left.Minimum) == Convert.ToDecimal(chartPnl.Axes.Left.Maximum))
                    {
                        chartPnl.Axes.Left.SetMinMax(dblyMin - chartPnl.Axes.Left.Increment, dblyMax + chartPnl.Axes.Left.Increment);
                    }
                    // Only the combo styles set a right-axis increment and widen a zero-height
                    // right range. Other styles leave the right axis increment unchanged.
                    if (frmInf.FunctionInfo.DispStyle == "rbStyleCombo" ||
                        frmInf.FunctionInfo.DispStyle == "rbStyleComboSaya")
                    {
                        if (scaleParamList.Count > 1 && scaleParamList[1].scale)
                        {
                            chartPnl.Axes.Right.Increment = Double.Parse(scaleParamList[1].txtScale);
                        }
                        else
                        {
                            chartPnl.Axes.Right.Increment = CalcIncrement(dblSubyMax, dblSubyMin, false);
                        }

                        if (Convert.ToDecimal(chartPnl.Axes.Right.Minimum) == Convert.ToDecimal(chartPnl.Axes.Right.Maximum))
                        {
                            chartPnl.Axes.Right.SetMinMax(dblSubyMin - chartPnl.Axes.Right.Increment, dblSubyMax + chartPnl.Axes.Right.Increment);
                        }
                    }

                    // Price volume is recalculated only when rbPriVol is the selected indicator,
                    // volflg is set and CPInf really is a PriceVolume. The call runs after the
                    // axis ranges above are final.
                    if (cpParam.rbName == "rbPriVol")
                    {
                        if (mstRefcd.volflg && CPInf != null)
                        {
                            PriceVolume priceVolume = CPInf as PriceVolume;
                            if (priceVolume != null)
                            {
                                priceVolume.PriceVolumeCalc(this, cpParam);
                            }
                        }
                    }
                    // SetSubRangeView is called only on the time-series path, once the main axes
                    // are done.
                    SetSubRangeView();
                }
                // The repaint request covers both the time-series and the non-time-series paths.
                chartPnl.Invalidate();
            }
            catch (Exception ex){
                // The exception is only logged. The chart keeps whatever axis state had been set
                // before the failure.
                Log4e.err("SetYrangeView Exception=>", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// 非時系列チャートの縦軸の範囲を設定する
        /// </summary>
        private void SetYrangeViewNontime()
        {
            // Nothing changes when no non-time-series data object is loaded. viewVolumeData is
            // read next without a null check, so it must exist whenever NONTIMEInf does.
            if (NONTIMEInf == null) return;

            double max = 0;
            double min = 0;
            // With no rows, the left axis is hidden with a placeholder 0..1 range, and increments
            // and margins are left untouched.
            if (viewVolumeData.Count == 0)
            {
                max = 1d;
                min = 0d;
                chartPnl.Axes.Left.Visible = false;
                chartPnl.Axes.Left.SetMinMax(min, max);
                return;
            }

            // nCount starts at frmInf.AsiCount and is lowered to the list length when the list is
            // shorter. The PnfSet branch uses it as the window length.
            int nCount = frmInf.AsiCount;
            if (scaleParamList.Count == 0 ||
                string.IsNullOrEmpty(scaleParamList[0].scaleCnf) ||
                scaleParamList[0].scaleCnf == "rbScreenDisp")
            {   // 軸設定|画面表示区間、初回表示
                if (frmInf.Asi == Chartinf.AsiType.paf)
                {
                    PnfSet nontimeInf = NONTIMEInf as PnfSet;
                    if (nontimeInf != null)
                    {
                        if (nontimeInf.pnfList.Count == 0)
                            return;

                        if (nontimeInf.pnfList.Count < frmInf.AsiCount)
                        {
                            nCount = nontimeInf.pnfList.Count;
                        }

                        // The window is nCount entries starting at PosMin. Half of Option2 pads
                        // each end. Example: highest high 1200, lowest low 1100 and Option2 "20"
                        // give 1090..1210.
                        max = nontimeInf.pnfList.Skip(PosMin).Take(nCount).Max(X => X.HighValue) + (Convert.ToDouble(stockInfoList[0].Option2) / 2);
                        min = nontimeInf.pnfList.Skip(PosMin).Take(nCount).Min(X => X.LowValue) - (Convert.ToDouble(stockInfoList[0].Option2) / 2);
                    }
                }
                else if (frmInf.Asi == Chartinf.AsiType.renko)
                {
                    RenkoSet nontimeInf = NONTIMEInf as RenkoSet;
                    if (nontimeInf != null)
                    {
                        if (nontimeInf.bricks == null || nontimeInf.bricks.Count == 0)
                            return;

                        if (nontimeInf.bricks.Count < frmInf.AsiCount)
                        {
                            nCount = nontimeInf.bricks.Count;
                        }

                        // Renko bricks are filtered by index PosMin..PosMax inclusive. The top is
                        // the largest brick value plus one BoxSize, and the bottom is the smallest
                        // value as is. Example: bricks 100, 110, 120 with BoxSize 10 give
                        // 100..130.
                        var datas = nontimeInf.bricks
                            .Select((value, index) => new { value, index })
                            .Where(x => x.index >= PosMin && x.index <= PosMax)
                            .Select(x => x.value).ToList();

                        max = datas.Max() + nontimeInf.renko.BoxSize;
                        min = datas.Min();
                    }
                }
                else if (frmInf.Asi == Chartinf.AsiType.kagi)
                {
                    KagiSet nontimeInf = NONTIMEInf as KagiSet;
                    if (nontimeInf != null)
                    {
                        if (nontimeInf.kagi.PointsGroup == null || nontimeInf.kagi.PointsGroup.Count == 0)
                            return;

                        // For kagi, nCount is capped by GetPointListCnt.
                        if (nontimeInf.GetPointListCnt() < frmInf.AsiCount)
                        {
                            nCount = nontimeInf.GetPointListCnt();
                        }

                        // Kagi groups are filtered by BoxIdx, and both start and end Y are taken
                        // because a segment can run either up or down. If no group falls in the
                        // visible range, every group is used instead.
                        var tmp = nontimeInf.kagi.PointsGroup.Where(x => x.BoxIdx >= PosMin && x.BoxIdx <= PosMax).ToArray();
                        if (tmp.Length == 0)
                            tmp = nontimeInf.kagi.PointsGroup.ToArray();

                        // Example: groups running 100→120 and 120→90 give min 90 and max 120,
                        // whichever direction each segment takes.
                        min = Math.Min(tmp.Min(x => x.valueStart.Y), tmp.Min(x => x.valueEnd.Y));
                        max = Math.Max(tmp.Max(x => x.valueStart.Y), tmp.Max(x => x.valueEnd.Y));
                    }
                }
            }
            else if (scaleParamList[0].scaleCnf == "rbUserCnf")
            {   // 軸設定|最小、最大
                // The entered bounds are used directly. Text that does not parse throws out of
                // this method into the caller's catch block.
                max = Double.Parse(scaleParamList[0].txtMax);
                min = Double.Parse(scaleParamList[0].txtMin);
            }
            else if (scaleParamList[0].scaleCnf == "rbAllData")
            {   // 軸設定|すべてのデータ
                // The all-data branches apply the same formulas as the screen branches, but over
                // the whole list without a PosMin window. The Option2 half-step padding and the
                // BoxSize top margin still apply.
                if (frmInf.Asi == Chartinf.AsiType.paf)
                {
                    PnfSet nontimeInf = NONTIMEInf as PnfSet;
                    if (nontimeInf != null)
                    {
                        if (nontimeInf.pnfList.Count == 0)
                            return;

                        max = nontimeInf.pnfList.Max(X => X.HighValue) + (Convert.ToDouble(stockInfoList[0].Option2) / 2);
                        min = nontimeInf.pnfList.Min(X => X.LowValue) - (Convert.ToDouble(stockInfoList[0].Option2) / 2);
                    }
                }
                else if (frmInf.Asi == Chartinf.AsiType.renko)
                {
                    RenkoSet nontimeInf = NONTIMEInf as RenkoSet;
                    if (nontimeInf != null)
                    {
                        if (nontimeInf.bricks == null || nontimeInf.bricks.Count == 0)
                            return;

                        max = nontimeInf.bricks.Max() + ((RenkoSet)NONTIMEInf).renko.BoxSize;
                        min = nontimeInf.bricks.Min();
                    }
                }
                else if (frmInf.Asi == Chartinf.AsiType.kagi)
                {
                    KagiSet nontimeInf = NONTIMEInf as KagiSet;
                    if (nontimeInf != null)
                    {
                        // The kagi emptiness check uses GetPointListCnt here, not the PointsGroup
                        // count used in the screen branch.
                        if (nontimeInf.GetPointListCnt() == 0)
                            return;

                        min = Math.Min(nontimeInf.kagi.PointsGroup.Min(x => x.valueStart.Y), nontimeInf.kagi.PointsGroup.Min(x => x.valueEnd.Y));
                        max = Math.Max(nontimeInf.kagi.PointsGroup.Max(x => x.valueStart.Y), nontimeInf.kagi.PointsGroup.Max(x => x.valueEnd.Y));
                    }
                }
            }

            // A user-entered step takes precedence. Otherwise CalcIncrementPAF derives the step
            // from the computed min and max.
            if (scaleParamList.Count != 0 && scaleParamList[0].scale)
            {
                chartPnl.Axes.Left.Increment = Double.Parse(scaleParamList[0].txtScale);
            }
            else
            {
                chartPnl.Axes.Left.Increment = CalcIncrementPAF(max, min);
            }
            // A zero-height range is widened by one increment on each side. Example: min = max =
            // 500 with increment 10 gives 490..510.
            if (Convert.ToDecimal(min) == Convert.ToDecimal(max))
            {
                chartPnl.Axes.Left.SetMinMax(min - chartPnl.Axes.Left.Increment, max + chartPnl.Axes.Left.Increment);
            }
            else
            {
                chartPnl.Axes.Left.SetMinMax(min, max);
            }

            // Non-time-series charts get no margin at either end, unlike the one-pixel bottom
            // margin on the time-series path.
            chartPnl.Axes.Left.MinimumOffset = 0;
            chartPnl.Axes.Left.MaximumOffset = 0;

            // The axis is hidden when the panel is under 70 pixels tall and shown otherwise,
            // whatever range was set.
            if (chartPnl.Height < 70)
            {
                chartPnl.Axes.Left.Visible = false;
            }
            else
            {
                chartPnl.Axes.Left.Visible = true;
            }
        }
        /// <summary>
        /// For the non-time-series type, only mainSeries is resized, according to its Asi kind.
        /// Otherwise every series in the panel is checked: candles, parabolic markers and the three
        /// named volume series. Sizes come from GetSeriesWidth, which depends on the current
        /// horizontal spacing.
        /// </summary>
        private void SetSeriesWidth()
        {
            int lineWidth = GetSeriesWidth();
            if (frmInf.FunctionInfo.ChartTypeNm == "非時系列")
            {
                if (frmInf.Asi == Chartinf.AsiType.paf && mainSeries != null)
                {
                    PointFigure series = mainSeries as PointFigure;
                    if (series != null)
                    {
                        // PnfSet symbols get the bar width horizontally and GetSeriesHeight
                        // vertically, so their size follows both axes.
                        series.UpSymbol.HorizSize = lineWidth;
                        series.DownSymbol.HorizSize = lineWidth;

                        var height = GetSeriesHeight();
                        series.UpSymbol.VertSize = height;
                        series.DownSymbol.VertSize = height;
                    }
                }
                else if (frmInf.Asi == Chartinf.AsiType.shinne && mainSeries != null)
                {
                    Candle candleSeries = mainSeries as Candle;
                    if (candleSeries != null)
                    {
                        candleSeries.CandleWidth = lineWidth;
                    }
                }
                else if (frmInf.Asi == Chartinf.AsiType.renko && mainSeries != null)
                {
                    Renko chartSeries = mainSeries as Renko;
                    if (chartSeries != null)
                    {
                        chartSeries.Pointer.HorizSize = lineWidth;
                    }
                }
                else if (frmInf.Asi == Chartinf.AsiType.kagi && mainSeries != null)
                {
                    Kagi chartSeries = mainSeries as Kagi;
                    if (chartSeries != null)
                    {
                        chartSeries.Pointer.HorizSize = lineWidth;
                    }
                }
            }
            else
            {
                foreach (Steema.TeeChart.Styles.Series series in this.chartPnl.Series)
                {
                    if (series is Candle)
                    {   // △ キャンドル
                        Candle chartSeries = series as Candle;
                        if (lineWidth == 1)
                            lineWidth++; // ローソク足のクリックの幅感知幅が1足らずで出来ないので1足す

                        // The width is at least the high-low pen width and is then made even.
                        // Example: lineWidth 1 becomes 2 and stays 2. lineWidth 7 with pen width 1
                        // gives 7, then 6. The bump to lineWidth persists for later series in this
                        // loop.
                        chartSeries.CandleWidth = Math.Max(lineWidth, chartSeries.HighLowPen.Width);
                        if ((chartSeries.CandleWidth % 2) != 0)
                            chartSeries.CandleWidth--; // 奇数だと描画がぎこちないため偶数にする

                    }
                    else if (series is Points && cpParam != null && cpParam.rbName == "rbPara" && series.Title == cpParam.rbName)
                    {   // △ パラボリック
                        Points chartSeries = series as Points;

                        // Parabolic markers are half the bar width, at least 1. Example: width 5
                        // gives 2, and width 1 gives 0, raised to 1.
                        int height = (lineWidth) / 2;
                        if (height == 0)
                            height = 1;
                        chartSeries.Pointer.VertSize = height;
                        chartSeries.Pointer.HorizSize = height;

                    }
                    else if (series is Volume)
                    {   // △ 出来高
                        Volume chartSeries = series as Volume;

                        // Only the rbVolUp, rbVolDn and rbStyleComboSayabo volume series are
                        // resized. Each gets the base width plus an extra width from
                        // Master.GetRgbLineWidth for its colour setting, and other Volume series
                        // keep their pen width.
                        if (indParam1 != null &&indParam1.rbName == "rbVolUp" && series.Title == indParam1.rbName)
                        {
                            chartSeries.LinePen.Width = lineWidth + Master.GetRgbLineWidth(indParam1.indicatorLine[0].DetailTypeNo, indParam1.indicatorLine[0].TagNm);
                        }
                        else if (indParam2 != null && indParam2.rbName == "rbVolDn" && series.Title == indParam2.rbName)
                        {
                            chartSeries.LinePen.Width = lineWidth + Master.GetRgbLineWidth(indParam2.indicatorLine[0].DetailTypeNo, indParam2.indicatorLine[0].TagNm);
                        }
                        else if (series.Title == "rbStyleComboSayabo")
                        {
                            chartSeries.LinePen.Width = lineWidth + Master.GetRgbLineWidth(
                                Master.ColorControlList["rbStyleComboSayabo"], (Master.RGBNo)series.Tag);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The width is the pixel spacing between positions PosMin and PosMin+1, times a factor,
        /// minus an offset. The default is 0.8 and 1, shinne uses 1.0 and 0, and paf uses 0.4 and
        /// 0. The cast truncates. Example: spacing 12 gives 9.6, then 9, minus 1 = 8 by default, 12
        /// for shinne, and 4 for paf. Anything below 1 becomes 1.
        /// </summary>
        private int GetSeriesWidth()
        {
            decimal mag = Convert.ToDecimal(0.8);
            int sub = 1;
            if (frmInf.Asi == Chartinf.AsiType.shinne)
            {
                mag = Convert.ToDecimal(1.0);
                sub = 0;
            }
            else if (frmInf.Asi == Chartinf.AsiType.paf)
            {
                mag = Convert.ToDecimal(0.4);
                sub = 0;
            }
            int lineWidth = (int)(GetGridInterval(PosMin, PosMin + 1) * mag) - sub;
            if (lineWidth < 1)
            {
                lineWidth = 1;
            }
            return lineWidth;
        }

        /// <summary>
        /// Only paf gets a computed height: the pixel distance covered by half of Option2, measured
        /// upward from the current left-axis minimum. It therefore reflects the range
        /// SetYrangeViewNontime last set. Other types, and results under 1, give 1.
        /// </summary>
        private int GetSeriesHeight()
        {
            int lineHeight = 0;
            if (frmInf.Asi == Chartinf.AsiType.paf)
            {
                lineHeight = Math.Abs(GetLeftGridInterval(chartPnl.Axes.Left.Minimum, chartPnl.Axes.Left.Minimum + Convert.ToDouble(stockInfoList[0].Option2) / 2));
            }

            if (lineHeight < 1)
            {
                lineHeight = 1;
            }
            return lineHeight;
        }
    }
}
