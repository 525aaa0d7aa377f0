// Stand-in of the TeeChart chart library for this project: pens, brushes, fonts, text shapes and the drawing surface.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Steema.TeeChart.Drawing
{
    /// <summary>
    /// Imitates TeeChart's pens, brushes, fonts, text boxes and drawing surface with plain GDI+.
    /// Each chart object builds a System.Drawing object when it is needed, and transparency is a 0
    /// to 100 percent value that scales the colour's alpha. TextShape and Graphics3D draw through a
    /// Graphics object, and a shared 1×1 bitmap is used for measuring when no surface has been set.
    /// </summary>
    public class ChartPen
    {
        public ChartPen() { }
        public ChartPen(Color c) { Color = c; }
        public Color Color { get; set; } = Color.Black;
        public int Width { get; set; } = 1;
        public DashStyle Style { get; set; } = DashStyle.Solid;
        public bool Visible { get; set; } = true;
        public LineCap EndCap { get; set; } = LineCap.Flat;
        public int Transparency { get; set; }

        internal Pen Make()
        {
            var p = new Pen(Utils.Alpha(Color, Transparency), Math.Max(1, Width));
            p.DashStyle = Style;
            p.StartCap = EndCap;
            p.EndCap = EndCap;
            return p;
        }
        internal ChartPen Copy() { return (ChartPen)MemberwiseClone(); }
    }

    public class ChartBrush
    {
        public ChartBrush() { }
        public ChartBrush(Color c) { Color = c; }
        public Color Color { get; set; } = Color.White;
        /// <summary>0 = opaque, 100 = invisible (percent)</summary>
        public int Transparency { get; set; }
        public bool Visible { get; set; } = true;
        internal Brush Make() { return new SolidBrush(Utils.Alpha(Color, Transparency)); }
        internal ChartBrush Copy() { return (ChartBrush)MemberwiseClone(); }
    }

    public class ChartFont
    {
        public ChartFont() { }
        public ChartFont(string name, int size) { Name = name; Size = size; }
        public string Name { get; set; } = "Verdana";
        public int Size { get; set; } = 8;
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public ChartBrush Brush { get; set; } = new ChartBrush(Color.Black);
        public Color Color { get { return Brush.Color; } set { Brush.Color = value; } }
        public object Tag { get; set; }

        internal Font Make()
        {
            var st = (Bold ? FontStyle.Bold : FontStyle.Regular) | (Italic ? FontStyle.Italic : FontStyle.Regular);
            try { return new Font(Name, Math.Max(1, Size), st); }
            catch (ArgumentException) { return new Font(FontFamily.GenericSansSerif, Math.Max(1, Size), st); }
        }
        internal ChartFont Copy()
        {
            var f = (ChartFont)MemberwiseClone();
            f.Brush = Brush.Copy();
            return f;
        }
    }

    public class Shadow
    {
        public bool Visible { get; set; }
        public int Width { get; set; } = 3;
        public int Height { get; set; } = 3;
        public Color Color { get; set; } = Color.DarkGray;
    }

    public enum TextFormat { Normal, Html }
    public enum TextShapeStyle { Rectangle, RoundRectangle }

    /// <summary>Box with text (annotations, rectangle tools).</summary>
    public class TextShape
    {
        public ChartFont Font { get; set; } = new ChartFont();
        public ChartBrush Brush { get; set; } = new ChartBrush(Color.White);
        public ChartPen Pen { get; set; } = new ChartPen(Color.Black);
        public Shadow Shadow { get; set; } = new Shadow();
        public int Transparency { get { return Brush.Transparency; } set { Brush.Transparency = value; } }
        public bool Transparent { get; set; }
        public Color Color { get { return Brush.Color; } set { Brush.Color = value; } }
        public string Text { get; set; } = "";
        public TextFormat TextFormat { get; set; } = TextFormat.Normal;
        public TextShapeStyle ShapeStyle { get; set; } = TextShapeStyle.Rectangle;
        public bool Visible { get; set; } = true;
        internal Action Changed;
        public void Invalidate() { Changed?.Invoke(); }

        internal TextShape Copy()
        {
            var s = (TextShape)MemberwiseClone();
            s.Font = Font.Copy(); s.Brush = Brush.Copy(); s.Pen = Pen.Copy();
            s.Shadow = new Shadow { Visible = Shadow.Visible, Width = Shadow.Width, Height = Shadow.Height, Color = Shadow.Color };
            return s;
        }

        /// <summary>Draws the box and its text; an html text loses its tags.</summary>
        internal void Draw(Graphics3D g, Rectangle r, string text, StringAlignment align)
        {
            if (!Visible) return;
            if (Shadow.Visible)
                using (var b = new SolidBrush(Shadow.Color)) g.G.FillRectangle(b, r.X + Shadow.Width, r.Y + Shadow.Height, r.Width, r.Height);
            if (!Transparent && Brush.Visible)
                using (var b = Brush.Make()) g.G.FillRectangle(b, r);
            if (!Transparent && Pen.Visible)
                using (var p = Pen.Make()) g.G.DrawRectangle(p, r);
            // In this stub, HTML text has its tags stripped and is drawn as plain text in one
            // font, whereas TeeChart renders HTML formatting tags such as bold and italic.
            text = Plain(text);
            using (var f = Font.Make())
            using (var b = Font.Brush.Make())
            using (var sf = new StringFormat { Alignment = align, LineAlignment = StringAlignment.Center })
                g.G.DrawString(text, f, b, r, sf);
        }

        internal string Plain(string text)
        {
            if (text == null) return "";
            if (TextFormat != TextFormat.Html) return text;
            text = System.Text.RegularExpressions.Regex.Replace(text, "<br\\s*/?>", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            text = System.Text.RegularExpressions.Regex.Replace(text, "<[^>]*>", "");
            return text.Replace("&nbsp;", " ").Replace("&lt;", "<").Replace("&gt;", ">").Replace("&amp;", "&");
        }

        internal Size Measure(string text)
        {
            using (var f = Font.Make())
            {
                var s = Graphics3D.Measurer.MeasureString(Plain(text), f);
                return new Size((int)Math.Ceiling(s.Width) + 6, (int)Math.Ceiling(s.Height) + 4);
            }
        }
    }

    public class PointDouble
    {
        public PointDouble() { }
        public PointDouble(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    /// <summary>The drawing surface handed to the chart's draw events.</summary>
    public class Graphics3D
    {
        static Graphics measurer;
        internal static Graphics Measurer
        {
            get
            {
                if (measurer == null) measurer = Graphics.FromImage(new Bitmap(1, 1));
                return measurer;
            }
        }

        Graphics g;
        StringAlignment align = StringAlignment.Near;
        internal Graphics G { get { return g ?? Measurer; } set { g = value; } }

        public ChartFont Font { get; set; } = new ChartFont();
        public ChartPen Pen { get; set; } = new ChartPen();
        public ChartBrush Brush { get; set; } = new ChartBrush();
        /// <summary>The wrapped GDI+ surface.</summary>
        public Graphics Graphics { get { return G; } }

        public float TextWidth(string text) { return TextWidth(Font, text); }
        public float TextHeight(string text) { return TextHeight(Font, text); }
        public float TextWidth(ChartFont font, string text)
        {
            using (var f = font.Make()) return G.MeasureString(text ?? "", f).Width;
        }
        public float TextHeight(ChartFont font, string text)
        {
            using (var f = font.Make()) return G.MeasureString(string.IsNullOrEmpty(text) ? "A" : text, f).Height;
        }
        public void SetTextAlign(StringAlignment a) { align = a; }

        /// <summary>Writes text with the current Font; x is the left, centre or right edge as SetTextAlign says.</summary>
        public void TextOut(int x, int y, string text)
        {
            using (var f = Font.Make())
            using (var b = Font.Brush.Make())
            {
                float w = G.MeasureString(text ?? "", f).Width;
                float left = align == StringAlignment.Center ? x - w / 2 : align == StringAlignment.Far ? x - w : x;
                G.DrawString(text ?? "", f, b, left, y);
            }
        }
        public void Line(int x0, int y0, int x1, int y1)
        {
            using (var p = Pen.Make()) G.DrawLine(p, x0, y0, x1, y1);
        }
        public void Rectangle(Rectangle r)
        {
            if (Brush.Visible) using (var b = Brush.Make()) G.FillRectangle(b, r);
            if (Pen.Visible) using (var p = Pen.Make()) G.DrawRectangle(p, r);
        }
    }

    static class Utils
    {
        internal static Color Alpha(Color c, int transparency)
        {
            if (transparency <= 0) return c;
            int a = c.A * (100 - Math.Min(100, transparency)) / 100;
            return Color.FromArgb(a, c);
        }
    }
}
