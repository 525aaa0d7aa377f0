// Stand-in of the TeeChart chart library for this project: functions that compute a series from another (Bollinger bands, or the user's own through AddPoints).
using System;
using System.Collections.Generic;
using System.Linq;
using Steema.TeeChart.Styles;

namespace Steema.TeeChart.Functions
{
    /// <summary>Computes the values of Series from a source series (Series.DataSource).</summary>
    public abstract class Function
    {
        protected Function() { }
        protected Function(Chart c) { Chart = c; }
        public Chart Chart { get; set; }
        public Series Series { get; internal set; }
        public int Period { get; set; } = 10;
        internal virtual void Calculate(Series source) { AddPoints(new[] { source }); }
        /// <summary>A function written by the user of the library fills Series from the source series here.</summary>
        public virtual void AddPoints(Array source) { }

        /// <summary>The values the function reads from the source: Close of an OHLC series, else Y.</summary>
        protected static ValueList SourceValues(Series s) { return s is OHLC o ? o.CloseValues : s.YValues; }
    }

    /// <summary>Bollinger bands: the series gets the upper band, LowBand the lower one (moving average +/- Deviation standard deviations).</summary>
    public class Bollinger : Function
    {
        public Bollinger() : this(null) { }
        public Bollinger(Chart c) : base(c) { }
        public double Deviation { get; set; } = 2;
        public bool Exponential { get; set; }
        public FastLine LowBand { get; } = new FastLine();

        /// <summary>Draws the lower band like the series that holds the upper one.</summary>
        internal void DrawLowBand(Drawing.Graphics3D g)
        {
            var s = Series;
            var pts = new List<System.Drawing.Point>();
            for (int i = 0; i < LowBand.Count; i++)
                pts.Add(new System.Drawing.Point(s.CalcXPosValue(LowBand.XValues[i]), s.CalcYPosValue(LowBand.YValues[i])));
            var c = s is FastLine f && !f.LinePen.Color.IsEmpty ? f.LinePen.Color : s.Color;
            using (var pen = new System.Drawing.Pen(c, s is FastLine f2 ? Math.Max(1, f2.LinePen.Width) : 1))
                if (pts.Count > 1) g.Graphics.DrawLines(pen, pts.ToArray());
        }

        internal override void Calculate(Series source)
        {
            var target = Series;
            if (target == null) return;
            target.BeginUpdate();
            target.Clear();
            LowBand.Clear();
            var v = SourceValues(source);
            int n = Math.Max(1, Period);
            for (int i = n - 1; i < source.Count; i++)
            {
                var win = Enumerable.Range(i - n + 1, n).Where(k => !source.IsNull(k)).Select(k => v[k]).ToList();
                if (win.Count == 0) continue;
                double mean = win.Average();
                double sd = Math.Sqrt(win.Sum(x => (x - mean) * (x - mean)) / win.Count);
                double x0 = source.XValues[i];
                target.Add(x0, mean + Deviation * sd);
                LowBand.Add(x0, mean - Deviation * sd);
            }
            target.EndUpdate();
        }
    }
}
