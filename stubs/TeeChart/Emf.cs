// Stand-in of the TeeChart chart library for this project: writes a picture as an enhanced metafile (one bitmap record).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Steema.TeeChart.Export
{
    static class Emf
    {
        const int EMR_HEADER = 1, EMR_EOF = 14, EMR_STRETCHDIBITS = 81, SRCCOPY = 0x00CC0020;

        /// <summary>EMF of three records: header, the bitmap as a 24-bit DIB stretched over the frame, end of file.</summary>
        internal static void Write(Bitmap bmp, Stream stream)
        {
            int w = bmp.Width, h = bmp.Height, stride = (w * 3 + 3) & ~3, bits = stride * h;
            var pixels = new byte[bits];
            var data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                // a DIB is stored bottom-up
                var row = new byte[Math.Abs(data.Stride)];
                for (int y = 0; y < h; y++)
                {
                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                    Buffer.BlockCopy(row, 0, pixels, (h - 1 - y) * stride, w * 3);
                }
            }
            finally { bmp.UnlockBits(data); }

            var ms = new MemoryStream();
            var o = new BinaryWriter(ms);
            // device: 96 dpi
            int mmW = w * 254 / 96 / 10, mmH = h * 254 / 96 / 10;
            const int headerSize = 88;
            int dibSize = 80 + 40 + bits, eofSize = 20;
            // EMR_HEADER
            o.Write(EMR_HEADER); o.Write(headerSize);
            o.Write(0); o.Write(0); o.Write(w - 1); o.Write(h - 1);                       // bounds (pixels)
            o.Write(0); o.Write(0); o.Write(w * 2540 / 96 - 1); o.Write(h * 2540 / 96 - 1); // frame (0.01 mm)
            o.Write(0x464D4520);                                                          // " EMF"
            o.Write(0x00010000);                                                          // version
            o.Write(headerSize + dibSize + eofSize);                                      // bytes
            o.Write(3);                                                                   // records
            o.Write((short)1); o.Write((short)0);                                          // handles, reserved
            o.Write(0); o.Write(0); o.Write(0);                                           // description, palette entries
            o.Write(w); o.Write(h);                                                       // device (pixels)
            o.Write(Math.Max(1, mmW)); o.Write(Math.Max(1, mmH));                         // device (mm)
            o.Write(0); o.Write(0); o.Write(0);                                           // pixel format, OpenGL
            o.Write(Math.Max(1, mmW) * 1000); o.Write(Math.Max(1, mmH) * 1000);           // device (micrometres)
            // EMR_STRETCHDIBITS
            o.Write(EMR_STRETCHDIBITS); o.Write(dibSize);
            o.Write(0); o.Write(0); o.Write(w - 1); o.Write(h - 1);                       // bounds
            o.Write(0); o.Write(0);                                                       // xDest, yDest
            o.Write(0); o.Write(0); o.Write(w); o.Write(h);                               // xSrc, ySrc, cxSrc, cySrc
            o.Write(80); o.Write(40);                                                     // offBmiSrc, cbBmiSrc
            o.Write(120); o.Write(bits);                                                  // offBitsSrc, cbBitsSrc
            o.Write(0);                                                                   // DIB_RGB_COLORS
            o.Write(SRCCOPY);
            o.Write(w); o.Write(h);                                                       // cxDest, cyDest
            // BITMAPINFOHEADER
            o.Write(40); o.Write(w); o.Write(h); o.Write((short)1); o.Write((short)24);
            o.Write(0); o.Write(bits); o.Write(3780); o.Write(3780); o.Write(0); o.Write(0);
            o.Write(pixels);
            // EMR_EOF
            o.Write(EMR_EOF); o.Write(eofSize); o.Write(0); o.Write(16); o.Write(eofSize);
            o.Flush();
            ms.Position = 0;
            ms.CopyTo(stream);
        }
    }
}
