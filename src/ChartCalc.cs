using System;
using System.Collections.Generic;
using System.Linq;
using Steema.TeeChart.Styles;
using static zenlezo.DataStorage;

namespace zenlezo
{
    #region 非時系列・サヤの表示情報
    /// <summary>ポイント＆フィギュア（枠は日付付きで足データから計算）</summary>
    public class PnfSet
    {
        public PointFigure pnf;
        public List<PointFigure.PFColumn> pnfList;

        public PnfSet(List<CHART_DATA> data, double boxSize, double reversal)
        {
            pnf = new PointFigure { BoxSize = boxSize, ReversalAmount = reversal };
            foreach (CHART_DATA d in data) pnf.Add(Commons.StrToDateTime(d.datedisp).ToOADate(), d.open, d.high, d.low, d.close);
            pnfList = pnf.Columns;
        }
    }

    /// <summary>練行足</summary>
    public class RenkoSet
    {
        public Renko renko;
        public List<double> bricks;

        public RenkoSet(List<CHART_DATA> data, double boxSize)
        {
            renko = new Renko { BoxSize = boxSize };
            foreach (CHART_DATA d in data) renko.Add(Commons.StrToDateTime(d.datedisp).ToOADate(), d.open, d.high, d.low, d.close);
            bricks = renko.Bricks;
        }
    }

    /// <summary>カギ足</summary>
    public class KagiSet
    {
        public Kagi kagi;

        public KagiSet(List<CHART_DATA> data, double reversal)
        {
            kagi = new Kagi { ReversalAmount = reversal };
            foreach (CHART_DATA d in data) kagi.Add(Commons.StrToDateTime(d.datedisp).ToOADate(), d.open, d.high, d.low, d.close);
        }

        public int GetPointListCnt() { return kagi.PointsGroup.Count; }
        public List<Kagi.BoxLabel> GetBoxLabelList() { return kagi.BoxLabels; }
        public Kagi.BoxLabel GetBoxLabel(int index) { return kagi.BoxLabels.Where(x => x.Index <= index).LastOrDefault(); }
    }

    /// <summary>新値足（count本の高安を終値が抜けたら線を引く）</summary>
    public class ShinneSet
    {
        public List<DateTime> ShinneList = new List<DateTime>();
        /// <summary>線ごとの足（始値=線の始点、終値=線の終点）</summary>
        public List<CHART_DATA> bars = new List<CHART_DATA>();

        public ShinneSet(List<CHART_DATA> data, int count)
        {
            if (data.Count == 0) return;
            count = Math.Max(1, count);
            double start = data[0].close;
            foreach (CHART_DATA d in data.Skip(1))
            {
                double p = d.close;
                if (bars.Count == 0)
                {
                    if (p != start) AddBar(d, start, p);
                    continue;
                }
                CHART_DATA last = bars[bars.Count - 1];
                bool up = last.close > last.open;
                var recent = bars.Skip(Math.Max(0, bars.Count - count)).ToList();
                if (up ? p > last.close : p < last.close)
                {
                    AddBar(d, last.close, p);
                }
                else if (up ? p < recent.Min(x => x.low) : p > recent.Max(x => x.high))
                {
                    // 転換：count本分の安値（高値）を抜けた
                    AddBar(d, last.open, p);
                }
            }
        }

        private void AddBar(CHART_DATA d, double open, double close)
        {
            CHART_DATA bar = d;
            bar.open = open;
            bar.close = close;
            bar.high = Math.Max(open, close);
            bar.low = Math.Min(open, close);
            bars.Add(bar);
            ShinneList.Add(Commons.StrToDateTime(d.datedisp));
        }
    }

    /// <summary>サヤチャートの副銘柄のシリーズ</summary>
    public class SayaSet
    {
        public Candle candle;
    }
    #endregion

    #region チャートプラス・指標の計算
    /// <summary>
    /// 足データからラインの値を計算しシリーズに入れる（lines[k] に k 本目の値）
    /// </summary>
    public abstract class ChartCalc
    {
        public List<Series> lines = new List<Series>();

