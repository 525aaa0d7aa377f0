/*
 * Lays out the header of a QuoteForm: the date label, the exchange checkbox and the name label. It
 * also picks and steps fonts, draws a flashing USD/JPY line into its own buffer, runs the date and
 * symbol commands by calling setInitial again, prints the table, copies it as text and opens a
 * dialog for a clicked delivery-month cell. The parts share commonFont, ctrlFont and refnamFont,
 * fontIndex (a position in parentForm.fontPoints), the bitmaps dbuff, dbUsdJpy and hbuff, and
 * lockDraw. For printing, GetHwH first swaps in the print font and calls PrintBySelf with y = 0 to
 * measure. The real PrintBySelf pass then restores the screen fonts and colours and redraws the
 * screen buffer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using static zenlezo.Commons;
using static zenlezo.DataStorage;
using static zenlezo.MasterStorage;
using static zenlezo.Program;

namespace zenlezo
{
	public partial class QuoteForm : zenlezo.EpForm, zenlezo.QuoteFormIf
	{
		/// <summary>
		/// Builds the date label text from the loaded rows and the current trade and data dates.
		/// Header controls are moved only when that text changes the label's width.
		/// </summary>
		private void setTargetDate()
		{
			try
			{
				if (this.IsDisposed)
				{
					return;
				}

				// The width is read before the text is set, so a change in width caused by the new
				// text can be detected below.
				int oldWidth = lblTargetDate.Width;
				// After the loop, dbase holds the greatest dtime by string comparison over a copy
				// of listQuoteData. It stays empty when there are no rows, and the time part is
				// shown only when it is not blank.
				String dbase = "";
				foreach (DataStorage.QUOTE_DATA quoteData in new List<QUOTE_DATA>(listQuoteData))
				{
					if (dbase.CompareTo(quoteData.dtime) < 0)
					{
						dbase = quoteData.dtime;
					}
				}

				String str;
				// With no rows, the marker "99999999" shows today's date. Any other value formats
				// currTradeDate itself.
				if (listQuoteData.Count() == 0)
				{
					if ("99999999" == currTradeDate)
					{
						DateTime dt = DateTime.Now;
						str = string.Format("{0}年{1}月{2}日", dt.Year, dt.Month, dt.Day);
					}
					else
					{
						str = DateFormatYMD("{0}年{1}月{2}日", currTradeDate, false, "-");
					}
				}
				else if (mstRefcd.datadisp == 'R' && currTradeDate == masterStorage.GetTradeDate(mstRefcd.refcd))
				{
					if (mstRefcd.prevnext == 'E')
					{
						str = dbase.Trim() == "" ? DateFormatYMD("{0}年{1}月{2}日", currDataDate, false, "-")
												 : string.Format("{0} {1}", DateFormatYMD("{0}年{1}月{2}日", currDataDate, false, "-"), TimeFormatHM("{0}時{1}分", currDataTime, "-"));
					}
					else
					{
						str = dbase.Trim() == "" ? string.Format("{0} {1}", DateFormatYMD("{0}年{1}月{2}日", currDataDate, false, "-"), DateFormatMD("({0}/{1})", currTradeDate))
												 : string.Format("{0} {1} {2}", DateFormatYMD("{0}年{1}月{2}日", currDataDate, false, "-"), TimeFormatHM("{0}時{1}分", currDataTime, "-"), DateFormatMD("({0}/{1})", currTradeDate));

					}
				}
				else
				{
					str = DateFormatYMD("{0}年{1}月{2}日", currTradeDate, false, "-");
				}

				// Skipping an unchanged text avoids moving the header controls on every update.
				if (lblTargetDate.Text != str)
				{
					lblTargetDate.Text = str;
					if (oldWidth != lblTargetDate.Width)
					{
						// The checkbox sits 10 px right of the date label, the same gap
						// LocationHeaderControl uses. The rest of the header is laid out again
						// under lockDraw so it does not run during a buffer draw.
						chkExchange.Left = lblTargetDate.Left + lblTargetDate.Width + 10;
						lock (lockDraw)
						{
							try
							{
								LocationHeaderControl();
							}
							catch (Exception ex)
							{
								Log4e.err(ex.Message);
								Log4e.err(ex.Source);
								Log4e.err(ex.StackTrace);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are logged at info level and swallowed, so one failed refresh leaves the
				// old label text in place.
				Log4e.inf("日付更新(Quote)", new object[] { ex.Message });
				Log4e.inf("日付更新(Quote)", new object[] { ex.StackTrace });
				Log4e.inf("日付更新(Quote)", new object[] { ex.Source });
			}
		}

		/// <summary>
		/// Sets the three header fonts from the given name and size. The checkbox and date label
		/// font, and the name label font, are capped at fontPoints[MAX_CTRL_FONT_INDEX]. The name
		/// label always uses brandStyle instead of style.
		/// </summary>
		public void setInitFont(String name, Single size, System.Drawing.FontStyle style)
		{
			commonFont = new System.Drawing.Font(name, size, style);
			ctrlFont = new System.Drawing.Font(name, size, style);
			refnamFont = new System.Drawing.Font(name, size, brandStyle);
			if (parentForm.fontPoints[MAX_CTRL_FONT_INDEX] < size)
			{
				ctrlFont = new System.Drawing.Font(name, parentForm.fontPoints[MAX_CTRL_FONT_INDEX], style);
				refnamFont = new System.Drawing.Font(name, parentForm.fontPoints[MAX_CTRL_FONT_INDEX], brandStyle);
			}
			chkExchange.Font = ctrlFont;
			lblTargetDate.Font = ctrlFont;
			lblRefname.Font = refnamFont;

			// Finds the bracket with fontPoints[i] <= size < fontPoints[i + 1], which assumes
			// fontPoints is ascending. For example, with fontPoints {9, 10, 12}, a size of 11
			// gives fontIndex 1. A size of 12, or one below 9, matches nothing and leaves
			// fontIndex unchanged.
			for (int i = 0; i < parentForm.fontPoints.Count() - 1; i++)
			{
				if (parentForm.fontPoints[i] <= size && size < parentForm.fontPoints[i + 1])
				{
					fontIndex = i;
					break;
				}
			}
			fontName = name;
			fontSize = size;
			fontStyle = style;
		}

		/// <summary>
		/// Picks the largest font, from MAX_CTRL_FONT_INDEX down to 0, whose content width fits the
		/// client width. Returns true only when this changes fontIndex, so callers know to lay out
		/// again. Unless forced, it does nothing when automatic font sizing is off.
		/// </summary>
		public bool AdjustFont(bool force = false)
		{
			if (!parentForm.blnAutoFont && !force)
			{
				return false;
			}
			System.Drawing.Size size = ClientSize;
			System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(dbuff);
			int index = MAX_CTRL_FONT_INDEX;
			Font new_font = null;
			for (; 0 <= index; index--)
			{
				new_font = new System.Drawing.Font(fontName, parentForm.fontPoints[index], fontStyle);
				System.Drawing.Size sz = GetContentsSize(new_font);
				int width = 0;
				// When the rows are taller than the space below pnlQuote.Top, a vertical scrollbar
				// will appear, so its width is taken off the width available.
				if (ClientSize.Height - pnlQuote.Top < sz.Height)
				{
					width = (new System.Windows.Forms.VScrollBar()).Width;
				}
				if (sz.Width < size.Width - width)
				{
					break;
				}
			}
			// If no size fits, the loop ends with index -1 and new_font is already the
			// fontPoints[0] font. Clamping to 0 keeps fontIndex and the name label font valid.
			if (index < 0)
			{
				index = 0;
			}
			commonFont = new_font;
			ctrlFont = new_font;
			refnamFont = new System.Drawing.Font(fontName, parentForm.fontPoints[index], brandStyle);

			if (MAX_CTRL_FONT_INDEX < index)
			{
				ctrlFont = new System.Drawing.Font(fontName, parentForm.fontPoints[MAX_CTRL_FONT_INDEX], fontStyle);
				refnamFont = new System.Drawing.Font(fontName, parentForm.fontPoints[MAX_CTRL_FONT_INDEX], brandStyle);
			}
			chkExchange.Font = ctrlFont;
			lblTargetDate.Font = ctrlFont;
			lblRefname.Font = refnamFont;
			// The name, size and style are read back from the chosen Font, so later steps and
			// dialogs start from the size actually applied.
			fontName = new_font.Name;
			fontSize = new_font.SizeInPoints;
			fontStyle = new_font.Style;
			bool result = false;
			if (fontIndex != index)
			{
				result = true;
			}
			fontIndex = index;
			return result;
		}

		/// <summary>
		/// Tests whether the header would fit with the candidate fonts, without touching the real
		/// controls. Hidden copies of the name label, checkbox and date label are added to Controls
		/// for measuring. They are removed and disposed before the method returns.
		/// </summary>
		private bool CheckHeaderLocation(Font cmnFont, Font brdFont, Font ctlFont)
		{
			Label lblClient = new Label();
			lblClient.Visible = false;
			lblClient.AutoSize = true;
			lblClient.Padding = new System.Windows.Forms.Padding(0);
			lblClient.Font = brdFont;
			lblClient.Text = lblRefname.Text;
			Controls.Add(lblClient);
			CheckBox chkExchangeTmp = new CheckBox();
			chkExchangeTmp.Visible = false;
			chkExchangeTmp.Font = ctlFont;
			chkExchangeTmp.Text = chkExchange.Text;
			Controls.Add(chkExchangeTmp);
			Label lblTargetDateTmp = new Label();
			lblTargetDateTmp.Visible = false;
			lblTargetDateTmp.AutoSize = true;
			lblTargetDateTmp.Font = ctlFont;
			lblTargetDateTmp.Left = lblTargetDate.Left;
			lblTargetDateTmp.Text = lblTargetDate.Text;
			Controls.Add(lblTargetDateTmp);

			// Applies the same placement rule as LocationHeaderControl. The name label is centred
			// over the content width or the client width, whichever is smaller, then pushed right
			// to clear the checkbox (when djerefcd is non-blank) or the date label by 10 px.
			int left = -1;
			System.Drawing.Size size = GetContentsSize(cmnFont);
			if (size.Width < ClientSize.Width)
			{
				left = (size.Width - lblClient.Width) / 2;
			}
			else
			{
				left = (ClientSize.Width - lblClient.Width) / 2;
			}
			if (mstRefcd.djerefcd.Trim() != "")
			{
				chkExchangeTmp.Left = lblTargetDateTmp.Left + lblTargetDateTmp.Width + 10;
				if (left < chkExchangeTmp.Right + 10)
				{
					left = chkExchangeTmp.Right + 10;
				}
			}
			else if (left < lblTargetDateTmp.Right + 10)
			{
				left = lblTargetDateTmp.Right + 10;
			}
			lblClient.Left = left;

			// The usable width is the client width, minus a scrollbar width when the display
			// rectangle is taller than the client area, minus 5. When the content is narrower than
			// that, the usable width becomes the content width minus 10.
			int swidth = ClientSize.Width;
			if (ClientSize.Height < this.DisplayRectangle.Size.Height)
			{
				swidth -= (new System.Windows.Forms.VScrollBar()).Width;
			}
			swidth -= 5;

			if (size.Width < swidth)
			{
				swidth = size.Width - 10;
			}
			bool result = true;
			// Space is reserved for a sample USD/JPY text of fixed length. For example, with
			// swidth 600, a reserved width of 150 and a name label ending at 460, 470 > 450 and
			// the method returns false.
			SizeF usdwidth = GetTextSize(System.Drawing.Graphics.FromImage(dbUsdJpy), "ドル円 XXX.XX (XX:XX)", ctlFont);

			if (lblClient.Right + 10 > swidth - usdwidth.Width)
			{
				result = false;
			}

			Controls.Remove(lblClient);
			Controls.Remove(chkExchangeTmp);
			Controls.Remove(lblTargetDateTmp);
			lblClient.Dispose();
			chkExchangeTmp.Dispose();
			lblTargetDateTmp.Dispose();
			return result;
		}


		/// <summary>
		/// Measures the table for a font. The width is 15 plus the measured width of one run of '0'
		/// per column, each run as long as that column's width. The height is 4 plus the row count
		/// times the row height. The row height is taken from the last column's text height plus 1.
		/// </summary>
		public System.Drawing.Size GetContentsSize(Font font, Graphics g = null)
		{
			if (g == null)
			{
				g = System.Drawing.Graphics.FromImage(dbuff);
			}

			Single xpos = 15;
			Single height = 0;
			foreach (TDraw.TypeAlloc typeAlloc in QuoteTypeList)
			{
                string line = new string('0', typeAlloc.width);
				SizeF size = GetTextSize(g, line, font);
				xpos += size.Width;
				height = size.Height + 1;
			}
			// Q1 and Q2 add one row. That extra row is cancelled (sumline = -1) when any row has
			// dlvm equal to DLVM_SUM. For example, 10 Q1 rows with no sum row at a row height of
			// 17 give 2 + 11 * 17 + 2 = 191.
			int wkC = ((mstRefcd.disptyp == "Q1" || mstRefcd.disptyp == "Q2") ? 1 : 0);
			int sumline = 0;
			if (wkC == 1)
			{
				for (int i = 0; i < listQuoteData.Count(); i++)
				{
					if (listQuoteData[i].dlvm == Commons.DLVM_SUM)
					{
						sumline = -1;
						break;
					}
				}
			}
			return new System.Drawing.Size(
										  (Int32)xpos,
										  2 + (Int32)((listQuoteData.Count() + wkC + sumline) * height) + 2
										  );

		}
		/// <summary>
		/// Places the real header controls with the same rule CheckHeaderLocation tests, then
		/// stacks the panels below them. lblRefname must be placed before the date label, checkbox
		/// and panels, because they take their positions from its Bottom.
		/// </summary>
		private void LocationHeaderControl()
		{
			int left = -1;
			System.Drawing.Size size = GetContentsSize(commonFont);
			if (size.Width < ClientSize.Width)
			{
				left = (size.Width - lblRefname.Width) / 2;
			}
			else
			{
				left = (ClientSize.Width - lblRefname.Width) / 2;
			}
			if (mstRefcd.djerefcd.Trim() != "")
			{
				chkExchange.Left = lblTargetDate.Left + lblTargetDate.Width + 10;
				if (left < chkExchange.Right + 10)
				{
					left = chkExchange.Right + 10;
				}
			}
			else if (left < lblTargetDate.Right + 10)
			{
				left = lblTargetDate.Right + 10;
			}
			lblRefname.Left = left;
			// The date label is bottom-aligned with the name label, and the checkbox sits 2 px
			// lower than that.
			lblTargetDate.Top = lblRefname.Bottom - lblTargetDate.Height;
			chkExchange.Top = lblRefname.Bottom - chkExchange.Height + 2;
			int wkHeaderHeight = GetHeaderHeight();
			pnlHeader.Top = lblRefname.Bottom + 5;
			pnlHeader.Left = 0;
			pnlHeader.Width = ClientSize.Width;
			pnlHeader.Height = wkHeaderHeight;
			pnlQuote.Top = pnlHeader.Bottom;
			pnlQuote.Left = 0;
			pnlQuote.Width = ClientSize.Width;
			// pnlQuote fills whatever client height remains below the name label, the 5 px gap and
			// the header panel.
			pnlQuote.Height = ClientSize.Height - (lblRefname.Bottom + 5) - wkHeaderHeight;
		}
		/// <summary>
		/// Does two separate jobs. While the exchange checkbox is checked, it clears the three
		/// buffers and redraws the whole table when rt has a later tdate than the stored quote, or
		/// a qflag of "M". Then, only for a refcd with usjyflg during real-time display, it draws
		/// the USD/JPY line, flashing when reverse is set. rt is stored last, so the next call
		/// compares against this update.
		/// </summary>
		private void updateUsdJpy(DataStorage.QUOTE_DATA rt, bool reverse)
		{
			if (chkExchange.Checked)
			{
				if (long.Parse(quoteUsdJpy.tdate) < long.Parse(rt.tdate) || rt.qflag == "M")
				{
					Log4e.dbg("換算用相場表再表示", new object[] { mstRefcd.refcd + " [" + rt.qflag + "]" });
					this.BackColor = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", Commons.QUOTE_COLOR_AREA.BASE, "BACKGROUND");
					System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(dbUsdJpy);
					graphics.Clear(this.BackColor);
					graphics.Dispose();
					graphics = System.Drawing.Graphics.FromImage(hbuff);
					graphics.Clear(this.BackColor);
					graphics.Dispose();
					graphics = System.Drawing.Graphics.FromImage(dbuff);
					graphics.Clear(this.BackColor);
					graphics.Dispose();
					drawQuoteData(true);
					pnlHeader.Invalidate();
					pnlQuote.Invalidate();
				}
			}
			if (!mstRefcd.usjyflg)
			{
				return;
			}
			if (!blnRealFlag)
			{
				return;
			}
			List<TDraw.TypeAlloc> typeAllocs = QuoteTypeList;
			// A flashing update with the same dtime as the stored quote only replaces the stored
			// value and does not start a second flash.
			if (reverse && quoteUsdJpy.dtime == rt.dtime)
			{
				quoteUsdJpy = rt;
				return;
			}
			MstRefcd refcd = masterStorage.GetRefMst(masterStorage.serverInfo.USDJPY);
			String text = string.Format("ドル円 {0} ({1})",
										Commons.EditValueLatest(refcd.refcd, refcd.dispdecp, rt.sett, rt.close, ' ', ""),
										Commons.TimeFormatHM("{0}:{1}", rt.dtime, "-"));
			TDraw.DrawInfo drawInfo = new TDraw.DrawInfo(masterStorage.serverInfo.USDJPY, "", "", -1, typeAllocs, baseX, 2, -1, -1, -1, -1, text, -1, -1, -1, -1, -1, 0);
			drawInfo.SetRefname("");
			// The four colours are, in order: the flash text, the flash background, the normal
			// text and the normal background.
			Color[] color = new Color[4];
			color[0] = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", Commons.QUOTE_COLOR_AREA.REV, "REV_FOREX_TX");
			color[1] = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", Commons.QUOTE_COLOR_AREA.REV, "REV_FOREX_BG");
			color[2] = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", Commons.QUOTE_COLOR_AREA.BASE, "FOREX");
			color[3] = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", Commons.QUOTE_COLOR_AREA.BASE, "BACKGROUND");
			drawInfo.SetGraphicsResource(ctrlFont, color[0], color[1], color[2], color[3]);
			if (reverse)
			{
				ReverseDrawUsdJpy(drawInfo);
			}
			else
			{
				ClearUsdJpy(drawInfo);
			}
			quoteUsdJpy = rt;
		}


		/// <summary>
		/// Keeps di in lstUsdJpyDrawInfo while it flashes, so ReverseRedrawUsdJpy can repaint it
		/// reversed after a full redraw. After REVERSESEC milliseconds the line is drawn normally
		/// again and the entry is removed.
		/// </summary>
		private async void ReverseDrawUsdJpy(TDraw.DrawInfo di)
		{
			this.lstUsdJpyDrawInfo.Add(di);
			ReverseUsdJpy(di);
			await Task.Delay(masterStorage.serverInfo.REVERSESEC);
			// 点滅中に米ドル/円を表示しない銘柄へ切り替わったら描き戻さない
			if (mstRefcd.usjyflg) ClearUsdJpy(di);
			this.lstUsdJpyDrawInfo.Remove(di);
		}

		/// <summary>
		/// Draws the USD/JPY text reversed into dbUsdJpy at the right edge of the usable width.
		/// That width is computed as in CheckHeaderLocation. When the text would collide with the
		/// name label, the width is extended so the text starts 10 px right of it. Errors are
		/// logged and swallowed.
		/// </summary>
		private void ReverseUsdJpy(TDraw.DrawInfo di)
		{
			if (dbuff == null)
			{
				return;
			}
			lock (lockDraw)
			{
				try
				{
					Graphics graphics = Graphics.FromImage(dbUsdJpy);
					this.BackColor = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", QUOTE_COLOR_AREA.BASE, "BACKGROUND");
					graphics.Clear(this.BackColor);
					int wkW = ClientSize.Width;
					if (ClientSize.Height < this.DisplayRectangle.Size.Height)
					{
						wkW -= (new System.Windows.Forms.VScrollBar()).Width;
					}
					wkW -= 5;
					System.Drawing.Size size = GetContentsSize(commonFont);
					if (size.Width < wkW)
					{
						wkW = size.Width - 10;
					}
					SizeF usdwidth = GetTextSize(graphics, di.text, ctrlFont);
					if (lblRefname.Right + 10 > wkW - usdwidth.Width)
					{
						wkW = lblRefname.Right + 10 + (int)usdwidth.Width;
					}
					TDraw.DrawUsdJpy(dbUsdJpy, wkW, commonFont, ctrlFont, lblRefname, di, true);
					this.Invalidate();
				}
				catch (Exception ex)
				{
					Log4e.err(ex.Message);
					Log4e.err(ex.Source);
					Log4e.err(ex.StackTrace);
				}
			}
		}
		/// <summary>
		/// Same as ReverseUsdJpy, except the last argument to DrawUsdJpy is false, which draws the
		/// line in its normal colours. A change to the width rule belongs in both methods and in
		/// CheckHeaderLocation.
		/// </summary>
		private void ClearUsdJpy(TDraw.DrawInfo di)
		{
			if (dbuff == null)
			{
				return;
			}
			lock (lockDraw)
			{
				try
				{
					Graphics graphics = Graphics.FromImage(dbUsdJpy);
					this.BackColor = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", QUOTE_COLOR_AREA.BASE, "BACKGROUND");
					graphics.Clear(this.BackColor);
					int wkW = ClientSize.Width;
					if (ClientSize.Height < this.DisplayRectangle.Size.Height)
					{
						wkW -= (new System.Windows.Forms.VScrollBar()).Width;
					}
					wkW -= 5;
					System.Drawing.Size size = GetContentsSize(commonFont);
					if (size.Width < wkW)
					{
						wkW = size.Width - 10;
					}
					SizeF usdwidth = GetTextSize(graphics, di.text, ctrlFont);
					if (lblRefname.Right + 10 > wkW - usdwidth.Width)
					{
						wkW = lblRefname.Right + 10 + (int)usdwidth.Width;
					}
					TDraw.DrawUsdJpy(dbUsdJpy, wkW, commonFont, ctrlFont, lblRefname, di, false);
					this.Invalidate();
				}
				catch (Exception ex)
				{
					Log4e.err(ex.Message);
					Log4e.err(ex.Source);
					Log4e.err(ex.StackTrace);
				}
			}
		}
		private void ReverseRedrawUsdJpy()
		{
			// Iterates over a copy of the list, because ReverseDrawUsdJpy removes entries from it
			// when each flash ends.
			foreach (TDraw.DrawInfo di in new List<TDraw.DrawInfo>(this.lstUsdJpyDrawInfo))
			{
				ReverseUsdJpy(di);
			}
		}


		public override void ForceRedraw()
		{
			// Runs the resize handler to lay out and draw again with the current fonts.
			QuoteForm_Resize(this, null);
		}

		/// <summary>
		/// Applies a font picked in a dialog. Choosing a font turns off automatic sizing, so
		/// AdjustFont leaves it in place unless forced. fontIndex is set with the same bracket
		/// search as setInitFont.
		/// </summary>
		public override void FontSetting()
		{
			System.Windows.Forms.FontDialog fontDialog = new System.Windows.Forms.FontDialog();
			fontDialog.ShowEffects = false;
			fontDialog.Font = commonFont;
			if (System.Windows.Forms.DialogResult.OK != fontDialog.ShowDialog())
			{
				return;
			}
			parentForm.blnAutoFont = false;

			fontName = fontDialog.Font.Name;
			fontSize = fontDialog.Font.SizeInPoints;
			fontStyle = fontDialog.Font.Style;
			for (int i = 0; i < parentForm.fontPoints.Count() - 1; i++)
			{
				if (parentForm.fontPoints[i] <= fontSize && fontSize < parentForm.fontPoints[i + 1])
				{
					fontIndex = i;
					break;
				}
			}

			setFontRedraw(fontDialog.Font);
		}

		/// <summary>
		/// Steps one entry up fontPoints, up to the last entry, which may be above
		/// MAX_CTRL_FONT_INDEX. setFontRedraw caps the checkbox, date label and name label fonts
		/// separately.
		/// </summary>
		public override void FontBig()
		{
			if (fontIndex < parentForm.fontPoints.Count() - 1)
			{
				fontIndex++;
				Font new_font = new System.Drawing.Font(fontName, parentForm.fontPoints[fontIndex], fontStyle);
				setFontRedraw(new_font);
			}
		}
		/// <summary>
		/// Steps one entry down fontPoints and stops at entry 0.
		/// </summary>
		public override void FontSmall()
		{
			if (0 < fontIndex)
			{
				fontIndex--;
				Font new_font = new System.Drawing.Font(fontName, parentForm.fontPoints[fontIndex], fontStyle);
				setFontRedraw(new_font);
			}
		}
		public override void Calendar()
		{
			lblTargetDate_Click(this, null);
		}
		public override void PrevDay()
		{
			// The current trade date is passed with an "L" prefix. NextDay uses "G" instead.
			setInitial(mstRefcd.refcd, "L" + currTradeDate);
		}
		public override void NextDay()
		{
			setInitial(mstRefcd.refcd, "G" + currTradeDate);
		}
		public override void NewestDay()
		{
			// "99999999" is the value setTargetDate treats as the latest date when there is no
			// data.
			setInitial(mstRefcd.refcd, "99999999");
		}
		/// <summary>
		/// When the form is showing the latest trade date of the current refcd, the new refcd opens
		/// at its own latest date rather than at the old date. Any chart child form tied to
		/// quoteViewKey is closed and the key is cleared.
		/// </summary>
		public override void ChangeBrand(string refcd)
		{
			string dt = currTradeDate;
			if (dt == masterStorage.GetTradeDate(mstRefcd.refcd))
			{
				dt = "99999999";
			}
			setInitial(refcd, dt);

			ViewChartFrm viewChart = null;
			if (GetChildForm(parentForm, quoteViewKey, ref viewChart) && viewChart != null)
			{
				viewChart.Close();
				viewChart.Dispose();
			}
			quoteViewKey = "";
		}

		public override void ReconnectRequest()
		{
			// Invoke runs setInitial on the form's UI thread with the same refcd and trade date.
			this.Invoke(new setInitialDelegate(setInitial), new object[] { mstRefcd.refcd, this.currTradeDate, false, false });
		}

		/// <summary>
		/// Sets the three header fonts from font with the same cap as setInitFont, then lays out
		/// again through the resize handler. It does not change fontIndex or fontName, so callers
		/// must update them first. The name label font uses fontName rather than font.Name.
		/// </summary>
		private void setFontRedraw(System.Drawing.Font font)
		{
			commonFont = font;
			ctrlFont = font;
			refnamFont = new System.Drawing.Font(fontName, font.SizeInPoints, brandStyle);
			if (parentForm.fontPoints[MAX_CTRL_FONT_INDEX] < font.SizeInPoints)
			{
				ctrlFont = new System.Drawing.Font(fontName, parentForm.fontPoints[MAX_CTRL_FONT_INDEX], fontStyle);
				refnamFont = new System.Drawing.Font(fontName, parentForm.fontPoints[MAX_CTRL_FONT_INDEX], brandStyle);
			}
			chkExchange.Font = ctrlFont;
			lblTargetDate.Font = ctrlFont;
			lblRefname.Font = refnamFont;

			QuoteForm_Resize(this, null);
		}

		public override bool IsExistData()
		{
			if (listQuoteData.Count() > 0)
			{
				return true;
			}
			return false;
		}

		public override Size GetContentsAreaSize()
		{
			// Measures at a fixed 14 pt regardless of the current size, then adds the header
			// height above pnlQuote. The width becomes lblRefname.Right - 5 when the table is
			// narrower than the name label's right edge.
			System.Drawing.Font font = new System.Drawing.Font(fontName, 14, fontStyle);
			System.Drawing.Size size = GetContentsSize(font);

			size.Height += pnlQuote.Top + 4;
			if (size.Width < lblRefname.Right)
			{
				size.Width = lblRefname.Right - 5;
			}
			return size;
		}


		/// <summary>
		/// The header height is the height of ten '0' characters in commonFont, or in the print
		/// header font when commonFont is null, plus HEADER_B_MARGIN.
		/// </summary>
		public override Single GetHeaderH(System.Drawing.Printing.PrintPageEventArgs arg)
		{
			string strTarget = new string('0', 10);
			Font font = commonFont;
			if (font == null)
			{
				font = PrintCtrl.H_BODY_FONT;
			}
			return GetTextSize(arg.Graphics, strTarget, font).Height + HEADER_B_MARGIN;
		}
		/// <summary>
		/// Prints the date label text and the name label on one line, swapping in the print colours
		/// until the finally block. The text is split at the parentheses. The bracketed part is
		/// dropped when both parts parse to the same day of the month, and the time is dropped when
		/// the first date is before today. If parsing fails, nothing is drawn and y is not
		/// advanced.
		/// </summary>
		public override void WriteHeader(System.Drawing.Printing.PrintPageEventArgs e, float x, ref float y, float w)
		{
			List<MasterStorage.UserRgb> tmp_color = colorInfo;
			colorInfo = this.m_colorInfo_4p;

			System.Drawing.RectangleF rt = new System.Drawing.RectangleF(x, y, w, GetHeaderH(e));
			System.Drawing.StringFormat sf = new System.Drawing.StringFormat();
			sf.Alignment = System.Drawing.StringAlignment.Near;

			char[] delimiterChars = { '(', ')' };
			string[] words = this.lblTargetDate.Text.Split(delimiterChars);
			try
			{
				DateTime first = DateTime.Parse(words[0]);
				string tmp = this.lblTargetDate.Text;
				if (words.Length > 1)
				{
					DateTime second = DateTime.Parse(words[1]);
					if (first.Day == second.Day)
					{
						tmp = words[0];
					}
				}
				if (DateTime.Today.Date > first.Date)
				{
					char[] delimiterStr = { ' ' };
					tmp = words[0].Split(delimiterStr)[0];
				}
				tmp = tmp + "　　　　　　　" + lblRefname.Text;
				e.Graphics.DrawString(tmp
										, PrintCtrl.H_BODY_FONT, Brushes.Black, rt, sf);
				y = y + GetHeaderH(e);
				Log4e.dbg("描画時　start font=>", new object[] { commonFont.Size, ctrlFont.Size });
			}
			catch (Exception ex)
			{
				Log4e.err("QuoteForm Label", this.lblTargetDate.Text, words[0], ex);
			}
			finally
			{
				colorInfo = tmp_color;
			}
		}

		public override bool PrintBySelf(float x, ref float y, float w, float h, System.Drawing.Graphics g, System.Drawing.Printing.PrintPageEventArgs e)
		{
			bool written = true;
			// A y of 0 marks the measuring pass from GetHwH. That pass keeps the screen colours
			// and skips the font restore and redraw at the end of this method.
			if (y == 0) written = false;

			List<MasterStorage.UserRgb> tmp_color = colorInfo;
			string tag = "計算時 ";
			if (written)
			{
				colorInfo = m_colorInfo_4p;
				tag = "描画時 ";
			}

			// baseY is kept so the debug logs below can report heights relative to where this call
			// started.
			float baseY = y;

			int count = this.QuoteTypeList.Count;
			// units is 10 plus all column widths, in characters. sz_all.Width / units gives the
			// average character width. baseW is the page width left over, shared out per column
			// and converted to characters. For example, w 1000, 60 units measuring 600 and 5
			// columns give 400 / 5 / 10 = 8 extra characters per column.
			int units = 10;
			foreach (TDraw.TypeAlloc typeAlloc in this.QuoteTypeList)
			{
				units = units + typeAlloc.width;
			}
			SizeF sz_all = Commons.GetTextSize(g, new string('0', units), commonFont);
			double baseW = (w - sz_all.Width) / count / Math.Floor(sz_all.Width / units);
			foreach (var typeAlloc in this.QuoteTypeList)
			{
				// Each column is widened for printing. The widths are reset by rebuilding
				// QuoteTypeList below, so that call must stay after all drawing.
				typeAlloc.width = typeAlloc.width + (int)baseW;
			}

			// With no rows, the page gets two rules around a centred "no data" message. The column
			// widths and, on a real pass, the screen fonts and colours are restored before
			// returning.
			if (!IsExistData())
			{
				e.Graphics.DrawLine(Pens.Black, x, y, x + w, y);
				y = y + baseX;

				int height = (int)PrintCtrl.H_BODY_FONT.GetHeight(e.Graphics);
				System.Drawing.RectangleF rt = new System.Drawing.RectangleF(x, y, w, height);
				System.Drawing.StringFormat sf = new System.Drawing.StringFormat();
				sf.Alignment = System.Drawing.StringAlignment.Center;
				e.Graphics.DrawString("該当するデータがありません"
					, PrintCtrl.H_BODY_FONT, Brushes.Black, rt, sf);
				y = y + (int)PrintCtrl.H_BODY_FONT.GetHeight(e.Graphics) + 10;
				e.Graphics.DrawLine(Pens.Black, x, y, x + w, y);
				this.QuoteTypeList = this.selectQuoteType(mstRefcd.disptyp);
				if (written && is4regp == false)
				{
					commonFont = wk_commonFont_4p;
					ctrlFont = wk_ctrlFont_4p;
					wk_commonFont_4p = null;
					wk_ctrlFont_4p = null;
					colorInfo = tmp_color;
				}
				return true;
			}

			SizeF[] size = drawHeader(g, x, y, w);
			// drawHeader's second size gives the y where the table body starts.
			y = size[1].Height;
			Log4e.dbg(tag + "表ヘッダサイズ h=>", size[1].Height - baseY);

			// Q1 and Q2 are drawn by drawFuture, and the other listed types by drawSpot. Any other
			// display type prints only the header.
			switch (mstRefcd.disptyp)
            {
				default:
					break;
				case "Q1":
				case "Q2":
					y = (int)drawFuture(new SizeF(size[1].Width, (int)(h - size[1].Height)), g, (int)x, (int)y, w);
					break;
				case "Q3":
				case "Q4":
                case "Q5":
                case "Q6":
                case "Q7":
				case "G3":
				case "G4":
                    y = (int)drawSpot(new SizeF(size[1].Width, (int)(h - size[1].Height)), g, (int)x, (int)y);
					break;
			}
			Log4e.dbg(tag + "表サイズ y", y - baseY);

			this.QuoteTypeList = this.selectQuoteType(mstRefcd.disptyp);
			// On the real pass, screen fonts and colours are put back, dbuff is cleared and the
			// table is redrawn for the screen. Flashes still running are reapplied during
			// real-time display.
			if (written && is4regp == false)
			{
				commonFont = wk_commonFont_4p;
				ctrlFont = wk_ctrlFont_4p;
				wk_commonFont_4p = null;
				wk_ctrlFont_4p = null;
				colorInfo = tmp_color;
				Graphics graphics = System.Drawing.Graphics.FromImage(dbuff);
				this.BackColor = Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", Commons.QUOTE_COLOR_AREA.BASE, "BACKGROUND");
				graphics.Clear(this.BackColor);
				drawQuoteData(false);
				if (blnRealFlag)
				{
					ReverseRedraw();
					ReverseRedrawUsdJpy();
				}
			}
			return true;
		}
		/// <summary>
		/// Sets both the saved and the current fonts to pfont. The restore at the end of
		/// PrintBySelf therefore keeps pfont, and GetHwH skips its own font choice because
		/// wk_commonFont_4p is no longer null. A null pfont throws.
		/// </summary>
		public void SetPrintFontForce(Font pfont)
		{
			if (pfont != null)
			{
				this.wk_commonFont_4p = pfont;
				this.wk_ctrlFont_4p = pfont;
				this.commonFont = pfont;
				this.ctrlFont = this.commonFont;
			}
			else
				throw new Exception("papar size error");
		}
		public override Single GetHwH(System.Drawing.Printing.PrintPageEventArgs e)
		{
			if (wk_commonFont_4p == null)
			{
				// On the first call the screen fonts are saved in wk_* and replaced by the print
				// font. The restore happens at the end of PrintBySelf after the real print.
				Font font = PrintCtrl.Instance.setFont(e, this);
				if (font != null)
				{
					wk_commonFont_4p = commonFont;
					wk_ctrlFont_4p = ctrlFont;
					commonFont = font;
					ctrlFont = commonFont;
				}
				else
				{
					throw new Exception("SIZE_EXCEED");
				}
			}

			// The measured height is cached in m_formHwH, and later calls return it without
			// measuring again.
			if (this.m_formHwH != 0)
			{
				return this.m_formHwH;
			}
			Rectangle rc = PrintCtrl.Instance.GetFormPrintableArea(e);
			Graphics graphics = e.Graphics;

			float header = GetHeaderH(e);
			Log4e.dbg("計算  header=>", header);
			Log4e.dbg("計算　start font=>", new object[] { commonFont.Size, ctrlFont.Size });

			float y = 0;
			// Passing y = 0 makes this the measuring pass. Its resulting y plus the header height
			// is the form's print height.
			PrintBySelf(rc.X, ref y, rc.Width, rc.Height, graphics, e);
			this.m_formHwH = y + header;

			// The page is cleared because the measuring pass drew on the same Graphics.
			graphics.Clear(Color.White);

			return this.m_formHwH;
		}
		/// <summary>
		/// Runs drawHeader and the table draw for the current display type against a throwaway
		/// bitmap. The clipboard then receives m_StrBldr's content as it stands after those calls.
		/// The log line shows the content from before them.
		/// </summary>
		public void CopyCSVText()
		{
			Log4e.dbg("** copy **", new object[] { m_StrBldr.ToString() });

			Graphics graphics = Graphics.FromImage(new Bitmap(this.Width, this.Height));
			drawHeader(graphics, 0, 0, this.Width);
			switch (mstRefcd.disptyp)
            {
				case "Q1":
				case "Q2":
					drawFuture(new SizeF(this.Width, this.Height), graphics, 0, 0, 0f);
					break;
				case "Q3":
				case "Q4":
                case "Q5":
                case "Q6":
                case "Q7":
				case "G3":
				case "G4":
                    drawSpot(new SizeF(this.Width, this.Height), graphics, 0, 0);
					break;
			}
			Clipboard.SetText(m_StrBldr.ToString());
			graphics.Dispose();
		}

		/// <summary>
		/// Stores the print body size and header height for other print code to use.
		/// </summary>
		public void SetFontBaseSize(System.Drawing.Size baseSz, float headH)
		{
			this.wk_bodySize_4p = baseSz;
			this.wk_headerH = headH;
	}

		/// <summary>
		/// Shows a hand cursor over any delivery-month rectangle, for table type '2' only. Stored
		/// rectangles are shifted by pnlQuote's scroll position. The tests are strict, so the edges
		/// of a rectangle do not count. i reaches the list's count when nothing is hit.
		/// </summary>
		private void pnlQuote_MouseMove(object sender, MouseEventArgs e)
		{
			if (mstRefcd.tbltyp != '2')
			{
				return;
			}
			int i = 0;
			foreach (RectangleF item in dlvmRectangle)
			{
				float x = item.X + pnlQuote.AutoScrollPosition.X;
				float y = item.Y + pnlQuote.AutoScrollPosition.Y;
				if (x < e.X && e.X < x + item.Width && y < e.Y && e.Y < y + item.Height)
				{
					break;
				}
				i++;
			}

			if (i < dlvmRectangle.Count())
			{
				this.Cursor = Cursors.Hand;
			}
			else
			{
				this.Cursor = Cursors.Arrow;
			}
		}

		/// <summary>
		/// Uses the same hit test as pnlQuote_MouseMove. The hit index picks the entry from
		/// OpenDlvm, so it relies on dlvmRectangle being in the same order as that list. The
		/// details are shown in a modal dialog.
		/// </summary>
		private void pnlQuote_MouseClick(object sender, MouseEventArgs e)
		{
			if (mstRefcd.tbltyp != '2')
			{
				return;
			}
			int i = 0;
			foreach (RectangleF item in dlvmRectangle)
			{
				float x = item.X + pnlQuote.AutoScrollPosition.X;
				float y = item.Y + pnlQuote.AutoScrollPosition.Y;
				if (x < e.X && e.X < x + item.Width && y < e.Y && e.Y < y + item.Height)
				{
					break;
				}
				i++;
			}

			if (i < dlvmRectangle.Count())
			{
				this.Cursor = Cursors.Arrow;
				List<MstDlvm> dlvms = masterStorage.OpenDlvm(mstRefcd.refcd, currTradeDate, true);
				DlvmInfoFrm dlvmInfoFrm = new DlvmInfoFrm(mstRefcd.refname, dlvms[i]);
				dlvmInfoFrm.ShowDialog();
			}
		}

		/// <summary>
		/// Disposes the designer components when disposing, then lets the base form release its own
		/// resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
