/*
 * Sizes and positions the chart's axes, computes tick increments, sets panel margins, fills the
 * last-bar summary grid, places text annotations, and handles window and snapshot events for the
 * chart form. SetMargin is the main layout path: it sets the top and bottom margins, lets
 * SetCustomAxis stack the custom vertical axes in pixel bands below the main axis, then sets the
 * side margins and calls SetYrangeView. SetSubRangeView groups series by the custom axis they use
 * and sizes each group with a local helper, which snaps the data extent to multiples of
 * CalcIncrement or CalcIncrementVolOpe. Shared form state such as indParam1, indParam2,
 * scaleParamList, frmInf and stockInfoList drives these choices. Snapshot messages pass
 * ChkSnapData before being stored in snapData or snapDataSub.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static zenlezo.DataStorage;
using static zenlezo.Master;
using static zenlezo.MasterStorage;
using System.Threading;
using Steema.TeeChart.Tools;
using Steema.TeeChart.Drawing;
using Steema.TeeChart.Themes;
using Steema.TeeChart.Events;
using Steema.TeeChart.Styles;
using Steema.TeeChart;
using System.Linq;
using System.Threading.Tasks;
using static zenlezo.CommManage;

namespace zenlezo
{
    public partial class ChartFrm : EpForm
    {
        /// <summary>
        /// SubRnWݒ
        /// </summary>
        #region SubRnWݒ
        private void SetSubRangeView()
        {
            // ̐ݒl擾
            if (chartPnl.Axes.Custom.Count == 0)
                return;

            // RX^ɕ
            List<Series> pl_series = new List<Series>();
            // The pl_ lists take series tied to indParam1.rbName and the p1_ lists take those tied
            // to indParam2.rbName. The Dr variants hold series whose axis has OtherSide set, so an
            // indicator's two side scales are sized separately. p2_series holds the fixed
            // sub-style series.
            List<Series> pl_seriesDr = new List<Series>();
            List<Series> p1_series = new List<Series>();
            List<Series> p1_seriesDr = new List<Series>();
            List<Series> p2_series = new List<Series>();

            // Only series bound to a custom vertical axis are looked at; series on the main left
            // and right axes are left alone here.
            foreach (Series sValue in chartPnl.Series)
            {
                if (sValue.CustomVertAxis != null)
                {
                    if (sValue.CustomVertAxis.Labels.Items.Count > 0)
                    {
                        if (sValue.Title == "rbRSIUp" || sValue.Title == "rbRSIDn" || sValue.Title == "rbRSISUp" || sValue.Title == "rbRSISDn" ||
                           sValue.Title == "rbSTKDUp" || sValue.Title == "rbSTKDDn" || sValue.Title == "rbSTDSDUp" || sValue.Title == "rbSTDSDDn" ||
                           sValue.Title == "rbRCIUp" || sValue.Title == "rbRCIDn")
                        {
                            // For these band-type titles the axis range is pinned to the first and
                            // last label values, so labels 0,30,70,100 give 0..100. Labels must
                            // therefore be in ascending order. The continue keeps such series out
                            // of every group below.
                            sValue.CustomVertAxis.SetMinMax(sValue.CustomVertAxis.Labels.Items[0].Value, sValue.CustomVertAxis.Labels.Items[sValue.CustomVertAxis.Labels.Items.Count - 1].Value);
                            continue;
                        }
                    }

                    // The series title and the axis title must both end with rbName. The
                    // empty-name check matters because EndsWith("") is true for every string, so
                    // without it all series would match.
                    if (indParam1.rbName != "" && sValue.Title != null && sValue.Title.EndsWith(indParam1.rbName) && sValue.CustomVertAxis.Title.Text.EndsWith(indParam1.rbName))
                    {
                        if (!sValue.CustomVertAxis.OtherSide)
                            pl_series.Add(sValue);
                        else
                            pl_seriesDr.Add(sValue);
                    }

                    if (indParam2.rbName != "" && sValue.Title != null && sValue.Title.EndsWith(indParam2.rbName) && sValue.CustomVertAxis.Title.Text.EndsWith(indParam2.rbName))
                    {
                        if (!sValue.CustomVertAxis.OtherSide)
                            p1_series.Add(sValue);
                        else
                            p1_seriesDr.Add(sValue);
                    }
                    // The checks are not exclusive, so one series could be added both to an
                    // indicator group and to p2_series.
                    if (sValue.Title != null)
                    {
                        if (sValue.Title == "rbStyleUpDnSub" || sValue.Title == "rbStyleComboSayabo")
                            p2_series.Add(sValue);
                    }
                }
            }

            this.chartPnl.Draw();

            // Each group is sized only when it is non-empty, because setFunc reads series[0]
            // unconditionally.
            if (pl_series.Count > 0)
                setFunc(pl_series);
            if (pl_seriesDr.Count > 0)
                setFunc(pl_seriesDr);
            if (p1_series.Count > 0)
                setFunc(p1_series);
            if (p1_seriesDr.Count > 0)
                setFunc(p1_seriesDr);

            // The rbStyleUpDnSub pane follows the second scale setting, scaleParamList[1]:
            // user-entered bounds, all-data bounds, or automatic sizing. It assumes Custom[0] is
            // the axis of that series.
            if (p2_series.Count > 0 )
            {
                //  㔼JX^Ȃꍇ
                if (p2_series[0].Title == "rbStyleUpDnSub")
                {
                    double max = 0;
                    double min = 0;

                    if (scaleParamList.Count > 1 && scaleParamList[1].scaleCnf == "rbUserCnfSub")
                    {
                        // The text fields go through Double.Parse, so non-numeric input throws a
                        // FormatException here. The increment comes from txtScale when the scale
                        // flag is set, otherwise from CalcIncrement.
                        max = Double.Parse(scaleParamList[1].txtMax);
                        min = Double.Parse(scaleParamList[1].txtMin);
                        this.chartPnl.Axes.Custom[0].SetMinMax(min, max);
                        if (scaleParamList[1].scale)
                            this.chartPnl.Axes.Custom[0].Increment =Double.Parse(scaleParamList[1].txtScale);
                        else
                            this.chartPnl.Axes.Custom[0].Increment = CalcIncrement(max, min);
                    }
                    // S݈ꂽύꍇ
                    else if (scaleParamList.Count > 1 && scaleParamList[1].scaleCnf == "rbAllDataSub")
                    {
                        // The all-data mode reads the axis' own data extent. If min equals max
                        // (for example both 50 with increment 5), the range is widened by one
                        // increment to 45..55 so the axis does not collapse.
                        max = this.chartPnl.Axes.Custom[0].MaxYValue;
                        min = this.chartPnl.Axes.Custom[0].MinYValue;
                        if (scaleParamList[1].scale)
                            this.chartPnl.Axes.Custom[0].Increment = Double.Parse(scaleParamList[1].txtScale);
                        else
                            this.chartPnl.Axes.Custom[0].Increment = CalcIncrement(max, min);

                        if (Convert.ToDecimal(min) == Convert.ToDecimal(max))
                            this.chartPnl.Axes.Custom[0].SetMinMax(min - this.chartPnl.Axes.Custom[0].Increment, max + this.chartPnl.Axes.Custom[0].Increment);

                        else
                            this.chartPnl.Axes.Custom[0].SetMinMax(min, max);
                    }
                    else
                    {
                        // Automatic sizing goes through setFunc, and a user increment, if enabled,
                        // then overrides the computed one.
                        setFunc(p2_series);
                        if(scaleParamList.Count > 1 && scaleParamList[1].scale)
                            this.chartPnl.Axes.Custom[0].Increment = Double.Parse(scaleParamList[1].txtScale);
                    }
                }
                else
                {
                    setFunc(p2_series);
                }
            }

                // Repaints the chart so the new axis ranges and increments take effect.
                this.chartPnl.Invalidate();

            // Combines the extents of all series in a group over PosMin..PosMax, rounds them
            // outward to multiples of an increment, and applies the result to
            // series[0].CustomVertAxis. Every series in the group is assumed to share that axis.
            void setFunc(List<Series> series)
            {
                double max = AXIS_MAX;
                double min = AXIS_MIN;

                double maxRange = 0;
                double minRange = 0;

                // ݒlɐ񂪂Ȃꍇ
                bool noSelectFlg = false;

                foreach (var s in series)
                {
                    double _max = 0;
                    double _min = 0;
                    FindMinMax(s, PosMin, PosMax, out _min, out _max);

                    if (_max > max)
                        max = _max;
                    if (_min < min)
                        min = _min;
                }

                if ((max == 0 && min == 0) || (min == AXIS_MIN && max == AXIS_MAX))
                {
                    noSelectFlg = true;
                    min = 0;
                    max = 0;
                }

                // With no data, or an empty first series, the axis gets a fixed 0..1 range with
                // increment 1. Its visibility then follows the main left axis, except on "サヤチャート"
                // charts, where a non-candle axis is forced visible while the left axis is shown.
                if (noSelectFlg || series[0].Count == 0)
                {
                    series[0].CustomVertAxis.Increment = 1;
                    series[0].CustomVertAxis.SetMinMax(0, 1);
                    if (frmInf.FunctionInfo.ChartTypeNm == "サヤチャート" && series[0].Title != "rbStyleSayaCandle" && !series[0].CustomVertAxis.Visible && chartPnl.Axes.Left.Visible)
                    {
                        series[0].CustomVertAxis.Visible = true;
                    }
                    else if (!chartPnl.Axes.Left.Visible)
                    {
                        series[0].CustomVertAxis.Visible = false;
                    }
                }
                else
                {
                    series[0].CustomVertAxis.Visible = true;
                    if ((min == 0 && max == 0) || (max == AXIS_MAX && min == AXIS_MIN))
                    {
                        max = 1;
                        min = 0;
                    }
                    double inc = 0;

                    // ϒ̉
                    if (series[0] is Steema.TeeChart.Styles.Volume || ((series[0].Title == "rbVolUp" || series[0].Title == "rbVolDn") && series[0].CustomVertAxis.OtherSide))
                    {
                        // Volume scales always include zero. An all-negative extent gets max 0,
                        // and an all-positive extent such as 120..980 becomes 0..980.
                        if (max < 0 && min < 0)
                        {
                            max = 0;
                        }
                        else if (max > 0 && min > 0)
                        {
                            min = 0;
                        }

                    }

                    // The rbVolUp and rbVolDn series always start at 0 and take their step from
                    // the maximum alone.
                    if (series[0].Title == "rbVolUp" || series[0].Title == "rbVolDn")
                    {
                        min = 0;
                        inc = CalcIncrementVolOpe(max);
                    }
                    else 
                    {
                        inc = CalcIncrement(max, min);
                    }

                    // Decimal arithmetic avoids binary rounding when snapping. Example: max 987,
                    // min 12 gives range 975, so CalcIncrement returns 200; then maxRange =
                    // ceil(987/200)*200 = 1000 and minRange = floor(12/200)*200 = 0.
                    maxRange = Decimal.ToDouble(Math.Ceiling(Convert.ToDecimal(max) / Convert.ToDecimal(inc)) * Convert.ToDecimal(inc));
                    minRange = Decimal.ToDouble(Math.Floor(Convert.ToDecimal(min) / Convert.ToDecimal(inc)) * Convert.ToDecimal(inc));

                    series[0].CustomVertAxis.Increment = inc;

                    // When both ends snap to the same value, the range is widened by one increment
                    // on each side to keep a nonzero span.
                    if (Convert.ToDecimal(minRange) == Convert.ToDecimal(maxRange))
                        series[0].CustomVertAxis.SetMinMax((minRange - inc), (maxRange + inc));
                    else
                        series[0].CustomVertAxis.SetMinMax((minRange), (maxRange));

                    //  㔼JX^Ȃꍇ
                    if (frmInf.FunctionInfo.ChartTypeNm == "サヤチャート" && series[0].Title != "rbStyleSayaCandle" && !chartPnl.Axes.Left.Visible)
                    {
                        // On "サヤチャート" charts with the left axis hidden, the left axis is brought
                        // back with a neutral 0..1 scale.
                        chartPnl.Axes.Left.Increment = 1;
                        chartPnl.Axes.Left.SetMinMax(0, 1);
                        chartPnl.Axes.Left.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// ݒ͒CL[
        /// </summary>
        /// <param name="maxD"></param>
        /// <param name="minD"></param>
        /// <returns></returns>
        private double CalcIncrement(double maxD, double minD, bool mainFlg = true)
        {
            // Works on the decimal range. Ranges of 4 or more get a 1, 2 or 5 times power-of-ten
            // step taken from the leading digit of range/4. Smaller ranges depend on the display
            // decimals. The result is never below minmoveTrans.
            decimal range = Convert.ToDecimal(maxD) - Convert.ToDecimal(minD);

            string maxDStr = range.ToString("#0.######");

            // Ǐグ̒ݒ
            int digit = Commons.GetDigit(Commons.DispDecpList[mainFlg? mstRefcd.dispdecp : mstRefcdSub.dispdecp].ToString());
            // digit is the decimal-place count of the display setting, taken from mstRefcd or,
            // when mainFlg is false, mstRefcdSub. minmoveTrans is the matching minimum step and
            // acts as the floor of the result.
            decimal minmoveTrans = mainFlg? Commons.GetTransUnit(mstRefcd.dispdecp, mstRefcd.minmove) : Commons.GetTransUnit(mstRefcdSub.dispdecp, mstRefcdSub.minmove);

            decimal inc = 0;
            if (range >= 4)
            {
                // Example: range 975 gives b = Truncate(975/4) = 243, so l = 2 and f = 2, and inc
                // = 2*100 = 200. Range 2400 gives b = 600, f = 6, so inc = 500. Range 60 gives b =
                // 15, so inc = 10.
                var b = Math.Truncate(Math.Ceiling(range) / 4);
                double l = (b.ToString().Length - 1);
                int f = int.Parse(b.ToString().Substring(0, 1));

                if (f > 4)
                    inc = 5 * (Convert.ToDecimal(Math.Pow(10, l)));
                else if (f > 1)
                    inc = 2 * (Convert.ToDecimal(Math.Pow(10, l)));
                else
                    inc = 1 * (Convert.ToDecimal(Math.Pow(10, l)));
            }
            else
            {
                // ݒ͏̂ݒlgp
                if (digit > 0)
                {
                   // When either bound has decimals, the range is cut into about six steps rounded
                   // up to whole multiples of minmoveTrans. Example: range 0.9 with minmoveTrans
                   // 0.1 gives 0.15, rounded up to 0.2.
                   if (Commons.GetDigit(maxD.ToString()) > 0 || Commons.GetDigit(minD.ToString()) > 0 )
                    {
                        inc = Math.Ceiling(range / 6 / minmoveTrans) * minmoveTrans;
                    }
                    else
                    {
                        // Otherwise the step is half the power of ten of the range's integer digit
                        // count; range 3 formats as "3", so the step is 10^0/2 = 0.5.
                        inc = Convert.ToDecimal(Math.Pow(10, (decimal.Parse(maxDStr).ToString("#").Length - 1)) / 2);
                    }
                }
                else
                {
                    inc = Convert.ToDecimal(Math.Pow(10, (decimal.Parse(maxDStr).ToString("#").Length - 1)) / 2);
                }

            }

            // Clamps the step to the minimum step of the instrument.
            if (inc < minmoveTrans)
                return Decimal.ToDouble(minmoveTrans);
            else
                return Decimal.ToDouble(inc);
        }

        /// <summary>
        /// ݒ͒CL[(pAF)
        /// </summary>
        /// <param name="maxD"></param>
        /// <param name="minD"></param>
        /// <returns></returns>
        private double CalcIncrementPAF(double maxD, double minD)
        {
            // The base step is the box size for point-and-figure and renko, the reversal amount
            // for kagi, and 0 when NONTIMEInf is none of these. Equal bounds return the base step
            // directly.
            decimal inc = 0;
            // ݒ͈юʒu͎CL[
            if (NONTIMEInf != null)
            {
                if (NONTIMEInf is PnfSet)
                {
                    PnfSet pnf = (PnfSet)NONTIMEInf;
                    inc = Convert.ToDecimal(pnf.pnf.BoxSize);
                }
                else if (NONTIMEInf is RenkoSet)
                {
                    RenkoSet renko = (RenkoSet)NONTIMEInf;
                    inc = Convert.ToDecimal(renko.renko.BoxSize);
                }
                else if (NONTIMEInf is KagiSet)
                {
                    KagiSet kagi = (KagiSet)NONTIMEInf;
                    inc = Convert.ToDecimal(kagi.kagi.ReversalAmount);
                }
            }
            if (Convert.ToDecimal(maxD) == Convert.ToDecimal(minD))
                return Decimal.ToDouble(inc);

            Decimal height = this.chartPnl.Height;
            // A zero height would make Math.Ceiling(height / 100) zero and the division below
            // fail; with height 1 it becomes one band.
            if (height == 0)
                height = 1;

            // The range is split into ceil(height/100) bands, each rounded up to a multiple of the
            // step. Example: height 450 gives 5 bands, range 100 with box 3 gives 20/3, rounded up
            // to 7 boxes, so 21.
            Decimal range = Math.Ceiling((Convert.ToDecimal(maxD) - Convert.ToDecimal(minD)) / Math.Ceiling(height / 100) / inc) * inc;

            if (range < inc)
                return Decimal.ToDouble(inc);
            else
                return Decimal.ToDouble(range);
        }

        /// <summary>
        /// ʐݒ͒CL[
        /// </summary>
        /// <param name="maxD"></param>
        /// <returns></returns>
        private double CalcIncrementVolOpe(double maxD)
        {
            // l3̈Ȃ
            int keta = maxD.ToString().Length - 1;
            // keta is one less than the length of maxD's text, so roundD rounds maxD up at its
            // leading digit: 4321 has keta 3, giving ceil(4.321)*1000 = 5000. A decimal point or
            // sign in the text adds to that length.
            Decimal roundD = Math.Ceiling(Convert.ToDecimal(maxD) / Convert.ToDecimal( Math.Pow(10, keta))) * Convert.ToDecimal(Math.Pow(10, keta));

            Decimal ret = 0;

            // 4,3,5,2,7̏ŕ
            List<int> INC_DIV = new List<int> { 4, 3, 5, 2, 7 };
            // A leading digit of 3 or 4 is tried first as the divisor, so 3000 is split into three
            // steps before the fixed 4,3,5,2,7 order.
            int firstNum = int.Parse(roundD.ToString()[0].ToString());
            if (2 < firstNum && firstNum < 5)
                INC_DIV.Insert(0, firstNum);

            // Each divisor yields num = roundD/divisor, floored to a multiple of 0.5 at num's
            // leading digit. The first whole result of at least 1 from a whole num is returned.
            // For 5000 and divisor 4: num 1250, 1.25 floors to 1.0, ret 1000.
            for (int i = 0; i < INC_DIV.Count; i++)
            {
                Decimal num = Convert.ToDecimal(roundD / INC_DIV[i]);
                int cnt = num.ToString("#0").Length - 1;

                ret = (Math.Floor(num / Convert.ToDecimal(Math.Pow(10, cnt)) / Convert.ToDecimal(0.5))) * Convert.ToDecimal(0.5) * Convert.ToDecimal(Math.Pow(10, cnt));

                // 𖞂킹ꍇ͏I
                if (ret >= 1 && ret == Decimal.Round(ret) && num == Decimal.Round(num))
                    return Decimal.ToDouble(ret);
            }

            // If no divisor qualified, a last result of at most 1 gives step 1; otherwise half of
            // maxD, truncated.
            if (ret <= 1)
                return 1;

            return Math.Truncate(maxD / 2);
        }
        #endregion
        /// <summary>
        /// Mtݒ
        /// </summary>
        /// <param name="flg"></param>
        #region SetMargin
        public void SetMargin(bool flg = true)
        {
            //ڕqꍇ͊ݒ𔲂
            if (this.IsDisposed)
                return;

            // With flg false, both this draw and the one inside SetCustomAxis are skipped, so
            // layout runs on the last drawn state.
            if (flg) chartPnl.Draw();

            
            // Margins are measured in heights of an "A" in the left-axis label font. The top
            // margin is one such height for rbPriVol and 2.1 heights otherwise, so 12 px text
            // gives 12 or 25.
            if (cpParam != null && cpParam.rbName == "rbPriVol")
                chartPnl.Panel.MarginTop = (int)chartPnl.Graphics3D.TextHeight(chartPnl.Axes.Left.Labels.Font, "A");
            else
                chartPnl.Panel.MarginTop = (int)(chartPnl.Graphics3D.TextHeight(chartPnl.Axes.Left.Labels.Font, "A") * 2.1);
            // The bottom margin is zero when either indicator pane is shown or the combo saya
            // style is used. Otherwise it is 1.3 text heights for rbStyleUpDn, 1.1 for "非時系列", and
            // 2.1 in all other cases.
            if (indParam1.dispChk || indParam2.dispChk || frmInf.FunctionInfo.DispStyle == "rbStyleComboSaya")
            {
                chartPnl.Panel.MarginBottom = 0;
            }
            else if (frmInf.FunctionInfo.DispStyle == "rbStyleUpDn")
            {
                chartPnl.Panel.MarginBottom = (int)(chartPnl.Graphics3D.TextHeight(chartPnl.Axes.Left.Labels.Font, "A") * 1.3);
            }
            else if (frmInf.FunctionInfo.ChartTypeNm == "非時系列")
            {
                chartPnl.Panel.MarginBottom = (int)(chartPnl.Graphics3D.TextHeight(chartPnl.Axes.Left.Labels.Font, "A") * 1.1);
            }
            else
            {
                chartPnl.Panel.MarginBottom = (int)(chartPnl.Graphics3D.TextHeight(chartPnl.Axes.Left.Labels.Font, "A") * 2.1);
            }

            // The custom axes must be laid out after MarginBottom is set, because SetCustomAxis
            // reads it to find the bottom of the panes.
            SetCustomAxis(flg);

            chartPnl.Panel.MarginLeft = GetMarginLeft();
            chartPnl.Panel.MarginRight = GetMarginRight();

            SetYrangeView();
        }
        #endregion
        #region CustomZiݒ
        /// <summary>
        /// Splits the chart height between the main left axis and the stacked custom axes. It then
        /// assigns each custom axis a start and end offset measured from the top of the left axis.
        /// </summary>
        private void SetCustomAxis(bool flg = true)
        {
            // Without custom axes, the main axis takes the full height and the bottom axis sits at
            // its base.
            if (chartPnl.Axes.Custom.Count == 0)
            {
                this.chartPnl.Axes.Left.EndPosition = 100;
                this.chartPnl.Axes.Bottom.RelativePosition = 0;
                if(this.chartPnl.Axes.Right.Visible)
                {
                    chartPnl.Axes.Right.EndPosition = 100;
                }
                return;
            }

            // The main axis share depends on the window height relative to its screen. Under a
            // third of the screen gives 40 (35 for rbStyleUpDn), under half gives 50 (40), and
            // otherwise 60 (45).
            if (this.Height < System.Windows.Forms.Screen.GetBounds(this).Height / 3)
            {
                if (frmInf.FunctionInfo.DispStyle == "rbStyleUpDn")
                    this.chartPnl.Axes.Left.EndPosition = 35;
                else
                    this.chartPnl.Axes.Left.EndPosition = 40;
            }
            else if (this.Height < System.Windows.Forms.Screen.GetBounds(this).Height / 2)
            {
                if (frmInf.FunctionInfo.DispStyle == "rbStyleUpDn")
                    this.chartPnl.Axes.Left.EndPosition = 40;
                else
                    this.chartPnl.Axes.Left.EndPosition = 50;
            }
            else
            {
                if (frmInf.FunctionInfo.DispStyle == "rbStyleUpDn")
                    this.chartPnl.Axes.Left.EndPosition = 45;
                else
                    this.chartPnl.Axes.Left.EndPosition = 60;
            }
            // The bottom axis is moved up by the remaining share, so EndPosition 60 gives
            // RelativePosition 40. The right axis is kept level with the left one.
            this.chartPnl.Axes.Bottom.RelativePosition = 100 - chartPnl.Axes.Left.EndPosition;

            if (this.chartPnl.Axes.Right.Visible)
            {
                chartPnl.Axes.Right.EndPosition = chartPnl.Axes.Left.EndPosition;
            }

            // Drawing here refreshes IStartPos and IEndPos, which the pixel calculations below
            // read.
            if (flg) this.chartPnl.Draw();

            // start is the main axis' pixel height, and end is the distance from the top of that
            // axis down to the bottom margin; both are offsets from IStartPos.
            double start = chartPnl.Axes.Left.IEndPos - chartPnl.Axes.Left.IStartPos;
            double end = this.chartPnl.Bottom - this.chartPnl.Panel.MarginBottom - chartPnl.Axes.Left.IStartPos;
            double index = start;

            int textHeight = (int)chartPnl.Graphics3D.TextHeight(this.chartPnl.Axes.Left.Labels.Font, "A");
            // Panes are separated by a gap three text lines high.
            int MARGIN_HEIGHT = textHeight * 3;

            // Axes are placed in collection order. A left-side axis opens a new pane starting one
            // gap below the previous end, while an OtherSide axis reuses the preceding start and
            // shares that pane.
            for (int i = 0; i < chartPnl.Axes.Custom.Count; i++)
            {
                // ԂɂȂ΁AVg\ʒuύX
                if (!chartPnl.Axes.Custom[i].OtherSide)
                {
                    start = index;
                    start += MARGIN_HEIGHT;
                }
                // Ot̏ꍇP_ݒ
                if (indParam2.dispChk && indParam2.rbName == chartPnl.Axes.Custom[i].Title.Text)
                {
                    start = start - textHeight;
                    index = end - textHeight - 2;
                }
                // Ot̏ꍇP_ݒ
                else if (indParam1.dispChk && indParam1.rbName == chartPnl.Axes.Custom[i].Title.Text)
                {
                    // The indParam1 pane runs to the bottom, or to about halfway when indParam2 is
                    // also shown. For example, start 300, end 700, text 12 and MarginBottom 0 give
                    // 300 + 194 - 2 = 492.
                    index = end - textHeight - 2;
                    if (indParam2.dispChk)
                    {
                        index = start + ((int)(end - start - textHeight - chartPnl.Panel.MarginBottom) / 2) - 2;
                    }
                }
                // サヤチャートの買建枠下限
                else if ("rbStyleComboSayabo" == chartPnl.Axes.Custom[i].Title.Text)
                {
                    index = end - textHeight - 2;
                }
                else if ("rbStyleUpDnSub" == chartPnl.Axes.Custom[i].Title.Text)
                {
                    index = end - textHeight - 2;
                }

                // The end is clamped to the bottom limit, and an axis whose start falls below its
                // end is hidden instead of drawn inverted.
                if (index > end)
                    index = end;

                chartPnl.Axes.Custom[i].StartPosition = start;
                chartPnl.Axes.Custom[i].EndPosition = index;

                if (start > index)
                    chartPnl.Axes.Custom[i].Visible = false;
                else
                    chartPnl.Axes.Custom[i].Visible = true;

            }
        }

        #endregion
        /// <summary>
        /// ɉ\f\
        /// </summary>
        /// <param name="dtime">t[w</param>
        /// <param name="clearFlg">NA</param>
        #region SetLastData
        private void SetLastData(string dtime, bool clearFlg=false)
        {
            // The grid is hidden for "非時系列" charts, but the cells are still filled below.
            if(frmInf.FunctionInfo.ChartTypeNm == "非時系列")
            {
                this.dataGridView1.Visible = false;
            }
            else
            {
                this.dataGridView1.Visible = true;
            }

            // With no grid rows there is nothing to write into.
            if (this.dataGridView1.RowCount == 0)
                return;

            // All six cells are cleared on request or when the data the chart needs is missing;
            // "サヤチャート" charts also need the saya data.
            if (clearFlg || viewVolumeData == null || viewVolumeData.Count == 0 || (frmInf.FunctionInfo.ChartTypeNm == "サヤチャート" && (viewVolumeDataSaya == null || viewVolumeDataSaya.Count == 0)))
            {
                this.dataGridView1.Rows[0].Cells[0].Value = "";
                this.dataGridView1.Rows[0].Cells[1].Value = "";
                this.dataGridView1.Rows[0].Cells[2].Value = "";
                this.dataGridView1.Rows[0].Cells[3].Value = "";
                this.dataGridView1.Rows[0].Cells[4].Value = "";
                this.dataGridView1.Rows[0].Cells[5].Value = "";
                return;
            }

            CHART_DATA row;

            // The rbStyleSayaCandle style shows the last saya bar; every other style shows the
            // last regular bar.
            if (frmInf.FunctionInfo.DispStyle == "rbStyleSayaCandle")
                row = viewVolumeDataSaya.Last();
            else
                row = viewVolumeData.Last();

            this.dataGridView1.Rows[0].Cells[0].Value = "日付 " + Commons.DateFormatYMDSLA(row.datedisp);

            // A supplied dtime replaces the bar's own time, while the date always comes from the
            // bar.
            if (String.IsNullOrEmpty(dtime))
            {
                this.dataGridView1.Rows[0].Cells[1].Value = "時刻 " + Commons.TimeFormatHMSColon(row.datedisp, "");
            }
            else
            {
                this.dataGridView1.Rows[0].Cells[1].Value = "時刻 " + Commons.TimeFormatHMSColon(dtime, "");
            }

            // Prices use the left axis label format, so the grid matches the axis' decimals.
            this.dataGridView1.Rows[0].Cells[2].Value = "始 " + row.open.ToString(chartPnl.Axes.Left.Labels.ValueFormat);
            this.dataGridView1.Rows[0].Cells[3].Value = "高 " + row.high.ToString(chartPnl.Axes.Left.Labels.ValueFormat);
            this.dataGridView1.Rows[0].Cells[4].Value = "安 " + row.low.ToString(chartPnl.Axes.Left.Labels.ValueFormat);
            // The last cell is labelled 現 when DataCnt.Key is "T", and 終 otherwise.
            if (frmInf.DataCnt.Key == "T")
            {
                this.dataGridView1.Rows[0].Cells[5].Value = "現 " + row.close.ToString(chartPnl.Axes.Left.Labels.ValueFormat);
            }
            else
            {
                this.dataGridView1.Rows[0].Cells[5].Value = "終 " + row.close.ToString(chartPnl.Axes.Left.Labels.ValueFormat);
            }

        }
        #endregion
        /// <summary>
        /// 񎟌\dlFull:"Aff"p
        /// </summary>
        /// <param name="col"></param>
        /// <param name="cts"></param>
        private async void DelayAsyncMethod(int col, CancellationTokenSource cts)
        {
            // Waits REVERSESEC milliseconds and then restores the cell's base background. A
            // cancellation disposes the token source and leaves the color unchanged.
            try
            {
                // ̎ԃ_CGɉݒ肳Ă鎞ԑҋÃf
                await Task.Delay(Program.masterStorage.serverInfo.REVERSESEC, cts.Token);
            }
            catch (TaskCanceledException)
            {
                cts.Dispose();
                return;
            }

            // The grid may have been emptied during the wait, so rows are checked again before
            // writing.
            if (this.dataGridView1.RowCount == 0)
                return;

            this.dataGridView1.Rows[0].Cells[col].Style.BackColor = TxtBaseBackColor;
        }

        /// <summary>
        /// 񎟌Ă荞񐶐zD
        /// </summary>
        /// <param name="infoList"></param>
        /// <param name="scaleRefreshFlg"></param>
        public async void SetStockDialog(List<StockSelectInfo> infoList, bool scaleRefreshFlg=false )
        {
            // waitFlg stays true for the whole reload and is cleared in finally, even after an
            // early return or an exception.
            try
            {
                waitFlg = true;
                // If the master settings cannot be set, the method stops here; finally still
                // resets waitFlg and repaints.
                if (!SetMstRefinfo(infoList)) return;

                if (scaleRefreshFlg)
                    scaleParamList = new List<ScaleParam>();

                stockInfoList = infoList;

                // The new Chartinf takes the new symbols but keeps the previous DataCnt.Key,
                // AsiCount and Asi.
                this.frmInf = new Chartinf(stockInfoList, true, false, this.frmInf.DataCnt.Key, this.frmInf.AsiCount, this.frmInf.Asi);

                this.ChartDispControl(true);
                SetChartInit(false);

                // UIX^XN̍ĊŌ
                await Task.Run(() =>
                {
                    // The Task.Run body immediately marshals back through Invoke, so ChartControl
                    // and Initial run on the UI thread. DoEvents pumps pending messages between
                    // those steps.
                    this.Invoke(new Action(() =>
                    {
                Application.DoEvents();
                        ChartControl(stockInfoList,false);
                        Application.DoEvents();
                        Initial(false);
                        Application.DoEvents();
                    }));
                });
            }
            catch (Exception Ex)
            {
                // The method is async void, so errors are logged here rather than passed back to
                // the caller.
                Log4e.err("SetStockDialog Exception=>" , Ex.Message, Ex.StackTrace);
            }
            finally
            {
                waitFlg = false;
                // 読込中の描画は見出し等を省くので描き直す
                chartPnl.Invalidate();
            }
        }

        /// <summary>
        /// Replaces the scale settings wholesale, then recalculates the vertical range with them.
        /// </summary>
        public void SetScale(List<ScaleParam> scaleParam)
        {
            scaleParamList = scaleParam;
            SetYrangeView();
        }


        #region RectangleToolݒ
        /// <summary>
        /// TeeChartݒxg
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="text"></param>
        /// <param name="rt"></param>
        /// <param name="fd"></param>
        internal void SetComment(int x, int y, string text, RectangleTool rt, FontDialog fd)
        {
            // A missing tool is created at (x, y). Its Tag comes from InitShape, keyed by the
            // current time to the millisecond, and it has a transparent frame. The handlers are
            // attached only when the tool is created, so re-editing never subscribes them twice.
            if (rt == null)
            {
                string guid;
                Rectangle rect;
                // Ƀxg̈ʒuɕ\
                rect = new Rectangle() { Location = new Point(x, y)};
                DateTime now = DateTime.Now;
                guid = now.ToString("yyyyMMddHHmmssfff");

                // Ăxg̍쐬
                rt = new RectangleTool(this.chartPnl.Chart)
                {
                    Bounds = rect,
                    AllowDrag = true,
                    AllowEdit = false,
                    AllowResize = false,
                    AutoSize = true,
                    Cursor = Cursors.Hand,
                    Tag = this.InitShape(x, y, guid)
                };
                rt.Shape.Brush.Visible = false;
                rt.Shape.Transparent = true;
                rt.Shape.Brush.Color = Color.Transparent;
                rt.Shape.Pen.Color = Color.Transparent;
                rt.Click += Comment_Click;
                rt.Dragged += Comment_Dragged;
            }

            // ݒXV
            if ((bool)fd.Tag)
            {
                // fd.Tag must hold a bool, or the cast throws. True applies annoFont's name and
                // size with bold and italic off; false copies the dialog font, with its size
                // truncated to an int. The color always comes from the dialog.
                rt.Shape.Font.Name = annoFont.Name;
                rt.Shape.Font.Size = annoFont.Size;
                rt.Shape.Font.Bold = false;
                rt.Shape.Font.Italic = false;

            }
            else
            {
                rt.Shape.Font.Name = fd.Font.Name;
                rt.Shape.Font.Size = (int)fd.Font.Size;
                rt.Shape.Font.Bold = fd.Font.Bold;
                rt.Shape.Font.Italic = fd.Font.Italic;
            }
            rt.Shape.Font.Brush.Color = fd.Color;
            // ̔f
            rt.Shape.Font.Tag = fd;
            rt.Shape.Invalidate();

            // A space is put before each CRLF in the text before it is assigned.
            rt.Text = text.Replace("\r\n", " \r\n");
        }
        #endregion
        #region t[ \imgŁj
        private void ChartFrm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // On close, every symbol whose request flag is set is sent in one "DLS" message. The
            // parent's open-chart count is then decremented and the color handler is detached.
            if (0 < stockInfoList.Count)
            {

                if (stockInfoList == null && stockInfoList.Count == 0)
                    return;

                List<SYMBOLS> SymbolList = new List<SYMBOLS>();
                for (int i = 0; i < stockInfoList.Count; i++)
                {
                    if (stockInfoList[i].ReqSymbol.reqFlg)
                    {
                        SYMBOLS sel = new SYMBOLS
                        {
                            refcd = stockInfoList[i].ReqSymbol.refcd,
                            dlvm = stockInfoList[i].ReqSymbol.dlvm
                        };

                        SymbolList.Add(sel);
                    }
                }

                if (SymbolList.Count > 0)
                    Program.commManage.SendText("DLS", SymbolList);
            }

            ((mdiParent)this.MdiParent).ChartFormOpenCount--;

            // Evgo^
            Program.mctrl.setColorHandler -= this.SetEventColor;

        }
        #endregion

        #region |[^ p^ tH[}X ӂݎ
        /// <summary>
        /// The vertical range is sized once as the form loads.
        /// </summary>
        private void ChartFrm_Load(object sender, EventArgs e)
        {
            this.SetYrangeView();
        }
        #endregion
        #region `[gEBhEύXJnt[h
        private void ChartFrm_ResizeBegin(object sender, EventArgs e)
        {
            // Passes the current bounds and the MDI parent so the resize can be tracked from where
            // it started.
            this.ResizeStart(this.Bounds, (mdiParent)this.MdiParent);
        }
        #endregion
        #region `[gEBhEύXIt[h
        private void ChartFrm_ResizeEnd(object sender, EventArgs e)
        {
            ResizeFinish();
        }
        #endregion
        #region ړ
        private void ChartFrm_Move(object sender, EventArgs e)
        {
            this.Moving();
        }
        #endregion
        #region `[gEBhEύX
        /// <summary>
        /// Resize events can still arrive while the form is disposed, hence the guard.
        /// </summary>
        private void ChartFrm_Resize(object sender, EventArgs e)
        {
            //ʂڕќpꍇ
            if (this.IsDisposed)
                return;

            Resizing(sender, e);
        }
        #endregion

        #region VbhEJX
        private void ChartFrm_Shown(object sender, EventArgs e)
        {
        }
        #endregion

        private void ChartFrm_SizeChanged(object sender, EventArgs e)
        {
            //ʂڕќpꍇ
            if (this.IsDisposed)
                return;

            // The form is repainted and laid out again before ChildSizeChanged runs.
            this.Invalidate();
            this.PerformLayout();

            ChildSizeChanged(sender, e);
        }
        /// <summary>
        /// robӂݎ
        /// </summary>
        #region ChartpnlVisibleChanged
        private void ChartPnl_VisibleChanged(object sender, EventArgs e)
        {
            //ʂڕќpꍇ
            if (this.IsDisposed)
                return;

            // ĉ\
                this.SetFontSize();
                this.chartPnl.Invalidate();
        }
        #endregion
        #region MegBV
        /// <summary>
        /// f[^ʐMobt@[
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnMsgEventSnapshot(object sender, MainCtrl.MsgEventSnapshotArgs e)
        {
            // Only the first quote of the snapshot is handled, and only after ChkSnapData accepts
            // it.
            try
            {
                //-------------------------------------------------------------------
                // fɂĉ\ꍇƂ̏ł͕\X}bvIȂ
                //-------------------------------------------------------------------
                if (!ChkSnapData(e.Snapshot[0])) return;

                // tFlg becomes false when the quote matches the second symbol on both refcd and
                // dlvm; the quote is then checked against mstRefcdSub instead of mstRefcd.
                bool tFlg = true;
                if (stockInfoList.Count > 1)
                {
                    if (stockInfoList[1].ReqSymbol.refcd == e.Snapshot[0].refcd)
                    {
                        if (stockInfoList[1].ReqSymbol.dlvm == e.Snapshot[0].dlvm)
                        {
                            tFlg = false;
                        }

                    }
                }
                // ݒlL̏ꍇ͐ݒ
                if (tFlg)
                {
                    // A price that fails EnableValue is still stored in snapData or snapDataSub,
                    // and the method returns at once.
                    if (!Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, e.Snapshot[0].close, true))
                    {
                        snapData = e.Snapshot[0];
                        return;
                    }
                }
                if (!tFlg)
                {
                    if (!Commons.EnableValue(mstRefcdSub.refcd, Commons.PTYPE.PRICE, e.Snapshot[0].close, true))
                    {
                        snapDataSub = e.Snapshot[0];
                        return;
                    }
                }

                // 좵sȂꍇ͏ɃXV
                if (tFlg &&  string.IsNullOrEmpty(snapData.refcd))
                {
                    snapData = e.Snapshot[0];
                }
                else if (!tFlg && string.IsNullOrEmpty(snapDataSub.refcd))
                {
                    snapDataSub = e.Snapshot[0];
                }
            }
            catch (Exception Ex)
            {
                // Errors are logged without a stack trace and not rethrown.
                Log4e.err("OnMsgEventSnapshot Exception=>", Ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// łȂł̃`FbN
        /// </summary>
        /// <param name="rt"></param>
        /// <returns></returns>
        #region ݖڂ`FbN
        private bool ChkSnapData(QUOTE_DATA rt)
        {
            //DWݒlUg[hfʏ傫
            String dType = frmInf.DType;
            // Only data type "0" is accepted.
            if (dType != "0")
                return false;

            // ύX \
            if (stockInfoList[0].ReqSymbol.refcd != rt.refcd || stockInfoList[0].ReqSymbol.dlvm != rt.dlvm)
            {
                // The quote must match the first symbol or, when there is one, the second, on both
                // refcd and dlvm.
                if (stockInfoList.Count <= 1 || (stockInfoList[1].ReqSymbol.refcd != rt.refcd || stockInfoList[1].ReqSymbol.dlvm != rt.dlvm))
                    return false;
            }

            // I͈͂̓`FbN
            if (stockInfoList[0].Span && dType == "0")
            {
                // When the first symbol has a span, a quote dated before Start or after End is
                // rejected.
                if (stockInfoList[0].Start.CompareTo(Commons.StrToDateTime(rt.tdate)) > 0 || stockInfoList[0].End.CompareTo(Commons.StrToDateTime(rt.tdate)) < 0)
                    return false;
            }

            return true;
        }

        #endregion
    }
}