        /// <summary>全足で計算しなおす</summary>
        public void Calc(List<CHART_DATA> data)
        {
            List<double?[]> values = Compute(data);
            for (int k = 0; k < lines.Count && k < values.Count; k++)
            {
                Series s = lines[k];
                s.BeginUpdate();
                s.Clear();
                for (int i = 0; i < values[k].Length; i++)
                {
                    if (values[k][i].HasValue) s.Add(i + Shift(k), values[k][i].Value);
                }
                s.EndUpdate();
            }
        }

        protected abstract List<double?[]> Compute(List<CHART_DATA> data);

        /// <summary>
        /// 元のシリーズ（主シリーズ）が変わるたびに計算しなおす（1本目のラインの関数として）
        /// </summary>
        public void Follow(Series source, Func<List<CHART_DATA>> data)
        {
            lines[0].Function = new CalcFunction { calc = this, data = data };
            // ここで計算される
            lines[0].DataSource = source;
        }

        private class CalcFunction : Steema.TeeChart.Functions.Function
        {
            public ChartCalc calc;
            public Func<List<CHART_DATA>> data;
            public override void AddPoints(Array source) { calc.Calc(data()); }
        }

        /// <summary>k本目のラインを何本先（負は前）にずらすか</summary>
        protected virtual int Shift(int k) { return 0; }

        protected static int Param(string txt, int def)
        {
            int v;
            return int.TryParse(txt, out v) && v > 0 ? v : def;
        }

        protected static double ParamD(string txt, double def)
        {
            double v;
            return double.TryParse(txt, out v) && v > 0 ? v : def;
        }

        /// <summary>単純移動平均</summary>
        public static double?[] Sma(IList<double> v, int n)
        {
            var r = new double?[v.Count];
            double sum = 0;
            for (int i = 0; i < v.Count; i++)
            {
                sum += v[i];
                if (i >= n) sum -= v[i - n];
                if (i >= n - 1) r[i] = sum / n;
            }
            return r;
        }

        /// <summary>指数平滑移動平均</summary>
        public static double?[] Ema(IList<double?> v, int n)
        {
            var r = new double?[v.Count];
            double a = 2.0 / (n + 1);
            double? prev = null;
            for (int i = 0; i < v.Count; i++)
            {
                if (!v[i].HasValue) continue;
                prev = prev.HasValue ? prev + a * (v[i] - prev) : v[i];
                r[i] = prev;
            }
            return r;
        }

        /// <summary>期間内の最高値と最安値の中値</summary>
        public static double?[] Mid(List<CHART_DATA> d, int n)
        {
            var r = new double?[d.Count];
            for (int i = n - 1; i < d.Count; i++)
            {
                var w = d.Skip(i - n + 1).Take(n);
                r[i] = (w.Max(x => x.high) + w.Min(x => x.low)) / 2;
            }
            return r;
        }

        /// <summary>RSI（期間内の値上がり幅の割合）</summary>
        public static double?[] Rsi(IList<double> c, int n)
        {
            var r = new double?[c.Count];
            for (int i = n; i < c.Count; i++)
            {
                double up = 0, dn = 0;
                for (int k = i - n + 1; k <= i; k++)
                {
                    double diff = c[k] - c[k - 1];
                    if (diff > 0) up += diff; else dn -= diff;
                }
                r[i] = up + dn == 0 ? 50 : up / (up + dn) * 100;
            }
            return r;
        }

        /// <summary>RCI（日付の順位と価格の順位の相関、-100～100）</summary>
        public static double?[] Rci(IList<double> c, int n)
        {
            var r = new double?[c.Count];
            for (int i = n - 1; i < c.Count; i++)
            {
                var w = Enumerable.Range(i - n + 1, n).Select(k => c[k]).ToList();
                double d2 = 0;
                for (int k = 0; k < n; k++)
                {
                    double dateRank = n - k;
                    // 同値は平均順位
                    double higher = w.Count(x => x > w[k]);
                    double same = w.Count(x => x == w[k]);
                    double priceRank = higher + (same + 1) / 2;
                    d2 += (dateRank - priceRank) * (dateRank - priceRank);
                }
                r[i] = (1 - 6 * d2 / (n * ((double)n * n - 1))) * 100;
            }
            return r;
        }
    }

