// Stand-in of the TeeChart chart library for this project: saving the chart as a picture (PNG, metafile).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Steema.TeeChart.Export
{
    public class Exporter
    {
        internal Exporter(TChart chart) { Image = new ImageExport(chart); }
        public ImageExport Image { get; }
    }

    public class ImageExport
    {
        internal ImageExport(TChart chart) { PNG = new PNGFormat(chart); Metafile = new MetafileFormat(chart); }
        public PNGFormat PNG { get; }
        public MetafileFormat Metafile { get; }
    }

    public abstract class ImageExportFormat
    {
        protected readonly TChart chart;
        internal ImageExportFormat(TChart chart) { this.chart = chart; }
        /// <summary>Size of the picture; 0 = the chart's size.</summary>
        public int Width { get; set; }
        public int Height { get; set; }
        protected Size Size { get { return new Size(Math.Max(1, Width > 0 ? Width : chart.Width), Math.Max(1, Height > 0 ? Height : chart.Height)); } }

        /// <summary>The chart drawn (with its draw events) onto a new bitmap of Width x Height.</summary>
        public Bitmap Bitmap()
        {
            var sz = Size;
            var bmp = new Bitmap(sz.Width, sz.Height);
            using (var g = Graphics.FromImage(bmp)) chart.Render(g, new Rectangle(Point.Empty, sz));
            return bmp;
        }
        public abstract void Save(Stream stream);
        public void Save(string fileName)
        {
            using (var fs = File.Create(fileName)) Save(fs);
        }
    }

    public class PNGFormat : ImageExportFormat
    {
        internal PNGFormat(TChart chart) : base(chart) { }
        /// <summary>Writes the PNG and puts a seekable stream back where the picture starts, ready to be read.</summary>
        public override void Save(Stream stream)
        {
            long start = stream.CanSeek ? stream.Position : 0;
            using (var bmp = Bitmap()) bmp.Save(stream, ImageFormat.Png);
            if (stream.CanSeek) stream.Position = start;
        }
    }

    public class MetafileFormat : ImageExportFormat
    {
        internal MetafileFormat(TChart chart) : base(chart) { }
        public override void Save(Stream stream)
        {
            using (var bmp = Bitmap()) Emf.Write(bmp, stream);
        }
    }
}
