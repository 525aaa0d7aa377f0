/*
 * Positions and paints single text cells of a grid-style quote display onto an Image with GDI+. A
 * DrawInfo holds one cell's layout: the TypeAlloc column list, a base origin, a row and a column.
 * It also holds the cell's text and colours. DrawCell measures the cell, picks a positioning rule
 * by dispType, fills the background and then draws the text in reversed or normal colours. Column
 * widths are measured as a run of '0' characters of the allotted width, so every position depends
 * on the font. DrawCellDlvmPos and DrawCellSayaBlockPos compute origins and sizes for two layouts,
 * GetDrawXPos turns an alignment code into an offset, and DrawUsdJpy paints one right-aligned
 * value under a control.
 */
namespace zenlezo
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    internal class TDraw
    {
        /// <summary>
        /// Layout of one display column. item is what GetDrawColumn matches on, width is a
        /// character count measured as that many '0' glyphs, and alignment is passed to
        /// GetDrawXPos, which acts on "L", "C" and "R".
        /// </summary>
        public class TypeAlloc
        {
            public int item { get; set; }

            public string text { get; set; }

            public string alignment { get; set; }

            public int width { get; set; }
        }

        public class UPDATE_DATA
        {
            public int items { get; set; }

            public long value { get; set; }

            public char prcd { get; set; }

            public string text { get; set; }

            public int revFore { get; set; }

            public int revBack { get; set; }

            public int nrmFore { get; set; }

            public int nrmBack { get; set; }

            public int row { get; set; }

            public int col { get; set; }

            public int frdlvm { get; set; }

            public int todlvm { get; set; }

            public int pm { get; set; }

            public long chg { get; set; }

            /// <summary>
            /// row, col, frdlvm and todlvm start at -1 rather than the default 0; the other numeric
            /// fields keep 0.
            /// </summary>
            public UPDATE_DATA()
            {
                this.row = -1;
                this.col = -1;
                this.frdlvm = -1;
                this.todlvm = -1;
            }

            public void setRC(int r, int c)
            {
                this.row = r;
                this.col = c;
            }
        }

        /// <summary>
        /// Everything DrawCell needs for one cell. row and col give the grid position for the
        /// default layout, while prow and pcol give the position for the dispType 1 and 3 layouts.
        /// For dispType 1, DrawCell copies prow and pcol into row and col, so drawing changes this
        /// object.
        /// </summary>
        public class DrawInfo
        {
            public string refcd { get; set; }

            public string dlvm { get; set; }

            public string tdate { get; set; }

            public int dispType { get; set; }

            public List<TypeAlloc> qta { get; set; }

            public float baseX { get; set; }

            public float baseY { get; set; }

            public int item { get; set; }

            public int row { get; set; }

            public int col { get; set; }

            public long value { get; set; }

            public string text { get; set; }

            public Font font { get; set; }

            public Color revColFore { get; set; }

            public Color revColBack { get; set; }

            public Color nrmColFore { get; set; }

            public Color nrmColBack { get; set; }

            public string refname { get; set; }

            public int prow { get; set; }

            public int pcol { get; set; }

            public int frdlvm { get; set; }

            public int todlvm { get; set; }

            public int fprice { get; set; }

            public int pm { get; set; }

            public long chg { get; set; }

            public string snapshotType { get; set; }

            /// <summary>
            /// Optional fd, td and pm default to -1 and chg defaults to 0. fprice always starts at
            /// -1. The font and colours keep their default values until SetGraphicsResource is
            /// called.
            /// </summary>
            public DrawInfo(string refcd, string dlvm, string tdate, int d, List<TypeAlloc> q, float x, float y, int i, int r, int c, long v, string t, int pr, int pc, int fd = -1, int td = -1, int pm = -1, long chg = 0)
            {
                this.refcd = refcd;
                this.dlvm = dlvm;
                this.tdate = tdate;
                this.dispType = d;
                this.qta = q;
                this.baseX = x;
                this.baseY = y;
                this.item = i;
                this.row = r;
                this.col = c;
                this.value = v;
                this.text = t;
                this.prow = pr;
                this.pcol = pc;
                this.frdlvm = fd;
                this.todlvm = td;
                this.pm = pm;
                this.chg = chg;
                this.fprice = -1;
            }

            /// <summary>
            /// DrawCell and DrawUsdJpy build their brushes from these four colours, so call this
            /// before drawing. The rev colours are used when the rev flag is true and the nrm
            /// colours otherwise.
            /// </summary>
            public void SetGraphicsResource(Font f, Color revFore, Color revBack, Color nrmFore, Color nrmBack)
            {
                this.font = f;
                this.revColFore = revFore;
                this.revColBack = revBack;
                this.nrmColFore = nrmFore;
                this.nrmColBack = nrmBack;
            }

            /// <summary>
            /// A non-empty refname makes the default DrawCell layout size column 0 from this text
            /// plus 5 units instead of from its TypeAlloc width.
            /// </summary>
            public void SetRefname(string refname)
            {
                this.refname = refname;
            }
        }

        /// <summary>
        /// DrawCell compares dispType against plain integers. In this enum DT_QUOTE is 0, DT_DLVM
        /// 1, DT_SAYA_BLOCK 3, DT_VOLUME 4 and DT_OPENINT 5, which are the values those checks use.
        /// </summary>
        public enum DISP_TYPE
        {
            DT_QUOTE,
            DT_DLVM,
            DT_FOUR_PRICE,
            DT_SAYA_BLOCK,
            DT_VOLUME,
            DT_OPENINT
        }

        public enum CA
        {
            BASE,
            REV
        }

        public enum CT
        {
            FUTURE1,
            FUTURE2,
            SPOT1,
            SPOT2,
            SNAP1,
            SNAP2
        }

        public enum CTF1
        {
            BACKGROUND,
            BRAND,
            HEADER,
            BORDER,
            DLVM,
            LATEST,
            CHG_UP,
            CHG_SAME,
            CHG_DN,
            DATETIME,
            ASKBID,
            OHL,
            VOL,
            OI,
            SETT,
            PREV,
            STOP_H,
            STOP_L,
            FOREX
        }

        public enum CTF2
        {
            REV_UP_TX,
            REV_UP_BG,
            REV_DN_TX,
            REV_DN_BG,
            REV_VONL_TX,
            REV_VONL_BG,
            REV_FOREX_TX,
            REV_FOREX_BG
        }

        public enum CTP1
        {
            BACKGROUND,
            BRAND,
            HEADER,
            BORDER,
            DLVM,
            LATEST,
            LATEST_UP,
            LATEST_SAME,
            LATEST_DN,
            CHG_UP,
            CHG_SAME,
            CHG_DN,
            DATETIME,
            ASKBID,
            OHL,
            VOL,
            TTSTTB,
            STOP_H,
            STOP_L
        }

        public enum CTP2
        {
            REV_UP_TX,
            REV_UP_BG,
            REV_DN_TX,
            REV_DN_BG,
            REV_VONL_TX,
            REV_VONL_BG
        }

        public enum CTS1
        {
            BACKGROUND,
            BRAND,
            HEADER,
            BORDER,
            LATEST,
            CHG_UP,
            CHG_SAME,
            CHG_DN,
            DATETIME,
            ASKBID,
            OHL,
            VOL,
            PREV,
            STOP_H,
            STOP_L,
            FOREX
        }

        public enum CTS2
        {
            REV_UP_TX,
            REV_UP_BG,
            REV_DN_TX,
            REV_DN_BG,
            REV_VONL_TX,
            REV_VONL_BG,
            REV_FOREX_TX,
            REV_FOREX_BG
        }

        private const float LineSpace = 1f;
        private const int SumLineSpace = 2;
        private const int PrintLineSpace = 2;

        /// <summary>
        /// Draws di.text into its cell on img, filling the cell with the reverse colours when rev
        /// is true and the normal colours otherwise. A null di draws nothing. Exceptions are
        /// written to the console and passed to Program.ShowError instead of being thrown. The
        /// brushes and the Graphics are disposed in finally on every path.
        /// </summary>
        public static void DrawCell(Image img, Font font, DrawInfo di, bool rev)
        {
            if (di == null)
            {
                return;
            }
            SolidBrush brush = new SolidBrush(di.revColBack);
            SolidBrush brush2 = new SolidBrush(di.revColFore);
            SolidBrush brush3 = new SolidBrush(di.nrmColBack);
            SolidBrush brush4 = new SolidBrush(di.nrmColFore);
            Graphics graphics = null;
            try
            {
                graphics = Graphics.FromImage(img);
                SizeF empty = SizeF.Empty;
                SizeF textSize = SizeF.Empty;
                float height = -1f;
                int num = 0;
                // The cell size comes from the TypeAlloc width written as zeros. Item 0, and item
                // 1 when dispType is -1, measure the text through Commons.GetDlvmString, and item
                // 0 also narrows the background by 4 through num. height stays -1 when col is
                // negative.
                if (0 <= di.col)
                {
                    string text = new string('0', di.qta[di.col].width);
                    empty = Commons.GetTextSize(graphics, text, font);
                    if (di.item == 0)
                    {
                        textSize = Commons.GetTextSize(graphics, Commons.GetDlvmString(di.text), font);
                        num = 4;
                    }
                    else if (di.dispType == -1 && di.item == 1)
                    {
                        textSize = Commons.GetTextSize(graphics, Commons.GetDlvmString(di.text), font);
                    }
                    else
                    {
                        textSize = Commons.GetTextSize(graphics, di.text, font);
                        
                    }
                    // The row pitch for the default layout is the cell height plus 1.
                    height = empty.Height + 1f;
                }
                float xn = -1f;
                float yn = -1f;
                float xt = -1f;
                PointF posn = new PointF();
                SizeF[] szn = new SizeF[2];
                // dispType 1 takes its position from DrawCellDlvmPos, using prow and pcol after
                // writing them into di.row and di.col. The text is right-aligned within the column
                // width.
                if (di.dispType == 1)
                {
                    di.font = font;
                    di.col = di.pcol;
                    di.row = di.prow;
                    // A null printg makes DrawCellDlvmPos open and dispose its own Graphics on img
                    // and use the screen row pitch of height plus 1.
                    DrawCellDlvmPos(img, di, ref posn, ref szn, null);
                    xn = posn.X;
                    yn = posn.Y;
                    textSize = szn[0];
                    empty = szn[1];
                    xt = GetDrawXPos("R", empty.Width, textSize.Width);
                }
                else if (di.dispType == 3)
                {
                    // dispType 3 block layout. Item 0 centres the GetDlvmString text in an 11-zero
                    // cell and then trims the fill width by 4. Other items are right-aligned in
                    // the 12-zero cell from DrawCellSayaBlockPos.
                    DrawCellSayaBlockPos(img, di, font, ref posn, ref szn);
                    xn = posn.X;
                    yn = posn.Y;
                    if (di.item == 0)
                    {
                        textSize = Commons.GetTextSize(graphics, Commons.GetDlvmString(di.text), font);
                        empty = Commons.GetTextSize(graphics, new string('0', 11), font);
                        xt = GetDrawXPos("C", empty.Width, textSize.Width);
                        empty.Width -= 4f;
                    }
                    else
                    {
                        textSize = szn[0];
                        empty = szn[1];
                        xt = GetDrawXPos("R", empty.Width, textSize.Width);
                    }
                }
                else
                {
                    // Default layout: x is baseX plus the widths of all columns left of di.col.
                    // Example: with widths 6 and 8 and col 2, x = baseX + width("000000") +
                    // width("00000000"). With refname set, the first term becomes the refname
                    // width + 5. This branch indexes qta[di.col], so col must be a valid column.
                    xn = di.baseX;
                    for (int index = 0; index < di.col; index++)
                    {
                        if (!string.IsNullOrEmpty(di.refname) && (index == 0))
                        {
                            SizeF refnameSize = Commons.GetTextSize(graphics, di.refname, font);
                            xn += refnameSize.Width + 5f;
                        }
                        else
                        {
                            string text = new string('0', di.qta[index].width);
                            SizeF cellSize = Commons.GetTextSize(graphics, text, font);
                            xn += cellSize.Width;
                        }
                    }
                    // Rows are 1-based here: row 1 sits at baseY and row 3 at baseY + 2 × height.
                    yn = di.baseY + (height * (di.row - 1));
                    xt = GetDrawXPos(di.qta[di.col].alignment, empty.Width, textSize.Width);
                    // These dispType and item combinations are drawn 2 units lower than their row
                    // position.
                    if (((di.dispType == 0) && (di.item == 11)) || (((di.dispType == 4) || (di.dispType == 5)) && ((di.item == 9) || (di.item == 11) || (di.item == 17) || (di.item == 19))))
                    {
                        yn += 2f;
                    }
                }
                if (rev)
                {
                    // The background starts 1 unit right of the column edge and is num units
                    // narrower than the cell. The text is offset by the alignment value xt.
                    graphics.FillRectangle(brush, xn + 1f, yn, empty.Width - num, empty.Height);
                    graphics.DrawString(di.text, font, brush2, xn + xt, yn);
                }
                else
                {
                    
                    graphics.FillRectangle(brush3, xn + 1f, yn, empty.Width - num, empty.Height);
                    graphics.DrawString(di.text, font, brush4, xn + xt, yn);
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
                Program.ShowError(exception, "TDraw.DrawCell");
            }
            finally
            {
                brush.Dispose();
                brush2.Dispose();
                brush3.Dispose();
                brush4.Dispose();
                if (graphics != null)
                {
                    graphics.Dispose();
                }
            }
        }

        /// <summary>
        /// Draws di.text right-aligned against DispWidth, with the text box ending one unit below
        /// the bottom edge of ctrl. Example: Top 100, Height 30 and text height 14 give y = 100 +
        /// 30 − 14 + 1 = 117. Only the fill and draw calls are inside the try. Exceptions there are
        /// logged and reported, and then the brushes and Graphics are disposed.
        /// </summary>
        public static void DrawUsdJpy(Image img, int DispWidth, Font fontOverall, Font fontSelf, System.Windows.Forms.Control ctrl, DrawInfo di, bool rev)
        {
            Graphics graphics = Graphics.FromImage(img);
            float x = DispWidth;
            SizeF textSize = Commons.GetTextSize(graphics, di.text, fontSelf);
            x -= textSize.Width;
            float y = ctrl.Top + ctrl.Height - textSize.Height + 1f;
            SolidBrush brush = new SolidBrush(di.revColBack);
            SolidBrush brush2 = new SolidBrush(di.revColFore);
            SolidBrush brush3 = new SolidBrush(di.nrmColBack);
            SolidBrush brush4 = new SolidBrush(di.nrmColFore);
            
            try
            {
                if (rev)
                {
                    graphics.FillRectangle(brush, x, y, textSize.Width, textSize.Height);
                    graphics.DrawString(di.text, fontSelf, brush2, x, y);
                }
                else
                {
                    graphics.FillRectangle(brush3, x, y, textSize.Width, textSize.Height);
                    graphics.DrawString(di.text, fontSelf, brush4, x, y);
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
                Program.ShowError(exception, "価格描画ドル円");
            }
            brush.Dispose();
            brush2.Dispose();
            brush3.Dispose();
            brush4.Dispose();
            graphics.Dispose();
        }

        /// <summary>
        /// Offset of text within a cell: "L" gives 0, "C" gives half the spare width and "R" gives
        /// all of it. Any other code gives 0. Example: a cell of 60 and text of 40 give 0, 10 and
        /// 20. A negative result means the text is wider than the cell.
        /// </summary>
        public static float GetDrawXPos(string align, float cell, float text)
        {
            float num = 0f;
            switch (align)
            {
                case "L":
                    {
                        return 0f;
                    }
                case "C":
                    {
                        return ((cell - text) / 2f);
                    }
                case "R":
                    {
                        return (cell - text);
                    }
            }
            return num;
        }

        /// <summary>
        /// Returns the index of the first column whose item equals item, or -1 when none matches.
        /// </summary>
        public static int GetDrawColumn(List<TypeAlloc> qta, int item)
        {
            for (int i = 0; i < qta.Count<TypeAlloc>(); i++)
            {
                if (qta[i].item == item)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Computes the top-left of dinf's cell and its sizes using dinf.font. pos.X sums the
        /// widths of the columns before dinf.col, size[0] is the text size and size[1] the cell
        /// size, so size needs at least two entries. dinf.row is 0-based here. The row pitch is the
        /// height of "0" plus 2 when drawing to printg, or plus 1 otherwise. A passed printg is
        /// left open for the caller; a Graphics created from dbuff is disposed here.
        /// </summary>
        public static void DrawCellDlvmPos(Image dbuff, DrawInfo dinf, ref PointF pos, ref SizeF[] size, Graphics printg)
        {
            Graphics graphics = printg ?? Graphics.FromImage(dbuff);
            pos.X = dinf.baseX;
            for (int col = 0; col < dinf.col; col++)
            {
                TypeAlloc alloc = dinf.qta[col];
                string text = new string('0', alloc.width);
                SizeF textSize = Commons.GetTextSize(graphics, text, dinf.font);
                pos.X += textSize.Width;
            }
            size[0] = Commons.GetTextSize(graphics, dinf.text, dinf.font);
            size[1] = Commons.GetTextSize(graphics, new string('0', dinf.qta[dinf.col].width), dinf.font);
            SizeF empty = Commons.GetTextSize(graphics, new string('0', 1), dinf.font);
            if (printg != null)
            {
                pos.Y = dinf.baseY + (dinf.row * (empty.Height + 2f));
            }
            else
            {
                pos.Y = dinf.baseY + (dinf.row * (empty.Height + 1f));
            }
            if (printg == null)
            {
                graphics.Dispose();
            }
        }

        /// <summary>
        /// Block-layout position from pcol and prow. Column 0 uses its TypeAlloc width and every
        /// later column a fixed 12 characters. Example: pcol 3 gives baseX + the width of
        /// qta[0].width zeros + 2 × the width of 12 zeros. size[1] is always the 12-zero cell, and
        /// y = baseY + prow × (height of "0" + 1).
        /// </summary>
        public static void DrawCellSayaBlockPos(Image dbuff, DrawInfo dinf, Font font, ref PointF pos, ref SizeF[] size)
        {
            Graphics graphics = Graphics.FromImage(dbuff);
            pos.X = dinf.baseX;
            for (int i = 0; i < dinf.pcol; i++)
            {
                int num2 = (i == 0) ? dinf.qta[i].width : 12;
                string text = new string('0', num2);
                SizeF textSize = Commons.GetTextSize(graphics, text, font);
                pos.X += textSize.Width;
            }
            SizeF empty = Commons.GetTextSize(graphics, new string('0', 1), font);
            size[0] = Commons.GetTextSize(graphics, dinf.text, font);
            size[1] = Commons.GetTextSize(graphics, new string('0', 12), font);
            pos.Y = dinf.baseY + (dinf.prow * (empty.Height + 1f));
            graphics.Dispose();
        }
    }
}