    /// <summary>
    /// 移動平均系のチャートプラス（移動平均・高安移動平均・指数平滑移動平均・ボリンジャーバンド・エンベロープ）
    /// </summary>
    public class MovingAverage : ChartCalc
    {
        private readonly string kind;
        private readonly string[] txts;

        public MovingAverage(Master.ChartPlusParam p)
        {
            kind = p.rbName;
            txts = new[] { p.txt1, p.txt2, p.txt3, p.txt4, p.txt5 };
        }

        protected override List<double?[]> Compute(List<CHART_DATA> d)
        {
            var c = d.Select(x => x.close).ToList();
            var res = new List<double?[]>();
            switch (kind)
            {
                case "rbSMA":
                    foreach (string t in txts.Take(3)) res.Add(Sma(c, Param(t, 1)));
                    break;
                case "rbEMA":
                    foreach (string t in txts.Take(3)) res.Add(Ema(c.Select(x => (double?)x).ToList(), Param(t, 1)));
                    break;
                case "rbHL":
                    res.Add(Sma(d.Select(x => x.high).ToList(), Param(txts[0], 10)));
                    res.Add(Sma(d.Select(x => x.low).ToList(), Param(txts[0], 10)));
                    break;
                case "rbBB":
                    {
                        // 移動平均、+σ1、+σ2、-σ1、-σ2
                        int n = Param(txts[0], 25);
                        double s1 = ParamD(txts[1], 1), s2 = ParamD(txts[2], 2);
                        var ma = Sma(c, n);
                        var sd = new double?[c.Count];
                        for (int i = n - 1; i < c.Count; i++)
                        {
                            double m = ma[i].Value;
                            sd[i] = Math.Sqrt(Enumerable.Range(i - n + 1, n).Sum(k => (c[k] - m) * (c[k] - m)) / n);
                        }
                        res.Add(ma);
                        foreach (double k in new[] { s1, s2, -s1, -s2 }) res.Add(ma.Select((m, i) => m + k * sd[i]).ToArray());
                    }
                    break;
                case "rbEnv":
                    {
                        var ma = Sma(c, Param(txts[0], 25));
                        double r = ParamD(txts[1], 3) / 100;
                        res.Add(ma);
                        res.Add(ma.Select(m => m * (1 + r)).ToArray());
                        res.Add(ma.Select(m => m * (1 - r)).ToArray());
                    }
                    break;
            }
            return res;
        }
    }

    /// <summary>一目均衡表（転換線・基準線・先行スパン1・2・遅行スパン）</summary>
    public class Itimoku : ChartCalc
    {
        public Series senkou1 { get { return lines[2]; } }
        public Series senkou2 { get { return lines[3]; } }
        private int tenkan, kijun, shift, span2, chikou;

        public Itimoku(Master.ChartPlusParam p) { SetParam(p); }

        private void SetParam(Master.ChartPlusParam p)
        {
            tenkan = Param(p.txt1, 9);
            kijun = Param(p.txt2, 26);
            shift = Param(p.txt3, 26);
            span2 = Param(p.txt4, 52);
            chikou = Param(p.txt5, 26);
        }

        public void DataUpdate(ChartFrm frm, Master.ChartPlusParam p, int index)
        {
            SetParam(p);
            Calc(frm.CalcData);
        }

        protected override List<double?[]> Compute(List<CHART_DATA> d)
        {
            var t = Mid(d, tenkan);
            var k = Mid(d, kijun);
            var s1 = t.Select((v, i) => v.HasValue && k[i].HasValue ? (v + k[i]) / 2 : null).ToArray();
            return new List<double?[]> { t, k, s1, Mid(d, span2), d.Select(x => (double?)x.close).ToArray() };
        }

        protected override int Shift(int k)
        {
            return k == 2 || k == 3 ? shift - 1 : k == 4 ? -(chikou - 1) : 0;
        }
    }

    /// <summary>パラボリック（上昇中の点 LnUp、下降中の点 LnDn）</summary>
    public class Parabolic : ChartCalc
    {
        public Points LnUp { get { return (Points)lines[0]; } }
        public Points LnDn { get { return (Points)lines[1]; } }
        private double afStart, afStep, afMax;

        public Parabolic(Master.ChartPlusParam p) { SetParam(p); }

