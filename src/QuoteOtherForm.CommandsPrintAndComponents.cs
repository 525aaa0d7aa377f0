/*
 * Runs the quote window variants other than the plain quote: the DLVM, four-price, saya-block,
 * volume and open-interest views. Static TypeAlloc lists hold each view's columns: header text,
 * alignment, width in characters, and an index into OTHER_ITEMS, or -1 where no fixed item
 * applies. The interface overrides handle font steps, date and brand navigation, printing and
 * clipboard copy. Most of them end in setInitial or QuoteOtherForm_Resize, which reload data or
 * lay the window out again. Printing shares state with the screen. GetHwH swaps in a print font
 * and keeps the screen fonts in wk_commonFont_4p and wk_ctrlFont_4p, and a later PrintBySelf call
 * with y above zero puts them back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using static zenlezo.TDraw;

namespace zenlezo
{
	/// <summary>
	/// Others of QuoteForm.
	/// Set of QuoteForm when DisplayType is DLVM, Four-price, saya-block, Volume and OPENINT
	/// </summary>
	public partial class QuoteOtherForm : EpForm, QuoteFormIf
	{
		/// <summary> Display Type </summary>
		/// 
		public enum DT_OTHER { DT_QUOTE, DT_DLVM, DT_FOUR_PRICE, DT_SAYA_BLOCK, DT_VOLUME, DT_OPENINT };

		/// <summary> Info. of Display Items :: Quote_DLVM </summary>
		/// 
		private static List<TypeAlloc> TYPE_DLVM = new List<TypeAlloc>() 
		{
			new TypeAlloc() { text = " 1列目", alignment = "R", width = 7 , item = -1},
			new TypeAlloc() { text = " 2列目", alignment = "R", width = 10 , item = -1},
			new TypeAlloc() { text = " 3列目", alignment = "R", width = 7 , item = -1},
			new TypeAlloc() { text = " 4列目", alignment = "R", width = 10 , item = -1},
			new TypeAlloc() { text = " 5列目", alignment = "R", width = 9 , item = -1},
			new TypeAlloc() { text = " 6列目", alignment = "R", width = 9, item = -1},
			new TypeAlloc() { text = " 7列目", alignment = "R", width = 9, item = -1},
			new TypeAlloc() { text = " 8列目", alignment = "R", width =  9, item = -1},
			new TypeAlloc() { text = " 9列目", alignment = "R", width =  9, item = -1},
			new TypeAlloc() { text = "10列目", alignment = "R", width =  9, item = -1},
		};

		/// <summary> Info. of Display Items :: FOUR_PRICE </summary>
		/// 
		private static List<TypeAlloc> TYPE_FOUR_PRICE = new List<TypeAlloc>() 
		{
			new TypeAlloc() { text = "限月", alignment = "C", width = 11 , item = 0},
			new TypeAlloc() { text = "始値", alignment = "R", width = 10, item = 3},
			new TypeAlloc() { text = "高値", alignment = "R", width = 10, item = 4},
			new TypeAlloc() { text = "安値", alignment = "R", width = 10, item = 5},
			new TypeAlloc() { text = "最新値", alignment = "R", width = 11, item = 6},
			new TypeAlloc() { text = "前日比", alignment = "R", width = 10, item = 7},
			new TypeAlloc() { text = "約定高値", alignment = "R", width = 11, item = 24},
			new TypeAlloc() { text = "日付", alignment = "R", width =  9, item = 25},
			new TypeAlloc() { text = "約定安値", alignment = "R", width = 11, item = 26},
			new TypeAlloc() { text = "日付", alignment = "R", width =  9, item = 27},
		};

		/// <summary>	Info. of Display Items :: SAYA_BLOCK </summary>
		/// 
		private static List<TypeAlloc> TYPE_SAYA_BLOCK = new List<TypeAlloc>()
		{
			new TypeAlloc() { text = "限月列", alignment = "R", width =  11,	item = -1},
			new TypeAlloc() { text = "限月1", alignment = "R", width =  10,	item = -1},
			new TypeAlloc() { text = "限月2", alignment = "R", width =  10,	item = -1},
			new TypeAlloc() { text = "限月3", alignment = "R", width =  10,	item = -1},
			new TypeAlloc() { text = "限月4", alignment = "R", width =  10,	item = -1},
			new TypeAlloc() { text = "限月5", alignment = "R", width =  10,	item = -1},
			new TypeAlloc() { text = "限月6", alignment = "R", width =  10,	item = -1},
			new TypeAlloc() { text = "限月7", alignment = "R", width =  10,	item = -1},
			new TypeAlloc() { text = "限月8", alignment = "R", width =  10,	item = -1},
			new TypeAlloc() { text = "限月9", alignment = "R", width =  10,	item = -1},
			new TypeAlloc() { text = "限月10", alignment = "R", width = 10,	item = -1}
		};

		/// <summary> Info. of Display Items :: VOLUME </summary>
		/// 
		private static List<TypeAlloc> TYPE_VOLUME = new List<TypeAlloc>() 
		{
			new TypeAlloc() { text = "限月", alignment = "C", width = 10 , item = 0},
			new TypeAlloc() { text = "出来高", alignment = "R", width = 10, item = 8},
			new TypeAlloc() { text = "前日比", alignment = "R", width = 10, item = 10},
			new TypeAlloc() { text = "最高", alignment = "R", width = 10, item = 12},
			new TypeAlloc() { text = "日付", alignment = "R", width = 11, item = 13},
			new TypeAlloc() { text = "最低", alignment = "R", width = 10, item = 14},
			new TypeAlloc() { text = "日付", alignment = "R", width = 11, item = 15},
		};

		/// <summary> Info. of Display Items :: OPENINT </summary>
		///
		private static List<TypeAlloc> TYPE_OPENINT = new List<TypeAlloc>() 
		{
			new TypeAlloc() { text = "限月", alignment = "C", width = 10 , item = 0},
			new TypeAlloc() { text = "取組高", alignment = "R", width = 10, item = 16},
			new TypeAlloc() { text = "前日比", alignment = "R", width = 10, item = 18},
			new TypeAlloc() { text = "最高", alignment = "R", width = 10, item = 20},
			new TypeAlloc() { text = "日付", alignment = "R", width = 11, item = 21},
			new TypeAlloc() { text = "最低", alignment = "R", width = 10, item = 22},
			new TypeAlloc() { text = "日付", alignment = "R", width = 11, item = 23},
		};

		/// <summary>各画面で対応する項目設定</summary>
		public enum OTHER_ITEMS
		{
			/// <summary>
			/// The item field of the TypeAlloc lists holds these values. For example, the
			/// four-price column "始値" has item 3, which is OPEN, and the volume column "出来高" has
			/// item 8, which is VOL.
			/// </summary>
			DLVM = 0,
			ASK = 1,
			BID = 2,
			OPEN = 3,
			HIGH = 4,
			LOW = 5,
			LATEST = 6,
			CHG = 7,
			VOL = 8, VOL_SUM = 9,
			VOL_CHG = 10, VOL_CHG_SUM = 11,
			VOL_MAX = 12, VOL_MAX_DATE = 13, VOL_MIN = 14, VOL_MIN_DATE = 15,
			OI = 16, OI_SUM = 17,
			OI_CHG = 18, OI_CHG_SUM = 19,
			OI_MAX = 20, OI_MAX_DATE = 21, OI_MIN = 22, OI_MIN_DATE = 23,
			DEAL_HIGH = 24, DEAL_HIGH_DATE = 25, DEAL_LOW = 26, DEAL_LOW_DATE = 27,
			SAYA = 28
		};

		/// <summary>
		/// context menu's id
		/// </summary>
		private enum Q_CONTEXT
		{
			/// <summary>
			/// The ids take their values from declaration order, starting at PREV = 0 and ending at
			/// COPY = 16. Inserting an entry here shifts the value of every id after it.
			/// </summary>
			PREV,			LATEST,				NEXT,
			SP01,
			MARKET,			CHART,				VIEW_CHART,			BRAND,
			SP02,
			QUOTE,			DLVM,				PRICE,				SAYA_BLOCK,
			VOLUME,			OPENINT,
			SP03,
			COPY
		};

		/// <summary>表示形式(dispType の値)</summary>
		private static class DATA_DSP_TYPE
		{
			/// <summary>
			/// Each constant equals a DT_OTHER value, so ONE_PRICE is 1, the same as DT_DLVM.
			/// </summary>
			public const int ONE_PRICE = (int)DT_OTHER.DT_DLVM, FOUR_PRICE = (int)DT_OTHER.DT_FOUR_PRICE, SAYA_BLOCK = (int)DT_OTHER.DT_SAYA_BLOCK,
				VOLUME = (int)DT_OTHER.DT_VOLUME, OPENINT = (int)DT_OTHER.DT_OPENINT;
		}

		/// <summary>サヤ・ブロックの価格項目(cmbDlvm の並び)</summary>
		private enum ROW_SAYA_BLOCK { LATEST, OPEN, HIGH, LOW };

		/// <summary>
		/// ReconnectRequest uses setInitialDelegate to marshal setInitial onto the UI thread.
		/// </summary>
		private delegate void ResizeDelegate(object sender, EventArgs e);
		private delegate void setCBFlagDelegate(string flg);
		private delegate void setInitialDelegate(string refcd, string tdate = "", bool dayChange = false);
		private delegate void setTargetDateDelegate();

		#region overrideEvent
		//-- redraw USD/JPY
		private void ClearUsdJpy(DrawInfo di)
		{
			if (dbuff == null) { return; }

			// The lock makes this redraw wait for any other code holding lockDraw, so they don't
			// draw at the same time.
			lock (lockDraw)
			{
				try
				{
					Graphics gr = Graphics.FromImage(dbUsdJpy);
					BackColor = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "BACKGROUND");
					gr.Clear(BackColor);

					// Finds the right edge for the USD/JPY text. It takes the client width, minus
					// a scrollbar width when the content is taller than the client, minus 5.
					// Example: client width 600 and scrollbar width 17 give 578. If the content is
					// only 400 wide, the edge becomes 390.
					int overwidth = ClientSize.Width;
					if (ClientSize.Height < DisplayRectangle.Size.Height)
					{
						overwidth -= new VScrollBar().Width;
					}
					overwidth -= 5;

					Size cSize;
					// The saya-block view is measured with its own size calculation, the other
					// views with GetContentsSize.
					if (dispType == (Int32)DT_OTHER.DT_SAYA_BLOCK)
					{
						cSize = GetSayaBlockContentsSize(commonFont);
					}
					else
					{
						cSize = GetContentsSize(commonFont);
					}

					if (cSize.Width < overwidth)
					{
						overwidth = cSize.Width - 10;
					}

					// 右の方に寄せる
					SizeF szText = Commons.GetTextSize(gr, di.text, ctrlFont);
					// Keeps the text clear of the brand label. With lblRefname.Right at 300,
					// overwidth at 390 and a text width of 120, the check 310 > 270 is true, so
					// the right edge moves to 310 + 120 = 430.
					if ((lblRefname.Right + 10) > (overwidth - szText.Width))
					{
						overwidth = lblRefname.Right + 10 + (int)szText.Width;
					}

					// Draws into the dbUsdJpy bitmap. Invalidate then schedules a repaint so the
					// new bitmap shows.
					TDraw.DrawUsdJpy(dbUsdJpy, overwidth, commonFont, ctrlFont, lblRefname, di, false);
					Invalidate();
				}
				catch (Exception exc)
				{
					// Errors are logged and swallowed. Leaving the lock block releases lockDraw
					// either way.
					Log4e.err(exc.Message);
					Log4e.err(exc.Source);
					Log4e.err(exc.StackTrace);
				}
			}
		}
		private void ReverseRedrawUsdJpy()
		{
			// Works through a copy of lstUsdJpyDrawInfo, so a change to the list during
			// ReverseUsdJpy doesn't break the loop.
			foreach (DrawInfo di in new List<DrawInfo>(lstUsdJpyDrawInfo))
			{
				ReverseUsdJpy(di);
			}
		}
		#endregion

		#region interface

		//-- ForceRedraw
		public override void ForceRedraw()
		{
			// Lays out and draws the window again by calling the resize handler directly with null
			// arguments.
			QuoteOtherForm_Resize(null, null);
		}

		//-- set font
		public override void FontSetting()
		{
			FontDialog fontDialog = new FontDialog();
			fontDialog.ShowEffects = false;
			fontDialog.Font = commonFont;

			DialogResult result = fontDialog.ShowDialog();
			// A cancelled dialog leaves every font setting as it was.
			if (result != DialogResult.OK) { return; }
			parentForm.blnAutoFont = false;
			fontName = fontDialog.Font.Name;
			fontSize = fontDialog.Font.SizeInPoints;
			fontStyle = fontDialog.Font.Style;
			// Sets fontIndex to the bucket i where fontPoints[i] <= size < fontPoints[i+1]. With
			// points {8, 9, 10, 12} and size 11, i is 2. A size below the first point, or at or
			// above the last, leaves fontIndex unchanged.
			for (int i = 0; i < parentForm.fontPoints.Count() - 1; i++)
			{
				if (parentForm.fontPoints[i] <= fontSize && fontSize < parentForm.fontPoints[i + 1])
				{
					fontIndex = i;
					break;
				}
			}

			this.setFontRedraw(fontDialog.Font);
		}
		//-- set font size : 1step larger
		public override void FontBig()
		{
			// Moves up one step in parentForm.fontPoints and stops at the last index. FontSmall
			// below stops at 0.
			if (fontIndex < parentForm.fontPoints.Count() - 1)
			{
				fontIndex++;
				Font neo = new Font(fontName, parentForm.fontPoints[fontIndex], fontStyle);
				this.setFontRedraw(neo);
			}
		}
		//-- set font size : 1step fonter
		public override void FontSmall()
		{
			if (0 < fontIndex)
			{
				fontIndex--;
				Font neo = new Font(fontName, parentForm.fontPoints[fontIndex], fontStyle);
				this.setFontRedraw(neo);
			}
		}
		//-- display Calendar-Form
		public override void Calendar()
		{
			this.lblTargetDate_Click(this, null);
		}
		//-- read previous date's data
		public override void PrevDay()
		{
			// The prefixed current trade date is passed straight to setInitial, which decides
			// which date to load. NewestDay passes "99999999" in the same argument.
			this.setInitial(mstRefcd.refcd, "L" + this.currTradeDate);
		}
		//-- read subsequent date's data
		public override void NextDay()
		{
			this.setInitial(mstRefcd.refcd, "G" + this.currTradeDate);
		}
		//-- read current date's data
		public override void NewestDay()
		{
			this.setInitial(mstRefcd.refcd, "99999999");
		}
		//-- change brand
		public override void ChangeBrand(string refcd)
		{
			string tdate = this.currTradeDate;
			// 最新の場合は日付回避する
			if (this.currTradeDate == Program.masterStorage.GetTradeDate(mstRefcd.refcd))
			{
				tdate = "99999999";
			}
			this.setInitial(refcd, tdate);
			ViewChartFrm vcf = null;
			// ブランド切り替わる時はチャート画面を閉じる
			if (Commons.GetChildForm(parentForm, quoteViewKey, ref vcf))
			{
				if (vcf != null)
				{
					vcf.Close();
					vcf.Dispose();
				}
			}
			quoteViewKey = "";
		}
		#endregion

		#region Thread-Method
		//-- setInitial is call from SocketThread
		public override void ReconnectRequest()
		{
			// Invoke blocks the calling thread until setInitial has run on the UI thread with the
			// current brand and date, with dayChange set to false.
			this.Invoke(new setInitialDelegate(setInitial), new object[] { this.mstRefcd.refcd, this.currTradeDate, false });
		}
		#endregion

		private void setFontRedraw(Font font)
		{
			// commonFont follows the chosen size without limit. ctrlFont and refnamFont, used by
			// the labels and combo box, are capped at fontPoints[MAX_CTRL_FONT_INDEX].
			this.commonFont = font;
			this.ctrlFont = font;
			this.refnamFont = new Font(fontName, font.SizeInPoints, brandStyle);

			if (parentForm.fontPoints[MAX_CTRL_FONT_INDEX] < font.SizeInPoints)
			{
				this.ctrlFont = new Font(fontName, parentForm.fontPoints[MAX_CTRL_FONT_INDEX], fontStyle);
				this.refnamFont = new Font(fontName, parentForm.fontPoints[MAX_CTRL_FONT_INDEX], brandStyle);
			}

			this.lblTargetDate.Font = ctrlFont;
			this.lblRefname.Font = refnamFont;
			this.lblFunction.Font = ctrlFont;
			this.cmbDlvm.Font = ctrlFont;

			QuoteOtherForm_Resize(null, null);
		}

		//-- calc window's size, by the Setting-Font 
		public override System.Drawing.Size GetContentsAreaSize()
		{
			// Measures with a fixed 14-point font in the current face and style, whatever size is
			// in use. The result is pnlQuote.Top + 6 taller than the contents.
			Font font = new System.Drawing.Font(fontName, 14, fontStyle);
			Size sz = GetContentsSize(font);
			if (dispType == (Int32)DT_OTHER.DT_SAYA_BLOCK)
			{
				sz = GetSayaBlockContentsSize(font);
			} 
			else
			{
				sz = GetContentsSize(font);
			}

			sz.Height += this.pnlQuote.Top + 6;
			if (sz.Width < lblRefname.Right) { sz.Width = lblRefname.Right - 5; }
			return sz;
		}
		//---

		//-- header height of printing data
		public override float GetHeaderH(System.Drawing.Printing.PrintPageEventArgs arg)
		{
			// The header height is the height of ten '0' characters in commonFont, or in the print
			// body font when commonFont is null, plus 1 plus HEADER_B_MARGIN.
			string headinfo = new string('0', 10);
			Font gf = commonFont;
			if (gf == null) { gf = PrintCtrl.H_BODY_FONT; }
			return Commons.GetTextSize(arg.Graphics, headinfo, gf).Height + 1 + HEADER_B_MARGIN;
		}
		//-- set basesize, for after changing pagesize			
		public void SetFontBaseSize(Size baseSz, Single headH)
		{
			wk_bodySize_4p = baseSz;
			wk_headerH = headH;
		}
		//-- write header area when window shown up (print)
		public override void WriteHeader(System.Drawing.Printing.PrintPageEventArgs e, float x, ref float y, float w)
		{
			Log4e.dbg("印刷時 header pre y", new object[] { y });

			// Switches colorInfo to the print colors while the header is drawn, then restores the
			// screen colors. The date and the brand name are drawn in black, separated by
			// ideographic spaces.
			List<MasterStorage.UserRgb> orgColor = colorInfo;
			colorInfo = m_colorInfo_4p;
			RectangleF r = new RectangleF(x, y, w, GetHeaderH(e));
			StringFormat fmt = new StringFormat();
			fmt.Alignment = StringAlignment.Near;
			e.Graphics.DrawString(lblTargetDate.Text + "　　　　　　" + lblRefname.Text, PrintCtrl.H_BODY_FONT, Brushes.Black, r, fmt);
			y += GetHeaderH(e);
			colorInfo = orgColor;
		}

		//-- print data
		public override bool PrintBySelf(Single x, ref Single y, Single w, Single h, Graphics g, PrintPageEventArgs e)
		{
			bool blnHeader = true;

			// GetHwH calls this with y = 0 as a measuring pass. That pass keeps the screen colors
			// and leaves the print fonts in place, while a call with y above zero uses the print
			// colors and restores the screen fonts at the end.
			if (y == 0)
			{// top if page data?
				blnHeader = false;
			}

			try
			{
				List<MasterStorage.UserRgb> orgColor = colorInfo;
				if (blnHeader)
				{
					colorInfo = m_colorInfo_4p;
				}
				// Shares the spare width evenly among the columns, counting widths in characters.
				// rowWidth is 10 plus the sum of the column widths, and one character's width is
				// the floor of the measured text width divided by rowWidth. Example: column widths
				// summing to 90 give rowWidth 100. A measured width of 700 gives 7 per character.
				// With w = 1050 and 7 columns, (1050 - 700) / 7 / 7 = 7.14, which rounds to 7
				// extra characters per column. A negative result narrows only the columns whose
				// width would stay above zero.
				var colCount = this.setTableType();

				var rowWidth = 10;
				for (int i = 0; i < colCount; i++)
				{
					rowWidth += this.TypeList[i].width;
				}
				SizeF charSz = Commons.GetTextSize(g, new string('0', rowWidth), commonFont);
				var retd = (w - charSz.Width) / colCount / Math.Floor(charSz.Width / rowWidth);
				retd = Math.Round(retd);
				foreach (var t in TypeList)
				{
					if ((t.width + retd) > 0)
					{
						t.width += (int)retd;
					}
				}

				y = drawHeader(g, x, y, w);
				drawDetail(y, g, x, w);

				colorInfo = orgColor;
				// Runs setTableType again after drawing, following the width changes made above.
				setTableType();
			}
			catch (Exception exc)
			{
				Log4e.err("QuoteOtherForm err ", exc);
				return false;
			}
			finally
			{
				// On a real print pass, puts back the screen fonts saved by GetHwH and clears the
				// saved copies, so the next GetHwH picks a print font again. It then redraws the
				// screen buffer and, when blnRealFlag is set, reapplies the reverse highlighting.
				if (blnHeader)
				{
					commonFont = wk_commonFont_4p;
					ctrlFont = wk_ctrlFont_4p;
					wk_commonFont_4p = null;
					wk_ctrlFont_4p = null;

					Graphics gfx = System.Drawing.Graphics.FromImage(dbuff);
					this.BackColor = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", CA.BASE, "BACKGROUND");
					gfx.Clear(this.BackColor);
					drawOtherData();

					if (blnRealFlag)
					{
						ReverseRedraw();
						ReverseRedrawUsdJpy();
					}
				}
			}
			return true;
		}

		//-- caluc data height by Printing-Font
		public override float GetHwH(System.Drawing.Printing.PrintPageEventArgs e)
		{
			// Switches to a print font only when no screen fonts are already saved. It throws
			// "SIZE_EXCEED" when PrintCtrl returns no font.
			if (this.wk_commonFont_4p == null)
			{
				Font newFont = PrintCtrl.Instance.setFont(e, this);
				if (newFont != null)
				{
					this.wk_commonFont_4p = commonFont;
					this.wk_ctrlFont_4p = ctrlFont;
					this.commonFont = newFont;
					this.ctrlFont = commonFont;

				}
				else
				{
					throw new Exception("SIZE_EXCEED");
				}
			}

			Rectangle bounds = PrintCtrl.Instance.GetFormPrintableArea(e);
			Size szMdi = MdiParent.Size;

			// Runs a measuring pass of PrintBySelf with y = 0 on a scratch bitmap the size of the
			// page. The height returned is the y it reaches plus one header height.
			Bitmap bmp = new Bitmap(e.PageBounds.Width, e.PageBounds.Height);
			Graphics g = Graphics.FromImage(bmp);
			Single y = 0;
			PrintBySelf(bounds.X, ref y, bounds.Width, bounds.Height, g, e);
			g.Dispose();
			bmp.Dispose();

			return y + GetHeaderH(e);
		}
		//---

		//-- copy data to close-board if "Edit -> Copy" clicked
		public void CopyCSVText()
		{
			// Draws the header and detail into an offscreen bitmap that is never shown. The
			// clipboard then gets whatever text m_StrBldr holds after that drawing.
			Bitmap bmp = new Bitmap(this.Width, this.Height);

			Graphics g = Graphics.FromImage(bmp);

			Single y = drawHeader(g, 0, 0, Width);
			drawDetail(y, g, 0, Width);

			Clipboard.SetText(m_StrBldr.ToString());
			g.Dispose();
		}
		//---

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// The usual designer dispose: components is disposed only when disposing is true.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Designer layout. pnlQuote and pnlHeader sit side by side at y = 92, are anchored on all
		/// four sides, and paint through their own handlers. Changing the cmbDlvm selection,
		/// resizing and moving the form all reach handlers in other parts of the class.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuoteOtherForm));
			this.lblTargetDate = new System.Windows.Forms.Label();
			this.lblRefname = new System.Windows.Forms.Label();
			this.cmsQuote = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.lblFunction = new System.Windows.Forms.Label();
			this.cmbDlvm = new System.Windows.Forms.ComboBox();
			this.pnlQuote = new EpForm.DoubleBufferingPanel();
			this.pnlHeader = new EpForm.DoubleBufferingPanel();
			this.lblCBFlg = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblTargetDate
			// 
			this.lblTargetDate.AutoSize = true;
			this.lblTargetDate.BackColor = System.Drawing.SystemColors.ControlLight;
			this.lblTargetDate.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblTargetDate.UseCompatibleTextRendering = true;   // Mono: Fixed3D の枠付きラベルは TextRenderer では文字が出ない
			this.lblTargetDate.Cursor = System.Windows.Forms.Cursors.Hand;
			this.lblTargetDate.Location = new System.Drawing.Point(10, 6);
			this.lblTargetDate.Margin = new System.Windows.Forms.Padding(0, 3, 3, 0);
			this.lblTargetDate.Name = "lblTargetDate";
			this.lblTargetDate.Padding = new System.Windows.Forms.Padding(0, 2, 0, 3);
			this.lblTargetDate.Size = new System.Drawing.Size(76, 19);
			this.lblTargetDate.TabIndex = 2;
			this.lblTargetDate.Text = "lblTargetDate";
			this.lblTargetDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblTargetDate.Click += new System.EventHandler(this.lblTargetDate_Click);
			// 
			// lblRefname
			// 
			this.lblRefname.AutoSize = true;
			this.lblRefname.Cursor = System.Windows.Forms.Cursors.Hand;
			this.lblRefname.Location = new System.Drawing.Point(265, 6);
			this.lblRefname.Name = "lblRefname";
			this.lblRefname.Size = new System.Drawing.Size(53, 12);
			this.lblRefname.TabIndex = 3;
			this.lblRefname.Text = "銘柄名称";
			this.lblRefname.UseMnemonic = false;
			this.lblRefname.Click += new System.EventHandler(this.lblRefname_Click);
			// 
			// cmsQuote
			// 
			this.cmsQuote.Name = "cmsQuote";
			this.cmsQuote.Size = new System.Drawing.Size(61, 4);
			this.cmsQuote.Opening += new System.ComponentModel.CancelEventHandler(this.cmsQuote_Opening);
			// 
			// lblFunction
			// 
			this.lblFunction.AutoSize = true;
			this.lblFunction.Location = new System.Drawing.Point(282, 35);
			this.lblFunction.Name = "lblFunction";
			this.lblFunction.Size = new System.Drawing.Size(35, 12);
			this.lblFunction.TabIndex = 4;
			this.lblFunction.Text = "限月：";
			// 
			// cmbDlvm
			// 
			this.cmbDlvm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbDlvm.FormattingEnabled = true;
			this.cmbDlvm.Location = new System.Drawing.Point(323, 30);
			this.cmbDlvm.Name = "cmbDlvm";
			this.cmbDlvm.Size = new System.Drawing.Size(60, 20);
			this.cmbDlvm.TabIndex = 5;
			this.cmbDlvm.SelectedIndexChanged += new System.EventHandler(this.cmbDlvm_SelectedIndexChanged);
			// 
			// pnlQuote
			// 
			this.pnlQuote.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlQuote.Location = new System.Drawing.Point(0, 92);
			this.pnlQuote.Name = "pnlQuote";
			this.pnlQuote.Size = new System.Drawing.Size(350, 344);
			this.pnlQuote.TabIndex = 6;
			this.pnlQuote.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlQuote_Paint);
			// 
			// pnlHeader
			// 
			this.pnlHeader.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlHeader.Location = new System.Drawing.Point(350, 92);
			this.pnlHeader.Name = "pnlHeader";
			this.pnlHeader.Size = new System.Drawing.Size(350, 344);
			this.pnlHeader.TabIndex = 7;
			this.pnlHeader.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlHeader_Paint);
			// 
			// lblCBFlg
			// 
			this.lblCBFlg.AutoSize = true;
			this.lblCBFlg.Location = new System.Drawing.Point(389, 35);
			this.lblCBFlg.Name = "lblCBFlg";
			this.lblCBFlg.Size = new System.Drawing.Size(25, 12);
			this.lblCBFlg.TabIndex = 8;
			this.lblCBFlg.Text = "C限";
			// 
			// QuoteOtherForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(933, 450);
			this.ContextMenuStrip = this.cmsQuote;
			this.Controls.Add(this.lblCBFlg);
			this.Controls.Add(this.pnlHeader);
			this.Controls.Add(this.pnlQuote);
			this.Controls.Add(this.cmbDlvm);
			this.Controls.Add(this.lblFunction);
			this.Controls.Add(this.lblRefname);
			this.Controls.Add(this.lblTargetDate);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "QuoteOtherForm";
			this.Text = "QuoteOtherForm";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.QuoteOtherForm_FormClosed);
			this.Shown += new System.EventHandler(this.QuoteOtherForm_Shown);
			this.ResizeBegin += new System.EventHandler(this.QuoteOtherForm_ResizeBegin);
			this.ResizeEnd += new System.EventHandler(this.QuoteOtherForm_ResizeEnd);
			this.Move += new System.EventHandler(this.QuoteOtherForm_Move);
			this.Resize += new System.EventHandler(this.QuoteOtherForm_Resize);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
