/*
 * Builds the extra layers of the chart form: chart-plus lines drawn over the main series,
 * indicator panes on their own custom axes, box sizes and month labels for non-time-based charts,
 * and the two-symbol spread chart. Each builder first removes the series, groups or axes it made
 * last time, then recreates them. Series are tagged with a settings name as Title and a colour
 * slot as Tag. Calculations read bars through CalcData, which switches to the spread bars in the
 * spread-candle style. SetSayaData must run before SetSayaChart, because the chart walks the
 * shared-date set that the data step fills.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Steema.TeeChart;
using Steema.TeeChart.Drawing;
using Steema.TeeChart.Styles;
using Steema.TeeChart.Tools;
using static zenlezo.DataStorage;
using static zenlezo.Master;

namespace zenlezo
{
    /// <summary>
    /// チャートフォーム（チャートプラス・指標・非時系列・サヤチャート）
    /// </summary>
    public partial class ChartFrm : EpForm
    {
        /// <summary>チャートプラス・指標の計算に使う足データ</summary>
        internal List<CHART_DATA> CalcData
        {
            // Only the spread-candle style switches to the spread bars; every other style,
            // including other spread styles, uses the raw bars.
            get { return frmInf.FunctionInfo.DispStyle == "rbStyleSayaCandle" ? viewVolumeDataSaya : viewVolumeData; }
        }

        #region チャートプラス
        /// <summary>
        /// チャートプラス（主チャートに重ねる線）を作る。シリーズ名は rbName、Tag は線の色の位置。
        /// </summary>
        private void SetMainSubChart(string title, Chartinf inf)
        {
            // Old series are matched by Title against every chart-plus key, not only the current
            // one, so switching the kind never leaves stale lines behind.
            RemoveSeriesGroups(Master.ChartPluslist.Keys);
            CPInf = null;
            // A null parameter object or null rbName becomes "", which returns below before
            // cpParam is used anywhere.
            string rb = cpParam == null ? "" : cpParam.rbName ?? "";
            ChartCalc calc;
            switch (rb)
            {
                case "rbIchi": calc = new Itimoku(cpParam); break;
                case "rbPara": calc = new Parabolic(cpParam); break;
                case "rbPriVol":
                    CPInf = new PriceVolume();
                    return;
                case "":
                case "rbNone":
                    return;
                default: calc = new MovingAverage(cpParam); break;
            }
            // The group is named after rbName, so the next RemoveSeriesGroups call finds it again
            // by that name.
            Steema.TeeChart.Styles.SeriesGroup group = chartPnl.Series.Groups.Add(rb);
            // ボリンジャーバンドの±σはボリンジャー関数（－側は LowBand）、中心の移動平均だけ計算する
            int count = rb == "rbBB" ? 1 : cpParam.chartPlusLine.Count;
            // Each band gets its settings from the chartPlusLine entry at its own tag position, so
            // that list needs an entry at both positions. TeeChart computes the band from
            // mainSeries, so these two lines skip calc.lines and are never recalculated here.
            if (rb == "rbBB")
            {
                int n;
                // A blank, unparsable or non-positive period falls back to 25, and the deviation
                // below falls back to 1.
                if (!int.TryParse(cpParam.txt1, out n) || n <= 0) n = 25;
                foreach (var sd in new[] { new { txt = cpParam.txt3, tag = RGBNo.RGB03 }, new { txt = cpParam.txt2, tag = RGBNo.RGB02 } })
                {
                    double dev;
                    if (!double.TryParse(sd.txt, out dev) || dev <= 0) dev = 1;
                    FastLine band = NewLine(rb, sd.tag, cpParam.chartPlusLine[(int)sd.tag]);
                    band.Function = new Steema.TeeChart.Functions.Bollinger { Period = n, Deviation = dev };
                    band.DataSource = mainSeries;
                    group.Add(band);
                }
            }
            // Loop index k doubles as the colour-slot Tag and the chartPlusLine index, so line k
            // always takes the k-th configured colour.
            for (int k = 0; k < count; k++)
            {
                Series s;
                if (rb == "rbPara")
                {
                    // Parabolic points are drawn as circle markers rather than a joined line, with
                    // the marker colour also used as the series colour.
                    Points pt = new Points() { Title = rb, Tag = (RGBNo)k };
                    pt.Pointer.Style = PointerStyles.Circle;
                    pt.Pointer.Color = cpParam.chartPlusLine[k].LineColor;
                    pt.Color = pt.Pointer.Color;
                    chartPnl.Series.Add(pt);
                    s = pt;
                }
                else
                {
                    s = NewLine(rb, (RGBNo)k, cpParam.chartPlusLine[k]);
                }
                group.Add(s);
                calc.lines.Add(s);
            }
            // 一目・パラボリックはリアルタイム更新で計算しなおす。移動平均系は主シリーズに従う
            if (calc is MovingAverage) calc.Follow(mainSeries, () => CalcData);
            else calc.Calc(CalcData);
            CPInf = calc;
        }

        /// <summary>チャートプラス・指標の線（シリーズ名 rbName、Tag は色の位置）</summary>
        private FastLine NewLine(string rbName, RGBNo tag, ChartLine line)
        {
            FastLine s = new FastLine() { Title = rbName, Tag = tag };
            s.LinePen.Color = line.LineColor;
            // A configured width of zero or less is raised to 1, so the line stays visible.
            s.LinePen.Width = Math.Max(1, Master.GetRgbLineWidth(line.DetailTypeNo, line.TagNm));
            s.Color = line.LineColor;
            chartPnl.Series.Add(s);
            return s;
        }

        /// <summary>名前が names のシリーズとそのまとまりを外す</summary>
        private void RemoveSeriesGroups(IEnumerable<string> names)
        {
            var set = new HashSet<string>(names);
            // Walks backwards so RemoveAt does not shift entries that have not been checked yet.
            for (int i = chartPnl.Series.Count - 1; i >= 0; i--)
            {
                if (set.Contains(chartPnl.Series[i].Title)) chartPnl.Series.RemoveAt(i);
            }
            // ToList takes a snapshot, because removing groups while enumerating the live
            // collection would break the loop.
            foreach (var g in chartPnl.Series.Groups.Where(x => set.Contains(x.Name)).ToList())
            {
                chartPnl.Series.Groups.Remove(g);
            }
        }

        /// <summary>
        /// チャートプラス設定画面の結果
        /// </summary>
        internal void SetChartPlus(ChartPlusParam param)
        {
            cpParam = param;
            // The main chart is rebuilt from the stored cpParam; then margins are recalculated and
            // a repaint is requested.
            SetMainChart(stockInfoList[0].DispStyle, frmInf);
            SetMargin(true);
            chartPnl.Invalidate();
        }

        /// <summary>
        /// 価格帯別出来高（表示範囲の足の出来高を価格帯に集計）
        /// </summary>
        internal List<KeyValuePair<double, double>> GetPriceVolume(int count)
        {
            var res = new List<KeyValuePair<double, double>>();
            var data = CalcData;
            double min = chartPnl.Axes.Left.Minimum, max = chartPnl.Axes.Left.Maximum;
            if (data.Count == 0 || max <= min) return res;
            // The visible price range is split into count equal bands. For example, min 100, max
            // 200 and count 10 give a step of 10, and a close of 155 goes into band 5, which
            // starts at 150.
            double step = (max - min) / count;
            var sum = new double[count];
            // Only bars from PosMin to PosMax are summed, clipped to the data, so the profile
            // follows the visible window.
            for (int i = Math.Max(0, PosMin); i <= PosMax && i < data.Count; i++)
            {
                if (data[i].volume <= 0) continue;
                int b = (int)((data[i].close - min) / step);
                // A close at exactly max gives b == count and is left out.
                if (b >= 0 && b < count) sum[b] += data[i].volume;
            }
            // Each key is the lower edge of its band, and the value is the summed volume. Empty
            // bands are kept with 0, so keys stay evenly spaced.
            for (int b = 0; b < count; b++) res.Add(new KeyValuePair<double, double>(min + step * b, sum[b]));
            return res;
        }

        /// <summary>
        /// 価格帯別出来高の描画（価格軸の左側に横棒）
        /// </summary>
        private void SetPriVolRect(Graphics3D g)
        {
            // The top axis is hidden on every paint, even when no profile is drawn.
            chartPnl.Axes.Top.Visible = false;
            PriceVolume pv = CPInf as PriceVolume;
            // At least two bands are needed, because the band height comes from the gap between
            // the first two keys.
            if (pv == null || pv.bands.Count < 2) return;
            double maxVol = pv.bands.Max(x => x.Value);
            if (maxVol <= 0) return;
            int left = chartPnl.Axes.Bottom.IStartPos;
            // The band with the largest volume spans one third of the plot width from its left
            // edge; the other bands scale linearly against it.
            int width = (chartPnl.Axes.Bottom.IEndPos - left) / 3;
            double step = pv.bands[1].Key - pv.bands[0].Key;
            Color col = cpParam.chartPlusLine.Count > 0 ? cpParam.chartPlusLine[0].LineColor : Color.SteelBlue;
            // Alpha 90 makes the bars translucent, so candles behind them stay visible.
            using (var b = new SolidBrush(Color.FromArgb(90, col)))
            {
                foreach (var band in pv.bands)
                {
                    // Screen y grows downward, so the upper price gives the smaller y. Min picks
                    // the rectangle top, and the height is reduced by one pixel to leave a gap
                    // between bands.
                    int y0 = chartPnl.Axes.Left.CalcPosValue(band.Key + step);
                    int y1 = chartPnl.Axes.Left.CalcPosValue(band.Key);
                    int w = (int)(width * band.Value / maxVol);
                    if (w > 0) g.Graphics.FillRectangle(b, left, Math.Min(y0, y1), w, Math.Max(1, Math.Abs(y1 - y0) - 1));
                }
            }
        }
        #endregion

        #region 指標
        /// <summary>
        /// 指標（上段・下段）のカスタム軸とシリーズを作る
        /// </summary>
        private void SetIndicator()
        {
            RemoveSeriesGroups(Master.Indicatorlist.Keys);
            // All custom axes are cleared here, not only indicator axes, so the other axes must be
            // re-added by their own builders afterwards.
            chartPnl.Axes.Custom.Clear();
            indicator1 = null;
            indicator2 = null;
            if (frmInf.FunctionInfo.ChartTypeNm == "非時系列") return;
            // 指標を出さないサヤチャートの表示スタイル
            if (frmInf.FunctionInfo.ChartTypeNm == "サヤチャート" && frmInf.FunctionInfo.DispStyle != "rbStyleSayaCandle") return;
            indicator1 = CreateIndicator(indParam1);
            indicator2 = CreateIndicator(indParam2);
        }

        private ChartCalc CreateIndicator(IndicatorParam p)
        {
            // Names shorter than 5 characters are rejected, because the kind is cut out of the
            // middle of the name.
            if (p == null || !p.dispChk || string.IsNullOrEmpty(p.rbName) || p.rbName.Length < 5) return null;
            // The first two and last two characters are dropped; a 7-character name yields the 3
            // characters at positions 2 to 4. Unmatched kinds fall to Oscillator.
            string kind = p.rbName.Substring(2, p.rbName.Length - 4);
            ChartCalc calc;
            switch (kind)
            {
                case "Vol": calc = new Dekidaka(); break;
                case "OBV": calc = new OBV(); break;
                case "VR": calc = new VR(p); break;
                case "RCI": calc = new RCI(p); break;
                default: calc = new Oscillator(p); break;
            }
            Axis axis = NewIndicatorAxis(p.rbName, false);
            // 上下限が決まっている指標は目盛を固定（SetSubRangeView は目盛の最初と最後を範囲にする）
            double[] items = kind == "RCI" ? new double[] { -100, 0, 100 }
                           : kind == "RSI" || kind == "RSIS" || kind == "STKD" || kind == "STDSD" ? new double[] { 0, 30, 50, 70, 100 } : null;
            if (items != null)
            {
                foreach (double v in items) axis.Labels.Items.Add(v, v.ToString("0"));
            }

            Steema.TeeChart.Styles.SeriesGroup group = chartPnl.Series.Groups.Add(p.rbName);
            // Volume makes two series, the bars and an open-interest line; OBV and VR make one.
            // Other kinds make one per configured line, with at least one.
            int count = kind == "Vol" ? 2 : kind == "OBV" || kind == "VR" ? 1 : Math.Max(1, p.indicatorLine.Count);
            for (int k = 0; k < count; k++)
            {
                Series s;
                if (kind == "Vol" && k == 0)
                {
                    s = new Volume();
                }
                else if (kind == "Vol")
                {
                    // 取組高は右側の軸
                    if (!mstRefcd.oiflg) break;
                    s = new FastLine();
                    s.CustomVertAxis = NewIndicatorAxis(p.rbName, true);
                }
                else
                {
                    s = new FastLine();
                }
                s.Title = p.rbName;
                s.Tag = (RGBNo)k;
                // Only the open-interest line has its own axis by now; every other series takes
                // the shared indicator axis.
                if (s.CustomVertAxis == null) s.CustomVertAxis = axis;
                // Series beyond the configured lines keep the TeeChart default colours.
                if (k < p.indicatorLine.Count)
                {
                    var l = p.indicatorLine[k];
                    s.Color = l.LineColor;
                    int width = Master.GetRgbLineWidth(l.DetailTypeNo, l.TagNm);
                    if (s is FastLine line) { line.LinePen.Color = l.LineColor; line.LinePen.Width = Math.Max(1, width); }
                    if (s is Volume vol) vol.LinePen.Color = l.LineColor;
                }
                chartPnl.Series.Add(s);
                group.Add(s);
                calc.lines.Add(s);
            }
            // 出来高・OBV・VR・RCI はリアルタイム更新で計算しなおす。オシレーター系は主シリーズに従う
            if (calc is Oscillator) calc.Follow(mainSeries, () => CalcData);
            else calc.Calc(CalcData);
            return calc;
        }

        private Axis NewIndicatorAxis(string rbName, bool otherSide)
        {
            // A vertical axis placed in pixel units. The hidden title carries rbName only so the
            // axis can be identified.
            Axis axis = new Axis(false, otherSide, chartPnl.Chart) { PositionUnits = PositionUnits.Pixels };
            axis.Title.Text = rbName;
            axis.Title.Visible = false;
            axis.Labels.Font.Name = chartFont.Name;
            axis.Labels.Font.Size = chartFont.Size;
            axis.Labels.ValueFormat = "#,##0.##";
            chartPnl.Axes.Custom.Add(axis);
            return axis;
        }

        /// <summary>
        /// 指標設定画面の結果
        /// </summary>
        internal void SetIndicatorParam(IndicatorParam param1, IndicatorParam param2)
        {
            indParam1 = param1;
            indParam2 = param2;
            SetIndicator();
            // SetIndicator makes new series that have only their line colours, so the user's
            // colour set is applied again afterwards.
            SetColor(Program.masterStorage.GetUserRgbTrgData(Program.masterStorage.mstUsrId.colorid, "C"));
            SetMargin(true);
            chartPnl.Invalidate();
        }
        #endregion

        #region 非時系列
        /// <summary>
        /// 非時系列の枠・線を足データから作る（新値足は足データを線に置き換える）
        /// </summary>
        private void SetNonTimeSet()
        {
            StockSelectInfo info = stockInfoList[0];
            // Unparsable options become 0. Point-and-figure reads Option2 first and has its
            // Option1 value raised to at least 1.
            double v1 = ToDouble(info.Option1), v2 = ToDouble(info.Option2);
            switch (frmInf.Asi)
            {
                case Chartinf.AsiType.paf:
                    NONTIMEInf = new PnfSet(viewVolumeData, v2, Math.Max(1, v1));
                    break;
                case Chartinf.AsiType.renko:
                    NONTIMEInf = new RenkoSet(viewVolumeData, v1);
                    break;
                case Chartinf.AsiType.kagi:
                    NONTIMEInf = new KagiSet(viewVolumeData, v1);
                    break;
                case Chartinf.AsiType.shinne:
                    ShinneSet shinne = new ShinneSet(viewVolumeData, (int)Math.Max(1, v1));
                    NONTIMEInf = shinne;
                    // For new-price bars, the new-price set's bars replace viewVolumeData, so
                    // CalcData and later steps work on them instead of the raw bars.
                    viewVolumeData = shinne.bars;
                    break;
            }
        }

        private static double ToDouble(string text)
        {
            double v;
            return double.TryParse(text, out v) ? v : 0;
        }

        /// <summary>
        /// 主シリーズに非時系列の枠の大きさを反映
        /// </summary>
        private void SetNonTimeSeries()
        {
            // Sizes are copied only when the main series type matches the stored set type;
            // mismatched pairs change nothing.
            if (mainSeries is PointFigure pf && NONTIMEInf is PnfSet p)
            {
                pf.BoxSize = p.pnf.BoxSize;
                pf.ReversalAmount = p.pnf.ReversalAmount;
            }
            else if (mainSeries is Renko rk && NONTIMEInf is RenkoSet r)
            {
                rk.BoxSize = r.renko.BoxSize;
            }
            else if (mainSeries is Kagi kg && NONTIMEInf is KagiSet k)
            {
                kg.ReversalAmount = k.kagi.ReversalAmount;
            }
        }

        /// <summary>
        /// 非時系列の日付軸の目盛位置（月が替わった枠・線）
        /// </summary>
        private Dictionary<int, string> NonTimeLabels()
        {
            var dates = new List<DateTime>();
            if (NONTIMEInf is PnfSet p) dates = p.pnfList.Select(x => x.StartDate).ToList();
            else if (NONTIMEInf is RenkoSet r) dates = r.renko.BoxLabels.Select(x => DateTime.FromOADate(x.BoxDate)).ToList();
            else if (NONTIMEInf is KagiSet k) dates = k.GetBoxLabelList().Select(x => DateTime.FromOADate(x.BoxDate)).ToList();
            else if (NONTIMEInf is ShinneSet s) dates = s.ShinneList;
            var res = new Dictionary<int, string>();
            for (int i = 0; i < dates.Count; i++)
            {
                // A label is placed at index 0 and at each box whose year-month differs from the
                // one before. For example, three boxes in one month followed by one in the next
                // give keys 0 and 3.
                if (i == 0 || dates[i].ToString("yyyyMM") != dates[i - 1].ToString("yyyyMM")) res[i] = dates[i].ToString("yy/MM");
            }
            return res;
        }
        #endregion

        #region サヤチャート
        /// <summary>
        /// サヤデータ（両銘柄にある日付の差）を作る
        /// </summary>
        private void SetSayaData(string dispStyle)
        {
            var sub = new Dictionary<string, CHART_DATA>();
            // Later bars with the same date overwrite earlier ones in the lookup.
            foreach (CHART_DATA d in viewVolumeDataSub) sub[d.datedisp] = d;
            viewVolumeDataSaya = new List<CHART_DATA>();
            sayaDateList = new SortedSet<string>();
            foreach (CHART_DATA m in viewVolumeData)
            {
                CHART_DATA s;
                // A main bar is kept only when the other symbol has a bar with the same date; a
                // date seen twice is taken once.
                if (!sub.TryGetValue(m.datedisp, out s) || sayaDateList.Contains(m.datedisp)) continue;
                CHART_DATA saya = m;
                saya.open = m.open - s.open;
                saya.close = m.close - s.close;
                // High and low come only from the two differences. For example, main 1000→1020
                // against sub 900→930 gives open 100 and close 90, so high is 100 and low is 90.
                saya.high = Math.Max(saya.open, saya.close);
                saya.low = Math.Min(saya.open, saya.close);
                viewVolumeDataSaya.Add(saya);
                // SortedSet keeps dates in ordinal string order, and SetSayaChart numbers the x
                // positions in that order.
                sayaDateList.Add(m.datedisp);
            }
        }

        /// <summary>
        /// サヤチャートのシリーズに値を入れる
        /// </summary>
        private void SetSayaChart(string dispStyle)
        {
            Candle main = mainSeries as Candle;
            if (main == null) return;
            // The previous comparison candle and the spread bars are removed before new ones are
            // built, so repeated calls do not stack series.
            if (SAYAInf != null && SAYAInf.candle != null) chartPnl.Series.Remove(SAYAInf.candle);
            for (int i = chartPnl.Series.Count - 1; i >= 0; i--)
            {
                if (chartPnl.Series[i].Title == "rbStyleComboSayabo") chartPnl.Series.RemoveAt(i);
            }
            // 使わない軸は外す（使う軸は位置を保ったまま使い続ける）
            string axisName = dispStyle == "rbStyleUpDn" ? "rbStyleUpDnSub" : dispStyle == "rbStyleComboSaya" ? "rbStyleComboSayabo" : "";
            // Only the spread axis that the current style uses survives; the other one is removed.
            foreach (Axis a in chartPnl.Axes.Custom.Where(x => (x.Title.Text == "rbStyleUpDnSub" || x.Title.Text == "rbStyleComboSayabo") && x.Title.Text != axisName).ToList())
            {
                chartPnl.Axes.Custom.Remove(a);
            }
            SAYAInf = new SayaSet();
            BottomLabels.Clear();
            main.BeginUpdate();
            main.Clear();
            string bk = "";
            // Spread-candle style plots the precomputed spread bars on the main candle and adds no
            // second series.
            if (dispStyle == "rbStyleSayaCandle")
            {
                for (int i = 0; i < viewVolumeDataSaya.Count; i++)
                {
                    CHART_DATA d = viewVolumeDataSaya[i];
                    main.Add(i, d.open, d.high, d.low, d.close);
                    // Each label call gets the previous date, so it can tell where the period
                    // changes.
                    Labelset(d.datedisp, frmInf.DataCnt, bk, i);
                    bk = d.datedisp;
                }
                main.EndUpdate();
                return;
            }
            // ToDictionary throws ArgumentException when viewVolumeData holds the same datedisp
            // twice.
            var mainData = viewVolumeData.ToDictionary(x => x.datedisp, x => x, StringComparer.Ordinal);
            var subData = new Dictionary<string, CHART_DATA>();
            foreach (CHART_DATA d in viewVolumeDataSub) subData[d.datedisp] = d;
            // For the up-down style, the sub title matches its axis name; other styles append
            // "Sub" to the style name.
            Candle sub = new Candle() { Title = dispStyle == "rbStyleUpDn" ? "rbStyleUpDnSub" : dispStyle + "Sub", Style = (CandleStyles)frmInf.Asi };
            main.Style = (CandleStyles)frmInf.Asi;
            if (dispStyle == "rbStyleUpDn")
            {
                sub.CustomVertAxis = GetSayaAxis(axisName);
            }
            else
            {
                // 右軸の高さは表示中なら主の価格軸に合わせられる（SetCustomAxis）
                sub.VertAxis = VerticalAxis.Right;
                chartPnl.Axes.Right.Visible = true;
            }
            Volume bo = null;
            if (dispStyle == "rbStyleComboSaya")
            {
                // サヤを棒で下段に
                bo = new Volume() { Title = "rbStyleComboSayabo", Tag = RGBNo.RGB01, UseOrigin = true };
                bo.CustomVertAxis = GetSayaAxis(axisName);
                chartPnl.Series.Add(bo);
            }
            int idx = 0;
            foreach (string date in sayaDateList)
            {
                // Every date in sayaDateList came from both sources, so both lookups succeed.
                CHART_DATA m = mainData[date], s = subData[date];
                main.Add(idx, m.open, m.high, m.low, m.close);
                sub.Add(idx, s.open, s.high, s.low, s.close);
                // The bar height is the close difference, and UseOrigin draws it up or down from
                // zero.
                if (bo != null) bo.Add(idx, m.close - s.close);
                Labelset(date, frmInf.DataCnt, bk, idx);
                bk = date;
                idx++;
            }
            main.EndUpdate();
            chartPnl.Series.Add(sub);
            SAYAInf.candle = sub;
            // 比較銘柄・サヤの色（２銘柄の色設定の２色目・３色目）
            MasterStorage.UserRgb rgb = Program.masterStorage.GetUserRgbTrgDetail(Program.masterStorage.mstUsrId.colorid, "C", Master.ColorControlList[dispStyle]);
            SetSeriesColor(sub, rgb);
            // The third colour of the style's two-symbol set colours the spread bars, when that
            // many colours exist.
            if (bo != null && rgb.rgb != null && rgb.rgb.Length > 2) bo.Color = bo.LinePen.Color = Color.FromArgb(rgb.rgb[2]);
        }

        /// <summary>下段の軸（あればそのまま）</summary>
        private Axis GetSayaAxis(string name)
        {
            // An existing axis with this name is reused as it is, so its position and size are
            // kept across rebuilds.
            Axis axis = GetCustomAxis(name);
            if (axis != null) return axis;
            axis = new Axis(false, false, chartPnl.Chart) { PositionUnits = PositionUnits.Pixels };
            axis.Title.Text = name;
            axis.Title.Visible = false;
            chartPnl.Axes.Custom.Add(axis);
            return axis;
        }

        /// <summary>
        /// リアルタイムの足の追加・更新をサヤチャートに反映（サヤを作り直す）
        /// </summary>
        private void SetSayaDataUpdate(string dispStyle, string dType, bool mainFlg, int idx, bool add)
        {
            // Every added or updated bar rebuilds all spread data and the whole chart, then
            // recalculates the chart-plus lines and both indicators against the new CalcData.
            SetSayaData(dispStyle);
            SetSayaChart(dispStyle);
            if (CPInf is ChartCalc cp) cp.Calc(CalcData);
            foreach (object ind in new[] { indicator1, indicator2 })
            {
                if (ind is ChartCalc c) c.Calc(CalcData);
            }
        }
        #endregion
    }
}
