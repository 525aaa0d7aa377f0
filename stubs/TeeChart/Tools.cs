// Stand-in of the TeeChart chart library for this project: the chart tools (annotations, lines, cursor, drawn lines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Steema.TeeChart.Drawing;
using Steema.TeeChart.Styles;

namespace Steema.TeeChart.Tools
{
    internal enum ToolMouse { Down, Move, Up }

    public class ToolsCollection : IEnumerable<Tool>
    {
        readonly List<Tool> list = new List<Tool>();
        readonly Chart chart;
        Tool captured;
        internal ToolsCollection(Chart c) { chart = c; }
        public int Count { get { return list.Count; } }
        public Tool this[int i] { get { return list[i]; } }
        public Tool Add(Tool t)
        {
            if (t.Chart != null && t.Chart != chart) t.Chart.Tools.Remove(t);
            if (!list.Contains(t)) list.Add(t);
            t.Chart = chart;
            chart.Invalidate();
            return t;
        }
        public void Remove(Tool t)
        {
            if (list.Remove(t)) { if (captured == t) captured = null; chart.Invalidate(); }
        }
        public void Clear() { foreach (var t in list.ToList()) Remove(t); }
        public int IndexOf(Tool t) { return list.IndexOf(t); }
        public IEnumerator<Tool> GetEnumerator() { return list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }

