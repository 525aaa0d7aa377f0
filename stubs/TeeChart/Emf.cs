// Stand-in of the TeeChart chart library for this project: writes a picture as an enhanced metafile of filled rectangles.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Steema.TeeChart.Export
{
    /// <summary>
    /// Writes a bitmap as an EMF: the pixels become runs of one colour, each run a rectangle,
    /// drawn colour by colour with a solid brush and no pen (records every EMF player knows).
    /// </summary>
    static class Emf
    {
        const int EMR_HEADER = 1, EMR_EOF = 14, EMR_SETPOLYFILLMODE = 19, EMR_SELECTOBJECT = 37,
            EMR_CREATEPEN = 38, EMR_CREATEBRUSHINDIRECT = 39, EMR_DELETEOBJECT = 40, EMR_POLYPOLYGON16 = 91, PS_NULL = 5;
        const int MaxRects = 4000;

        /// <summary>
        /// The metafile holds the rendered bitmap as filled one-colour rectangles, so text and
        /// lines come out as blocks of pixels at the bitmap's size; TeeChart's own metafile export
        /// records the chart's drawing as vector commands instead.
        /// </summary>
        internal static void Write(Bitmap bmp, Stream stream)
        {
            int w = bmp.Width, h = bmp.Height;
            var px = new int[w * h];
            var data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (int y = 0; y < h; y++)
                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + y * data.Stride, px, y * w, w);
            }
            finally { bmp.UnlockBits(data); }

            // runs of one colour per row, joined with the same run of the row above
            var rects = new Dictionary<int, List<Rectangle>>();
            var open = new Dictionary<long, int>();   // (x0, x1) -> index in rects[colour]
            var openColour = new Dictionary<long, int>();
            for (int y = 0; y < h; y++)
            {
                var next = new Dictionary<long, int>();
                var nextColour = new Dictionary<long, int>();
                int x = 0;
                while (x < w)
                {
                    int c = px[y * w + x] | unchecked((int)0xFF000000);
                    int x1 = x + 1;
                    while (x1 < w && (px[y * w + x1] | unchecked((int)0xFF000000)) == c) x1++;
                    long key = ((long)x << 32) | (uint)x1;
                    if (!rects.TryGetValue(c, out var list)) rects[c] = list = new List<Rectangle>();
                    if (open.TryGetValue(key, out int idx) && openColour[key] == c)
                    {
                        var r = list[idx]; r.Height++; list[idx] = r;
                        next[key] = idx;
                    }
                    else
                    {
                        list.Add(new Rectangle(x, y, x1 - x, 1));
                        next[key] = list.Count - 1;
                    }
                    nextColour[key] = c;
                    x = x1;
                }
                open = next; openColour = nextColour;
            }

            var body = new MemoryStream();
            var o = new BinaryWriter(body);
            int records = 0;
            o.Write(EMR_SETPOLYFILLMODE); o.Write(12); o.Write(2); records++;   // WINDING
            o.Write(EMR_CREATEPEN); o.Write(28); o.Write(2); o.Write(PS_NULL); o.Write(0); o.Write(0); o.Write(0); records++;
            o.Write(EMR_SELECTOBJECT); o.Write(12); o.Write(2); records++;
            foreach (var kv in rects.OrderByDescending(k => k.Value.Sum(r => r.Width * r.Height)))
            {
                var col = Color.FromArgb(kv.Key);
                o.Write(EMR_CREATEBRUSHINDIRECT); o.Write(24); o.Write(1);
                o.Write(0); o.Write(col.R | (col.G << 8) | (col.B << 16)); o.Write(0); records++;
                o.Write(EMR_SELECTOBJECT); o.Write(12); o.Write(1); records++;
                for (int start = 0; start < kv.Value.Count; start += MaxRects)
                {
                    var part = kv.Value.Skip(start).Take(MaxRects).ToList();
                    int n = part.Count;
                    o.Write(EMR_POLYPOLYGON16); o.Write(8 + 16 + 8 + 4 * n + 16 * n);
                    o.Write(part.Min(r => r.Left)); o.Write(part.Min(r => r.Top));
                    o.Write(part.Max(r => r.Right) - 1); o.Write(part.Max(r => r.Bottom) - 1);
                    o.Write(n); o.Write(4 * n);
                    for (int i = 0; i < n; i++) o.Write(4);
                    foreach (var r in part)
                    {
                        o.Write((short)r.Left); o.Write((short)r.Top);
                        o.Write((short)r.Right); o.Write((short)r.Top);
                        o.Write((short)r.Right); o.Write((short)r.Bottom);
                        o.Write((short)r.Left); o.Write((short)r.Bottom);
                    }
                    records++;
                }
                o.Write(EMR_DELETEOBJECT); o.Write(12); o.Write(1); records++;
            }
            o.Write(EMR_EOF); o.Write(20); o.Write(0); o.Write(16); o.Write(20); records++;
            o.Flush();

            const int headerSize = 88;
            int mmW = Math.Max(1, w * 254 / 960), mmH = Math.Max(1, h * 254 / 960);   // 96 dpi
            var hd = new BinaryWriter(stream);
            hd.Write(EMR_HEADER); hd.Write(headerSize);
            hd.Write(0); hd.Write(0); hd.Write(w - 1); hd.Write(h - 1);                       // bounds (pixels)
            hd.Write(0); hd.Write(0); hd.Write(w * 2540 / 96 - 1); hd.Write(h * 2540 / 96 - 1); // frame (0.01 mm)
            hd.Write(0x464D4520);                                                           // " EMF"
            hd.Write(0x00010000);                                                           // version
            hd.Write((int)(headerSize + body.Length));                                      // bytes
            hd.Write(records + 1);                                                          // records
            hd.Write((short)3); hd.Write((short)0);                                         // handles, reserved
            hd.Write(0); hd.Write(0); hd.Write(0);                                          // description, palette
            hd.Write(w); hd.Write(h);                                                       // device (pixels)
            hd.Write(mmW); hd.Write(mmH);                                                   // device (mm)
            hd.Flush();
            body.Position = 0;
            body.CopyTo(stream);
        }
    }
}
