/*
 * Shows chart data as a read-only grid that can be copied to the clipboard or printed. Each data
 * overload first runs the (title, mstRefcd) constructor. It then builds a DataTable from one kind
 * of chart input (PointFigure columns, a Candle series, Renko bricks, Kagi boxes, or price rows
 * plus indicator series), binds it to dgvDataList and calls InitComLoad. For printing,
 * initDataGrid4P copies the rows in the chosen date range into the private grid m_dataGridView.
 * GetTotalPageNum, WriteHeader and PrintBySelf then lay that grid out, sharing m_rate, m_rowH,
 * m_thRowC, m_noWidth, m_noFont and the row cursor m_printRow. m_rate is only computed inside
 * GetTotalPageNum, so that call must come before the other two or every column width scales to 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Steema.TeeChart.Styles;

namespace zenlezo
{
	public partial class DataListSubFrm : EpForm, TextFormIf
	{
		/// <summary>
		/// Starts as the window title; the price-data constructor appends ",&lt;name&gt;" for each
		/// new indicator group it turns into a column.
		/// </summary>
		private string subTitle = "";
		private DataGridView m_dataGridView;
		/// <summary>
		/// Gap in pixels added under the two header text lines in GetHeaderH.
		/// </summary>
		private int HEADER_B_MARGIN = 10;
		/// <summary>
		/// Fill colour of printed header cells; also the colour of m_pen, which draws body cell
		/// borders, and of the header's outer edge lines.
		/// </summary>
		private Color H_BACK_COLOR = Color.Black;
		private Color H_FORE_COLOR = Color.White;
		/// <summary>
		/// Number of row heights the printed column header uses; GetTotalPageNum raises it to 2
		/// when any header text needs a smaller font to fit its cell.
		/// </summary>
		private int m_thRowC = 1;
		private Pen m_pen;
		/// <summary>
		/// Sum of the print grid's column widths in pixels, set by initDataGrid4P and used as the
		/// divisor in calcRate4P.
		/// </summary>
		private int m_intWidth;
		/// <summary>
		/// Scale applied to every column width when printing; 0 means not yet computed for the
		/// current print job.
		/// </summary>
		private double m_rate;
		/// <summary>
		/// Index of the next m_dataGridView row PrintBySelf draws; it carries over between pages.
		/// </summary>
		private int m_printRow = 1;
		/// <summary>
		/// Height of one printed row in pixels, set to 20 by initDataGrid4P.
		/// </summary>
		private float m_rowH;
		/// <summary>
		/// Width of the printed "No" column; WriteHeader computes it only while it is still 0.
		/// </summary>
		private int m_noWidth;
		private Font m_noFont;
		/// <summary>
		/// Only its font family is used; getJustFont picks its own size for every printed cell.
		/// </summary>
		private Font BASE_FONT = new Font("ＭＳ ゴシック", 9f);
        
		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <since>2019/07/01</since>
		/// <param name="title"></param>
		/// <param name="mstRefcd"></param>
		public DataListSubFrm(string title, MasterStorage.MstRefcd mstRefcd)
		{
			// Must run first, because the lines below set properties on controls it creates.
			InitializeComponent();
			// 欧文フォント（Mono のカレンダーは CJK フォントでは日付を描かない）
			dtStart.CalendarFont = dtEnd.CalendarFont = new System.Drawing.Font("Tahoma", 8F);
			this.mstRefcd = mstRefcd;
			this.Text = title;
			// Keeps the bare title, so indicator names can later be appended without changing the
			// window text.
			this.subTitle = title;
            formIdent = mdiParent.FORM_IDENT.DATA_LIST;
			// Border pen for every body cell drawn in PrintBySelf.
			this.m_pen = new Pen(this.H_BACK_COLOR, 1);

		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <since>2019/07/01</since>
		/// <param name="title"></param>
		/// <param name="mstRefcd"></param>
		public DataListSubFrm(List<PointFigure.PFColumn> pnfList, SeriesCollection series,
			string title, string fmt, string type, MasterStorage.MstRefcd mstRefcd)
			: this(title, mstRefcd)
		{
			// Each row shows one PointFigure column with its start date, high value, low value and
			// direction.
			DataTable dispTable = new DataTable();
			dispTable.Columns.Add("日付", typeof(DateTime));
			// Only types "1" and "2" get the 時間 column; for any other type the table holds dates
			// only.
			if (type == "2" || type == "1")
			{
				dispTable.Columns.Add("時間", typeof(string));
			}
			dispTable.Columns.Add("上", typeof(double));
			dispTable.Columns.Add("下", typeof(double));
			dispTable.Columns.Add("方向", typeof(string));

			for (int i = 0; i < pnfList.Count; i++)
			{
				// Rows are added empty and then filled by index. This works because the table
				// starts empty, so row i is the one just added.
				dispTable.Rows.Add();
				dispTable.Rows[i]["日付"] = pnfList[i].StartDate;
				if (type == "2" || type == "1")
				{
					dispTable.Rows[i]["時間"] = Commons.TimeFormatHMColon(pnfList[i].StartDate.ToString("yyyyMMddHHmmss"), "");
				}
				dispTable.Rows[i]["上"] = pnfList[i].HighValue;
				dispTable.Rows[i]["下"] = pnfList[i].LowValue;
				// A rising column shows ↑, any other shows ↓.
				dispTable.Rows[i]["方向"] = (pnfList[i].IsUp) ? "↑" : "↓";
			}

			dgvDataList.DataSource = dispTable;
			InitComLoad(fmt);
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <since>2019/07/01</since>
		/// <param name="title"></param>
		/// <param name="mstRefcd"></param>
		public DataListSubFrm(List<DateTime> shinList, SeriesCollection series,
			string title, string fmt, string type, MasterStorage.MstRefcd mstRefcd)
			: this(title, mstRefcd)
		{
			DataTable dispTable = new DataTable();
			dispTable.Columns.Add("日付", typeof(DateTime));
			if (type == "2" || type == "1")
			{
				dispTable.Columns.Add("時間", typeof(string));
			}
			dispTable.Columns.Add("上", typeof(double));
			dispTable.Columns.Add("下", typeof(double));
			dispTable.Columns.Add("方向", typeof(string));
			// Only the first Candle series is read, because the loop breaks after it. If there is
			// no Candle series, the table stays empty.
			foreach (Series s in series)
			{
				if (s is Candle)
				{
					for (int i = 0; i < s.XValues.Count; i++)
					{
						dispTable.Rows.Add();
						// Row i takes its date from shinList[i], so shinList needs at least as
						// many entries as the series has points.
						dispTable.Rows[i]["日付"] = shinList[i];
						if (type == "2" || type == "1")
						{
							dispTable.Rows[i]["時間"] = Commons.TimeFormatHMColon(shinList[i].ToString("yyyyMMddHHmmss"), "");
						}
						dispTable.Rows[i]["上"] = s.ValuesLists[1].Value[i];
						dispTable.Rows[i]["下"] = s.ValuesLists[4].Value[i];
						// ↓ when ValuesLists[4] is greater than ValuesLists[1] at that point;
						// equal values give ↑.
						dispTable.Rows[i]["方向"] = (s.ValuesLists[4].Value[i] > s.ValuesLists[1].Value[i]) ? "↓" : "↑";
					}
					break;
				}
			}
			dgvDataList.DataSource = dispTable;
			InitComLoad(fmt);
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <since>2019/07/01</since>
		/// <param name="title"></param>
		/// <param name="mstRefcd"></param>
		public DataListSubFrm(List<Renko.BoxLabel> boxList, List<double> brickList,
			SeriesCollection series, string title, string fmt, string type, double boxsize, MasterStorage.MstRefcd mstRefcd)
			: this(title, mstRefcd)
		{
			DataTable dispTable = new DataTable();
			dispTable.Columns.Add("日付", typeof(DateTime));
			if (type == "2" || type == "1")
			{
				dispTable.Columns.Add("時間", typeof(string));
			}
			dispTable.Columns.Add("上", typeof(double));
			dispTable.Columns.Add("下", typeof(double));
			dispTable.Columns.Add("方向", typeof(string));

			// Merges runs of bricks that go the same way into one row. For brick i, wrk is the
			// last label whose Index is at most i, which gives the direction at that brick.
			Renko.BoxLabel wrk = new Renko.BoxLabel();
			// Only compared from i = 1 on; at i = 0 a row is always started.
			bool lastIsversusArrow = true;
			// Index of the row being extended; -1 until the first row is added.
			int i1 = -1;
			for (int i = 0; i < brickList.Count; i++)
			{
				wrk = boxList.Where(x => x.Index <= i).LastOrDefault();
				// Trace with boxsize 10 and bricks 100, 110, 120 (up), then 110 (down). Brick 0
				// opens row 上110 下100. Bricks 1 and 2 raise 上 to 120 and then 130. Brick 3 flips
				// direction and opens row 上120 下110.
				if ((i == 0) || (wrk.IsUp != lastIsversusArrow))
				{
					dispTable.Rows.Add();
					i1++;
					dispTable.Rows[i1]["日付"] = DateTime.FromOADate(wrk.BoxDate);
					if (type == "2" || type == "1")
					{
						dispTable.Rows[i1]["時間"] = Commons.TimeFormatHMColon(DateTime.FromOADate(wrk.BoxDate).ToString("yyyyMMddHHmmss"), "");
					}
					dispTable.Rows[i1]["上"] = brickList[i] + boxsize;
					dispTable.Rows[i1]["下"] = brickList[i];
					dispTable.Rows[i1]["方向"] = (wrk.IsUp) ? "↑" : "↓";
				}
				// Up runs move only the top edge, to the brick plus boxsize; down runs move only
				// the bottom edge, to the brick itself.
				if (wrk.IsUp)
				{
					dispTable.Rows[i1]["上"] = brickList[i] + boxsize;
				}
				else
				{
					dispTable.Rows[i1]["下"] = brickList[i];
				}
				lastIsversusArrow = wrk.IsUp;
			}

			dgvDataList.DataSource = dispTable;
			InitComLoad(fmt);
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <since>2019/07/01</since>
		/// <param name="title"></param>
		/// <param name="mstRefcd"></param>
		public DataListSubFrm(List<Kagi.BoxLabel> boxList,
			SeriesCollection series, string title, string fmt, string type, MasterStorage.MstRefcd mstRefcd)
			: this(title, mstRefcd)
		{
			// One row per Kagi box; unlike the other overloads, this table has no 方向 column.
			DataTable dispTable = new DataTable();
			dispTable.Columns.Add("日付", typeof(DateTime));
			if (type == "2" || type == "1")
			{
				dispTable.Columns.Add("時間", typeof(string));
			}
			dispTable.Columns.Add("上", typeof(double));
			dispTable.Columns.Add("下", typeof(double));

			int idx = 0;
			foreach (var b in boxList)
			{
				dispTable.Rows.Add();
				dispTable.Rows[idx]["日付"] = DateTime.FromOADate(b.BoxDate);
				if (type == "2" || type == "1")
				{
					dispTable.Rows[idx]["時間"] = Commons.TimeFormatHMColon(DateTime.FromOADate(b.BoxDate).ToString("yyyyMMddHHmmss"), "");
				}
				dispTable.Rows[idx]["上"] = b.HighValue;
				dispTable.Rows[idx]["下"] = b.LowValue;
				idx++;
			}
			dgvDataList.DataSource = dispTable;
			InitComLoad(fmt);
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <since>2019/07/01</since>
		/// <param name="title"></param>
		/// <param name="mstRefcd"></param>
		public DataListSubFrm(List<DataStorage.CHART_DATA> viewVolumeData, SeriesCollection series,
			string title, string fmt, MasterStorage.MstRefcd mstRefcd, string type)
			: this(title, mstRefcd)
		{
			DataTable dispTable = new DataTable();
			int idxShin = 0;
			// Becomes true only when a series titled rbVolUp or rbVolDn exists and mstRefcd.oiflg
			// is set; it decides whether a 取組高 column is added.
			bool isOi = false;
			foreach (Series s in series)
			{
				if ((s.Title == "rbVolUp" || s.Title == "rbVolDn") && mstRefcd.oiflg)
				{
					isOi = true;
					break;
				}
			}
			dispTable.Columns.Add("日付", typeof(DateTime));
			// Every type except "0" gets a 時間 column.
			if (type != "0")
			{
				dispTable.Columns.Add("時間", typeof(string));
			}
			// Type "2" rows carry one 現在値 column taken from close; other types get open, high, low
			// and close columns.
			if (type == "2")
			{
				dispTable.Columns.Add("現在値", typeof(double));
			}
			else
			{
				dispTable.Columns.Add("始値", typeof(double));
				dispTable.Columns.Add("高値", typeof(double));
				dispTable.Columns.Add("安値", typeof(double));
				dispTable.Columns.Add("終値", typeof(double));
			}
			if (mstRefcd.volflg)
			{
				// Volume and open interest are stored as strings, so a value of -1 can be shown as
				// an empty cell.
				dispTable.Columns.Add("出来高");
			}
			if (isOi)
			{
				dispTable.Columns.Add("取組高");
			}
			if (type == "2")
			{
				foreach (var v in viewVolumeData)
				{
					dispTable.Rows.Add();
					dispTable.Rows[idxShin]["日付"] = Commons.StrToDateTime(v.datedisp);
					dispTable.Rows[idxShin]["時間"] = Commons.TimeFormatHMColon(v.datedisp, "");
					dispTable.Rows[idxShin]["現在値"] = v.close;
					if (mstRefcd.volflg)
					{
						dispTable.Rows[idxShin]["出来高"] = v.volume == (long)-1 ? "" : v.volume.ToString();
					}
					if (isOi)
					{
						dispTable.Rows[idxShin]["取組高"] = v.openint == (long)-1 ? "" : v.openint.ToString();
					}
					idxShin++;
				}
			}
			else if (type == "1")
			{
				foreach (var v in viewVolumeData)
				{
					dispTable.Rows.Add();
					dispTable.Rows[idxShin]["日付"] = Commons.StrToDateTime(v.datedisp);
					dispTable.Rows[idxShin]["時間"] = Commons.TimeFormatHMColon(v.datedisp, "");
					dispTable.Rows[idxShin]["始値"] = v.open;
					dispTable.Rows[idxShin]["高値"] = v.high;
					dispTable.Rows[idxShin]["安値"] = v.low;
					dispTable.Rows[idxShin]["終値"] = v.close;
					if (mstRefcd.volflg)
					{
						dispTable.Rows[idxShin]["出来高"] = v.volume == (long)-1 ? "" : v.volume.ToString();
					}
					if (isOi)
					{
						dispTable.Rows[idxShin]["取組高"] = v.openint == (long)-1 ? "" : v.openint.ToString();
					}
					idxShin++;
				}
			}
			else
			{
				foreach (var v in viewVolumeData)
				{
					dispTable.Rows.Add();
					dispTable.Rows[idxShin]["日付"] = Commons.StrToDateTime(v.datedisp);
					dispTable.Rows[idxShin]["始値"] = v.open;
					dispTable.Rows[idxShin]["高値"] = v.high;
					dispTable.Rows[idxShin]["安値"] = v.low;
					dispTable.Rows[idxShin]["終値"] = v.close;
					if (mstRefcd.volflg)
					{
						dispTable.Rows[idxShin]["出来高"] = v.volume == (long)-1 ? "" : v.volume.ToString();
					}
					if (isOi)
					{
						dispTable.Rows[idxShin]["取組高"] = v.openint == (long)-1 ? "" : v.openint.ToString();
					}
					idxShin++;
				}
			}
			// Each visible, active indicator series with a Title and a Tag becomes an extra Double
			// column; the listed chart-style and volume series are skipped. prv holds the previous
			// series' group name, so a group is added to subTitle once while its series come one
			// after another.
			string prv = "";
			bool contflg = false;
			for (int i = 0; i < series.Groups.Count; i++)
			{
				foreach (Series s in series.Groups[i].Series)
				{
					if (s.Active && s.Visible && s.YValues.Count > 0 && (s.Title != "")
						&& (s.Tag != null) && (s.Title != "candle") && (s.Title != "rbStyleCombo") && (s.Title != "rbStyleUpDn")
						&& (s.Title != "rbStyleComboSaya") && (s.Title != "rbPriVol") && (s.Title != "rbVolUp") && (s.Title != "rbVolDn")
						&& (s.Title != "rbStyleSayaCandle"))
					{
						// Throws if the title is not a key of ColorControlList; the Find calls
						// below look up the group name and the colour name (keyed by Tag) that
						// make up the column header.
						var detailType = Master.ColorControlList[s.Title];	// s.Title:コントロール名
						if (detailType == Master.DetailTypeNo.DETAIL10)	// DETAIL10:ボリンジャーバンド
						{
							contflg = true;
						}
						Master.KeyValue<Master.DetailTypeNo, string> detailName = Master.DetailTypeList["C"].Find(x => x.Key == detailType);
						Master.KeyValueFlg<Master.RGBNo, string, bool> colorName = Master.PartsList["C" + detailType].Find(x => x.Key == (Master.RGBNo)s.Tag);
						DataColumn newCol = new DataColumn();
						// Titles that end in "Up" or "Dn" get (上段) or (下段), so paired series get
						// distinct column names.
						newCol.ColumnName = detailName.Value + " " + colorName.Value + ((s.Title.EndsWith("Up")) ? "(上段)" : "") + ((s.Title.EndsWith("Dn")) ? "(下段)" : "");
						// Rows the series does not cover keep 0.
						newCol.DefaultValue = 0d;
						newCol.DataType = typeof(Double);
						dispTable.Columns.Add(newCol);
						int colIdx = dispTable.Columns.Count - 1;
						if (prv != detailName.Value)
						{
							subTitle = subTitle + ",<" + detailName.Value + ">";
						}
						for (int j = 0; j < s.XValues.Count; j++)
						{
                            try {
						        // Each point's X value is used as the row index. An X value past
						        // the last row raises IndexOutOfRangeException, which is logged
						        // and stops filling that series; columns added earlier are kept.
						        dispTable.Rows[(int)s.XValues[j]][colIdx] = Math.Round(s.YValues[j], 4);
						    } catch( IndexOutOfRangeException ex){
						        Log4e.dbg("IndexOutOfRangeException=>", ex.StackTrace);
						        break;
						    }
						}
						prv = detailName.Value;
					}
				}
				// A group that contains a DETAIL10 series gets two more columns, named with
				// colours RGB04 and RGB05. They are filled from the LowBand of the Bollinger
				// function on the group's Series[1] and Series[0].
				if (contflg)
				{
					Series bbt = series.Groups[i].Series[1];
					Master.KeyValue<Master.DetailTypeNo, string> detailName = Master.DetailTypeList["C"].Find(x => x.Key == Master.DetailTypeNo.DETAIL10);
					Master.KeyValueFlg<Master.RGBNo, string, bool> colorName = Master.PartsList["C" + Master.DetailTypeNo.DETAIL10].Find(x => x.Key == Master.RGBNo.RGB04);
					DataColumn newCol = new DataColumn();
					newCol.ColumnName = detailName.Value + " " + colorName.Value;
					newCol.DefaultValue = 0d;
					newCol.DataType = typeof(Double);
					dispTable.Columns.Add(newCol);
					int colIdx = dispTable.Columns.Count - 1;
					for (int j = 0; j < bbt.XValues.Count; j++)
					{
                        try {
						    dispTable.Rows[(int)bbt.XValues[j]][colIdx] = Math.Round(((Steema.TeeChart.Styles.Series)((Steema.TeeChart.Functions.Bollinger)(bbt.Function)).LowBand).YValues[j], 4);
						} catch( IndexOutOfRangeException ex){
						    Log4e.dbg("IndexOutOfRangeException=>", ex.StackTrace);
						    break;
						}
					}
					
					bbt =series.Groups[i].Series[0];
					detailName = Master.DetailTypeList["C"].Find(x => x.Key == Master.DetailTypeNo.DETAIL10);
					colorName = Master.PartsList["C" + Master.DetailTypeNo.DETAIL10].Find(x => x.Key == Master.RGBNo.RGB05);
					newCol = new DataColumn();
					newCol.ColumnName = detailName.Value + " " + colorName.Value;
					newCol.DefaultValue = 0d;
					newCol.DataType = typeof(Double);
					dispTable.Columns.Add(newCol);
					colIdx = dispTable.Columns.Count - 1;
					for (int j = 0; j < bbt.XValues.Count; j++)
					{
					    try {
						    dispTable.Rows[(int)bbt.XValues[j]][colIdx] = Math.Round(((Steema.TeeChart.Styles.Series)((Steema.TeeChart.Functions.Bollinger)(bbt.Function)).LowBand).YValues[j], 4);
                        } catch(IndexOutOfRangeException ex){
                             Log4e.dbg("IndexOutOfRangeException=>", ex.StackTrace);
                            break;
                        }    
					}
					// Cleared so the next group only gets these columns if it has its own DETAIL10
					// series.
					contflg = false;
				}
			}
			dgvDataList.DataSource = dispTable;
			InitComLoad(fmt);
		}
		#endregion

		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <returns></returns>
		private void InitComLoad(string fmt)
		{ 
			// 表示データ日付初期値設定
			dtStart.Value = (DateTime)dgvDataList[0, 0].Value;
			// Column 0 holds the DateTime 日付 value in every table built above. The pickers
			// therefore default to the first and last rows' dates, and a table with no rows cannot
			// be shown.
			dtEnd.Value = (DateTime)dgvDataList[0, dgvDataList.RowCount - 1].Value;

			foreach (DataGridViewColumn col in dgvDataList.Columns)
			{
				// Sorting is turned off for every column, so the grid keeps the table's row order.
				col.SortMode = DataGridViewColumnSortMode.NotSortable;
				// Volume and open-interest columns are strings, so they are named here to get
				// right alignment; they get no number format.
				if (col.ValueType == typeof(double) || col.Name == "出来高" || col.Name == "取組高")
				{
					col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
					if ((col.Name == "始値") || (col.Name == "高値") ||
                        (col.Name == "安値") || (col.Name == "終値") ||  (col.Name == "現在値")  ||  (col.Name == "上")  || (col.Name == "下"))
					{
						// Price columns use the caller's fmt string; other double columns (the
						// indicators) show four decimals, matching the Math.Round(…, 4) used when
						// filling them.
						col.DefaultCellStyle.Format = fmt;
					}
					else if (col.ValueType == typeof(double))
					{
						col.DefaultCellStyle.Format = "###0.0000";
					}
				}
				else if (col.ValueType == typeof(System.DateTime))
				{
					// Time of day is hidden here; types "1" and "2" show it in the separate 時間
					// string column.
					col.DefaultCellStyle.Format = "yyyy/MM/dd";
					col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
				}
				else if (col.ValueType == typeof(String))
				{
					col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
				}
			}
		}

		/// <summary>
		/// 行番号描画
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// <since>2019/11/26</since>
		private void DgvDataList_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
		{
			// The text box is 4 px narrower than the row header, so the right-aligned row number
			// does not touch the grid border.
			Rectangle rct = new Rectangle(
				e.RowBounds.Location.X,
				e.RowBounds.Location.Y,
				this.dgvDataList.RowHeadersWidth - 4,
				e.RowBounds.Height);
			// The number is the display position plus 1, so the first row is numbered 1.
			TextRenderer.DrawText(
		     e.Graphics,
		     (e.RowIndex + 1).ToString(),
		     this.dgvDataList.RowHeadersDefaultCellStyle.Font,
		     rct,
		     this.dgvDataList.RowHeadersDefaultCellStyle.ForeColor,
		     TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
		}

		/// <summary>
		/// 初期表示時の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TestDataListSubFrm_Shown(object sender, EventArgs e)
		{
			// Clears the current cell and scrolls so the last row is visible when the form opens.
			this.dgvDataList.CurrentCell = null;
			this.dgvDataList.FirstDisplayedScrollingRowIndex = this.dgvDataList.RowCount - 1;
		}

		/// <summary>
		/// 印刷プレビュー
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BtnPreView_Click(object sender, EventArgs e)
		{
			// initDataGrid4P returns false when the user declines to print more than 500 rows;
			// nothing is printed then.
			if (initDataGrid4P())
			{
				PrintCtrl.Instance.PrintPreview(this, e);
			}
		}

		/// <summary>
		/// 印刷
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// <since>2019/07/18</since>
		private void BtnPrint_Click(object sender, EventArgs e)
		{
			// Same preparation as the preview, so the page layout matches what the preview showed.
			if (initDataGrid4P())
			{
				PrintCtrl.Instance.Print(this, e);
			}
		}

        /// <summary>コピーボタンクリック</summary>
        /// <remarks></remarks>
        /// <since>2019/11/26</since>
		private void BtnCopy_Click(object sender, EventArgs e)
		{
			// Builds comma-joined text: the window title, then the header texts, then one line per
			// row.
			StringBuilder sb = new StringBuilder();
			List<string> lvstr = new List<string>();
			sb.Append(this.Text).AppendLine();
			for (int j = 0; j < dgvDataList.ColumnCount; j++)
			{
				lvstr.Add(dgvDataList.Columns[j].HeaderText);
			}
			sb.Append(string.Join(",", lvstr)).AppendLine();

			foreach (DataGridViewRow row in dgvDataList.Rows)
			{
				lvstr = new List<string>();
				foreach (DataGridViewCell clm in row.Cells)
				{
					// FormattedValue is used so the copied text matches the on-screen number and
					// date formats.
					lvstr.Add(clm.FormattedValue.ToString());
				}
				sb.Append(string.Join(",", lvstr)).AppendLine();
			}
			Clipboard.SetDataObject(sb.ToString());
		}

		/// <summary>
		/// 閉じるボタンクリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BtnClose_Click(object sender, EventArgs e)
		{
			// Cancel is the same result the designer sets on btnClose and on the form's
			// CancelButton.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

        #region 印刷用メソッド

		/// <summary>
		/// 倍率計算
		/// </summary>
		/// <since>2019/07/17</since>
		private void calcRate4P()
		{
			// Computed once per print job; initDataGrid4P resets it to 0.
			if (m_rate != 0)
			{
				return;
			}
			// Truncated to three decimals. For example, a printable width of 700 and m_intWidth
			// 934 give 0.7494…, which becomes 0.749.
			double rr = Math.Truncate((double)((int)PrintCtrl.Instance.GetPrintableWidth()) / m_intWidth * 1000) / 1000;
			m_rate = rr;
			// Capped at 1, so columns are shrunk to fit the page but never widened.
			if (rr > 1)
			{
				m_rate = 1;
			}
		}


        /// <summary>印刷期間データ取得</summary>
        /// <remarks></remarks>
        /// <since>2019/11/26</since>
		private bool initDataGrid4P()
		{
			// The end bound is the day after dtEnd and is exclusive, so rows with any time of day
			// on the end date are still included.
			const string WHERE = "日付 >='{0}' AND 日付 < '{1}'";
			string where = string.Format(WHERE, dtStart.Value.ToString("yyyy/MM/dd"), dtEnd.Value.AddDays(1).ToString("yyyy/MM/dd"));
			DataRow[] dr = ((DataTable)dgvDataList.DataSource).Select(where);
			// Above 500 rows the user is asked to confirm; No is the default button and cancels
			// printing.
			if ( dr.Length > 500 )
			{
                if( MessageBox.Show(Text + Environment.NewLine + "データ件数が" + dr.Length + "件あります。"  + Environment.NewLine +
                        "データ量が多いと処理にしばらく時間がかかることがありますが、よろしいでしょうか？", "確認", MessageBoxButtons.YesNo,
                         MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.No)   
				{
					return false;	
				}
			}
			// A new off-screen grid for each job. Cloning the columns carries over their width,
			// header text and DefaultCellStyle, which the print code reads for format and
			// alignment.
			m_dataGridView = new DataGridView();
			m_rate = 0;
			foreach (DataGridViewColumn c in dgvDataList.Columns)
			{
				DataGridViewColumn col = (DataGridViewColumn)c.Clone();
				m_dataGridView.Columns.Add(col);
			}
			m_dataGridView.Rows.Clear();
			foreach (DataRow row in dr)
			{
				// ItemArray lines up with the cloned columns because both follow the DataTable's
				// column order.
				m_dataGridView.Rows.Add(row.ItemArray);
			}
			m_intWidth = 0;
			foreach (DataGridViewColumn col in m_dataGridView.Columns)
			{
				m_intWidth += col.Width;
			}
			m_rowH = 20;
			// Printing always starts from the first selected row.
			m_printRow = 0;
			return true;
		}

        /// <summary>ジャストフォント取得</summary>
        /// <remarks></remarks>
        /// <since>2019/11/26</since>
		private bool getJustFont(Graphics g, string txt, SizeF sz, ref Font newfont )
		{
		    // Starts at 98 % of the box height, but any height above 10 px is replaced by a fixed
		    // 11.5 px.
		    float h = (float)(sz.Height * 0.98);
			if (h > 10)
			{
				h = 11.5f;
			}
			Font fnt = new Font(BASE_FONT.FontFamily, h, GraphicsUnit.Pixel);
			SizeF szf = Commons.GetTextSize(g, txt, fnt);
			// Returns false when the text fits at that size; true means the font had to shrink.
			if( szf.Width <= sz.Width )
			{
				newfont = fnt;
				return false;
			}
			// Scaled by width. For example, text measuring 80 px in a 60 px box gives 11.5 × 60 /
			// 80 = 8.625 px; text measuring 120 px would give 5.75, which falls below the floor of
			// 7 below.
			h = (float)(h * sz.Width / szf.Width);
			fnt = new Font(BASE_FONT.FontFamily, h, GraphicsUnit.Pixel);
			if (fnt.Size < 7)
			{
				// This floor font is built with the Font constructor's default unit rather than
				// pixels.
				fnt = new Font(BASE_FONT.FontFamily, 7f);
			}
			newfont = fnt;
			return true;
		}

		/// <summary>
		/// 印刷フォント判定用の見本文字列（ヘッダの最も長い行）
		/// </summary>
		public string GetSampleStr()
		{
			// The longest line of the owner's header text, or "" when there is none; Owner must be
			// a ChartFrm.
			return ((ChartFrm)Owner).HeaderStr4P(true).Split('\n').OrderByDescending(x => x.Length).FirstOrDefault() ?? "";
		}

		/// <summary>
		/// ヘッダ部印刷
		/// </summary>
		/// <param name="e"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="w"></param>
		/// <since>2019/07/17</since>
		public override void WriteHeader(PrintPageEventArgs e, float x, ref float y, float w)
		{
			// The owner's header text fills a box of GetHeaderH height; the column header row is
			// drawn directly below it.
			RectangleF rect = new RectangleF(x, y, w, this.GetHeaderH(e));
			StringFormat strf = new StringFormat();
			strf.Alignment = StringAlignment.Near;
			string str = ((ChartFrm)Owner).HeaderStr4P(true);
			e.Graphics.DrawString(str, PrintCtrl.H_BODY_FONT, Brushes.Black, rect, strf);

			Font newfont;
			float _ff;
			string _str;
			StringFormat _sf = new StringFormat();
			Pen pen = new Pen(H_FORE_COLOR, 1);
			Pen _ppp = new Pen(H_BACK_COLOR, 1);


			int cp = (int)x;
			int cp_ = (int)(y + GetHeaderH(e));

			// For example, 1234 rows means "1234" is measured in BODY_FONT, giving a width of that
			// measure plus 3 px; m_noFont is fitted to the same size.
			if (m_noWidth == 0)
			{
				string maxStr = String.Format("{0}", m_dataGridView.Rows.Count);
				SizeF sz = Commons.GetTextSize(e.Graphics, maxStr, PrintCtrl.BODY_FONT);
				m_noWidth = (int)(sz.Width) + 3;
				getJustFont(e.Graphics, maxStr, sz, ref m_noFont);
			}

			_sf.LineAlignment = StringAlignment.Center;
			_sf.Alignment = StringAlignment.Center;

			// Takes the smallest fitted size over all header cells, starting from BASE_FONT's
			// size, so every column header shares one font.
			_ff = BASE_FONT.Size;
			for (int f1 = 0; f1 < m_dataGridView.Columns.Count; f1++)
			{
				rect = new RectangleF(cp, cp_,
					(int)(m_dataGridView.Columns[f1].Width * m_rate), m_rowH);
				_str = m_dataGridView.Columns[f1].HeaderText;
				Font _fws = null;
				getJustFont(e.Graphics, _str, new SizeF(rect.Width, rect.Height), ref _fws);
				_ff = _fws.Size < _ff ? _fws.Size : _ff;
			}
			newfont = new Font(BASE_FONT.FontFamily, _ff);

			// 20 px for one header row, or 40 px when GetTotalPageNum set m_thRowC to 2.
			float _headerH = m_rowH * m_thRowC;
			rect = new RectangleF(cp, cp_, m_noWidth, _headerH);
			_str = "No";
			e.Graphics.FillRectangle(new SolidBrush(H_BACK_COLOR), rect);
			e.Graphics.DrawString(_str, newfont, new SolidBrush(H_FORE_COLOR), rect, _sf);
			// The No cell gets a dark left edge; the column cells below get white separators and a
			// dark right edge at the end.
			e.Graphics.DrawLine(_ppp, rect.Location, new Point((int)rect.X, (int)rect.Bottom));
			cp = cp + (int)rect.Width;

			for (int f2 = 0; f2 < m_dataGridView.Columns.Count; f2++)
			{
				rect = new RectangleF(cp, cp_,
					(int)(m_dataGridView.Columns[f2].Width * m_rate), _headerH);
				_str = m_dataGridView.Columns[f2].HeaderText;
				e.Graphics.FillRectangle(new SolidBrush(H_BACK_COLOR), rect);
				e.Graphics.DrawString(_str, newfont, new SolidBrush(H_FORE_COLOR), rect, _sf);
				e.Graphics.DrawLine(pen, rect.Location, new Point((int)rect.X, (int)rect.Bottom));
				cp = cp + (int)rect.Width;
			}
			e.Graphics.DrawLine(_ppp, rect.Right, rect.Y, rect.Right, rect.Bottom);

			// y is moved to the bottom of the column header, so the body rows start below it.
			y = (int)rect.Y + rect.Height;
			Log4e.dbg("Header:Y", y, _headerH, rect.Height);
		}

		/// <summary>
		/// 総ページ数取得
		/// </summary>
		/// <param name="y"></param>
		/// <param name="zanh"></param>
		/// <param name="e"></param>
		/// <returns></returns>
		/// <since>2019/07/17</since>
		public int GetTotalPageNum(ref float y, float zanh ,PrintPageEventArgs e)
		{
			int rCount = m_dataGridView.Rows.Count;
			Rectangle rectP = PrintCtrl.Instance.GetFormPrintableArea(e);
			Size s = rectP.Size;
			// m_rate is set here, so this call must come before WriteHeader and PrintBySelf.
			calcRate4P();
			RectangleF rect;
			float _cp = y;
			bool _contflg = false;
			for (int f2 = 0; f2 < m_dataGridView.Columns.Count; f2++)
			{
				rect = new RectangleF(0, _cp,
				   (int)(m_dataGridView.Columns[f2].Width * m_rate), m_rowH);
				string _str = m_dataGridView.Columns[f2].HeaderText;
				Font _fs = null;
				// If any header needs a smaller font, the header takes two rows.
				if (getJustFont(e.Graphics, _str, new SizeF(rect.Width, rect.Height), ref _fs))
				{
					_contflg = true;
					break;
				}
			}
			if (_contflg)
			{
				m_thRowC = 2;
			}
			// Example: printable height 1000 and header height 40 give 960 / 20 = 48, minus 1
			// header row, so 47 rows per page.
			int prow = (int)Math.Truncate((s.Height - GetHeaderH(e)) / m_rowH) - m_thRowC;	// 1行はfildHedderの分
			Log4e.dbg("1ページあたりの行数", prow);
			// With 100 rows and 47 per page, this gives 3 pages and a remainder of 6. y then moves
			// by 6 × 20 plus the header height, and the method returns 2, one less than the page
			// count.
			int PageCount = (int)Math.Ceiling((double)rCount / prow);
			int zan = rCount % prow;
			y = y + zan * m_rowH + GetHeaderH(e); 
			return PageCount - 1;
		}

        /// <summary>DataGridViewColumnのalign取得</summary>
        /// <remarks></remarks>
        /// <since>2019/11/26</since>
		private StringAlignment getStringAlignment(DataGridViewContentAlignment dgalign)
		{
			// Only the horizontal part of the alignment is mapped; top, middle and bottom variants
			// give the same result, and any other value gives Near.
			StringAlignment strA = StringAlignment.Near;
			switch (dgalign)
			{
				case DataGridViewContentAlignment.TopLeft :
				case DataGridViewContentAlignment.MiddleLeft :
				case DataGridViewContentAlignment.BottomLeft :
					strA = StringAlignment.Near;
					break;
				case DataGridViewContentAlignment.TopCenter :
				case DataGridViewContentAlignment.MiddleCenter :
				case DataGridViewContentAlignment.BottomCenter :
					strA = StringAlignment.Center;
					break;
				case DataGridViewContentAlignment.TopRight :
				case DataGridViewContentAlignment.MiddleRight :
				case DataGridViewContentAlignment.BottomRight :
					strA = StringAlignment.Far;
					break;
				default:
					strA = StringAlignment.Near;
					break;
			}
			return strA;
		}

        /// <summary>ヘッダ部高さ取得</summary>
        /// <remarks></remarks>
        /// <since>2019/11/26</since>
		public override float GetHeaderH(PrintPageEventArgs arg)
		{
			// Room for two lines of H_BODY_FONT plus the bottom margin.
			return PrintCtrl.H_BODY_FONT.Height * 2 + HEADER_B_MARGIN;
		}

        /// <summary>勝手に印刷</summary>
        /// <remarks></remarks>
        /// <since>2019/11/26</since>
		public override bool PrintBySelf(float x, ref float y, float w, float h, Graphics g, PrintPageEventArgs e)
		{
			// カラーテーマをモノトーンに変更
			string backcd = Program.masterStorage.mstUsrId.colorid;
			// The user's colour id is swapped for a fixed one while printing; the previous value
			// is kept in backcd.
			string forecd = "00000001";
			Program.masterStorage.mstUsrId.colorid = forecd;

			float y1 = y;
			StringFormat sf = new StringFormat();
			sf.LineAlignment = StringAlignment.Center;

			Margins mPadding = new Margins(2, 2, 0, 0);
			// Per-column font cache. A column's font is fitted on the first row drawn by this call
			// and reused for the rest of it; row 0 must exist for the cache to be sized.
			Font[] _fonts = new Font[m_dataGridView.Rows[0].Cells.Count];	// colCount設定
			Rectangle rectP = PrintCtrl.Instance.GetFormPrintableArea(e);

			// Height left on the page, from the current y to the bottom of the printable area.
			float tateH = (int)(rectP.Y + rectP.Height - y1);

			// Draws rows while a full row still fits and rows remain beyond the cursor.
			while ((tateH > m_rowH) && (m_dataGridView.Rows.Count - 1 > m_printRow ))
			{
				Font _font;
				Rectangle _rect;
				RectangleF _rectF;
				DataGridViewCellCollection cells = m_dataGridView.Rows[m_printRow].Cells;
				try
				{
					// cellidx -1 marks the row-number cell. After it is drawn, cellidx becomes 0
					// and i walks the data cells. curX moves right by each cell's width.
					int cellidx = -1;
					int i = 0;
					int curX = (int)x;
					while (i < cells.Count)
					{
						int _w = 0;
						string _str = "";
						if (cellidx < 0)
						{
							_str = String.Format("{0}", m_printRow + 1);
							sf.Alignment = StringAlignment.Center;
							_rect = new Rectangle(curX, (int)y1, m_noWidth, (int)(m_rowH));
						
							_rectF = _rect;
							_font = m_noFont;
							cellidx++;
						}
						else
						{
							_w = (int)(m_dataGridView.Columns[i].Width * m_rate);
							_str = cells[i].FormattedValue.ToString();
							// The first column is cut to 10 characters, which is the length of a
							// yyyy/MM/dd date.
							if (i == 0 && _str.Length > 10)
							{
								_str = _str.Substring(0,10);
							}
							_rect = new Rectangle(curX, (int)y1, _w, (int)m_rowH);
							// The text box is inset 2 px on the left and right of the cell.
							_rectF = new RectangleF(_rect.Left + mPadding.Left, (int)(_rect.Top + _rect.Height * 0.01),
							                         _rect.Width - (mPadding.Left + mPadding.Right), _rect.Height);
							_font = _fonts[i];
							if (_font == null)
							{
								// 幅や高さ分のピクセルに合うフォントサイズを検出
								getJustFont(g, _str, _rect.Size, ref _font);
								_fonts[i] = _font;
							}
							
							sf.LineAlignment = StringAlignment.Center;
							sf.Alignment = getStringAlignment(m_dataGridView.Columns[i].DefaultCellStyle.Alignment);
							i++;
						}

						// Rows with an even cursor, which are printed as numbers 1, 3, 5 and so
						// on, get a light grey fill.
						if (m_printRow % 2 == 0)
						{
							g.FillRectangle(new SolidBrush(System.Drawing.Color.LightGray), _rect);
						}
						g.DrawRectangle(m_pen, _rect);
						g.DrawString(_str, _font, new SolidBrush(System.Drawing.Color.Black), _rectF, sf);
						curX = curX + _rect.Width;
					}
				}
				catch (Exception ex)
				{
					// A failing row is only logged; the cursor still advances, so printing
					// continues with the next row.
					Log4e.dbg("Err=>", ex.StackTrace);
				}

				y1 = y1 + m_rowH;
				tateH = tateH - m_rowH;
				m_printRow++;
			}
			// If rows remain, another page is requested and false is returned. Otherwise the
			// cursor is reset for the next job and true is returned.
			if (m_dataGridView.Rows.Count - 1 > m_printRow )
			{
				PrintCtrl.Instance.GoNextPage(e);
				return false;
			}
			m_printRow = 0;
			return true;
		}
		#endregion

		/// <summary>ページ設定表示ボタンクリック</summary>
		/// <remarks></remarks>
		/// <since>2019/11/26</since>
		private void Page_btn_Click(object sender, EventArgs e)
		{
			// Opens page setup through PrintCtrl; the settings feed GetPrintableWidth and
			// GetFormPrintableArea used above.
			PrintCtrl.Instance.PrintSetting(sender, e);
		}
	}
}