        /// <summary>Hands a mouse event to the tools: the one that took the button keeps it until release.</summary>
        internal void Mouse(ToolMouse kind, MouseEventArgs e)
        {
            if (captured != null)
            {
                var t = captured;
                if (kind == ToolMouse.Up) captured = null;
                t.Mouse(kind, e);
                return;
            }
            if (kind == ToolMouse.Move) { foreach (var t in list.ToList()) if (t.Active) t.Mouse(kind, e); return; }
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (i >= list.Count) continue;
                var t = list[i];
                if (t.Active && t.Mouse(kind, e)) { if (kind == ToolMouse.Down) captured = t; return; }
            }
        }
    }

    public class Tool : IDisposable
    {
        bool active = true;
        public Tool() { }
        public Tool(Chart c) { c?.Tools.Add(this); }
        public Chart Chart { get; internal set; }
        public bool Active { get { return active; } set { active = value; Invalidate(); } }
        public object Tag { get; set; }
        /// <summary>Removes the tool from its chart.</summary>
        public void Dispose() { Chart?.Tools.Remove(this); Chart = null; }
        protected void Invalidate() { Chart?.Invalidate(); }
        internal virtual void Draw(Graphics3D g) { }
        /// <summary>True when the tool takes the mouse event.</summary>
        internal virtual bool Mouse(ToolMouse kind, MouseEventArgs e) { return false; }
        protected Rectangle ChartRect { get { return Chart == null ? Rectangle.Empty : Chart.ChartRect; } }
    }

    public enum AnnotationPositions { LeftTop, LeftBottom, RightTop, RightBottom }

    /// <summary>A text box at a pixel position.</summary>
    public class Annotation : Tool
    {
        int width, height;
        public Annotation() : this(null) { }
        public Annotation(Chart c) : base(c) { Shape.Changed = Invalidate; Shape.Shadow.Visible = true; }
        public TextShape Shape { get; protected set; } = new TextShape();
        public string Text { get { return Shape.Text; } set { Shape.Text = value ?? ""; Invalidate(); } }
        public int Left { get; set; }
        public int Top { get; set; }
        public bool AutoSize { get; set; } = true;
        public bool ClipText { get; set; } = true;
        public StringAlignment TextAlign { get; set; } = StringAlignment.Center;
        /// <summary>
        /// Position is stored but never read in this stub, so the box is always placed at Left and
        /// Top. In TeeChart, Position places the annotation at the chosen corner of the chart
        /// unless a custom position is set.
        /// </summary>
        public AnnotationPositions Position { get; set; }
        /// <summary>
        /// Cursor is only stored here and never applied. In TeeChart, the mouse pointer changes to
        /// this cursor while it is over the annotation.
        /// </summary>
        public Cursor Cursor { get; set; } = Cursors.Default;
        public int Width
        {
            get { return AutoSize || width <= 0 ? Shape.Measure(Text).Width : width; }
            set { width = value; }
        }
        public int Height
        {
            get { return AutoSize || height <= 0 ? Shape.Measure(Text).Height : height; }
            set { height = value; }
        }
        public Rectangle Bounds
        {
            get { return new Rectangle(Left, Top, Width, Height); }
            set { Left = value.Left; Top = value.Top; width = value.Width; height = value.Height; Invalidate(); }
        }
        internal bool Contains(Point p) { return Bounds.Contains(p); }

        internal override void Draw(Graphics3D g)
        {
            var r = Bounds;
            var clip = g.G.Clip;
            if (ClipText) g.G.SetClip(r);
            Shape.Draw(g, r, Text, TextAlign);
            g.G.Clip = clip;
        }
    }

    /// <summary>A text box the user can click and drag.</summary>
    public class RectangleTool : Annotation, ICloneable
    {
        Point grab;
        bool dragging, moved;
        public RectangleTool() : this(null) { }
        public RectangleTool(Chart c) : base(c) { Shape.Shadow.Visible = false; }
        public bool AllowDrag { get; set; } = true;
        /// <summary>
        /// AllowEdit has no effect in this stub. In TeeChart, it lets the user edit the text of the
        /// rectangle in place.
        /// </summary>
        public bool AllowEdit { get; set; }
        /// <summary>
        /// AllowResize is not read here, so the box can only be dragged as a whole. In TeeChart,
        /// the user can drag the rectangle's edges to resize it when this is true.
        /// </summary>
        public bool AllowResize { get; set; } = true;
        public event MouseEventHandler Click;
        public event EventHandler Dragged;

        /// <summary>A copy of the tool (with its own shape), not on any chart.</summary>
        public object Clone()
        {
            var t = new RectangleTool(null)
            {
                Left = Left, Top = Top, AutoSize = AutoSize, AllowDrag = AllowDrag, AllowEdit = AllowEdit, AllowResize = AllowResize,
                Cursor = Cursor, Tag = Tag, TextAlign = TextAlign, ClipText = ClipText,
            };
            t.Shape = Shape.Copy();
            t.Shape.Changed = null;
            t.Width = Width; t.Height = Height;
            return t;
        }

        internal override bool Mouse(ToolMouse kind, MouseEventArgs e)
        {
            switch (kind)
            {
                case ToolMouse.Down:
                    if (!Contains(e.Location)) return false;
                    Click?.Invoke(this, e);
                    if (!AllowDrag || e.Button != MouseButtons.Left) return false;
                    grab = new Point(e.X - Left, e.Y - Top);
                    dragging = true; moved = false;
                    return true;
                case ToolMouse.Move:
                    if (!dragging) return false;
                    Left = e.X - grab.X; Top = e.Y - grab.Y; moved = true;
                    Invalidate();
                    return true;
                default:
                    if (!dragging) return false;
                    dragging = false;
                    if (moved) Dragged?.Invoke(this, EventArgs.Empty);
                    Invalidate();
                    return true;
            }
        }
    }

    /// <summary>A line across the plot at a value of an axis.</summary>
    public class ColorLine : Tool
    {
        bool dragging;
        public ColorLine() : this(null) { }
        public ColorLine(Chart c) : base(c) { }
        public Axis Axis { get; set; }
        public double Value { get { return value; } set { this.value = value; Invalidate(); } }
        double value;
        public ChartPen Pen { get; } = new ChartPen(Color.Red);
        public bool AllowDrag { get; set; } = true;
        /// <summary>
        /// Draw3D is ignored in this stub, and the line is always drawn flat across the plot
        /// rectangle. In TeeChart, it makes the line extend through the chart's 3D depth.
        /// </summary>
        public bool Draw3D { get; set; }
        public Cursor OriginalCursor { get; set; } = Cursors.Default;
        public event EventHandler DragLine;
        public event EventHandler EndDragLine;

        Axis TheAxis { get { return Axis ?? Chart?.Axes.Left; } }

        internal override void Draw(Graphics3D g)
        {
            var a = TheAxis;
            if (a == null || Value < a.Minimum || Value > a.Maximum) return;
            var r = ChartRect;
            int p = a.CalcPosValue(Value);
            using (var pen = Pen.Make())
                if (a.Horizontal) g.G.DrawLine(pen, p, r.Top, p, r.Bottom);
                else g.G.DrawLine(pen, r.Left, p, r.Right, p);
        }

        internal override bool Mouse(ToolMouse kind, MouseEventArgs e)
        {
            var a = TheAxis;
            if (a == null) return false;
            switch (kind)
            {
                case ToolMouse.Down:
                    if (!AllowDrag || e.Button != MouseButtons.Left) return false;
                    int p = a.CalcPosValue(Value);
                    if (Math.Abs((a.Horizontal ? e.X : e.Y) - p) > 3 || !ChartRect.Contains(e.Location)) return false;
                    dragging = true;
                    return true;
                case ToolMouse.Move:
                    if (!dragging) return false;
                    Value = a.CalcPosPoint(a.Horizontal ? e.X : e.Y);
                    DragLine?.Invoke(this, EventArgs.Empty);
                    return true;
                default:
                    if (!dragging) return false;
                    dragging = false;
                    EndDragLine?.Invoke(this, EventArgs.Empty);
                    return true;
            }
        }
    }

    public enum CursorToolStyles { Horizontal, Vertical, Both }

    /// <summary>Cross-hair lines at XValue / YValue.</summary>
    public class CursorTool : Tool
    {
        public CursorTool() : this(null) { }
        public CursorTool(Chart c) : base(c) { }
        public ChartPen Pen { get; } = new ChartPen(Color.Black);
        public CursorToolStyles Style { get; set; } = CursorToolStyles.Both;
        public double XValue { get { return x; } set { x = value; Invalidate(); } }
        public double YValue { get { return y; } set { y = value; Invalidate(); } }
        double x, y;
        public bool FollowMouse { get; set; }
        public Series Series { get; set; }

        Axis H { get { return Series?.GetHorizAxis ?? Chart?.Axes.Bottom; } }
        Axis V { get { return Series?.GetVertAxis ?? Chart?.Axes.Left; } }

        internal override void Draw(Graphics3D g)
        {
            if (H == null) return;
            var r = ChartRect;
            using (var pen = Pen.Make())
            {
                if (Style != CursorToolStyles.Horizontal)
                {
                    int px = H.CalcPosValue(XValue);
                    if (px >= r.Left && px <= r.Right) g.G.DrawLine(pen, px, r.Top, px, r.Bottom);
                }
                if (Style != CursorToolStyles.Vertical)
                {
                    int py = V.CalcPosValue(YValue);
                    if (py >= r.Top && py <= r.Bottom) g.G.DrawLine(pen, r.Left, py, r.Right, py);
                }
            }
        }

        internal override bool Mouse(ToolMouse kind, MouseEventArgs e)
        {
            if (kind == ToolMouse.Move && FollowMouse && H != null && ChartRect.Contains(e.Location))
            {
                XValue = H.CalcPosPoint(e.X);
                YValue = V.CalcPosPoint(e.Y);
            }
            return false;
        }
    }

    public enum DrawLineStyle { Line, HorizParallel, VertParallel }

    /// <summary>One line drawn with a DrawLine tool; positions are axis values.</summary>
    public class DrawLineItem
    {
        public DrawLineItem() { }
        public DrawLineItem(DrawLine parent) { Parent = parent; Pen = parent?.Pen.Copy() ?? new ChartPen(); }
        public DrawLine Parent { get; internal set; }
        public DrawLineStyle Style { get; set; } = DrawLineStyle.Line;
        public ChartPen Pen { get; set; } = new ChartPen();
        public PointDouble StartPos { get; set; } = new PointDouble();
        public PointDouble EndPos { get; set; } = new PointDouble();
        public object Tag { get; set; }
    }

    public class DrawLineItems : IEnumerable<DrawLineItem>
    {
        readonly List<DrawLineItem> list = new List<DrawLineItem>();
        readonly DrawLine owner;
        internal DrawLineItems(DrawLine o) { owner = o; }
        public int Count { get { return list.Count; } }
        public DrawLineItem this[int i] { get { return list[i]; } }
        public DrawLineItem Add(DrawLineItem item)
        {
            item.Parent = owner;
            list.Add(item);
            owner.Changed();
            return item;
        }
        public void Remove(DrawLineItem item) { list.Remove(item); if (owner.Selected == item) owner.Selected = null; owner.Changed(); }
        public void Clear() { list.Clear(); owner.Selected = null; owner.Changed(); }
        public IEnumerator<DrawLineItem> GetEnumerator() { return list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
    }

    public delegate void DrawLineEventHandler(DrawLine sender);

    /// <summary>Lets the user draw, select and move straight lines on the chart.</summary>
    public class DrawLine : Tool
    {
        enum Mode { None, New, Move }
        Mode mode;
        Point from;
        DrawLineItem current;
        PointDouble s0, e0;

        public DrawLine() : this(null) { }
        public DrawLine(Chart c) : base(c) { Lines = new DrawLineItems(this); }
        public ChartPen Pen { get; } = new ChartPen(Color.Blue);
        public bool EnableDraw { get; set; } = true;
        public bool EnableSelect { get; set; } = true;
        public bool SelectNewLines { get; set; } = true;
        public MouseButtons Button { get; set; } = MouseButtons.Left;
        public DrawLineItems Lines { get; }
        public DrawLineItem Selected { get { return selected; } set { selected = value; Invalidate(); } }
        DrawLineItem selected;
        public Axis HorizAxis { get; set; }
        public Axis VertAxis { get; set; }

        public event DrawLineEventHandler Select;
        public event DrawLineEventHandler DraggedLine;
        public event DrawLineEventHandler DragLine;
        public event DrawLineEventHandler NewLine;

        internal void Changed() { Invalidate(); }

        Axis H { get { return HorizAxis ?? Chart?.Axes.Bottom; } }
        Axis V { get { return VertAxis ?? Chart?.Axes.Left; } }

        public void DeleteSelected()
        {
            if (selected != null) Lines.Remove(selected);
            Selected = null;
        }

        Point Px(PointDouble p) { return new Point(H.CalcPosValue(p.X), V.CalcPosValue(p.Y)); }
        PointDouble Val(Point p) { return new PointDouble(H.CalcPosPoint(p.X), V.CalcPosPoint(p.Y)); }

        /// <summary>The line nearest to a pixel (within 4 pixels), or null.</summary>
        public DrawLineItem Clicked(int x, int y)
        {
            foreach (var l in Lines.Reverse())
            {
                Point a = Px(l.StartPos), b = Px(l.EndPos);
                double dx = b.X - a.X, dy = b.Y - a.Y, len = dx * dx + dy * dy;
                double t = len == 0 ? 0 : Math.Max(0, Math.Min(1, ((x - a.X) * dx + (y - a.Y) * dy) / len));
                double px = a.X + t * dx - x, py = a.Y + t * dy - y;
                if (px * px + py * py <= 16) return l;
            }
            return null;
        }

        internal override void Draw(Graphics3D g)
        {
            if (H == null) return;
            var clip = g.G.Clip;
            g.G.SetClip(ChartRect);
            foreach (var l in Lines)
            {
                using (var pen = l.Pen.Make())
                {
                    Point a = Px(l.StartPos), b = Px(l.EndPos);
                    g.G.DrawLine(pen, a, b);
                    if (l == selected)
                        foreach (var p in new[] { a, b }) g.G.FillRectangle(Brushes.Gray, p.X - 3, p.Y - 3, 6, 6);
                }
            }
            g.G.Clip = clip;
        }

        internal override bool Mouse(ToolMouse kind, MouseEventArgs e)
        {
            if (H == null) return false;
            switch (kind)
            {
                case ToolMouse.Down:
                    if (e.Button != Button || !ChartRect.Contains(e.Location)) return false;
                    var hit = EnableSelect ? Clicked(e.X, e.Y) : null;
                    if (hit != null)
                    {
                        Selected = hit;
                        Select?.Invoke(this);
                        current = hit; mode = Mode.Move; from = e.Location;
                        s0 = new PointDouble(hit.StartPos.X, hit.StartPos.Y); e0 = new PointDouble(hit.EndPos.X, hit.EndPos.Y);
                        return true;
                    }
                    if (selected != null) Selected = null;
                    if (!EnableDraw) return false;
                    current = new DrawLineItem(this) { StartPos = Val(e.Location), EndPos = Val(e.Location) };
                    mode = Mode.New; from = e.Location;
                    return true;
                case ToolMouse.Move:
                    if (mode == Mode.None) return false;
                    if (mode == Mode.New) { current.EndPos = Val(e.Location); Invalidate(); }
                    else
                    {
                        var d0 = Val(from); var d1 = Val(e.Location);
                        double dx = d1.X - d0.X, dy = d1.Y - d0.Y;
                        current.StartPos = new PointDouble(s0.X + dx, s0.Y + dy);
                        current.EndPos = new PointDouble(e0.X + dx, e0.Y + dy);
                        DragLine?.Invoke(this);
                        Invalidate();
                    }
                    return true;
                default:
                    if (mode == Mode.None) return false;
                    var m = mode; mode = Mode.None;
                    if (m == Mode.New)
                    {
                        if (Math.Abs(e.X - from.X) + Math.Abs(e.Y - from.Y) > 2)
                        {
                            current.EndPos = Val(e.Location);
                            Lines.Add(current);
                            if (SelectNewLines) Selected = current;
                            NewLine?.Invoke(this);
                        }
                    }
                    else DraggedLine?.Invoke(this);
                    current = null;
                    Invalidate();
                    return true;
            }
        }
    }

    /// <summary>Shades the area under a series between LowerBound and UpperBound (X values).</summary>
    public class SeriesRegionTool : Tool
    {
        public SeriesRegionTool() : this(null) { }
        public SeriesRegionTool(Chart c) : base(c) { }
        public Series Series { get; set; }
        public double LowerBound { get; set; }
        public double UpperBound { get; set; }
        public bool AutoBound { get; set; }
        public bool UseOrigin { get; set; }
        public double Origin { get; set; }
        public ChartBrush Brush { get; } = new ChartBrush(Color.LightBlue);
        public ChartPen Pen { get; } = new ChartPen { Visible = false };

        internal override void Draw(Graphics3D g)
        {
            if (Series == null || Series.Chart == null || !Series.Active || Series.Count == 0) return;
            var h = Series.GetHorizAxis; var v = Series.GetVertAxis;
            double lo = AutoBound ? h.Minimum : LowerBound, hi = AutoBound ? h.Maximum : UpperBound;
            var idx = Series.ShownIndexes().Where(i => Series.XValues[i] >= lo && Series.XValues[i] <= hi).ToList();
            if (idx.Count < 2) return;
            int y0 = UseOrigin ? v.CalcPosValue(Origin) : Math.Max(v.IStartPos, v.IEndPos);
            var pts = new List<Point> { new Point(h.CalcPosValue(Series.XValues[idx[0]]), y0) };
            pts.AddRange(idx.Select(i => new Point(h.CalcPosValue(Series.XValues[i]), v.CalcPosValue(Series.YValues[i]))));
            pts.Add(new Point(h.CalcPosValue(Series.XValues[idx[idx.Count - 1]]), y0));
            var clip = g.G.Clip;
            g.G.SetClip(ChartRect);
            if (Brush.Visible) using (var b = Brush.Make()) g.G.FillPolygon(b, pts.ToArray());
            if (Pen.Visible) using (var p = Pen.Make()) g.G.DrawPolygon(p, pts.ToArray());
            g.G.Clip = clip;
        }
    }

    /// <summary>Keeps a series' drawing inside the plot area (the chart always clips series to it).</summary>
    public class ClipSeries : Tool
    {
        /// <summary>
        /// This stub does nothing with its Series: it draws nothing and handles no mouse events. In
        /// TeeChart, ClipSeries clips the drawing of the assigned series to the area bounded by
        /// that series' axes.
        /// </summary>
        public ClipSeries() : this(null) { }
        public ClipSeries(Chart c) : base(c) { }
        public Series Series { get; set; }
    }
}
