// Stand-in of the TeeChart chart library for this project: the series, their value lists and how they are drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Steema.TeeChart.Drawing;

namespace Steema.TeeChart.Styles
{
    public enum VerticalAxis { Left, Right, Both, Custom }
    public enum HorizontalAxis { Bottom, Top, Both, Custom }
    public enum ShapeXYStyles { Pixels, Axis, AxisOrigin }
    public enum ShapeStyles { Rectangle, Circle }
    /// <summary>Candle drawing styles (numeric values 0..3).</summary>
    public enum CandleStyles { CandleStick = 0, CandleBar = 1, OpenClose = 2, Line = 3 }
    public enum PointerStyles { Rectangle, Circle, Triangle, DownTriangle, Cross, DiagCross, Nothing }

    /// <summary>One list of values of a series (X, Y, Open, High, ...).</summary>
    public class ValueList
    {
        readonly List<double> items = new List<double>();
        double[] cache;

        public ValueList(Series s, string name) { Series = s; Name = name; }
        public Series Series { get; }
        public string Name { get; set; }
        public bool DateTime { get; set; }
        public int Count { get { return items.Count; } }
        /// <summary>The values (a copy of exactly Count entries).</summary>
        public double[] Value { get { return cache ?? (cache = items.ToArray()); } }
        public double this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; cache = null; Series?.Changed(); }
        }
        public double First { get { return items.Count == 0 ? 0 : items[0]; } }
        public double Last { get { return items.Count == 0 ? 0 : items[items.Count - 1]; } }
        public double Maximum { get { return items.Count == 0 ? 0 : items.Max(); } }
        public double Minimum { get { return items.Count == 0 ? 0 : items.Min(); } }
        public double Total { get { return items.Sum(); } }
        public int IndexOf(double value) { return items.IndexOf(value); }

        /// <summary>Values of the points that are not null.</summary>
        internal IEnumerable<double> NotNull()
        {
            for (int i = 0; i < items.Count; i++) if (Series == null || !Series.IsNull(i)) yield return items[i];
        }
        internal double MinNotNull { get { return NotNull().DefaultIfEmpty(0).Min(); } }
        internal double MaxNotNull { get { return NotNull().DefaultIfEmpty(0).Max(); } }

        internal void Append(double v) { items.Add(v); cache = null; }
        internal void RemoveAt(int i) { items.RemoveAt(i); cache = null; }
        internal void Clear() { items.Clear(); cache = null; }
        internal List<double> Items { get { return items; } }
    }

    public class ValueListCollection : IEnumerable<ValueList>
    {
        readonly List<ValueList> lists = new List<ValueList>();
        public int Count { get { return lists.Count; } }
        public ValueList this[int i] { get { return lists[i]; } }
        public ValueList this[string name] { get { return lists.FirstOrDefault(l => l.Name == name); } }
        internal void Add(ValueList l) { lists.Add(l); }
        public IEnumerator<ValueList> GetEnumerator() { return lists.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return lists.GetEnumerator(); }
    }

    /// <summary>A point of a series by index; its setters write into the value lists.</summary>
    public class SeriesXYPoint
    {
        protected readonly Series s;
        protected readonly int i;
        internal SeriesXYPoint(Series s, int i) { this.s = s; this.i = i; }
        public double X { get { return s.XValues[i]; } set { s.XValues[i] = value; } }
        public double Y { get { return s.YValues[i]; } set { s.YValues[i] = value; } }
        public string Label { get { return s.Labels[i]; } set { s.Labels[i] = value; } }
        public Color Color { get { return s.PointColor(i); } set { s.SetColor(i, value); } }
    }

    public class SeriesPointer
    {
        public int HorizSize { get; set; } = 3;
        public int VertSize { get; set; } = 3;
        public bool Visible { get; set; } = true;
        public PointerStyles Style { get; set; } = PointerStyles.Rectangle;
        public Color Color { get { return Brush.Color; } set { Brush.Color = value; } }
        public ChartPen Pen { get; } = new ChartPen();
        public ChartBrush Brush { get; } = new ChartBrush(Color.Red);
    }

    /// <summary>Base of every series: X and Y value lists, labels, colours and axes.</summary>
    public class Series
    {
        readonly List<bool> nulls = new List<bool>();
        readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        Color color = Color.Empty;
        Chart chart;
        Axis customVert;
        int updating;

        public Series() : this(null) { }
        public Series(Chart c)
        {
            XValues = new ValueList(this, "X");
            YValues = new ValueList(this, "Y");
            ValuesLists.Add(XValues);
            ValuesLists.Add(YValues);
            c?.Series.Add(this);
        }

        public Chart Chart
        {
            get { return chart; }
            set { if (value == chart) return; chart?.Series.Remove(this); if (value != null) value.Series.Add(this); }
        }
        internal void SetChart(Chart c) { chart = c; }

        public string Title { get; set; } = "";
        public object Tag { get; set; }
        public bool Active { get { return active; } set { active = value; chart?.ClearRanges(); Invalidate(); } }
        bool active = true;
        public bool Visible { get { return Active; } set { Active = value; } }
        public bool ShowInLegend { get; set; } = true;
        public bool ColorEach { get; set; }
        public Color Color
        {
            get
            {
                if (color.IsEmpty && chart != null)
                    return Chart.Palette[Math.Max(0, chart.Series.IndexOf(this)) % Chart.Palette.Length];
                return color.IsEmpty ? Color.Red : color;
            }
            set { color = value; Invalidate(); }
        }
        public ChartBrush Brush { get; } = new ChartBrush();
        public ChartPen Pen { get; } = new ChartPen();
        public int Transparency { get; set; }

        public ValueList XValues { get; }
        public ValueList YValues { get; }
        public ValueListCollection ValuesLists { get; } = new ValueListCollection();
        public List<string> Labels { get; } = new List<string>();
        public int Count { get { return XValues.Count; } }

        public HorizontalAxis HorizAxis { get { return horizAxis; } set { horizAxis = value; chart?.ClearRanges(); } }
        HorizontalAxis horizAxis = HorizontalAxis.Bottom;
        public VerticalAxis VertAxis { get { return vertAxis; } set { vertAxis = value; chart?.ClearRanges(); } }
        VerticalAxis vertAxis = VerticalAxis.Left;
        /// <summary>The custom vertical axis of the series; null when it uses the left or right axis.</summary>
        public Axis CustomVertAxis
        {
            get { return VertAxis == VerticalAxis.Custom ? customVert : null; }
            set { customVert = value; VertAxis = value == null ? VerticalAxis.Left : VerticalAxis.Custom; }
        }
        public Axis GetVertAxis
        {
            get
            {
                if (VertAxis == VerticalAxis.Custom && customVert != null) return customVert;
                if (chart == null) return null;
                return VertAxis == VerticalAxis.Right ? chart.Axes.Right : chart.Axes.Left;
            }
        }
        public Axis GetHorizAxis
        {
            get { return chart == null ? null : HorizAxis == HorizontalAxis.Top ? chart.Axes.Top : chart.Axes.Bottom; }
        }

        /// <summary>The function that computes this series' values from DataSource.</summary>
        public Functions.Function Function
        {
            get { return function; }
            set { function = value; if (value != null) value.Series = this; CheckDataSource(); }
        }
        Functions.Function function;
        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; CheckDataSource(); }
        }
        object dataSource;
        public void CheckDataSource()
        {
            sourceChanged = false;
            if (function != null && dataSource is Series src) function.Calculate(src);
        }

        internal bool sourceChanged;
        internal int version;
        internal void Changed()
        {
            version++;
            chart?.ClearRanges();
            if (updating > 0) return;
            if (chart != null) foreach (var s in chart.Series) if (s != this && s.DataSource == this) s.sourceChanged = true;
            Invalidate();
        }
        public void Invalidate() { if (updating == 0) chart?.Invalidate(); }
        public void Repaint() { Invalidate(); }
        public void RefreshSeries() { CheckDataSource(); Invalidate(); }
        public void BeginUpdate() { updating++; }
        public void EndUpdate() { if (updating > 0) updating--; Changed(); }

        // ----- points -----
        public SeriesXYPoint this[int index] { get { return new SeriesXYPoint(this, index); } }

        /// <summary>Appends one point: a value for each list (X first), a label and a null mark.</summary>
        protected int AddPoint(double[] values, string text, bool isNull, Color c)
        {
            for (int k = 0; k < ValuesLists.Count; k++) ValuesLists[k].Append(k < values.Length ? values[k] : 0);
            Labels.Add(text ?? "");
            nulls.Add(isNull);
            if (!c.IsEmpty) colors[Count - 1] = c;
            Changed();
            return Count - 1;
        }

        public int Add() { return AddPoint(new double[] { Count, 0 }, "", true, Color.Empty); }
        public int Add(double value) { return AddPoint(new[] { Count, value }, "", false, Color.Empty); }
        public int Add(double x, double y) { return AddPoint(new[] { x, y }, "", false, Color.Empty); }
        public int Add(double x, double y, string text) { return AddPoint(new[] { x, y }, text, false, Color.Empty); }
        public int Add(double x, double y, Color c) { return AddPoint(new[] { x, y }, "", false, c); }
        public int Add(DateTime x, double y) { return Add(x.ToOADate(), y); }
        public int Add(double[] values)
        {
            foreach (var v in values) Add(v);
            return Count - 1;
        }
        public int AddNull() { return Add(); }
        public int AddNull(double x) { return AddPoint(new[] { x, 0 }, "", true, Color.Empty); }

        public bool IsNull(int index) { return index >= 0 && index < nulls.Count && nulls[index]; }
        public void SetNull(int index) { nulls[index] = true; Changed(); }
        public void Delete(int index)
        {
            foreach (var l in ValuesLists) l.RemoveAt(index);
            Labels.RemoveAt(index);
            nulls.RemoveAt(index);
            // Deleting one point here drops every per-point colour, so the remaining points fall
            // back to the series colour; TeeChart removes only the deleted point's colour and
            // keeps the others, shifted down with their points.
            colors.Clear();
            Changed();
        }
        public virtual void Clear()
        {
            foreach (var l in ValuesLists) l.Clear();
            Labels.Clear();
            nulls.Clear();
            colors.Clear();
            Changed();
        }

        internal Color PointColor(int i) { return colors.TryGetValue(i, out var c) ? c : Color; }
        internal void SetColor(int i, Color c) { colors[i] = c; Invalidate(); }

        // ----- ranges -----
        public virtual double MinXValue() { return XValues.MinNotNull; }
        public virtual double MaxXValue() { return XValues.MaxNotNull; }
        public virtual double MinYValue() { return YValues.MinNotNull; }
        public virtual double MaxYValue() { return YValues.MaxNotNull; }

        // ----- pixels -----
        public int CalcXPos(int index) { return GetHorizAxis.CalcPosValue(XValues[index]); }
        public int CalcYPos(int index) { return GetVertAxis.CalcPosValue(YValues[index]); }
        public int CalcXPosValue(double value) { return GetHorizAxis.CalcPosValue(value); }
        public int CalcYPosValue(double value) { return GetVertAxis.CalcPosValue(value); }
        /// <summary>Vertical pixel of a value on the series' vertical axis.</summary>
        public int CalcPosValue(double value) { return GetVertAxis.CalcPosValue(value); }
        public double XScreenToValue(int pixel) { return GetHorizAxis.CalcPosPoint(pixel); }
        public double YScreenToValue(int pixel) { return GetVertAxis.CalcPosPoint(pixel); }

        /// <summary>Indexes of the non-null points whose X lies in the shown range of the horizontal axis (one more on each side).</summary>
        internal IEnumerable<int> ShownIndexes()
        {
            var h = GetHorizAxis;
            double lo = h.Minimum, hi = h.Maximum, pad = Math.Max(1, (hi - lo) / 50);
            for (int i = 0; i < Count; i++)
            {
                double x = XValues[i];
                if (!IsNull(i) && x >= lo - pad && x <= hi + pad) yield return i;
            }
        }

        /// <summary>Pixels between two neighbouring X values (at least 1).</summary>
        internal double XStep()
        {
            var h = GetHorizAxis;
            double range = h.Maximum - h.Minimum;
            return range <= 0 ? Math.Abs(h.ISize) : Math.Max(1, Math.Abs(h.ISize) / (range + 1));
        }

        internal virtual void Draw(Graphics3D g) { }
    }

    public class SeriesGroup
    {
        public SeriesGroup() { }
        public SeriesGroup(string name) { Name = name; }
        public string Name { get; set; } = "";
        public List<Series> Series { get; } = new List<Series>();
        public void Add(Series s) { Series.Add(s); }
    }

    public class SeriesGroups : IEnumerable<SeriesGroup>
    {
        readonly List<SeriesGroup> list = new List<SeriesGroup>();
        public int Count { get { return list.Count; } }
        public SeriesGroup this[int i] { get { return list[i]; } }
        public SeriesGroup Add(string name) { var g = new SeriesGroup(name); list.Add(g); return g; }
        public SeriesGroup Add(SeriesGroup g) { list.Add(g); return g; }
        public void Remove(SeriesGroup g) { list.Remove(g); }
        public void Clear() { list.Clear(); }
        internal void Forget(Series s) { foreach (var g in list) g.Series.Remove(s); }
        public IEnumerator<SeriesGroup> GetEnumerator() { return list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
    }

    public class SeriesCollection : IEnumerable<Series>
    {
        readonly List<Series> list = new List<Series>();
        readonly Chart chart;
        internal SeriesCollection(Chart c) { chart = c; }
        public int Count { get { return list.Count; } }
        public Series this[int i] { get { return list[i]; } }
        public SeriesGroups Groups { get; } = new SeriesGroups();
        public Series Add(Series s)
        {
            if (s.Chart != null && s.Chart != chart) s.Chart.Series.Remove(s);
            if (!list.Contains(s)) list.Add(s);
            s.SetChart(chart);
            s.CheckDataSource();
            chart.Invalidate();
            return s;
        }
        public void Remove(Series s)
        {
            if (!list.Remove(s)) return;
            Groups.Forget(s);
            s.SetChart(null);
            chart.Invalidate();
        }
        public void RemoveAt(int i) { Remove(list[i]); }
        /// <summary>Removes every series; with dispose, the series are also emptied.</summary>
        public void Clear(bool dispose)
        {
            foreach (var s in list.ToList())
            {
                Remove(s);
                if (dispose) s.Clear();
            }
            Groups.Clear();
        }
        public void Clear() { Clear(false); }
        public int IndexOf(Series s) { return list.IndexOf(s); }
        public bool Contains(Series s) { return list.Contains(s); }
        public Series WithTitle(string title) { return list.FirstOrDefault(s => s.Title == title); }
        public IEnumerator<Series> GetEnumerator() { return list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
    }

    /// <summary>Line through the points.</summary>
    public class FastLine : Series
    {
        public FastLine() : this(null) { }
        public FastLine(Chart c) : base(c) { }
        public ChartPen LinePen { get; } = new ChartPen { Color = Color.Empty };
        public bool DrawAllPoints { get; set; } = true;
        public bool IgnoreNulls { get; set; } = true;

        internal override void Draw(Graphics3D g)
        {
            var pts = new List<Point>();
            var h = GetHorizAxis; var v = GetVertAxis;
            Color c = LinePen.Color.IsEmpty ? Color : LinePen.Color;
            using (var pen = new Pen(Drawing.Utils.Alpha(c, Transparency), Math.Max(1, LinePen.Width)) { DashStyle = LinePen.Style })
            {
                int last = -2;
                foreach (int i in ShownIndexes())
                {
                    if (!IgnoreNulls && i != last + 1 && pts.Count > 0) { Flush(g, pen, pts); pts.Clear(); }
                    pts.Add(new Point(h.CalcPosValue(XValues[i]), v.CalcPosValue(YValues[i])));
                    last = i;
                }
                Flush(g, pen, pts);
            }
        }

        static void Flush(Graphics3D g, Pen pen, List<Point> pts)
        {
            if (pts.Count > 1) g.G.DrawLines(pen, pts.ToArray());
            else if (pts.Count == 1) g.G.DrawRectangle(pen, pts[0].X, pts[0].Y, 1, 1);
        }
    }

    /// <summary>A mark at each point.</summary>
    public class Points : Series
    {
        public Points() : this(null) { }
        public Points(Chart c) : base(c) { Pointer.Color = Color.Empty; }
        public SeriesPointer Pointer { get; } = new SeriesPointer();

        internal override void Draw(Graphics3D g)
        {
            if (!Pointer.Visible) return;
            var h = GetHorizAxis; var v = GetVertAxis;
            foreach (int i in ShownIndexes())
            {
                Color c = Pointer.Color.IsEmpty ? PointColor(i) : Pointer.Color;
                DrawPointer(g, Pointer, c, h.CalcPosValue(XValues[i]), v.CalcPosValue(YValues[i]));
            }
        }

        internal static void DrawPointer(Graphics3D g, SeriesPointer p, Color c, int x, int y)
        {
            var r = new Rectangle(x - p.HorizSize, y - p.VertSize, p.HorizSize * 2, p.VertSize * 2);
            using (var b = new SolidBrush(c))
            using (var pen = new Pen(p.Pen.Color, Math.Max(1, p.Pen.Width)))
                switch (p.Style)
                {
                    case PointerStyles.Nothing: break;
                    case PointerStyles.Circle: g.G.FillEllipse(b, r); break;
                    case PointerStyles.Cross:
                        pen.Color = c; g.G.DrawLine(pen, r.Left, y, r.Right, y); g.G.DrawLine(pen, x, r.Top, x, r.Bottom); break;
                    case PointerStyles.DiagCross:
                        pen.Color = c; g.G.DrawLine(pen, r.Left, r.Top, r.Right, r.Bottom); g.G.DrawLine(pen, r.Left, r.Bottom, r.Right, r.Top); break;
                    case PointerStyles.Triangle:
                        g.G.FillPolygon(b, new[] { new Point(x, r.Top), new Point(r.Right, r.Bottom), new Point(r.Left, r.Bottom) }); break;
                    case PointerStyles.DownTriangle:
                        g.G.FillPolygon(b, new[] { new Point(r.Left, r.Top), new Point(r.Right, r.Top), new Point(x, r.Bottom) }); break;
                    default: g.G.FillRectangle(b, r); break;
                }
        }
    }

    /// <summary>Vertical bars from the origin (volumes).</summary>
    public class Volume : Series
    {
        public Volume() : this(null) { }
        public Volume(Chart c) : base(c) { }
        public ChartPen LinePen { get; } = new ChartPen { Color = Color.Empty };
        public bool UseOrigin { get; set; }
        public double Origin { get; set; }

        internal override void Draw(Graphics3D g)
        {
            var h = GetHorizAxis; var v = GetVertAxis;
            Color c = LinePen.Color.IsEmpty ? Color : LinePen.Color;
            int y0 = UseOrigin ? v.CalcPosValue(Origin) : v.IEndPos;
            using (var pen = new Pen(Drawing.Utils.Alpha(c, Transparency), Math.Max(1, LinePen.Width)))
                foreach (int i in ShownIndexes())
                {
                    int x = h.CalcPosValue(XValues[i]);
                    pen.Color = ColorEach ? PointColor(i) : c;
                    g.G.DrawLine(pen, x, y0, x, v.CalcPosValue(YValues[i]));
                }
        }
    }

    public class OHLCPoint : SeriesXYPoint
    {
        internal OHLCPoint(OHLC s, int i) : base(s, i) { }
        OHLC O { get { return (OHLC)s; } }
        public double Open { get { return O.OpenValues[i]; } set { O.OpenValues[i] = value; } }
        public double High { get { return O.HighValues[i]; } set { O.HighValues[i] = value; } }
        public double Low { get { return O.LowValues[i]; } set { O.LowValues[i] = value; } }
        public double Close { get { return O.CloseValues[i]; } set { O.CloseValues[i] = value; } }
        public DateTime Date { get { return System.DateTime.FromOADate(X); } set { X = value.ToOADate(); } }
    }

    /// <summary>Open-high-low-close series. ValuesLists: [0] X (date), [1] Close, [2] High, [3] Low, [4] Open.</summary>
    public class OHLC : Series
    {
        public OHLC() : this(null) { }
        public OHLC(Chart c) : base(null)
        {
            YValues.Name = "Close";
            HighValues = new ValueList(this, "High");
            LowValues = new ValueList(this, "Low");
            OpenValues = new ValueList(this, "Open");
            ValuesLists.Add(HighValues);
            ValuesLists.Add(LowValues);
            ValuesLists.Add(OpenValues);
            XValues.DateTime = true;
            c?.Series.Add(this);
        }

        public ValueList CloseValues { get { return YValues; } }
        public ValueList HighValues { get; }
        public ValueList LowValues { get; }
        public ValueList OpenValues { get; }
        public ValueList DateValues { get { return XValues; } }

        public new OHLCPoint this[int index] { get { return new OHLCPoint(this, index); } }

        public int Add(double x, double open, double high, double low, double close)
        {
            return AddPoint(new[] { x, close, high, low, open }, "", false, Color.Empty);
        }
        public int Add(DateTime date, double open, double high, double low, double close)
        {
            return Add(date.ToOADate(), open, high, low, close);
        }
        public int Add(double open, double high, double low, double close)
        {
            return Add(Count, open, high, low, close);
        }

        public override double MinYValue() { return LowValues.MinNotNull; }
        public override double MaxYValue() { return HighValues.MaxNotNull; }
    }

    /// <summary>Candles, OHLC bars, open-close bodies or a close line, as Style says.</summary>
    public class Candle : OHLC
    {
        public Candle() : this(null) { }
        public Candle(Chart c) : base(c) { Pen.Color = Color.Black; }
        public CandleStyles Style { get; set; } = CandleStyles.CandleStick;
        public int CandleWidth { get; set; } = 4;
        public Color UpCloseColor { get; set; } = Color.White;
        public Color DownCloseColor { get; set; } = Color.Red;
        public ChartPen HighLowPen { get; } = new ChartPen { Color = Color.Empty };
        public SeriesPointer Pointer { get; } = new SeriesPointer();
        public bool ShowOpen { get; set; } = true;
        public bool ShowClose { get; set; } = true;

        internal override void Draw(Graphics3D g)
        {
            var h = GetHorizAxis; var v = GetVertAxis;
            int half = Math.Max(1, CandleWidth / 2);
            var border = Pen;
            if (Style == CandleStyles.Line)
            {
                var lp = Pointer.Pen;
                var pts = ShownIndexes().Select(i => new Point(h.CalcPosValue(XValues[i]), v.CalcPosValue(CloseValues[i]))).ToArray();
                using (var pen = new Pen(Color, Math.Max(1, lp.Width)) { StartCap = lp.EndCap, EndCap = lp.EndCap, LineJoin = LineJoin.Round })
                    if (pts.Length > 1) g.G.DrawLines(pen, pts);
                return;
            }
            foreach (int i in ShownIndexes())
            {
                int x = h.CalcPosValue(XValues[i]);
                double o = OpenValues[i], c = CloseValues[i];
                bool up = c >= o;
                Color col = ColorEach ? PointColor(i) : up ? UpCloseColor : DownCloseColor;
                int yo = v.CalcPosValue(o), yc = v.CalcPosValue(c), yh = v.CalcPosValue(HighValues[i]), yl = v.CalcPosValue(LowValues[i]);
                Color hl = HighLowPen.Color.IsEmpty ? col : HighLowPen.Color;
                using (var hp = new Pen(hl, Math.Max(1, HighLowPen.Width)))
                using (var bp = new Pen(border.Color, Math.Max(1, border.Width)))
                using (var fill = new SolidBrush(col))
                {
                    if (Style == CandleStyles.CandleBar)
                    {
                        g.G.DrawLine(hp, x, yh, x, yl);
                        if (ShowOpen) g.G.DrawLine(hp, x - half, yo, x, yo);
                        if (ShowClose) g.G.DrawLine(hp, x, yc, x + half, yc);
                        continue;
                    }
                    if (Style == CandleStyles.CandleStick) g.G.DrawLine(hp, x, yh, x, yl);
                    var body = Rectangle.FromLTRB(x - half, Math.Min(yo, yc), x + half, Math.Max(Math.Max(yo, yc), Math.Min(yo, yc) + 1));
                    g.G.FillRectangle(fill, body);
                    if (border.Visible) g.G.DrawRectangle(bp, body);
                }
            }
        }
    }

    /// <summary>Base of the series that turn added OHLC points into boxes (P&amp;F, Renko, Kagi).</summary>
    public class CustomTimeOHLC : OHLC
    {
        public CustomTimeOHLC() : this(null) { }
        public CustomTimeOHLC(Chart c) : base(c) { }
        public double BoxSize { get { return boxSize; } set { boxSize = value; Changed(); } }
        double boxSize = 1;

        internal static double Floor(double v, double box) { return Math.Floor(v / box + 1e-9) * box; }
        internal static double Ceil(double v, double box) { return Math.Ceiling(v / box - 1e-9) * box; }
    }

    /// <summary>Point and figure: columns of X (rising) and O (falling) boxes, from the closes.</summary>
    public class PointFigure : CustomTimeOHLC
    {
        public class PFColumn
        {
            public int ColIndex { get; set; }
            public DateTime StartDate { get; set; }
            public double HighValue { get; set; }
            public double LowValue { get; set; }
            public bool IsUp { get; set; }
        }

        public PointFigure() : this(null) { }
        public PointFigure(Chart c) : base(c)
        {
            UpSymbol.Style = PointerStyles.DiagCross; UpSymbol.Color = Color.Blue;
            DownSymbol.Style = PointerStyles.Circle; DownSymbol.Color = Color.Red;
        }
        public SeriesPointer UpSymbol { get; } = new SeriesPointer();
        public SeriesPointer DownSymbol { get; } = new SeriesPointer();
        /// <summary>Boxes the price must turn by to start a new column.</summary>
        public double ReversalAmount { get { return reversal; } set { reversal = value; Changed(); } }
        double reversal = 3;

        int computedAt = -1;
        List<PFColumn> columns;
        /// <summary>The columns computed from the closes added.</summary>
        public List<PFColumn> Columns
        {
            get
            {
                if (computedAt != version) { columns = Compute(); computedAt = version; }
                return columns.ToList();
            }
        }

        List<PFColumn> Compute()
        {
            var res = new List<PFColumn>();
            double box = BoxSize;
            if (box <= 0 || Count == 0) return res;
            double start = CloseValues[0];
            PFColumn col = null;
            for (int i = 1; i < Count; i++)
            {
                if (IsNull(i)) continue;
                double p = CloseValues[i];
                var date = System.DateTime.FromOADate(XValues[i]);
                if (col == null)
                {
                    if (p >= Floor(start, box) + box)
                        col = new PFColumn { ColIndex = 0, StartDate = System.DateTime.FromOADate(XValues[0]), IsUp = true, LowValue = Floor(start, box), HighValue = Floor(p, box) };
                    else if (p <= Ceil(start, box) - box)
                        col = new PFColumn { ColIndex = 0, StartDate = System.DateTime.FromOADate(XValues[0]), IsUp = false, HighValue = Ceil(start, box), LowValue = Ceil(p, box) };
                    if (col != null) res.Add(col);
                    continue;
                }
                if (col.IsUp)
                {
                    if (p >= col.HighValue + box) col.HighValue = Floor(p, box);
                    else if (p <= col.HighValue - reversal * box)
                    {
                        col = new PFColumn { ColIndex = res.Count, StartDate = date, IsUp = false, HighValue = col.HighValue - box, LowValue = Ceil(p, box) };
                        res.Add(col);
                    }
                }
                else
                {
                    if (p <= col.LowValue - box) col.LowValue = Ceil(p, box);
                    else if (p >= col.LowValue + reversal * box)
                    {
                        col = new PFColumn { ColIndex = res.Count, StartDate = date, IsUp = true, LowValue = col.LowValue + box, HighValue = Floor(p, box) };
                        res.Add(col);
                    }
                }
            }
            return res;
        }

        public override double MinXValue() { return 0; }
        public override double MaxXValue() { return Math.Max(0, Columns.Count - 1); }
        public override double MinYValue() { var c = Columns; return c.Count == 0 ? LowValues.Minimum : c.Min(x => x.LowValue); }
        public override double MaxYValue() { var c = Columns; return c.Count == 0 ? HighValues.Maximum : c.Max(x => x.HighValue); }

        internal override void Draw(Graphics3D g)
        {
            var h = GetHorizAxis; var v = GetVertAxis;
            double box = BoxSize;
            if (box <= 0) return;
            foreach (var col in Columns)
            {
                if (col.ColIndex < h.Minimum - 1 || col.ColIndex > h.Maximum + 1) continue;
                int x = h.CalcPosValue(col.ColIndex);
                var sym = col.IsUp ? UpSymbol : DownSymbol;
                if (!sym.Visible) continue;
                for (double b = col.LowValue; b <= col.HighValue + box * 1e-6; b += box)
                {
                    int y = v.CalcPosValue(b);
                    var p = new SeriesPointer { HorizSize = Math.Max(1, sym.HorizSize), VertSize = Math.Max(1, sym.VertSize), Style = sym.Style };
                    p.Pen.Color = sym.Color;
                    if (sym.Style == PointerStyles.Circle)
                        using (var pen = new Pen(sym.Color, Math.Max(1, sym.Pen.Width)))
                            g.G.DrawEllipse(pen, x - p.HorizSize, y - p.VertSize, p.HorizSize * 2, p.VertSize * 2);
                    else Points.DrawPointer(g, p, sym.Color, x, y);
                }
            }
        }
    }

    /// <summary>Renko: one brick of BoxSize each time the close moves a box beyond the last brick.</summary>
    public class Renko : CustomTimeOHLC
    {
        public class BoxLabel
        {
            public int Index { get; set; }
            public double BoxDate { get; set; }
            public bool IsUp { get; set; }
        }

        public Renko() : this(null) { }
        public Renko(Chart c) : base(c) { Pointer.HorizSize = 4; }
        public SeriesPointer Pointer { get; } = new SeriesPointer();
        public Color UpSwingColor { get; set; } = Color.Blue;
        public Color DownSwingColor { get; set; } = Color.Red;

        /// <summary>Lower edge of each brick, in order.</summary>
        public List<double> Bricks { get { Compute(out var b, out _); return b.ToList(); } }
        /// <summary>One label per brick: its index, the OA date of the close that made it, and its direction.</summary>
        public List<BoxLabel> BoxLabels { get { Compute(out _, out var l); return l.ToList(); } }

        int computedAt = -1;
        List<double> bricksDone;
        List<BoxLabel> labelsDone;
        void Compute(out List<double> bricks, out List<BoxLabel> labels)
        {
            if (computedAt != version)
            {
                Make(out bricksDone, out labelsDone);
                computedAt = version;
            }
            bricks = bricksDone; labels = labelsDone;
        }

        void Make(out List<double> bricks, out List<BoxLabel> labels)
        {
            bricks = new List<double>(); labels = new List<BoxLabel>();
            double box = BoxSize;
            if (box <= 0 || Count == 0) return;
            double low = Floor(CloseValues[0], box), high = low;
            for (int i = 1; i < Count; i++)
            {
                if (IsNull(i)) continue;
                double p = CloseValues[i];
                while (p >= high + box)
                {
                    bricks.Add(high); labels.Add(new BoxLabel { Index = bricks.Count - 1, BoxDate = XValues[i], IsUp = true });
                    low = high; high += box;
                }
                while (p <= low - box)
                {
                    bricks.Add(low - box); labels.Add(new BoxLabel { Index = bricks.Count - 1, BoxDate = XValues[i], IsUp = false });
                    high = low; low -= box;
                }
            }
        }

        public override double MinXValue() { return 0; }
        public override double MaxXValue() { return Math.Max(0, Bricks.Count - 1); }
        public override double MinYValue() { var b = Bricks; return b.Count == 0 ? LowValues.Minimum : b.Min(); }
        public override double MaxYValue() { var b = Bricks; return b.Count == 0 ? HighValues.Maximum : b.Max() + BoxSize; }

        internal override void Draw(Graphics3D g)
        {
            var h = GetHorizAxis; var v = GetVertAxis;
            Compute(out var bricks, out var labels);
            int half = Math.Max(1, Pointer.HorizSize);
            for (int i = 0; i < bricks.Count; i++)
            {
                if (i < h.Minimum - 1 || i > h.Maximum + 1) continue;
                int x = h.CalcPosValue(i);
                int y0 = v.CalcPosValue(bricks[i] + BoxSize), y1 = v.CalcPosValue(bricks[i]);
                var r = Rectangle.FromLTRB(x - half, Math.Min(y0, y1), x + half, Math.Max(y0, y1));
                using (var b = new SolidBrush(labels[i].IsUp ? UpSwingColor : DownSwingColor))
                using (var p = new Pen(Pointer.Pen.Color)) { g.G.FillRectangle(b, r); g.G.DrawRectangle(p, r); }
            }
        }
    }

    /// <summary>Kagi: a vertical line that turns to a new column when the close reverses by ReversalAmount.</summary>
    public class Kagi : CustomTimeOHLC
    {
        public class BoxLabel
        {
            public int Index { get; set; }
            public double BoxDate { get; set; }
            public double HighValue { get; set; }
            public double LowValue { get; set; }
        }

        /// <summary>One vertical line of the kagi, at column BoxIdx.</summary>
        public class PointGroup
        {
            public int BoxIdx { get; set; }
            public PointDouble valueStart { get; set; }
            public PointDouble valueEnd { get; set; }
            public bool IsUp { get { return valueEnd.Y >= valueStart.Y; } }
            internal double Date;
        }

        public Kagi() : this(null) { }
        public Kagi(Chart c) : base(c) { Pointer.HorizSize = 4; }
        public SeriesPointer Pointer { get; } = new SeriesPointer();
        public ChartPen UpSwing { get; } = new ChartPen(Color.Blue) { Width = 2 };
        public ChartPen DownSwing { get; } = new ChartPen(Color.Red);
        /// <summary>Price move against the line that starts a new column.</summary>
        public double ReversalAmount { get { return reversal; } set { reversal = value; Changed(); } }
        double reversal = 1;

        int computedAt = -1;
        List<PointGroup> groups;
        /// <summary>The kagi's vertical lines, computed from the closes added.</summary>
        public List<PointGroup> PointsGroup
        {
            get
            {
                if (computedAt != version) { groups = Compute(); computedAt = version; }
                return groups.ToList();
            }
        }

        List<PointGroup> Compute()
        {
            var res = new List<PointGroup>();
            if (Count == 0 || reversal <= 0) return res;
            PointGroup cur = null;
            double start = CloseValues[0];
            for (int i = 1; i < Count; i++)
            {
                if (IsNull(i)) continue;
                double p = CloseValues[i];
                if (cur == null)
                {
                    if (Math.Abs(p - start) >= reversal)
                    {
                        cur = new PointGroup { BoxIdx = 0, valueStart = new PointDouble(0, start), valueEnd = new PointDouble(0, p), Date = XValues[0] };
                        res.Add(cur);
                    }
                    continue;
                }
                double end = cur.valueEnd.Y;
                if (cur.IsUp ? p > end : p < end) cur.valueEnd.Y = p;
                else if (Math.Abs(end - p) >= reversal)
                {
                    int idx = res.Count;
                    cur = new PointGroup { BoxIdx = idx, valueStart = new PointDouble(idx, end), valueEnd = new PointDouble(idx, p), Date = XValues[i] };
                    res.Add(cur);
                }
            }
            return res;
        }

        public List<BoxLabel> BoxLabels
        {
            get
            {
                return PointsGroup.Select(p => new BoxLabel
                {
                    Index = p.BoxIdx, BoxDate = p.Date,
                    HighValue = Math.Max(p.valueStart.Y, p.valueEnd.Y), LowValue = Math.Min(p.valueStart.Y, p.valueEnd.Y)
                }).ToList();
            }
        }

        public override double MinXValue() { return 0; }
        public override double MaxXValue() { return Math.Max(0, PointsGroup.Count - 1); }
        public override double MinYValue() { var p = PointsGroup; return p.Count == 0 ? LowValues.Minimum : p.Min(x => Math.Min(x.valueStart.Y, x.valueEnd.Y)); }
        public override double MaxYValue() { var p = PointsGroup; return p.Count == 0 ? HighValues.Maximum : p.Max(x => Math.Max(x.valueStart.Y, x.valueEnd.Y)); }

        internal override void Draw(Graphics3D g)
        {
            var h = GetHorizAxis; var v = GetVertAxis;
            var groups = PointsGroup;
            using (var up = UpSwing.Make())
            using (var dn = DownSwing.Make())
                for (int i = 0; i < groups.Count; i++)
                {
                    var p = groups[i];
                    if (p.BoxIdx < h.Minimum - 1 || p.BoxIdx > h.Maximum + 1) continue;
                    int x = h.CalcPosValue(p.BoxIdx);
                    g.G.DrawLine(p.IsUp ? up : dn, x, v.CalcPosValue(p.valueStart.Y), x, v.CalcPosValue(p.valueEnd.Y));
                    if (i + 1 < groups.Count)
                    {
                        int y = v.CalcPosValue(p.valueEnd.Y);
                        g.G.DrawLine(p.IsUp ? up : dn, x, y, h.CalcPosValue(groups[i + 1].BoxIdx), y);
                    }
                }
        }
    }

    /// <summary>A rectangle or ellipse between (X0,Y0) and (X1,Y1), in axis values or pixels.</summary>
    public class Shape : Series
    {
        public Shape() : this(null) { }
        public Shape(Chart c) : base(c) { }
        public ShapeXYStyles XYStyle { get; set; } = ShapeXYStyles.Axis;
        public ShapeStyles Style { get; set; } = ShapeStyles.Rectangle;
        public double X0 { get; set; }
        public double Y0 { get; set; }
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public string Text { get; set; } = "";
        public ChartFont Font { get; } = new ChartFont();
        public void Dispose() { Chart?.Series.Remove(this); }

        public override double MinXValue() { return Math.Min(X0, X1); }
        public override double MaxXValue() { return Math.Max(X0, X1); }
        public override double MinYValue() { return Math.Min(Y0, Y1); }
        public override double MaxYValue() { return Math.Max(Y0, Y1); }

        internal override void Draw(Graphics3D g)
        {
            var h = GetHorizAxis; var v = GetVertAxis;
            Rectangle r = XYStyle == ShapeXYStyles.Pixels
                ? Rectangle.FromLTRB((int)Math.Min(X0, X1), (int)Math.Min(Y0, Y1), (int)Math.Max(X0, X1), (int)Math.Max(Y0, Y1))
                : Rectangle.FromLTRB(Math.Min(h.CalcPosValue(X0), h.CalcPosValue(X1)), Math.Min(v.CalcPosValue(Y0), v.CalcPosValue(Y1)),
                    Math.Max(h.CalcPosValue(X0), h.CalcPosValue(X1)), Math.Max(v.CalcPosValue(Y0), v.CalcPosValue(Y1)));
            using (var b = new SolidBrush(Drawing.Utils.Alpha(Color, Transparency)))
                if (Style == ShapeStyles.Circle) g.G.FillEllipse(b, r); else g.G.FillRectangle(b, r);
            if (Text != "")
                using (var f = Font.Make()) using (var b = Font.Brush.Make()) g.G.DrawString(Text, f, b, r.Location);
        }
    }
}
