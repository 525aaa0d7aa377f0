/*
 * Shows the hover or click tooltip for one chart point, built as a stack of annotations on
 * chartPnl. It first finds the price record and display date for markPoint, taken from the volume
 * lists that match the display style; for Ichimoku it can also compute a date beyond the last bar.
 * It then builds the main tip text in the layout of the current chart type: point and figure,
 * three-line break, renko, kagi, or a time chart with an optional second tip for the up/down
 * style. On a click with the crosshair active, it adds indicator text. Last, it sizes the
 * annotations anno, annoSub, annoCP, annoInd1 and annoInd2 from the font, places them one under
 * another near posX/posY inside the panel, and repaints.
 */
using Steema.TeeChart;
using Steema.TeeChart.Styles;
using static Steema.TeeChart.Styles.PointFigure;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace zenlezo
{
    public partial class ChartFrm : EpForm
    {
        /// <summary>チャートMouse移動時ツールチップ</summary>
        /// <param name="clickFlg"></param>
        /// <param name="markPoint"></param>
        /// <param name="posX">注釈アンカーポイント X座標</param>
        /// <param name="posY">注釈アンカーポイント Y座標</param>
        public void ToolTipsCP(bool clickFlg, int markPoint, int posX, int posY)
        {

            //wait針が出ている場合は、そのままリターンする
            if (dispWait == true && process.WaitType == "Wait") return;

            // length is the tip width in characters. A click uses ANNO_CLICK_LENGTH, except on a
            // 非時系列 chart or in the rbStyleUpDn style, which keep ANNO_LENGTH.
            int length = ANNO_LENGTH;
            if (clickFlg == true) if (frmInf.FunctionInfo.ChartTypeNm != "非時系列" && stockInfoList[0].DispStyle != "rbStyleUpDn") length = ANNO_CLICK_LENGTH;

            //フォントサイズに対応した文字数分で横の大きさにする
            int width = (int)Math.Ceiling(chartPnl.Graphics3D.TextWidth(anno.Shape.Font, new string('A', length)));

            // One text line's height, used as the unit for every annotation height below. Adding
            // 0.5 before the ceiling rounds up further, for example a text height of 13.2 becomes
            // 13.7 and then 14.
            int height = (int)Math.Ceiling(chartPnl.Graphics3D.TextHeight(anno.Shape.Font, "A") + 0.5);
            // Called before the early returns below, so it runs even when no tip ends up shown.
            // The code further down only ever sets annotations Active, never inactive.
            OnOffDispTips(false);
            if ((cbDispTips.Checked == false) || (markPoint < 0)) return;

            int anoCount;
            // Both records start as new instances. Later code tests ddate and tdate for null to
            // choose between filled and blank price rows when no matching record replaced them.
            DataStorage.CHART_DATA data = new DataStorage.CHART_DATA();
            DataStorage.CHART_DATA dataSub = new DataStorage.CHART_DATA();
            string dt = "";

            // The up/down style has a main series and a rbStyleUpDnSub series, and both must hold
            // a non-null point at markPoint.
            if (stockInfoList[0].DispStyle == "rbStyleUpDn")
            {//騰落ならコントロールを分割して処理を行う

                // markPoint indexes sayaDateList, so it must be inside that list's range.
                if (sayaDateList.Count <= markPoint) return;
                if (this.mainSeries.IsNull(markPoint) == true) return;
                if (this.chartPnl.Series[GetSeriesTitleIndex("rbStyleUpDnSub")].IsNull(markPoint) == true) return;


                // Returns only when neither the main data nor the sub data can serve markPoint.
                // One usable side is enough to carry on, and the other record then stays empty.
                if (viewVolumeData == null
                    || mainSeries.XValues.Maximum < markPoint || markPoint < 0)
                {
                    if (viewVolumeDataSub == null
                        || chartPnl.Series.WithTitle("rbStyleUpDnSub").XValues.Maximum < markPoint || markPoint < 0) return;
                }

                // The display date key for this point. It is matched against each record's
                // datedisp according to the period kind below.
                dt = sayaDateList.ToList()[markPoint];

                // Weekly data: a record matches when the first day of the week of its datedisp
                // equals dt.
                if (frmInf.DataCnt.Key == "W")
                {
                   if  (viewVolumeData!=null)
                        data = viewVolumeData.Find(x => Commons.FirstDayOfThisWeek(Commons.StrToDateTime(x.datedisp)) == dt);
                    if (viewVolumeDataSub != null)
                        dataSub = viewVolumeDataSub.Find(x => Commons.FirstDayOfThisWeek(Commons.StrToDateTime(x.datedisp)) == dt);
                }
                else if (frmInf.DataCnt.Key == "M")
                {
                    // Monthly data: a record matches when the first six characters of datedisp,
                    // with "01" appended, equal dt, so any day in a month maps to that month's day
                    // 01.
                    if (viewVolumeData != null)
                        data = viewVolumeData.Find(x => x.datedisp.Substring(0, 6) + "01" == dt);
                    if (viewVolumeDataSub != null)
                        dataSub = viewVolumeDataSub.Find(x => x.datedisp.Substring(0, 6) + "01" == dt);
                }
                else
                {
                    // Other periods need an exact datedisp match.
                    if (viewVolumeData != null)
                        data = viewVolumeData.Find(x => x.datedisp == dt);
                    if (viewVolumeDataSub != null)
                        dataSub = viewVolumeDataSub.Find(x => x.datedisp == dt);
                }
            }
            else
            {
                // The remaining styles read viewVolumeData, so without it there is nothing to
                // show.
                if (viewVolumeData == null) return;


                // For Ichimoku the chart reaches past the last bar, so markPoint may exceed the
                // data by up to adj extra points.
                if (cpParam != null && cpParam.rbName == "rbIchi")
                {//一目

                    int adj = 0;
                    // adj is the smaller of txt3 and txt4, parsed as integers. A value that is not
                    // numeric makes int.Parse throw.
                    if (int.Parse(cpParam.txt4) > int.Parse(cpParam.txt3))
                    {
                        adj += int.Parse(cpParam.txt3);
                    }
                    else
                    {
                        adj += int.Parse(cpParam.txt4);
                    }

                    if (stockInfoList[0].DispStyle == "rbStyleSayaCandle")
                    {
                        if (viewVolumeDataSaya == null) return;
                        // adj becomes the last data index plus the extra reach. For example, with
                        // Count 100, txt3 26 and txt4 52, adj = 26 + 99 = 125, so markPoint values
                        // up to 125 are accepted.
                        adj += viewVolumeDataSaya.Count - 1;
                        if (adj < markPoint) return;


                        // Inside the data the record supplies dt. Past the end, GetRoundDate steps
                        // forward from the last record by markPoint - (Count - 1) periods, for
                        // example 11 steps for markPoint 110 and Count 100. data stays empty, so
                        // the price rows show blank.
                        if (viewVolumeDataSaya.Count > markPoint)
                        {
                            data = viewVolumeDataSaya[markPoint];
                            dt = data.datedisp;
                        }
                        else
                        {
                            DataStorage.CHART_DATA lastData = viewVolumeDataSaya[viewVolumeDataSaya.Count - 1];
                            dt = Commons.GetRoundDate(mstRefcd.refcd, frmInf.DataCnt.Key, lastData.ddate, lastData.dtime, lastData.tdate, markPoint - (viewVolumeDataSaya.Count - 1));
                        }
                    }
                    else
                    {
                        // Same rule as the spread-candle branch, applied to viewVolumeData.
                        adj += viewVolumeData.Count - 1;
                        if (adj < markPoint) return;

                        if (viewVolumeData.Count > markPoint)
                        {
                            data = viewVolumeData[markPoint];
                            dt = data.datedisp;
                        }
                        else
                        {
                            DataStorage.CHART_DATA lastData = viewVolumeData[viewVolumeData.Count - 1];
                            // Future date for a point past the last bar. data is not replaced
                            // here.
                            dt = Commons.GetRoundDate(mstRefcd.refcd, frmInf.DataCnt.Key, lastData.ddate, lastData.dtime, lastData.tdate, markPoint - (viewVolumeData.Count - 1));
                        }
                    }

                }
                else
                {
                    // On a チャート chart the point must lie inside viewVolumeData.
                    if (frmInf.FunctionInfo.ChartTypeNm == "チャート"
                        && viewVolumeData.Count <= markPoint) return;

                    if (stockInfoList[0].DispStyle == "rbStyleSayaCandle")
                    {
                        // The spread-candle style reads viewVolumeDataSaya, so markPoint must lie
                        // inside it.
                        if (viewVolumeDataSaya == null || viewVolumeDataSaya.Count <= markPoint) return;
                    }

                    // These three styles take the record from the spread list; the others take it
                    // from viewVolumeData.
                    if (stockInfoList[0].DispStyle == "rbStyleSayaCandle"
                        || stockInfoList[0].DispStyle == "rbStyleCombo"
                        || stockInfoList[0].DispStyle == "rbStyleComboSaya")
                    {
                        data = viewVolumeDataSaya[markPoint];
                    }
                    else
                    {
                        // Out of range, data stays the empty record, so dt below comes from that
                        // empty record.
                        if (viewVolumeData.Count > markPoint)
                        {
                            data = viewVolumeData[markPoint];
                        }
                    }
                    // dt comes from the chosen record and feeds the date and time rows of the
                    // time-chart tip.
                    dt = data.datedisp;

                }
            }


            string timetext = "";
            string datetext = "";
            string tipText = "";
            string tipTextSub = "";

            int end = 0;

            // Point and figure: the column at markPoint supplies the date, high, low and
            // direction.
            if (frmInf.Asi == Chartinf.AsiType.paf)
            {//ポイント&フィギュア
                // マウスがチャートエリアを移動しているとき、ツールチップは、マウスの近くに現れます。

                if (((PnfSet)NONTIMEInf).pnfList == null || ((PnfSet)NONTIMEInf).pnfList.Count <= markPoint) return;


                PFColumn point = ((PnfSet)NONTIMEInf).pnfList[markPoint];
                string dispup = "↓";
                if (point.IsUp == true) dispup = "↑";

                // The line count decides the annotation height. It is date, high, low and
                // direction, plus a time line unless DType is "0".
                anoCount = frmInf.DType == "0" ? 4 : 5;

                tipText =
                    Commons.annoText(ColorTranslator.FromHtml(""), point.StartDate.ToString("yyyy/MM/dd"), "", "", length, false, 1)
                    + Utils.NewLine 
                    + (frmInf.DType == "0" ? "" : Commons.annoText(ColorTranslator.FromHtml(""), point.StartDate.ToString("HH:mm"), "", "", length, false, 1) + Utils.NewLine)
                    + Commons.annoText(ColorTranslator.FromHtml(""), "上", "", point.HighValue.ToString(chartPnl.Axes.Left.Labels.ValueFormat), length, false, 2)
                    + Utils.NewLine 
                    + Commons.annoText(ColorTranslator.FromHtml(""), "下", "", point.LowValue.ToString(chartPnl.Axes.Left.Labels.ValueFormat), length, false, 2)
                    + Utils.NewLine 
                    + Commons.annoText(ColorTranslator.FromHtml(""), "方向", "", dispup, length, false, 2);



            }
            else if (frmInf.Asi == Chartinf.AsiType.shinne)
            {//新値三本
                anoCount = 0;

                // Three-line break: when value list 4 is above value list 1 the box is shown as
                // falling, with list 4 as 上 and list 1 as 下. Otherwise the two lists swap roles.
                // If the point is out of range or null, tipText stays empty and anoCount 0, so no
                // main tip is shown.
                OHLC series = (OHLC)mainSeries;

                if (series.ValuesLists[0].Count > markPoint && series.IsNull(markPoint) == false)
                {
                    //上値 下値での判定
                    if (series.ValuesLists[4].Value[markPoint] > series.ValuesLists[1].Value[markPoint])
                    {//下降（始値 > 終値）
                        anoCount = frmInf.DType == "0" ? 4 : 5;
                        tipText =
                            Commons.annoText(ColorTranslator.FromHtml(""), ((ShinneSet)NONTIMEInf).ShinneList[markPoint].ToString("yyyy/MM/dd"), "", "", length, false, 1)
                            + Utils.NewLine 
                            + (frmInf.DType == "0" ? "" : Commons.annoText(ColorTranslator.FromHtml(""), ((ShinneSet)NONTIMEInf).ShinneList[markPoint].ToString("HH:mm"), "", "", length, false, 1) + Utils.NewLine)
                            + Commons.annoText(ColorTranslator.FromHtml(""), "上", "", series.ValuesLists[4].Value[markPoint].ToString(chartPnl.Axes.Left.Labels.ValueFormat), length, false, 2)
                            + Utils.NewLine 
                            + Commons.annoText(ColorTranslator.FromHtml(""), "下", "", series.ValuesLists[1].Value[markPoint].ToString(chartPnl.Axes.Left.Labels.ValueFormat), length, false, 2)
                            + Utils.NewLine 
                            + Commons.annoText(ColorTranslator.FromHtml(""), "方向", "", "↓", length, false, 2);

                    }
                    else
                    {//上昇
                        anoCount = frmInf.DType == "0" ? 4 : 5;
                        tipText =
                            Commons.annoText(ColorTranslator.FromHtml(""), ((ShinneSet)NONTIMEInf).ShinneList[markPoint].ToString("yyyy/MM/dd"), "", "", length, false, 1)
                            + Utils.NewLine 
                            + (frmInf.DType == "0" ? "" : Commons.annoText(ColorTranslator.FromHtml(""), ((ShinneSet)NONTIMEInf).ShinneList[markPoint].ToString("HH:mm"), "", "", length, false, 1) + Utils.NewLine)
                            + Commons.annoText(ColorTranslator.FromHtml(""), "上", "", series.ValuesLists[1].Value[markPoint].ToString(chartPnl.Axes.Left.Labels.ValueFormat), length, false, 2)
                            + Utils.NewLine 
                            + Commons.annoText(ColorTranslator.FromHtml(""), "下", "", series.ValuesLists[4].Value[markPoint].ToString(chartPnl.Axes.Left.Labels.ValueFormat), length, false, 2)
                            + Utils.NewLine 
                            + Commons.annoText(ColorTranslator.FromHtml(""), "方向", "", "↑", length, false, 2);
                    }
                }


            }
            else if (frmInf.Asi == Chartinf.AsiType.renko)
            {//レンコ

                RenkoSet target;
                // The as-cast returns when NONTIMEInf is not a RenkoSet.
                if ((target = (NONTIMEInf as RenkoSet)) == null) return;

                if (target.renko == null || target.bricks == null || target.bricks.Count <= markPoint) return;

                // Takes the last label, in list order, whose Index is not above markPoint. When
                // labels are stored in rising Index order, that is the label of the run holding
                // this brick, and it gives the date and direction.
                Steema.TeeChart.Styles.Renko.BoxLabel current = target.renko.BoxLabels.Where(x => x.Index <= markPoint).LastOrDefault();
                dt = DateTime.FromOADate(current.BoxDate).ToString("yyyyMMdd");

                // レンガ値
                double data1 = target.bricks[markPoint];

                String dispup = "↓";
                if (current.IsUp == true) dispup = "↑";

                anoCount = frmInf.DType == "0" ? 4 : 5;
                // A brick spans its stored value up to that value plus BoxSize. For example, a
                // brick of 1000 with BoxSize 50 shows 上 1050 and 下 1000.
                tipText =
                    Commons.annoText(ColorTranslator.FromHtml(""), DateTime.FromOADate(current.BoxDate).ToString("yyyy/MM/dd"), "", "", length, false, 1)
                    + Utils.NewLine 
                    + (frmInf.DType == "0" ? "" : Commons.annoText(ColorTranslator.FromHtml(""), DateTime.FromOADate(current.BoxDate).ToString("HH:mm"), "", "", length, false, 1) + Utils.NewLine)
                    + Commons.annoText(ColorTranslator.FromHtml(""), "上", "", (data1 + target.renko.BoxSize).ToString(chartPnl.Axes.Left.Labels.ValueFormat), length, false, 2)
                    + Utils.NewLine 
                    + Commons.annoText(ColorTranslator.FromHtml(""), "下", "", data1.ToString(chartPnl.Axes.Left.Labels.ValueFormat), length, false, 2)
                    + Utils.NewLine 
                    + Commons.annoText(ColorTranslator.FromHtml(""), "方向", "", dispup, length, false, 2);
            }
            else if (frmInf.Asi == Chartinf.AsiType.kagi)
            {//カギ

                // Kagi: markPoint must be below GetPointListCnt, and the box label for it gives
                // the date and the high and low.
                if (((KagiSet)NONTIMEInf).kagi == null || ((KagiSet)NONTIMEInf).GetPointListCnt() <= markPoint) return;
                Steema.TeeChart.Styles.Kagi.BoxLabel current = ((KagiSet)NONTIMEInf).GetBoxLabel(markPoint);

                // Kagi has no direction row, so it takes one line fewer than the other non-time
                // types.
                anoCount = frmInf.DType == "0" ? 3 : 4;
                tipText =
                    Commons.annoText(ColorTranslator.FromHtml(""), DateTime.FromOADate(current.BoxDate).ToString("yyyy/MM/dd"), "", "", length, false, 1)
                    + Utils.NewLine 
                    + (frmInf.DType == "0" ? "" : Commons.annoText(ColorTranslator.FromHtml(""), DateTime.FromOADate(current.BoxDate).ToString("HH:mm"), "", "", length, false, 1) + Utils.NewLine)
                    + Commons.annoText(ColorTranslator.FromHtml(""), "上", "", current.HighValue.ToString(chartPnl.Axes.Left.Labels.ValueFormat), length, false, 2)
                    + Utils.NewLine 
                    + Commons.annoText(ColorTranslator.FromHtml(""), "下", "", current.LowValue.ToString(chartPnl.Axes.Left.Labels.ValueFormat), length, false, 2);

            }
            else
            {
                // Intraday data: three rows, namely date, time, and the close as 現在値. The value is
                // blank when the record has no ddate.
                if (frmInf.DataCnt.Key == "T")
                {//ザラ場

                    anoCount = 3;

                    tipText =
                        Commons.annoText(ColorTranslator.FromHtml(""), Commons.DateFormatYMDSLA(dt), "", "", length, false, 1)
                        + Utils.NewLine 
                        + Commons.annoText(ColorTranslator.FromHtml(""), "", "", Commons.TimeFormatHMColon(dt, ""), length, false, 1)
                        + Utils.NewLine 
                        + Commons.annoText(ColorTranslator.FromHtml(""), "現在値", "", data.ddate == null ? "" : data.close.ToString(chartPnl.Axes.Left.Labels.ValueFormat), length, false, 2);

                }
                else
                {

                    // In the up/down style dt is the sayaDateList key, so the date and time come
                    // from the matched record instead.
                    if (stockInfoList[0].DispStyle == "rbStyleUpDn")
                    {
                        timetext = Commons.annoText(ColorTranslator.FromHtml(""), Commons.TimeFormatHMColon(data.datedisp, ""), "", "", length, false, 1);
                        datetext = Commons.annoText(ColorTranslator.FromHtml(""), Commons.DateFormatYMDSLA(data.datedisp), "", "", length, false, 1);
                    }
                    else
                    {
                        timetext = Commons.annoText(ColorTranslator.FromHtml(""), Commons.TimeFormatHMColon(dt, ""), "", "", length, false, 1);
                        datetext = Commons.annoText(ColorTranslator.FromHtml(""), Commons.DateFormatYMDSLA(dt), "", "", length, false, 1);
                    }

                    // Prices appear only when the record has both ddate and tdate. Otherwise the
                    // four labels show without values, for example for Ichimoku points past the
                    // last bar.
                    if (data.ddate != null && data.tdate != null)
                    {
                        tipText = datetext + Utils.NewLine + (frmInf.DType == "0" ? "" : timetext + Utils.NewLine)
                                    + Commons.annoText(ColorTranslator.FromHtml(""), "始値", "", data.open.ToString(chartPnl.Axes.Left.Labels.ValueFormat), length, false, 2) + Utils.NewLine
                                    + Commons.annoText(ColorTranslator.FromHtml(""), "高値", "", data.high.ToString(chartPnl.Axes.Left.Labels.ValueFormat), length, false, 2) + Utils.NewLine
                                    + Commons.annoText(ColorTranslator.FromHtml(""), "安値", "", data.low.ToString(chartPnl.Axes.Left.Labels.ValueFormat), length, false, 2) + Utils.NewLine
                                    + Commons.annoText(ColorTranslator.FromHtml(""), "終値", "", data.close.ToString(chartPnl.Axes.Left.Labels.ValueFormat), length, false, 2);

                    }
                    else
                    {
                        tipText = datetext + Utils.NewLine + (frmInf.DType == "0" ? "" : timetext + Utils.NewLine)
                                    + Commons.annoText(ColorTranslator.FromHtml(""), "始値", "", "", length, false, 2) + Utils.NewLine
                                    + Commons.annoText(ColorTranslator.FromHtml(""), "高値", "", "", length, false, 2) + Utils.NewLine
                                    + Commons.annoText(ColorTranslator.FromHtml(""), "安値", "", "", length, false, 2) + Utils.NewLine
                                    + Commons.annoText(ColorTranslator.FromHtml(""), "終値", "", "", length, false, 2);

                    }

                    // Date, an optional time line, and four price rows.
                    anoCount = frmInf.DType == "0" ? 5 : 6;
                    //騰落線
                    if (stockInfoList[0].DispStyle == "rbStyleUpDn")
                    {
                        // The sub tip formats its prices with the first custom axis's label
                        // format, not the left axis format.
                        Axis ca = chartPnl.Axes.Custom[0];
                        timetext = Commons.annoText(ColorTranslator.FromHtml(""), Commons.TimeFormatHMColon(dataSub.datedisp, ""), "", "", length, false, 1);
                        datetext = Commons.annoText(ColorTranslator.FromHtml(""), Commons.DateFormatYMDSLA(dataSub.datedisp), "", "", length, false, 1);

                        if (dataSub.ddate != null && dataSub.tdate != null)
                        {
                            tipTextSub = datetext + Utils.NewLine
                                + (frmInf.DType == "0" ? "" : timetext + Utils.NewLine)
                                + Commons.annoText(ColorTranslator.FromHtml(""), "始値", "", dataSub.open.ToString(ca.Labels.ValueFormat), length, false, 2) + Utils.NewLine
                                + Commons.annoText(ColorTranslator.FromHtml(""), "高値", "", dataSub.high.ToString(ca.Labels.ValueFormat), length, false, 2) + Utils.NewLine
                                + Commons.annoText(ColorTranslator.FromHtml(""), "安値", "", dataSub.low.ToString(ca.Labels.ValueFormat), length, false, 2) + Utils.NewLine
                                + Commons.annoText(ColorTranslator.FromHtml(""), "終値", "", dataSub.close.ToString(ca.Labels.ValueFormat), length, false, 2);
                        }
                        else
                        {
                            tipTextSub = datetext + Utils.NewLine
                                + (frmInf.DType == "0" ? "" : timetext + Utils.NewLine)
                                + Commons.annoText(ColorTranslator.FromHtml(""), "始値", "", "", length, false, 2) + Utils.NewLine
                                + Commons.annoText(ColorTranslator.FromHtml(""), "高値", "", "", length, false, 2) + Utils.NewLine
                                + Commons.annoText(ColorTranslator.FromHtml(""), "安値", "", "", length, false, 2) + Utils.NewLine
                                + Commons.annoText(ColorTranslator.FromHtml(""), "終値", "", "", length, false, 2);
                        }


                        // end gives the sub tip the same line count as the main tip. It is added
                        // to the total stack height and used as annoSub's height.
                        end = anoCount;
                    }

                }
            }


            //その他のテクニカル情報を取得
            int cpCnt = 0;
            int ind1Cnt = 0;
            int ind2Cnt = 0;
            string cpText = "";
            string cpTextSub = "";
            string indText1 = "";
            string indText2 = "";
            // Format for the Ichimoku leading-span values shown past the last bar.
            string valFmt = "###0.0000";


            // Indicator tips are added only on a click.
            if (clickFlg == true && cbDispTips.Checked == true)
            {


                if (viewVolumeData != null)
                {
                    if ((cpParam.rbName != ""
                    || indParam1.dispChk == true
                    || indParam2.dispChk == true)
                    )
                    {//クロスヘアかつ表示対象あり

                        if (cursorTool1.Active == true && markPoint > -1)
                        {//クロスヘアON

                            // Text colour for the indicator title rows, read from the user's
                            // colour settings for pricedisp.
                            Color textCol = Color.FromArgb(
                                Program.masterStorage.GetUserRgbTrgDetail(Program.masterStorage.mstUsrId.colorid,"C",Master.ColorControlList["pricedisp"]).rgb[4]);
                            // Inside the data, SetIndText fills each group's line count and text
                            // through ref, and those counts later size annoCP, annoInd1 and
                            // annoInd2.
                            if (viewVolumeData.Count > markPoint)
                            {
                                if (cpParam.rbName != "")
                                {
                                    SetIndText(GetSeriesGroup(cpParam.rbName),ref cpCnt, ref cpText, textCol);
                                }
                                if (indParam1.dispChk == true)
                                {
                                    SetIndText(GetSeriesGroup(indParam1.rbName),ref ind1Cnt, ref indText1, textCol);
                                }
                                if (indParam2.dispChk == true)
                                {
                                    SetIndText(GetSeriesGroup(indParam2.rbName),ref ind2Cnt, ref indText2, textCol);
                                }
                            }
                            else
                            {
                                // Past the last bar only the Ichimoku leading spans have values.
                                // Each is found by an X value equal to markPoint, and an index of
                                // -1 leaves that value blank.
                                if (cpParam.rbName == "rbIchi" && CPInf is Itimoku)
                                {//一目
                                    int index1 = ((Itimoku)CPInf).senkou1.XValues.IndexOf(markPoint);
                                    int index2 = ((Itimoku)CPInf).senkou2.XValues.IndexOf(markPoint);

                                    // Rounded to four places and then formatted, so 1234.56789
                                    // shows as 1234.5679.
                                    string senkouA = index1 == -1 ? "" : Math.Round(((Itimoku)CPInf).senkou1.YValues.Value[index1], 4).ToString(valFmt);
                                    string senkouB = index2 == -1 ? "" : Math.Round(((Itimoku)CPInf).senkou2.YValues.Value[index2], 4).ToString(valFmt);

                                    cpText = Commons.annoText(textCol,
                                        cpParam.rbText, "", "", length, true, 1);
                                    // Rows in this text are joined with "<br>" rather than
                                    // Utils.NewLine.
                                    cpText = cpText + "<br>"
                                        + Commons.annoText(cpParam.chartPlusLine[0].LineColor,
                                        cpParam.chartPlusLine[0].LineLegend, "", "", length, true, 2);
                                    cpText = cpText + "<br>"
                                        + Commons.annoText(cpParam.chartPlusLine[1].LineColor,
                                        cpParam.chartPlusLine[1].LineLegend, "", "", length, true, 2);
                                    cpText = cpText + "<br>"
                                        + Commons.annoText(cpParam.chartPlusLine[2].LineColor,
                                        cpParam.chartPlusLine[2].LineLegend, "", senkouA, length, true, 2);
                                    cpText = cpText + "<br>"
                                        + Commons.annoText(cpParam.chartPlusLine[3].LineColor,
                                        cpParam.chartPlusLine[3].LineLegend, "", senkouB, length, true, 2);
                                    cpText = cpText + "<br>"
                                        + Commons.annoText(cpParam.chartPlusLine[4].LineColor,
                                        cpParam.chartPlusLine[4].LineLegend, "", "", length, true, 2);

                                    // Six lines in total: the title row plus five legend rows.
                                    cpCnt = 6;
                                }
                            }
                        }
                    }

                }


            }

            // The stack starts at the anchor. If it would run off the right edge, it flips to the
            // anchor's left, for example posX 780, width 120 and panel width 800 give 661.
            int tPosX = posX;
            int tPosY = posY;
            if (posX + width > this.chartPnl.Width)
            {
                tPosX = tPosX - (width - 1);
            }

            // If the whole stack would pass the panel's bottom, it moves up so that it ends there.
            // For example, a line height of 14 and 11 lines give 154, so with a panel height of
            // 500 the stack starts at 346.
            if (posY + height * (anoCount + end + cpCnt + ind1Cnt + ind2Cnt) > this.chartPnl.Height)
            {
                tPosY = this.chartPnl.Height - height * (anoCount + end + cpCnt + ind1Cnt + ind2Cnt);
            }

            // Only Location is set on r. The size comes from the Width and Height assignments
            // after Bounds.
            Rectangle r = new Rectangle();

            // Each shown annotation is placed below the previous one, and tPosY moves down by its
            // height minus one so adjacent borders overlap by a pixel. An empty text skips both
            // the annotation and that step.
            if (tipText != "")
            {
                r.Location = new Point(tPosX, tPosY);
                anno.Bounds = r;
                // AutoSize is off so that the fixed width and line-count height set here apply.
                anno.AutoSize = false;
                anno.Width = width;
                anno.Height = height * anoCount;
                anno.ClipText = false;
                anno.Text = tipText;
                anno.Active = true;
                tPosY = tPosY + anno.Bounds.Height - 1;
            }
            if (tipTextSub != "")
            {
                r.Location = new Point(tPosX, tPosY);
                annoSub.Bounds = r;
                annoSub.AutoSize = false;
                annoSub.Width = width;
                // The sub tip height uses end, which equals the main tip's line count.
                annoSub.Height = height * end;
                annoSub.ClipText = false;
                annoSub.Text = tipTextSub;
                annoSub.Active = true;
                tPosY = tPosY + annoSub.Bounds.Height - 1;
            }

            // Indicator annotations set Shape.Text, and AutoSize and ClipText are not set here.
            if (cpText != "")
            {
                r.Location = new Point(tPosX, tPosY);
                this.annoCP.Bounds = r;
                this.annoCP.Height = height * cpCnt;
                this.annoCP.Width = width;
                this.annoCP.Shape.Text = cpText;
                annoCP.Active = true;
                tPosY = tPosY + annoCP.Bounds.Height - 1;
            }

            if (indText1 != "")
            {
                r.Location = new Point(tPosX, tPosY);
                this.annoInd1.Bounds = r;
                this.annoInd1.Shape.Text = indText1;
                this.annoInd1.Height = height * ind1Cnt;
                this.annoInd1.Width = width;
                annoInd1.Active = true;
                tPosY = tPosY + annoInd1.Bounds.Height - 1;
            }

            if (indText2 != "")
            {
                r.Location = new Point(tPosX, tPosY);
                this.annoInd2.Bounds = r;
                this.annoInd2.Shape.Text = indText2;
                this.annoInd2.Height = height * ind2Cnt;
                this.annoInd2.Width = width;
                this.annoInd2.Active = true;
                tPosY = tPosY + annoInd2.Bounds.Height - 1;
            }

            // Repaints so that the annotation changes appear.
            chartPnl.Invalidate();
        }
    }
}
