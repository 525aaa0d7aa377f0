/*
 * Applies a user's color settings to the chart panel's axes, grid, ticks and labels, to the first
 * row of the price grid, and to the annotation and cursor tools. It also builds the X-axis date
 * strings and the volume and open-interest series from viewVolumeData, and rebuilds the main price
 * series in SetMainChart. Each setter reads colors and widths by fixed index from the rgb array of
 * a MasterStorage.UserRgb and converts them with Color.FromArgb. Shared state includes chartPnl,
 * frmInf, printFlg, stockInfoList and the indicator parameters. For サヤチャート, SetGridColorSaya
 * styles the axes in place of SetGridColor and first calls SetGridColorInd for the combo style.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Steema.TeeChart;
using Steema.TeeChart.Drawing;
using Steema.TeeChart.Styles;
using Steema.TeeChart.Tools;
using Task = System.Threading.Tasks.Task;

namespace zenlezo
{
    public partial class ChartFrm : EpForm
    {
        /// <summary>
        /// グリッド色を設定する
        /// </summary>
        /// <param name="userRgb">ユーザー色情報</param>
        private void SetGridColor(MasterStorage.UserRgb userRgb)
        {
            // A disposed form is left alone, and a record with a null userid is treated as not
            // loaded, so the chart keeps its current colors.
            if (IsDisposed) return;
            if (userRgb.userid == null) return;

            // The panel background comes from rgb[2] and is set before the chart-type check, so a
            // サヤチャート or a form without frmInf still gets its background color.
            Color topBackCol = Color.FromArgb(userRgb.rgb[2]);
            chartPnl.Panel.Brush.Color = topBackCol;
            // Axis styling for サヤチャート is done by SetGridColorSaya, which uses a two-sided color
            // layout, so this method stops after the background.
            if(frmInf == null || frmInf.FunctionInfo.ChartTypeNm == "サヤチャート") {
                return;
            }
            // In this record, rgb[0] is the axis and grid line color, rgb[1] the label color and
            // rgb[10] the line width. The same color and width go to all four axes.
            Color gridLineCol = Color.FromArgb(userRgb.rgb[0]);
            int gridLineWidth = userRgb.rgb[10];
            Color tickCol = Color.FromArgb(userRgb.rgb[1]);

            chartPnl.Axes.Left.AxisPen.Color = gridLineCol;
            chartPnl.Axes.Bottom.AxisPen.Color = gridLineCol;
            chartPnl.Axes.Top.AxisPen.Color = gridLineCol;
            chartPnl.Axes.Right.AxisPen.Color = gridLineCol;

            chartPnl.Axes.Left.AxisPen.Width = gridLineWidth;
            chartPnl.Axes.Bottom.AxisPen.Width = gridLineWidth;
            chartPnl.Axes.Top.AxisPen.Width = gridLineWidth;
            chartPnl.Axes.Right.AxisPen.Width = gridLineWidth;

            chartPnl.Axes.Left.Grid.Color = gridLineCol;
            chartPnl.Axes.Bottom.Grid.Color = gridLineCol;
            chartPnl.Axes.Top.Grid.Color = gridLineCol;
            chartPnl.Axes.Right.Grid.Color = gridLineCol;

            chartPnl.Axes.Left.Grid.Width = gridLineWidth;
            chartPnl.Axes.Bottom.Grid.Width = gridLineWidth;
            chartPnl.Axes.Top.Grid.Width = gridLineWidth;
            chartPnl.Axes.Right.Grid.Width = gridLineWidth;

            // When printFlg is set, grid lines and inner ticks are drawn solid instead of dashed.
            chartPnl.Axes.Left.Grid.Style = printFlg ? DashStyle.Solid : DashStyle.Dash;
            chartPnl.Axes.Bottom.Grid.Style = printFlg ? DashStyle.Solid : DashStyle.Dash;
            chartPnl.Axes.Top.Grid.Style = printFlg ? DashStyle.Solid : DashStyle.Dash;
            chartPnl.Axes.Right.Grid.Style = printFlg ? DashStyle.Solid : DashStyle.Dash;

            chartPnl.Axes.Left.TicksInner.Style = printFlg ? DashStyle.Solid : DashStyle.Dash;
            chartPnl.Axes.Bottom.TicksInner.Style = printFlg ? DashStyle.Solid : DashStyle.Dash;
            chartPnl.Axes.Top.TicksInner.Style = printFlg ? DashStyle.Solid : DashStyle.Dash;
            chartPnl.Axes.Right.TicksInner.Style = printFlg ? DashStyle.Solid : DashStyle.Dash;


            chartPnl.Axes.Left.TicksInner.Color = gridLineCol;
            chartPnl.Axes.Bottom.TicksInner.Color = gridLineCol;
            chartPnl.Axes.Top.TicksInner.Color = gridLineCol;
            chartPnl.Axes.Right.TicksInner.Color = gridLineCol;

            chartPnl.Axes.Left.TicksInner.Width = gridLineWidth;
            chartPnl.Axes.Bottom.TicksInner.Width = gridLineWidth;
            chartPnl.Axes.Top.TicksInner.Width = gridLineWidth;
            chartPnl.Axes.Right.TicksInner.Width = gridLineWidth;


            // Bottom-axis labels are left out here because their visibility depends on the chart
            // type below.
            chartPnl.Axes.Left.Labels.Font.Brush.Color = tickCol;
            chartPnl.Axes.Top.Labels.Font.Brush.Color = tickCol;
            chartPnl.Axes.Right.Labels.Font.Brush.Color = tickCol;

            // frmInf is known to be non-null here because of the earlier return.
            if(frmInf.FunctionInfo.ChartTypeNm == "非時系列") {
                // 非時系列の場合、日付は"飛び飛び"に表示する。
                chartPnl.Axes.Bottom.Labels.Font.Brush.Color = Color.Transparent;
                // The bottom labels are hidden both by a transparent brush and by full
                // transparency. The else branch resets transparency to 0, so a chart switched back
                // from 非時系列 shows its labels again.
                chartPnl.Axes.Bottom.Labels.Transparency = 100;
            } else {
                chartPnl.Axes.Bottom.Labels.Font.Brush.Color = tickCol;
                chartPnl.Axes.Bottom.Labels.Transparency = 0;
            }

            // The triangle field takes its color from rgb[3] of the same record.
            triangle = Color.FromArgb(userRgb.rgb[3]);
        }

        /// <summary>
        /// グリッド色を設定する
        /// </summary>
        /// <param name="userRgb">ユーザー色情報</param>
        private void SetGridColorInd(MasterStorage.UserRgb userRgb)
        {
            // Nothing is done when neither indicator is displayed and the style is not combo saya.
            // This check reads stockInfoList[0], so the list must not be empty.
            if (indParam1.dispChk == false && indParam2.dispChk == false && stockInfoList[0].DispStyle != "rbStyleComboSaya")
            {
                return;
            }

            // Custom axes are matched by title text. A title ending in indParam1.rbName, or a
            // title exactly "rbStyleComboSaya", gets indicator-1 colors. A title ending in
            // indParam2.rbName gets indicator-2 colors. A title that matches both takes the first
            // branch.
            foreach (Axis axis in chartPnl.Axes.Custom)
            {
                if (axis.Title.Text.EndsWith(indParam1.rbName) || axis.Title.Text == "rbStyleComboSaya")
                {
                    // The left-side axis (OtherSide false) uses rgb[0], rgb[1] and rgb[10]. The
                    // other side uses rgb[2], rgb[3] and rgb[12]. Indicator 2 continues the
                    // pattern with rgb[4]/[5]/[14] and rgb[6]/[7]/[16].
                    if (axis.OtherSide == false)
                    {
                        Color gridLineCol = Color.FromArgb(userRgb.rgb[0]);
                        int gridLineWidth = userRgb.rgb[10];
                        Color tickCol = Color.FromArgb(userRgb.rgb[1]);

                        axis.Grid.Color = gridLineCol;
                        axis.Grid.Width = gridLineWidth;
                        axis.Labels.Font.Brush.Color = tickCol;

                    }
                    else
                    {
                        Color gridLineCol = Color.FromArgb(userRgb.rgb[2]);
                        int gridLineWidth = userRgb.rgb[12];
                        Color tickCol = Color.FromArgb(userRgb.rgb[3]);

                        axis.Grid.Color = gridLineCol;
                        axis.Grid.Width = gridLineWidth;
                        axis.Labels.Font.Brush.Color = tickCol;
                        // Inner ticks are recolored only when they are visible, and only in this
                        // branch. The left-side branch does not touch TicksInner.
                        if (axis.TicksInner.Visible)
                        {
                            axis.TicksInner.Color = gridLineCol;
                            axis.TicksInner.Width = gridLineWidth;
                        }
                    }

                    // Custom label items carry their own font, so each one is given the axis label
                    // color that was just set. Otherwise those items would keep their old color.
                    foreach (AxisLabelItem label in axis.Labels.Items)
                    {
                        label.Font.Color = axis.Labels.Font.Brush.Color;
                    }
                }
                else if (axis.Title.Text.EndsWith(indParam2.rbName))
                {
                    if (axis.OtherSide == false)
                    {
                        Color gridLineCol = Color.FromArgb(userRgb.rgb[4]);
                        int gridLineWidth = userRgb.rgb[14];
                        Color tickCol = Color.FromArgb(userRgb.rgb[5]);

                        axis.Grid.Color = gridLineCol;
                        axis.Grid.Width = gridLineWidth;
                        axis.Labels.Font.Brush.Color = tickCol;

                    }
                    else
                    {
                        Color gridLineCol = Color.FromArgb(userRgb.rgb[6]);
                        int gridLineWidth = userRgb.rgb[16];
                        Color tickCol = Color.FromArgb(userRgb.rgb[7]);

                        axis.Grid.Color = gridLineCol;
                        axis.Grid.Width = gridLineWidth;
                        axis.Labels.Font.Brush.Color = tickCol;

                    }

                    foreach (AxisLabelItem label in axis.Labels.Items)
                    {
                        label.Font.Color = axis.Labels.Font.Brush.Color;
                    }
                }
            }
        }

        /// <summary>
        /// 更新時に呼ばれるグリッド色を設定する
        /// </summary>
        /// <param name="sayaRgb">ユーザー色情報</param>
        private void SetGridColorSaya(MasterStorage.UserRgb sayaRgb)
        {
            if (sayaRgb.userid == null) return;

            // サヤチャート以外場合、処理しない
            if (frmInf == null || stockInfoList.Count == 0 || frmInf.FunctionInfo.ChartTypeNm != "サヤチャート") return;

            // For the combo saya style, the indicator axes are colored from a separate "gridInd"
            // record for the current user's color id before the main axes are styled.
            if (stockInfoList[0].DispStyle == "rbStyleComboSaya")
            {
                SetGridColorInd(Program.masterStorage.GetUserRgbTrgDetail(Program.masterStorage.mstUsrId.colorid, "C", Master.ColorControlList["gridInd"]));
            }

            // The left, bottom and top axes share the first set (rgb[0], rgb[1], rgb[10]). The
            // right axis gets the second set (rgb[2], rgb[3], rgb[12]).
            Color gridLineCol = Color.FromArgb(sayaRgb.rgb[0]);
            int gridLineWidth = sayaRgb.rgb[10];
            Color tickCol = Color.FromArgb(sayaRgb.rgb[1]);

            Color gridLineCol2 = Color.FromArgb(sayaRgb.rgb[2]);
            int gridLineWidth2 = sayaRgb.rgb[12];
            Color tickCol2 = Color.FromArgb(sayaRgb.rgb[3]);

            chartPnl.Axes.Left.AxisPen.Color = gridLineCol;
            chartPnl.Axes.Bottom.AxisPen.Color = gridLineCol;
            chartPnl.Axes.Top.AxisPen.Color = gridLineCol;
            chartPnl.Axes.Right.AxisPen.Color = gridLineCol2;


            chartPnl.Axes.Left.AxisPen.Width = gridLineWidth;
            chartPnl.Axes.Bottom.AxisPen.Width = gridLineWidth;
            chartPnl.Axes.Top.AxisPen.Width = gridLineWidth;
            chartPnl.Axes.Right.AxisPen.Width = gridLineWidth2;

            chartPnl.Axes.Left.Grid.Color = gridLineCol;
            chartPnl.Axes.Bottom.Grid.Color = gridLineCol;
            chartPnl.Axes.Top.Grid.Color = gridLineCol;
            chartPnl.Axes.Right.Grid.Color = gridLineCol2;

            chartPnl.Axes.Left.Grid.Width = gridLineWidth;
            chartPnl.Axes.Bottom.Grid.Width = gridLineWidth;
            chartPnl.Axes.Top.Grid.Width = gridLineWidth;
            chartPnl.Axes.Right.Grid.Width = gridLineWidth2;


            chartPnl.Axes.Left.Grid.Style = printFlg ? DashStyle.Solid : DashStyle.Dash;
            chartPnl.Axes.Bottom.Grid.Style = printFlg ? DashStyle.Solid : DashStyle.Dash;
            chartPnl.Axes.Top.Grid.Style = printFlg ? DashStyle.Solid : DashStyle.Dash;
            chartPnl.Axes.Right.Grid.Style = printFlg ? DashStyle.Solid : DashStyle.Dash;


            chartPnl.Axes.Left.TicksInner.Style = printFlg ? DashStyle.Solid : DashStyle.Dash;
            chartPnl.Axes.Bottom.TicksInner.Style = printFlg ? DashStyle.Solid : DashStyle.Dash;
            chartPnl.Axes.Top.TicksInner.Style = printFlg ? DashStyle.Solid : DashStyle.Dash;
            chartPnl.Axes.Right.TicksInner.Style = printFlg ? DashStyle.Solid : DashStyle.Dash;


            chartPnl.Axes.Left.TicksInner.Color = gridLineCol;
            chartPnl.Axes.Bottom.TicksInner.Color = gridLineCol;
            chartPnl.Axes.Top.TicksInner.Color = gridLineCol;
            chartPnl.Axes.Right.TicksInner.Color = gridLineCol2;

            chartPnl.Axes.Left.TicksInner.Width = gridLineWidth;
            chartPnl.Axes.Bottom.TicksInner.Width = gridLineWidth;
            chartPnl.Axes.Top.TicksInner.Width = gridLineWidth;
            chartPnl.Axes.Right.TicksInner.Width = gridLineWidth2;


            chartPnl.Axes.Left.Labels.Font.Brush.Color = tickCol;
            chartPnl.Axes.Bottom.Labels.Font.Brush.Color = tickCol;
            chartPnl.Axes.Top.Labels.Font.Brush.Color = tickCol;
            chartPnl.Axes.Right.Labels.Font.Brush.Color = tickCol2;


            // 値上がり下がりチャートの場合、副チャート側も処理する
            if (stockInfoList[0].DispStyle == "rbStyleUpDn")
            {
                // For the up/down style, the custom axis titled "rbStyleUpDnSub" gets the
                // right-axis set and the same print-dependent dash style as the main axes.
                foreach (Axis axis in chartPnl.Axes.Custom)
                {
                    if (axis.Title.Text == "rbStyleUpDnSub")
                    {
                        axis.Grid.Color = gridLineCol2;
                        axis.Grid.Width = gridLineWidth2;
                        axis.Labels.Font.Brush.Color = tickCol2;
                        axis.Grid.Style = printFlg ? DashStyle.Solid : DashStyle.Dash;
                        axis.TicksInner.Style = printFlg ? DashStyle.Solid : DashStyle.Dash;
                    }
                }
            }
        }

        /// <summary>
        /// 日付欄の色を設定する
        /// </summary>
        /// <param name="userRgb">ユーザー色情報</param>
        private void SetDateColor(MasterStorage.UserRgb userRgb)
        {
            // Only row 0 is styled, and only its first two cells, so a grid with no rows is
            // skipped to avoid indexing past the end.
            if (dataGridView1.RowCount == 0) return;

            // rgb[0] is the text color and rgb[1] the back color for those cells.
            Color txtCol = Color.FromArgb(userRgb.rgb[0]);

            Color backCol = Color.FromArgb(userRgb.rgb[1]);

            // 未選択状態
            dataGridView1.Rows[0].Cells[0].Style.ForeColor = txtCol;
            dataGridView1.Rows[0].Cells[1].Style.ForeColor = txtCol;
            dataGridView1.Rows[0].Cells[0].Style.BackColor = backCol;
            dataGridView1.Rows[0].Cells[1].Style.BackColor = backCol;
        }

        /// <summary>
        /// 4本値と移動平均、ボリンジャーバンドの色を設定する
        /// </summary>
        /// <param name="userRgb">ユーザー色情報</param>
        private void SetOHLCColor(MasterStorage.UserRgb userRgb)
        {
            // The three color fields are stored before the row check, so they hold the latest
            // settings even when the grid has no rows yet.
            TxtBaseForeColor = Color.FromArgb(userRgb.rgb[0]);
            TxtBaseBackColor = Color.FromArgb(userRgb.rgb[1]);
            TxtRvrsBackColor = Color.FromArgb(userRgb.rgb[2]);

            if (dataGridView1.RowCount == 0) return;

            // The row's selection colors are set to the normal colors, so selecting row 0 does not
            // change how it looks. Cells 2 to 5 get the same text and back colors.
            dataGridView1.Rows[0].DefaultCellStyle.SelectionForeColor = TxtBaseForeColor;
            dataGridView1.Rows[0].Cells[2].Style.ForeColor = TxtBaseForeColor;
            dataGridView1.Rows[0].Cells[3].Style.ForeColor = TxtBaseForeColor;
            dataGridView1.Rows[0].Cells[4].Style.ForeColor = TxtBaseForeColor;
            dataGridView1.Rows[0].Cells[5].Style.ForeColor = TxtBaseForeColor;

            dataGridView1.Rows[0].DefaultCellStyle.SelectionBackColor = TxtBaseBackColor;
            dataGridView1.Rows[0].Cells[2].Style.BackColor = TxtBaseBackColor;
            dataGridView1.Rows[0].Cells[3].Style.BackColor = TxtBaseBackColor;
            dataGridView1.Rows[0].Cells[4].Style.BackColor = TxtBaseBackColor;
            dataGridView1.Rows[0].Cells[5].Style.BackColor = TxtBaseBackColor;
        }

        /// <summary>
        /// チャート上の日付、最高値・最安値表示欄の色を設定する
        /// </summary>
        /// <param name="userRgb">ユーザー色情報</param>
        private void SetDatePriceColor(MasterStorage.UserRgb userRgb)
        {
            // The max and min annotations are created on demand through InitPriceDisp when either
            // one is missing. The code below assumes both exist afterwards.
            if(this.annoMax == null || this.annoMin == null) {
                this.InitPriceDisp();
            }

            // annoMax uses rgb[0] for text and rgb[1] for the shape, and annoMin uses rgb[2] and
            // rgb[3]. Both are drawn 20% transparent.
            this.annoMax.Shape.Font.Color = Color.FromArgb(userRgb.rgb[0]);
            this.annoMax.Shape.Color = Color.FromArgb(userRgb.rgb[1]);
            this.annoMax.Shape.Brush.Transparency = 20;

            this.annoMin.Shape.Font.Color = Color.FromArgb(userRgb.rgb[2]);
            this.annoMin.Shape.Color = Color.FromArgb(userRgb.rgb[3]);
            this.annoMin.Shape.Brush.Transparency = 20;
        }

        private void SetPriceDispColor(MasterStorage.UserRgb userRgb)
        {
            // Every annotation uses rgb[0] for its border. anno, annoSub, annoX and annoY use
            // rgb[1] as background and rgb[2] as text. annoCP, annoInd1 and annoInd2 use rgb[3] as
            // background and rgb[4] as text.
            Color txtCol = Color.FromArgb(userRgb.rgb[0]);
            Color backCol = Color.FromArgb(userRgb.rgb[1]);
            Color txtCol2 = Color.FromArgb(userRgb.rgb[2]);
            Color barCol = Color.FromArgb(userRgb.rgb[3]);
            Color txtCol3 = Color.FromArgb(userRgb.rgb[4]);

            // Each annotation is null-checked and skipped when it has not been created yet. All of
            // them are drawn 30% transparent.
            if (anno != null)
            {
                anno.Shape.Pen.Color = txtCol;
                anno.Shape.Brush.Color = backCol;
                anno.Shape.Font.Brush.Color = txtCol2;
                anno.Shape.Brush.Transparency = 30;
            }
            if (annoSub != null)
            {
                annoSub.Shape.Pen.Color = txtCol;
                annoSub.Shape.Brush.Color = backCol;
                annoSub.Shape.Font.Brush.Color = txtCol2;
                annoSub.Shape.Brush.Transparency = 30;
            }

            if (annoCP != null)
            {
                annoCP.Shape.Pen.Color = txtCol;
                annoCP.Shape.Brush.Color = barCol;
                annoCP.Shape.Font.Brush.Color = txtCol3;
                annoCP.Shape.Brush.Transparency = 30;
            }

            if (annoInd1 != null)
            {
                annoInd1.Shape.Pen.Color = txtCol;
                annoInd1.Shape.Brush.Color = barCol;
                annoInd1.Shape.Font.Brush.Color = txtCol3;
                annoInd1.Shape.Brush.Transparency = 30;
            }

            if (annoInd2 != null)
            {
                annoInd2.Shape.Pen.Color = txtCol;
                annoInd2.Shape.Brush.Color = barCol;
                annoInd2.Shape.Font.Brush.Color = txtCol3;
                annoInd2.Shape.Brush.Transparency = 30;
            }


            if(annoX != null) {
                annoX.Shape.Pen.Color = txtCol;
                annoX.Shape.Brush.Color = backCol;
                annoX.Shape.Font.Brush.Color = txtCol2;
                annoX.Shape.Brush.Transparency = 30;
            }

            if(annoY != null) {
                annoY.Shape.Pen.Color = txtCol;
                annoY.Shape.Brush.Color = backCol;
                annoY.Shape.Font.Brush.Color = txtCol2;
                annoY.Shape.Brush.Transparency = 30;
            }

            // The cursor pen takes rgb[5]. Unlike the annotations, cursorTool1 is used without a
            // null check.
            cursorTool1.Pen.Color = Color.FromArgb(userRgb.rgb[5]);
        }

        /// <summary>
        /// チャート上のグラフ以外に色を設定する用のタグを生成する
        /// </summary>
        /// <param name="title">項目名</param>
        /// <param name="rgbNo">ユーザー色情報</param>
        private static ToolTag SetToolTag(string title, Master.RGBNo rgbNo)
        {
            // Builds a tag that pairs a display title with its color-slot number, for tools that
            // are not series.
            return new ToolTag
            {
                title = title,
                rgbNo = rgbNo
            };
        }

        /// <summary>
        /// チャートのX軸の日付を取得する
        /// </summary>
        private List<string> GetDateTime(bool mainFlg = true, string ashi = "D")
        {
            // Returns one string per data item, in data order, so each entry lines up by index
            // with the series points. mainFlg chooses between viewVolumeData and
            // viewVolumeDataSub.
            List<string> results = new List<string>();

            if (mainFlg)
            {
                // Weekly data is converted to the first day of its week through Commons. Monthly
                // data keeps the first six characters of datedisp and appends "01", so every item
                // in a month gets the same string. Any other ashi value passes datedisp through
                // unchanged.
                if (ashi == "W")
                {
                    foreach (DataStorage.CHART_DATA daySpot in viewVolumeData)
                    {
                        results.Add(Commons.FirstDayOfThisWeek(Commons.StrToDateTime(daySpot.datedisp)));
                    }
                }
                else if (ashi == "M")
                {
                    foreach (DataStorage.CHART_DATA daySpot in viewVolumeData)
                    {
                        // datedisp must have at least six characters, or Substring throws.
                        results.Add(daySpot.datedisp.Substring(0, 6) + "01");
                    }
                }
                else
                {
                    foreach (DataStorage.CHART_DATA daySpot in viewVolumeData)
                    {
                        results.Add(daySpot.datedisp);
                    }
                }
            }
            else
            {
                if (ashi == "W")
                {
                    foreach (DataStorage.CHART_DATA daySpot in viewVolumeDataSub)
                    {
                        results.Add(Commons.FirstDayOfThisWeek(Commons.StrToDateTime(daySpot.datedisp)));
                    }
                }
                else if (ashi == "M")
                {
                    foreach (DataStorage.CHART_DATA daySpot in viewVolumeDataSub)
                    {
                        results.Add(daySpot.datedisp.Substring(0, 6) + "01");
                    }
                }
                else
                {
                    foreach (DataStorage.CHART_DATA daySpot in viewVolumeDataSub)
                    {
                        results.Add(daySpot.datedisp);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// 出来高のグラフ
        /// </summary>
        private Volume GetVolume(string dType, string ashi, Master.StockSelectInfo info, ref string lastdlvm, int strIdx = 0)
        {
            Volume volume = new Volume();

            // Items before strIdx and items whose volume is -1 are added as empty points, so
            // indexes stay aligned with the dates. For example, with strIdx 2 and volumes 5, 7, 9,
            // -1, the result is empty, empty, 9, empty.
            int idx = 0;
            foreach (DataStorage.CHART_DATA daySpot in viewVolumeData)
            {
                if (idx < strIdx || daySpot.volume == -1)
                {
                    volume.Add();
                }
                else
                {
                    volume.Add(daySpot.volume);
                }
                idx++;
            }

            return volume;
        }

        private long GetVolumeSpot(int idx)
        {
            // There is no bounds check, so idx must be a valid index into viewVolumeData.
            return viewVolumeData[idx].volume;
        }
        /// <summary>
        /// 建玉数
        /// </summary>
        private Volume GetOpenint()
        {
            Volume volume = new Volume();

            // An openint of -1 marks a missing value and becomes an empty point, the same way as
            // in GetVolume.
            foreach (DataStorage.CHART_DATA daySpot in viewVolumeData)
            {
                if (daySpot.openint == -1)
                {
                    volume.Add();
                }
                else
                {
                    volume.Add(daySpot.openint);
                }
            }
            return volume;
        }

        protected int PosMax { get => _posMax; set => _posMax = value; }
        protected int PosMin { get => _posMin; set => _posMin = value; }

        /// <summary>
        /// The cleanup runs only when a main series exists. It then optionally builds a new main
        /// series and reloads data. It finishes by redrawing the panel.
        /// </summary>
        private void SetMainChart(string title, Chartinf frmInf, bool initFlg = true)
        {
            // 移動平均線とボリンジャーバンドを削除する
            if (mainSeries != null)
            {
                // The loop walks backward, so removing a series does not shift the indexes still
                // to be visited. FastLines whose title starts with title are removed. Candles with
                // that prefix are also removed, except mainSeries itself.
                for (int ix = chartPnl.Series.Count - 1; ix >= 0; ix--)
                {
                    // 移動平均線
                    FastLine l = chartPnl.Series[ix] as FastLine;
                    if (l != null && l.Title.StartsWith(title))
                    {
                        chartPnl.Series.Remove(l);
                        continue;
                    }

                    // ラインチャートの除外
                    Candle a = chartPnl.Series[ix] as Candle;
                    if (a != null && a.Title.StartsWith(title) && a != mainSeries)
                    {
                        chartPnl.Series.Remove(a);
                    }
                }

                // ボリンジャーバンド
                for (int ix = chartPnl.Chart.Tools.Count - 1; ix >= 0; ix--)
                {
                    // SeriesRegionTools that carry a Tag are disposed. The loop walks backward,
                    // like the series loop.
                    var tool = chartPnl.Chart.Tools[ix] as SeriesRegionTool;
                    if (tool != null)
                    {
                        if(tool.Tag != null) {
                            tool.Dispose();
                        }
                    }
                }
            }

            // 初期化選択の場合
            if (initFlg)
            {
                // 本数が１本の場合
                if (frmInf.DataCnt.Key == "T")
                {
                    LineSet(title);
                    clip.Series = mainSeries;
                }
                else
                {
                    CandleSet(title, frmInf.Asi);

                    if (frmInf.Asi == Chartinf.AsiType.average)
                    {
                        (mainSeries as Candle).Style = CandleStyles.CandleStick;
                    }

                    clip.Series = mainSeries;
                }
                // For charts other than サヤチャート, BottomLabels is cleared before DataLoad, so the
                // labels are rebuilt from the reloaded data instead of being appended.
                if (frmInf.FunctionInfo.ChartTypeNm != "サヤチャート")
                {
                    BottomLabels.Clear();
                    DataLoad(frmInf.Asi);
                }
            }

            // サヤチャート以外の場合、もしくは、サヤチャートのローソク足の場合、
            // 移動平均線とボリンジャーバンドの設定を行う
            if (frmInf.FunctionInfo.ChartTypeNm != "サヤチャート" || viewVolumeDataSaya != null && title == "rbStyleSayaCandle")
            {
                SetMainSubChart(title, frmInf);
            }

            // The panel is redrawn once, after all series and tools have been changed.
            chartPnl.Draw();
        }
    }
}