        /// <summary>txt1:加速因子（初期値・増分）　txt2:加速因子の上限</summary>
        private void SetParam(Master.ChartPlusParam p)
        {
            afStart = ParamD(p.txt1, 0.02);
            afStep = afStart;
            afMax = ParamD(p.txt2, 0.2);
        }

        public void DataUpdate(ChartFrm frm, Master.ChartPlusParam p, int index)
        {
            SetParam(p);
            Calc(frm.CalcData);
        }

        protected override List<double?[]> Compute(List<CHART_DATA> d)
        {
            var up = new double?[d.Count];
            var dn = new double?[d.Count];
            if (d.Count < 2) return new List<double?[]> { up, dn };
            bool rising = d[1].close >= d[0].close;
            double sar = rising ? d[0].low : d[0].high;
            double ep = rising ? d[0].high : d[0].low;
            double af = afStart;
            for (int i = 1; i < d.Count; i++)
            {
                sar = sar + af * (ep - sar);
                // 停止値は直前２本の安値（下降中は高値）を越えない
                sar = rising ? Math.Min(sar, Math.Min(d[i - 1].low, d[Math.Max(0, i - 2)].low))
                             : Math.Max(sar, Math.Max(d[i - 1].high, d[Math.Max(0, i - 2)].high));
                if (rising ? d[i].low < sar : d[i].high > sar)
                {
                    // 転換
                    rising = !rising;
                    sar = ep;
                    ep = rising ? d[i].high : d[i].low;
                    af = afStart;
                }
                else if (rising ? d[i].high > ep : d[i].low < ep)
                {
                    ep = rising ? d[i].high : d[i].low;
                    af = Math.Min(afMax, af + afStep);
                }
                if (rising) up[i] = sar; else dn[i] = sar;
            }
            return new List<double?[]> { up, dn };
        }
    }

    /// <summary>価格帯別出来高（表示範囲の出来高を価格帯ごとに集計）</summary>
    public class PriceVolume
    {
        /// <summary>価格帯の下限と出来高</summary>
        public List<KeyValuePair<double, double>> bands = new List<KeyValuePair<double, double>>();

        /// <summary>表示範囲の足を価格帯（txt1 本）に分けて出来高を集計</summary>
        public void PriceVolumeCalc(ChartFrm frm, Master.ChartPlusParam p)
        {
            int count;
            if (!int.TryParse(p.txt1, out count) || count <= 0) count = 20;
            bands = frm.GetPriceVolume(count);
        }
    }

    /// <summary>オシレーター系の指標（RSI・ストキャスティクス・MACD・移動平均乖離率）</summary>
    public class Oscillator : ChartCalc
    {
        private readonly string kind;
        private readonly int n1, n2, n3;

        public Oscillator(Master.IndicatorParam p)
        {
            kind = p.rbName.Substring(2, p.rbName.Length - 4);
            n1 = Param(p.txt1, 14);
            n2 = Param(p.txt2, 3);
            n3 = Param(p.txt3, 9);
        }

        protected override List<double?[]> Compute(List<CHART_DATA> d)
        {
            var c = d.Select(x => x.close).ToList();
            switch (kind)
            {
                case "RSI":
                    return new List<double?[]> { Rsi(c, n1) };
                case "RSIS":
                    {
                        var rsi = Rsi(c, n1);
                        return new List<double?[]> { rsi, Smooth(rsi, n2) };
                    }
                case "STKD":
                case "STDSD":
                    {
                        var k = new double?[d.Count];
                        for (int i = n1 - 1; i < d.Count; i++)
                        {
                            var w = d.Skip(i - n1 + 1).Take(n1);
                            double hi = w.Max(x => x.high), lo = w.Min(x => x.low);
                            k[i] = hi == lo ? 50 : (d[i].close - lo) / (hi - lo) * 100;
                        }
                        var dl = Smooth(k, n2);
                        return kind == "STKD" ? new List<double?[]> { k, dl } : new List<double?[]> { dl, Smooth(dl, n3) };
                    }
                case "MACD":
                    {
                        var cs = c.Select(x => (double?)x).ToList();
                        var s = Ema(cs, n1);
                        var l = Ema(cs, Math.Max(n2, n1 + 1));
                        var m = s.Select((v, i) => v - l[i]).ToArray();
                        return new List<double?[]> { m, Ema(m, n3) };
                    }
                case "MAD":
                    {
                        var a = Sma(c, n1);
                        return new List<double?[]> { c.Select((v, i) => a[i].HasValue && a[i] != 0 ? (v - a[i]) / a[i] * 100 : null).ToArray() };
                    }
            }
            return new List<double?[]>();
        }

