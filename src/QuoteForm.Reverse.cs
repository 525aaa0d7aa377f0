/*
 * Flashes quote grid cells when their values change, formats quote fields into cell text and
 * colours for each grid layout, and rescales prices for a derived instrument. ReverseDraw records
 * a draw request in lstDrawInfo and paints the highlighted cell through Reverse. After a delay it
 * asks IsClearCancel whether the row's current data still matches the request, and only then
 * paints the normal cell through Clear. Reverse and Clear draw into the off-screen buffer dbuff
 * and invalidate pnlQuote, under lockDraw, and only while the same instrument and trade date are
 * shown. ReverseRedraw repaints every pending highlight from lstDrawInfo.
 */
namespace zenlezo
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Drawing;
	using System.Linq;
	using System.Threading.Tasks;
	using static zenlezo.MasterStorage;
	using static zenlezo.DataStorage;

	public partial class QuoteForm : EpForm, QuoteFormIf
	{
		/// <summary>
		/// 値の反転描画
		/// </summary>
		/// <param name="di"></param>
		private async void ReverseDraw(TDraw.DrawInfo di)
		{
			// The first lock covers registering and painting the highlight; an await cannot sit
			// inside a lock block, so the delay runs between two separate lock sections.
			lock (lockDraw)
			{
				try
				{
					// Registering before painting lets ReverseRedraw restore this highlight if the
					// buffer is redrawn while the delay is pending.
					lstDrawInfo.Add(di);

					// Reverse takes lockDraw again; C# locks are re-entrant for the same thread,
					// so the nested lock does not deadlock.
					Reverse(di);
				}
				catch (Exception ex)
				{
					// As an async void method there is no caller to receive exceptions, so drawing
					// failures are only logged here.
					Log4e.err(ex.Message);
					Log4e.err(ex.Source);
					Log4e.err(ex.StackTrace);
				}
			}
			// The highlight stays visible for this server-supplied period; other requests can run
			// their own phases meanwhile because the lock is released.
			await Task.Delay(Program.masterStorage.serverInfo.REVERSESEC);
            lock (lockDraw)
            {
				try
                {
					// Requests with item -1 are never cleared by this path. For the rest, the cell
					// is restored only when IsClearCancel reports the row still holds the value
					// that was flashed.
					if (di.item != -1 && !IsClearCancel(di))
					{
						Clear(di);
					}
					try
                    {
						// The request is dropped from the pending list whether or not it was
						// cleared, so ReverseRedraw no longer repaints it.
						if (lstDrawInfo.Contains(di))
						{
							lstDrawInfo.Remove(di);
						}
					}
					catch(Exception e)
					{
						Console.WriteLine(e.Message);
						Program.ShowError(e, "反転描画");
					}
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
		/// 指定した描画情報により値を反転する。
		/// </summary>
		/// <param name="di"></param>
		private void Reverse(TDraw.DrawInfo di)
		{
			// Draw requests for an instrument other than the one now shown in mstRefcd are
			// ignored, so a late request cannot paint over a different instrument's grid.
			if (di.refcd != mstRefcd.refcd)
			{
				return;
			}
			// A trade date change since the grid was built also discards the request.
			if (currTradeDate != Program.masterStorage.GetTradeDate(mstRefcd.refcd))
			{
				return;
			}
			// No drawing is possible before the off-screen buffer exists.
			if (dbuff == null)
			{
				return;
			}
			lock (lockDraw)
			{
				try { 
					// The true flag paints the cell in its highlighted form into dbuff; Invalidate
					// then makes the panel repaint from the buffer.
					TDraw.DrawCell(dbuff, commonFont, di, true);
					pnlQuote.Invalidate();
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
		/// 指定した描画情報により値をクリアする。
		/// </summary>
		/// <param name="di"></param>
		private void Clear(TDraw.DrawInfo di)
		{
			// Same guards as Reverse: the current instrument, the current trade date, and an
			// existing buffer.
			if (di.refcd != mstRefcd.refcd)
			{
				return;
			}
			if (currTradeDate != Program.masterStorage.GetTradeDate(mstRefcd.refcd))
			{
				return;
			}
			if (dbuff == null)
			{
				return;
			}
			lock (lockDraw)
			{
				try { 
					// The false flag repaints the cell in its normal form, ending the flash that
					// Reverse started.
					TDraw.DrawCell(dbuff, commonFont, di, false);
					pnlQuote.Invalidate();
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
		/// クリアキャンセルの判定
		/// </summary>
		/// <param name="di"></param>
		/// <returns></returns>
		private bool IsClearCancel(TDraw.DrawInfo di)
		{
			// A true result means the row's current data no longer matches the value carried by
			// the draw request, and the clear is skipped. A false result lets the clear go ahead.
			try
			{
				// di.row is 1-based; row 0 or below has no quote row, so the clear proceeds.
				int row = di.row - 1;
				if (0 > row)
				{
					return false;
				}
				// A copy of listQuoteData is read so later changes to the shared list do not
				// affect this check.
				var list = new List<QUOTE_DATA>(listQuoteData);
				QUOTE_DATA quoteData = new QUOTE_DATA();
				// When the list is shorter than di.row, the comparison runs against a freshly
				// constructed QUOTE_DATA instead of a real row.
				if (list.Count() >= di.row)
				{
					quoteData = list[row];
				}
				Int64 val = -1;
				// These item numbers line up with the Q1 column order in GetDrawText: 1 latest, 2
				// change, 3 ask, 4 bid, 6 high, 7 low, 8 volume.
				switch (di.item)
				{
					case 1: // 最新
						// A request value of -1 always allows the clear.
						if (di.value == -1)
						{
							return false;
						}
						// A close equal to Commons.VALUE_7F never cancels the clear, even when it
						// differs from the flashed value.
						if (quoteData.close != Commons.VALUE_7F && quoteData.close != di.value)
						{
							return true;
						}
						break;
					case 2: // 前日比
						if (di.value == -1)
						{
							return false;
						}
						// Change is recomputed as latest settlement-or-close minus previous
						// settlement-or-close, with each side picked by Commons.ValueLatest. It is
						// compared with di.chg, not di.value.
						var psett = Commons.ValueLatest(di.refcd, quoteData.psett, quoteData.pclose);
						var sett = Commons.ValueLatest(di.refcd, quoteData.sett, quoteData.close);
						if (sett - psett != di.chg)
						{
							return true;
						}
						break;
					// High, low and volume have no -1 shortcut; any difference from di.value
					// cancels the clear.
					case 6: //高
						val = quoteData.high;
						if (quoteData.high != di.value)
						{
							return true;
						}
						break;
					case 7: //安
						val = quoteData.low;
						if (quoteData.low != di.value)
						{
							return true;
						}
						break;
					case 4: // 売気配
						if (di.value == -1)
						{
							return false;
						}
						if (quoteData.bid != di.value)
						{
							return true;
						}
						break;
					case 3: // 買気配
						if (di.value == -1)
						{
							return false;
						}
						if (quoteData.ask != di.value)
						{
							return true;
						}
						break;
					case 8: // 出来高
						if (quoteData.volume != di.value)
						{
							return true;
						}
						break;
					// Open interest is summed over the copied rows rather than read from one row.
					case 11://取組高
						val = 0;
						var commonMst = this.mstRefcd;
						// When a summary record exists, only rows whose dlvm equals
						// Commons.DLVM_SUM are added; otherwise only the other rows are. For
						// example, two non-summary rows with volume 100 and 250 and no summary
						// give 350, so a request value of 350 allows the clear.
						if (Commons.IsContainSumRecord(commonMst.refcd, list, 0))
						{
							foreach (var data in list.FindAll(x => x.dlvm == Commons.DLVM_SUM))
							{
								commonMst = this.mstRefcd;
								// Volumes rejected by Commons.EnableValue for the VOLINT type are
								// left out of the total.
								if (Commons.EnableValue(commonMst.refcd, Commons.PTYPE.VOLINT, data.volume))
								{
									val += data.volume;
								}
							}
						}
						else
						{
							foreach (var data in list.FindAll(x => x.dlvm != Commons.DLVM_SUM))
							{
								commonMst = this.mstRefcd;
								if (Commons.EnableValue(commonMst.refcd, Commons.PTYPE.VOLINT, data.volume))
								{
									val += data.volume;
								}
							}
						}
						if (val != di.value)
						{
							return true;
						}
						break;
					// Item numbers not listed here never cancel the clear.
					default:
						break;
				}
			}
			catch (Exception e)
			{
				// On any error the clear is skipped, leaving the highlight in place.
				Program.ShowError(e, "IsClearCancel");
				return true;
			}
			return false;
		}

		/// <summary>
		/// 反転のリフレッシュ。再表示。
		/// </summary>
		private void ReverseRedraw()
		{
			// Works on a copy of the pending list, so removing nulls here leaves lstDrawInfo
			// itself unchanged.
			var list = new List<TDraw.DrawInfo>(lstDrawInfo);
			for (var i = 0; i < list.Count(); i++)
			{
				if (list[i] == null)
				{
					// After RemoveAt, the decrement keeps the index on the element that moved into
					// this slot.
					list.RemoveAt(i);
					i--;
					continue;
				}
				// Requests for another instrument stay pending but are not painted.
				if (list[i].refcd != mstRefcd.refcd)
				{
					continue;
				}
				// Reverse applies its own trade date and buffer guards before painting.
				Reverse(list[i]);
			}
		}

		/// <summary>
		/// 項目データを照会画面のグリッド表示形式に変換します。
		/// </summary>
		/// <param name="disptype"></param>
		/// <param name="item"></param>
		/// <param name="data"></param>
		/// <param name="frid"></param>
		/// <param name="brsDetail"></param>
		/// <returns></returns>
		private string GetDrawText(string disptype, int item, QUOTE_DATA data, char frid, ref Brush brsDetail)
		{
			// An unknown layout or column leaves the text empty and the brush null, so callers
			// must allow for a null brush.
			string text = "";
			brsDetail = null;

			// Each layout has its own column order, so the same item number means different
			// fields. For example, item 3 is ask in Q1 but open in Q2. Each call allocates a new
			// brush and hands it to the caller through the ref parameter.
			switch (disptype)
			{
				case "Q1":
					switch (item)
					{
						// Q1's first column is blank for tcmspot instruments. Otherwise it shows
						// the delivery month as a year/month pair followed by cbds.
						case 0: text = mstRefcd.tcmspot ? "" : Commons.DlvmFormatYYMM("{0}/{1}", data.dlvm) + " " + data.cbds; brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "DLVM")); break;
						// In Q1 and Q2 the latest column passes close for both value arguments. Q3
						// and later layouts pass sett first, then close.
						case 1: text = Commons.EditValueLatest(mstRefcd.refcd, frid, data.close, data.close, data.closecd); brsDetail = GetPriceColor(data.closecd, "LATEST"); break;
						// The change text and its brush are both derived from current and previous
						// settlement or close values.
						case 2: text = Commons.EditValueChg(Commons.PTYPE.PRICE, mstRefcd.refcd, frid, data.sett, data.close, data.psett, data.pclose); brsDetail = Commons.CreateChgBrush(colorInfo, "Q", mstRefcd.refcd, data.sett, data.close, data.psett, data.pclose); break;
						case 3: text = Commons.EditValueAskBid(mstRefcd.refcd, frid, data.sett, data.ask); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "ASKBID")); break;
						case 4: text = Commons.EditValueAskBid(mstRefcd.refcd, frid, data.sett, data.bid); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "ASKBID")); break;
						case 5: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.open, data.opencd); brsDetail = GetPriceColor(data.opencd, "OHL"); ; break;
						case 6: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.high, data.highcd); brsDetail = GetPriceColor(data.highcd, "OHL"); ; break;
						case 7: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.low, data.lowcd); brsDetail = GetPriceColor(data.lowcd, "OHL"); ; break;
						case 8: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.VOLINT, frid, data.volume, ' '); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "VOL")); break;
						case 9: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.sett, ' '); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "SETT")); break;
						case 10: text = Commons.EditValueLatest(mstRefcd.refcd, frid, data.psett, data.pclose, ' '); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "PREV")); break;
					}
					break;
				case "Q2":
					switch (item)
					{
						// Q2 shows the delivery month without the cbds suffix.
						case 0: text = mstRefcd.tcmspot ? "" : Commons.DlvmFormatYYMM("{0}/{1}", data.dlvm); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "DLVM")); break;
						case 1: text = Commons.EditValueLatest(mstRefcd.refcd, frid, data.close, data.close, data.closecd); brsDetail = GetPriceColor(data.closecd, "LATEST"); break;
						case 2: text = Commons.EditValueChg(Commons.PTYPE.PRICE, mstRefcd.refcd, frid, data.sett, data.close, data.psett, data.pclose); brsDetail = Commons.CreateChgBrush(colorInfo, "Q", mstRefcd.refcd, data.sett, data.close, data.psett, data.pclose); break;
						case 3: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.open, data.opencd); brsDetail = GetPriceColor(data.opencd, "OHL"); ; break;
						case 4: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.high, data.highcd); brsDetail = GetPriceColor(data.highcd, "OHL"); ; break;
						case 5: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.low, data.lowcd); brsDetail = GetPriceColor(data.lowcd, "OHL"); ; break;
						case 6: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.VOLINT, frid, data.volume, ' '); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "VOL")); break;
						case 7: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.sett, ' '); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "SETT")); break;
						case 8: text = Commons.EditValueLatest(mstRefcd.refcd, frid, data.psett, data.pclose, ' '); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "PREV")); break;
					}
					break;
				case "Q3":
					switch (item)
					{
						// Q3 has no delivery month column, so numbering starts with the latest
						// price.
						case 0: text = Commons.EditValueLatest(mstRefcd.refcd, frid, data.sett, data.close, data.closecd); brsDetail = GetPriceColor(data.closecd, "LATEST"); break;
						case 1: text = Commons.EditValueChg(Commons.PTYPE.PRICE, mstRefcd.refcd, frid, data.sett, data.close, data.psett, data.pclose); brsDetail = Commons.CreateChgBrush(colorInfo, "Q", mstRefcd.refcd, data.sett, data.close, data.psett, data.pclose); break;
						case 2: text = Commons.EditValueAskBid(mstRefcd.refcd, frid, data.sett, data.ask); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "ASKBID")); break;
						case 3: text = Commons.EditValueAskBid(mstRefcd.refcd, frid, data.sett, data.bid); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "ASKBID")); break;
						case 4: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.open, data.opencd); brsDetail = GetPriceColor(data.opencd, "OHL"); ; break;
						case 5: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.high, data.highcd); brsDetail = GetPriceColor(data.highcd, "OHL"); ; break;
						case 6: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.low, data.lowcd); brsDetail = GetPriceColor(data.lowcd, "OHL"); ; break;
						case 7: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.VOLINT, frid, data.volume, ' '); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "VOL")); break;
						case 8: text = Commons.EditValueLatest(mstRefcd.refcd, frid, data.psett, data.pclose, ' '); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "PREV")); break;
					}
					break;
				// Q4 and G4 share one column layout, which has no volume column.
				case "Q4":
				case "G4":
					switch (item)
					{
						case 0: text = Commons.EditValueLatest(mstRefcd.refcd, frid, data.sett, data.close, data.closecd); brsDetail = GetPriceColor(data.closecd, "LATEST"); break;
						case 1: text = Commons.EditValueChg(Commons.PTYPE.PRICE, mstRefcd.refcd, frid, data.sett, data.close, data.psett, data.pclose); brsDetail = Commons.CreateChgBrush(colorInfo, "Q", mstRefcd.refcd, data.sett, data.close, data.psett, data.pclose); break;
						case 2: text = Commons.EditValueAskBid(mstRefcd.refcd, frid, data.sett, data.ask); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "ASKBID")); break;
						case 3: text = Commons.EditValueAskBid(mstRefcd.refcd, frid, data.sett, data.bid); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "ASKBID")); break;
						case 4: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.open, data.opencd); brsDetail = GetPriceColor(data.opencd, "OHL"); ; break;
						case 5: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.high, data.highcd); brsDetail = GetPriceColor(data.highcd, "OHL"); ; break;
						case 6: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.low, data.lowcd); brsDetail = GetPriceColor(data.lowcd, "OHL"); ; break;
						case 7: text = Commons.EditValueLatest(mstRefcd.refcd, frid, data.psett, data.pclose, ' '); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "PREV")); break;
					}
					break;
				case "Q5":
					switch (item)
					{
						case 0: text = Commons.EditValueLatest(mstRefcd.refcd, frid, data.sett, data.close, data.closecd); brsDetail = GetPriceColor(data.closecd, "LATEST"); break;
						case 1: text = Commons.EditValueChg(Commons.PTYPE.PRICE, mstRefcd.refcd, frid, data.sett, data.close, data.psett, data.pclose); brsDetail = Commons.CreateChgBrush(colorInfo, "Q", mstRefcd.refcd, data.sett, data.close, data.psett, data.pclose); break;
						case 2: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.open, data.opencd); brsDetail = GetPriceColor(data.opencd, "OHL"); ; break;
						case 3: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.high, data.highcd); brsDetail = GetPriceColor(data.highcd, "OHL"); ; break;
						case 4: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.low, data.lowcd); brsDetail = GetPriceColor(data.lowcd, "OHL"); ; break;
						case 5: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.VOLINT, frid, data.volume, ' '); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "VOL")); break;
						case 6: text = Commons.EditValueLatest(mstRefcd.refcd, frid, data.psett, data.pclose, ' '); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "PREV")); break;
					}
					break;
				case "Q6":
					switch (item)
					{
						case 0: text = Commons.EditValueLatest(mstRefcd.refcd, frid, data.sett, data.close, data.closecd); brsDetail = GetPriceColor(data.closecd, "LATEST"); break;
						case 1: text = Commons.EditValueChg(Commons.PTYPE.PRICE, mstRefcd.refcd, frid, data.sett, data.close, data.psett, data.pclose); brsDetail = Commons.CreateChgBrush(colorInfo, "Q", mstRefcd.refcd, data.sett, data.close, data.psett, data.pclose); break;
						case 2: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.open, data.opencd); brsDetail = GetPriceColor(data.opencd, "OHL"); ; break;
						case 3: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.high, data.highcd); brsDetail = GetPriceColor(data.highcd, "OHL"); ; break;
						case 4: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.low, data.lowcd); brsDetail = GetPriceColor(data.lowcd, "OHL"); ; break;
						case 5: text = Commons.EditValueLatest(mstRefcd.refcd, frid, data.psett, data.pclose, ' '); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "PREV")); break;
					}
					break;
				// Q7 shows only ask then bid.
				case "Q7":
					switch (item)
					{
						case 0: text = Commons.EditValueAskBid(mstRefcd.refcd, frid, data.sett, data.ask); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "ASKBID")); break;
						case 1: text = Commons.EditValueAskBid(mstRefcd.refcd, frid, data.sett, data.bid); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "ASKBID")); break;
					}
					break;
				// G3 matches Q3's fields except that bid comes before ask.
				case "G3":
					switch (item)
					{
						case 0: text = Commons.EditValueLatest(mstRefcd.refcd, frid, data.sett, data.close, data.closecd); brsDetail = GetPriceColor(data.closecd, "LATEST"); break;
						case 1: text = Commons.EditValueChg(Commons.PTYPE.PRICE, mstRefcd.refcd, frid, data.sett, data.close, data.psett, data.pclose); brsDetail = Commons.CreateChgBrush(colorInfo, "Q", mstRefcd.refcd, data.sett, data.close, data.psett, data.pclose); break;
						case 2: text = Commons.EditValueAskBid(mstRefcd.refcd, frid, data.sett, data.bid); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "ASKBID")); break;
						case 3: text = Commons.EditValueAskBid(mstRefcd.refcd, frid, data.sett, data.ask); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "ASKBID")); break;
						case 4: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.open, data.opencd); brsDetail = GetPriceColor(data.opencd, "OHL"); ; break;
						case 5: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.high, data.highcd); brsDetail = GetPriceColor(data.highcd, "OHL"); ; break;
						case 6: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.PRICE, frid, data.low, data.lowcd); brsDetail = GetPriceColor(data.lowcd, "OHL"); ; break;
						case 7: text = Commons.EditPrice(mstRefcd.refcd, Commons.PTYPE.VOLINT, frid, data.volume, ' '); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "VOL")); break;
						case 8: text = Commons.EditValueLatest(mstRefcd.refcd, frid, data.psett, data.pclose, ' '); brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "PREV")); break;
					}
					break;
				default: break;
			}
			return text;
		}

		/// <summary>
		/// 気配・歩み値・刻み値・高・安・終値の色を取得。
		/// </summary>
		/// <param name="prcd"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		private SolidBrush GetPriceColor(char prcd, string name)
		{
			// prcd overrides the requested colour name: 'H' picks the STOP_H colour and 'L' the
			// STOP_L colour, whatever the name. For example, closecd 'L' with name "LATEST" yields
			// the STOP_L colour.
			SolidBrush brsDetail;

			if (prcd == 'H')
			{
				brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "STOP_H"));
			}
			else if (prcd == 'L')
			{
				brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, "STOP_L"));
			}
			else
			{
				// Any other code uses the colour named by the caller, such as "LATEST" or "OHL".
				brsDetail = new SolidBrush(Commons.GetColorByName(colorInfo, mstRefcd.refcd, "Q", TDraw.CA.BASE, name));
			}
			return brsDetail;
		}

		/// <summary>
		/// 比計算の時に訂正気配の再計算を行う
		/// </summary>
		/// <param name="quote">原資産の訂正気配</param>
		/// <param name="pair">倍比参照元銘柄情報</param>
		private void calcExchange(ref List<QUOTE_DATA> quote, MstRefcd pair)
		{
			// Each row's price fields are converted in place. Values that Commons.EnableValue
			// rejects for the PRICE type are left unchanged.
			for (var i = 0; i < quote.Count(); i++)
			{
				QUOTE_DATA quoteData = quote[i];
				if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, quoteData.open))
				{
					quoteData.open = calcExchangeValue(quoteData.open);
				}
				if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, quoteData.high))
				{
					quoteData.high = calcExchangeValue(quoteData.high);
				}
				if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, quoteData.low))
				{
					quoteData.low = calcExchangeValue(quoteData.low);
				}
				if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, quoteData.close))
				{
					quoteData.close = calcExchangeValue(quoteData.close);
				}
				if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, quoteData.sett))
				{
					quoteData.sett = calcExchangeValue(quoteData.sett);
				}
				if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, quoteData.ask))
				{
					quoteData.ask = calcExchangeValue(quoteData.ask);
				}
				if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, quoteData.bid))
				{
					quoteData.bid = calcExchangeValue(quoteData.bid);
				}
				if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, quoteData.psett))
				{
					quoteData.psett = calcExchangeValue(quoteData.psett);
				}
				if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, quoteData.pclose))
				{
					quoteData.pclose = calcExchangeValue(quoteData.pclose);
				}
				// The modified element is stored back into the list at the same index.
				quote[i] = quoteData;
			}
		}

		/// <summary>
		/// Converts one price for the shown instrument. It reads the source instrument named by
		/// mstRefcd.djerefcd to get that instrument's display decimals. The conversion also uses
		/// the shown instrument's reftyp, display decimals and unitrate, plus the stored USD/JPY
		/// quote. The master lookup runs again for every value converted.
		/// </summary>
		private Int64 calcExchangeValue(Int64 value)
		{
			MstRefcd SourceRef = Program.masterStorage.GetRefMst(mstRefcd.djerefcd);
			Int64 exValue = value;
			// A value that fails the validity check is returned as it came in.
			if (Commons.EnableValue(mstRefcd.refcd, Commons.PTYPE.PRICE, value))
			{
				exValue = Commons.CalcExchangeValue(mstRefcd.reftyp, mstRefcd.dispdecp, SourceRef.dispdecp, value, Program.dataStorage.fltQuoteUsdJpy, mstRefcd.unitrate);
			}
			return exValue;
		}
	}
}