        private static double?[] Smooth(double?[] v, int n)
        {
            var r = new double?[v.Length];
            for (int i = 0; i < v.Length; i++)
            {
                if (i < n - 1) continue;
                var w = Enumerable.Range(i - n + 1, n).Select(k => v[k]).ToList();
                if (w.All(x => x.HasValue)) r[i] = w.Average();
            }
            return r;
        }
    }

    /// <summary>RCI（期間は txt1～txt3）</summary>
    public class RCI : ChartCalc
    {
        private readonly int[] periods;
        public RCI(Master.IndicatorParam p)
        {
            periods = new[] { p.txt1, p.txt2, p.txt3 }.Select(x => Param(x, 0)).Where(x => x > 1).ToArray();
        }
        public void DataUpdate(ChartFrm frm, int index)
        {
            Calc(frm.CalcData);
        }
        protected override List<double?[]> Compute(List<CHART_DATA> d)
        {
            var c = d.Select(x => x.close).ToList();
            return periods.Select(n => Rci(c, n)).ToList();
        }
    }

    /// <summary>ボリュームレシオ（値上がり日の出来高÷値下がり日の出来高、横ばいは半分ずつ）</summary>
    public class VR : ChartCalc
    {
        private int n;
        public VR(Master.IndicatorParam p) { n = Param(p.txt1, 25); }
        public void DataUpdate(ChartFrm frm, Master.IndicatorParam p, int index)
        {
            n = Param(p.txt1, 25);
            Calc(frm.CalcData);
        }
        protected override List<double?[]> Compute(List<CHART_DATA> d)
        {
            var r = new double?[d.Count];
            for (int i = n; i < d.Count; i++)
            {
                double up = 0, dn = 0, eq = 0;
                for (int k = i - n + 1; k <= i; k++)
                {
                    double v = Math.Max(0, d[k].volume);
                    if (d[k].close > d[k - 1].close) up += v;
                    else if (d[k].close < d[k - 1].close) dn += v;
                    else eq += v;
                }
                double den = dn + eq / 2;
                r[i] = den == 0 ? (double?)null : (up + eq / 2) / den * 100;
            }
            return new List<double?[]> { r };
        }
    }

    /// <summary>OBV（値上がりの出来高を足し、値下がりの出来高を引いた累計）</summary>
    public class OBV : ChartCalc
    {
        public void DataAdd(ChartFrm frm, int index, string dlvm) { Calc(frm.CalcData); }
        public void DataUpdate(ChartFrm frm, int index, string dlvm) { Calc(frm.CalcData); }
        protected override List<double?[]> Compute(List<CHART_DATA> d)
        {
            var r = new double?[d.Count];
            double sum = 0;
            for (int i = 0; i < d.Count; i++)
            {
                double v = Math.Max(0, d[i].volume);
                if (i > 0 && d[i].close > d[i - 1].close) sum += v;
                else if (i > 0 && d[i].close < d[i - 1].close) sum -= v;
                r[i] = sum;
            }
            return new List<double?[]> { r };
        }
    }

    /// <summary>出来高（lines[0]）と取組高（lines[1]、ある場合）</summary>
    public class Dekidaka : ChartCalc
    {
        public void DataAdd(ChartFrm frm, int index, string dlvm) { Calc(frm.CalcData); }
        public void DataUpdate(ChartFrm frm, int index, string dlvm) { Calc(frm.CalcData); }
        protected override List<double?[]> Compute(List<CHART_DATA> d)
        {
            return new List<double?[]> {
                d.Select(x => x.volume == -1 ? (double?)null : x.volume).ToArray(),
                d.Select(x => x.openint == -1 ? (double?)null : x.openint).ToArray() };
        }
    }
    #endregion
}
