/*
 * Handles the chart surface's interactive and painted extras: deleting a selected drawn line or
 * comment from the context menu, opening the comment dialog, showing right-click value tips and
 * X/Y axis tips, and building comment shapes that are pinned to axis values. It also moves those
 * comments back into place and clears every comment and line. It paints the title, legend and
 * volume-unit texts onto the chart canvas. The methods share form fields: selLine, selComment,
 * copyComment, copyLine, commentFlg, the anno* annotation tools and the ctsTip/tip pair. A comment
 * is a RectangleTool whose Tag is a Shape tagged "comment", and the shape keeps the comment's
 * position as axis values. SetTitleVisible returns the width the title takes, and SetAnnoExplan
 * takes that width so it can skip a legend that would overlap the title.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;

using Steema.TeeChart;
using Steema.TeeChart.Drawing;
using Steema.TeeChart.Styles;
using Steema.TeeChart.Tools;
using Steema.TeeChart.Events;
using Steema.TeeChart.Constants;
using Steema.TeeChart.Functions;
using Steema.TeeChart.Interfaces;
using Shape = Steema.TeeChart.Styles.Shape;

namespace zenlezo
{
    /// <summary>
    /// チャートFrmクラス
    /// </summary>
    public partial class ChartFrm : EpForm
    {
        #region チャート上の右クリック - 直線/コメントの削除/新規登録
        #region 直線削除
        /// <summary>
        /// DeleteToolStripMenuItemのクリックイベントハンドラです。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteToolStripMenuItem_Click(object sender, EventArgs e)
        {

            // ドローラインを削除
            if (selLine != null)
            {
                // 選択されている注釈付き直線
                foreach (Tool tool in chartPnl.Chart.Tools)
                {
                    // Only DrawLine tools are looked at. The loop stops at the first one found,
                    // whichever DrawLine holds the selection.
                    DrawLine drawLine;
                    if ((drawLine = tool as DrawLine) != null)
                    {
                        // DeleteSelected removes the line the tool has as Selected. Clearing
                        // selLine and commentFlg afterwards means the next right-click starts with
                        // no line selected.
                        drawLine.DeleteSelected();
                        selLine = null;
                        commentFlg = false;
                        break;
                    }
                }
            }

            // コメントを削除
            else if (selComment != null)
            {
                // The selected comment is disposed, and the field is cleared so a later delete or
                // comment edit does not reach the disposed object.
                selComment.Dispose();
                selComment = null;
            }

            // Both branches end with a repaint so the removal shows at once. It runs even when
            // nothing was selected.
            chartPnl.Refresh();
        }
        #endregion

        #region コメント
        /// <summary>
        /// CommentToolStripMenuItemクリックイベントハンドラです。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // 接続状況確認
            if (!((mdiParent)this.MdiParent).ConnectCheck())
            {
                // If the connection check fails, the handler leaves before any dialog is built.
                return;
            }

            // コメント入力画面起動
            bool autoFlg = this.MdiParent == null ? false : ((mdiParent)this.MdiParent).blnAutoFont;
            // point holds the coordinates kept for the context-menu position. selComment is null
            // when no comment is selected, so the dialog receives whatever the current selection
            // is.
            CommentSubFrm f = new CommentSubFrm(point.X, point.Y, autoFlg, selComment) { Owner = this };
            // Mono の ShowDialog は MDI 子の Owner を親に置き換えるので、表示後にこのチャートへ戻す
            f.Shown += (o, a) => f.Owner = this;
            // ShowDialog is modal, so the reconnect check below runs only after the user closes
            // the comment dialog.
            f.ShowDialog();
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here
            // explicitly.
            f.Dispose();

            // マルチログイン用再ログイン
            if (((mdiParent)this.MdiParent).ReconnectComplete)
            {
                ((mdiParent)this.MdiParent).ReconnectProc("", "", null);
            }
        }
        #endregion
        #endregion

        #region チャート上の右クリックで動かせる吹き出し
        #region DispTips(注釈)処理

        #region DispTips表示OnOff
        /// <summary>
        /// TIPS表示のON/OFF
        /// </summary>
        /// <param name="onFlg"></param>
        private void OnOffDispTips(bool onFlg)
        {
            // If any one of the five tip annotations is null, InitDispTips is called for all five
            // before their Active flags are written below.
            if (anno == null || annoSub == null || annoCP == null || annoInd1 == null || annoInd2 == null)
            {
                InitDispTips();
            }
            anno.Active = onFlg;
            annoSub.Active = onFlg;
            annoCP.Active = onFlg;
            annoInd1.Active = onFlg;
            annoInd2.Active = onFlg;
        }
        #endregion

        #region DispTips初期化
        /// <summary>
        /// Tips初期化
        /// </summary>
        private void InitDispTips()
        {
            // anno and annoSub hold plain text. The chart-plus and two indicator tips use Html
            // format, so their text can carry markup.
            IniTool(ref anno, TextFormat.Normal);
            IniTool(ref annoSub, TextFormat.Normal);
            IniTool(ref annoCP, TextFormat.Html);
            IniTool(ref annoInd1, TextFormat.Html);
            IniTool(ref annoInd2, TextFormat.Html);
        }
        #endregion

        #region マウス右クリックによるTips
        /// <summary>
        /// SetTipsタスクのキャンセル処理及び、非同期処理開始
        /// </summary>
        /// <param name="markPoint">選択された位置</param>
        /// <param name="posX">X座標</param>
        /// <param name="posY">Y座標</param>
        /// <param name="clickFlg">クリック/ドラッグフラグ</param>
        private void SetDispTipsInit(int markPoint, int posX, int posY, bool clickFlg)
        {
            // A previous request is cancelled only when both its source and its task exist. The
            // first call just creates them.
            if (ctsTip != null && tip != null)
            {
                ctsTip.Cancel();
            }
            // Each request gets its own CancellationTokenSource, so a later SetDispTipsInit can
            // cancel this one without touching newer ones.
            ctsTip = new CancellationTokenSource();
            // tip stores the running task. The background lambda in SetDispTips reads this field
            // when it runs, so the pending request can be waited on or cancelled as a unit.
            tip = SetDispTips(markPoint, posX, posY, clickFlg, ctsTip);
        }

        /// <summary>
        /// マウス右クリックTips処理
        /// </summary>
        /// <param name="markPoint">選択された位置</param>
        /// <param name="posX">X座標</param>
        /// <param name="posY">Y座標</param>
        /// <param name="clickFlg">クリック/ドラッグフラグ</param>
        /// <param name="cts">CancellationTokenSource</param>
        private async Task SetDispTips(int markPoint, int posX, int posY, bool clickFlg, CancellationTokenSource cts)
        {
            // Rapid right-clicks are debounced here. Each call cancels the previous one, and a
            // request shows its tip only if its wait ends without cancellation.
            try
            {
                // Task.Run receives the same token the wait uses. If cancellation fires, the task
                // ends as Canceled, and the await raises TaskCanceledException, which the catch
                // below handles.
                await Task.Run(() =>
                    {
                        // The wait lasts at most 500 ms on whatever task tip refers to when the
                        // lambda runs. It ends early with cancellation if this request's token is
                        // cancelled.
                        tip?.Wait(500, cts.Token);

                        // The annotation tools and chart belong to the UI thread, so the rest of
                        // the work is sent there with Invoke.
                        this.Invoke(new Action(() =>
                        {
                            // ドラッグ時には吹き出しを消す
                            if (!clickFlg)
                            {
                                return;
                            }

                            // Only a click, not a drag, reaches SetDispValue with the marked point
                            // and pixel position.
                            SetDispValue(markPoint, posX, posY);
                        }));
                    }, cts.Token);
            }
            catch (TaskCanceledException tce)
            {
                // Only the cancelled request's own source is disposed. ctsTip already points to
                // the newer source made by SetDispTipsInit.
                cts.Dispose();
                // Cancellation is the normal outcome of a superseded click, so it is only logged
                // at debug level.
                Log4e.dbg("SetDispTips TaskCanceledException(タスクキャンセル時発生のため無視)=>", tce.Message);

                // キャンセルが発生した時
            }
        }
        #endregion
        #endregion

        #region 1.9.2.0 DispTipsXY(注釈)
        #region DispTipsXY表示OnOff
        /// <summary>
        /// TIPS表示のON/OFF 1.9.2.0 DispTipsXY(注釈)
        /// </summary>
        /// <param name="onFlg"></param>
        private void OnOffDispTipsXY(bool onFlg)
        {
            // The X/Y tips are also created lazily, as the full-tip path does.
            if (annoX == null || annoY == null)
            {
                InitDispTipsXY();
            }
            annoX.Active = onFlg;
            annoY.Active = onFlg;
        }
        #endregion

        #region DispTipsXY初期化
        /// <summary>
        /// Tips初期化　1.9.2.0 DispTipsXY(注釈)
        /// </summary>
        private void InitDispTipsXY()
        {
            IniToolXY(ref annoX);
            IniToolXY(ref annoY);
        }
        #endregion

        #region マウス右クリックによるTips2
        /// <summary>
        /// マウス右クリックTips処理2 1.9.2.0 DispTipsXY(注釈)
        /// </summary>
        /// <param name="markPoint">選択された位置</param>
        /// <param name="posX">X座標</param>
        /// <param name="posY">Y座標</param>
        private void SetDispTipsXY(int markPoint, int posX, int posY)
        {
            // One Rectangle value is reused for both tips. Only its Location is set, first for the
            // X tip and then again for the Y tip.
            Rectangle bounds = new Rectangle();

            // The date text stays empty when no branch finds a date for markPoint, and an empty
            // text hides the X tip below.
            string strTarDate = "";

            // X軸部分
            if (stockInfoList[0].DispStyle == "rbStyleUpDn")
            {
                // The bounds check lets markPoint be -1 or past the end without an exception; in
                // those cases the date stays empty.
                if (sayaDateList != null && sayaDateList.Count > markPoint && markPoint >= 0)
                {
                    strTarDate = sayaDateList.ElementAt(markPoint);
                }
            }
            else if (stockInfoList[0].DispStyle == "rbStyleSayaCandle" 
                || stockInfoList[0].DispStyle == "rbStyleCombo" || stockInfoList[0].DispStyle == "rbStyleComboSaya")
            {
                // Saya candle and combo styles read their dates from the saya volume data, not
                // from viewVolumeData.
                if (viewVolumeDataSaya != null && viewVolumeDataSaya.Count > markPoint && markPoint >= 0)
                {
                    DataStorage.CHART_DATA chartData = viewVolumeDataSaya[markPoint];
                    strTarDate = chartData.datedisp;
                }
            }

            // 2022/5/13(#801) 非時系列：点と目盛線の位置が稀にズレる応急処置対応
            else if (stockInfoList[0].DispStyle == "rbNonTimePAFAmt")
            {
                // NONTIMEInf is cast to the set type that matches the style name. The
                // point-and-figure column's start date is formatted as yyyyMMdd before it is
                // passed to DateFormatYMDSLA.
                if (((PnfSet)NONTIMEInf).pnfList != null && ((PnfSet)NONTIMEInf).pnfList.Count > markPoint && markPoint >= 0)
                {
                    strTarDate = ((PnfSet)NONTIMEInf).pnfList.ElementAt(markPoint).StartDate.ToString("yyyyMMdd");
                }
            }
            else if (stockInfoList[0].DispStyle == "rbNonTimeShin")
            {
                // For new-price bars the list holds DateTime values directly.
                if (((ShinneSet)NONTIMEInf).ShinneList != null && ((ShinneSet)NONTIMEInf).ShinneList.Count > markPoint && markPoint >= 0)
                {
                    DateTime dt = ((ShinneSet)NONTIMEInf).ShinneList.ElementAt(markPoint);
                    // The time of day is dropped, so only the calendar date is shown.
                    dt = dt.Date;
                    strTarDate = dt.ToString("yyyyMMdd");
                }
            }
            else if (stockInfoList[0].DispStyle == "rbNonTimeRenko")
            {
                // The box count bounds markPoint, and Any makes sure a label exists at or before
                // it. For example, with labels at indices 0, 4 and 9, markPoint 6 takes the label
                // at 4.
                if (((RenkoSet)NONTIMEInf).bricks != null && ((RenkoSet)NONTIMEInf).bricks.Count > markPoint && markPoint >= 0
                    && ((RenkoSet)NONTIMEInf).renko.BoxLabels.Any(x => x.Index <= markPoint))
                {
                    // Each renko box maps to the latest box label at or before the clicked index;
                    // the check above makes sure there is one.
                    var dt = DateTime.FromOADate(((RenkoSet)NONTIMEInf).renko.BoxLabels.Where(x => x.Index <= markPoint).LastOrDefault().BoxDate);
                    // BoxDate is an OLE Automation date value, so it is converted with FromOADate
                    // and then formatted as yyyyMMdd.
                    strTarDate = dt.ToString("yyyyMMdd");
                }
            }
            else if (stockInfoList[0].DispStyle == "rbNonTimeKagi")
            {
                // Kagi uses the count of its points groups as the bound and follows the same rule
                // as renko: it takes the latest label at or before the clicked index.
                if (((KagiSet)NONTIMEInf).kagi.PointsGroup != null && ((KagiSet)NONTIMEInf).kagi.PointsGroup.Count > markPoint && markPoint >= 0
                    && ((KagiSet)NONTIMEInf).kagi.BoxLabels.Any(x => x.Index <= markPoint))
                {
                    // Here too the result is the last label whose Index is at most markPoint.
                    var dt = DateTime.FromOADate(((KagiSet)NONTIMEInf).kagi.BoxLabels.Where(x => x.Index <= markPoint).LastOrDefault().BoxDate);
                    strTarDate = dt.ToString("yyyyMMdd");
                }
            }
            else
            {
                // All other styles use viewVolumeData, indexed by markPoint the same way.
                if (viewVolumeData.Count > markPoint && markPoint >= 0)
                {
                    DataStorage.CHART_DATA chartData = viewVolumeData[markPoint];
                    strTarDate = chartData.datedisp;
                }
            }

            // With no date found, the X tip is switched off, but the Y tip below is still worked
            // out.
            if (string.IsNullOrEmpty(strTarDate))
            {
                annoX.Active = false;
            }
            else
            {
                // The text is set before the width is measured, because the horizontal centring
                // depends on the formatted string.
                annoX.Text = Commons.DateFormatYMDSLA(strTarDate);
                // The tip is centred on the cursor. For example, posX 400 and a text width of 80
                // give left 360.
                int left = posX - (int)(chartPnl.Graphics3D.TextWidth(annoX.Shape.Font, annoX.Text) / 2);
                int top = chartPnl.Axes.Left.IStartPos;
                // Subtracting the tip's current height from the left axis start puts the tip just
                // above the top edge of the plot.
                bounds.Location = new Point(left, top - annoX.Bounds.Height);
                annoX.Bounds = bounds;
                annoX.Active = true;
            }

            // Y軸部分
            double dVal;
            string strTarPrice = "";
            // If the pixel falls within the left axis span, that axis turns it into a value.
            // Otherwise the first custom axis whose span holds posY is used.
            if (chartPnl.Axes.Left.IStartPos <= posY && posY <= chartPnl.Axes.Left.IEndPos)
            {
                // CalcPosPoint turns the pixel into an axis value, and the axis label format keeps
                // the tip text the same as the tick labels.
                dVal = chartPnl.Axes.Left.CalcPosPoint(posY);
                strTarPrice = dVal.ToString(chartPnl.Axes.Left.Labels.ValueFormat);
            }
            else
            {
                foreach (Steema.TeeChart.Axis cAxis in chartPnl.Axes.Custom)
                {
                    if (cAxis.IStartPos <= posY && posY <= cAxis.IEndPos)
                    {
                        // Custom axes are checked in collection order, and the first one that
                        // contains posY is used.
                        dVal = cAxis.CalcPosPoint(posY);
                        strTarPrice = dVal.ToString(cAxis.Labels.ValueFormat);
                        break;
                    }
                }
            }

            // When posY is outside every vertical axis, the Y tip is hidden and the method ends.
            if (string.IsNullOrEmpty(strTarPrice))
            {
                annoY.Active = false;
                return;
            }

            annoY.Text = strTarPrice;
            // The Y tip sits at the plot's right edge, but moves left to stay inside the panel.
            // For example, IEndPos 760, tip width 60 and panel width 800 give 820 > 800, so left
            // becomes 740.
            int leftY = (chartPnl.Axes.Bottom.IEndPos + annoY.Bounds.Width > chartPnl.Width) ? chartPnl.Width - annoY.Bounds.Width : chartPnl.Axes.Bottom.IEndPos;
            int topY = posY;
            // Half the tip height is subtracted so the tip is centred vertically on the cursor
            // row.
            bounds.Location = new Point(leftY, topY - annoY.Bounds.Height / 2);
            annoY.Bounds = bounds;
            annoY.Active = true;
        }
        #endregion
        #endregion
        #endregion

        #region コメント処理

        #region コメント初期化
        /// <summary>
        /// コメントの作成
        /// </summary>
        /// <param name="x">Shapeの開始X軸</param>
        /// <param name="y">Shapeの開始Y軸</param>
        /// <param name="now">Shapeのタイトル</param>
        /// <returns>Shape</returns>
        private Shape InitShape(int x, int y, string now)
        {
            // va starts as Left. GetVerticalAxis changes it through ref to Custom only when it
            // returns a custom axis.
            VerticalAxis va = VerticalAxis.Left;
            Axis ca = GetVerticalAxis(ref va, y);

            Shape shap = new Shape(chartPnl.Chart);

            // The shape is kept invisible. It stores the comment's anchor as axis values, which
            // MoveComment later turns back into pixel positions.
            shap.Visible = false;
            // The Axis XY style makes X0 to Y1 axis values rather than pixels.
            shap.XYStyle = ShapeXYStyles.Axis;
            // DelComment and MoveComment recognise comment shapes by this "comment" Tag.
            shap.Tag = "comment";
            shap.Title = "comment" + now;
            // X0 equals X1 and Y0 equals Y1, so the shape is a single anchor point at the clicked
            // position.
            shap.X0 = chartPnl.Axes.Bottom.CalcPosPoint(x);
            // Y0/Y1 are taken from the custom axis when VertAxis is Custom, otherwise from the left axis.
            shap.Y0 = (ca ?? chartPnl.Axes.Left).CalcPosPoint(y);
            shap.X1 = chartPnl.Axes.Bottom.CalcPosPoint(x);
            shap.Y1 = (ca ?? chartPnl.Axes.Left).CalcPosPoint(y);
            // Storing the axes along with the values lets MoveComment pick the right vertical axis
            // when it converts back.
            shap.HorizAxis = HorizontalAxis.Bottom;
            shap.VertAxis = va;
            shap.CustomVertAxis = ca;

            return shap;
        }

        /// <summary>
        /// コメント初期化　カスタム垂直軸取得
        /// </summary>
        /// <param name="y">Y座標</param>
        /// <returns></returns>
        private Axis GetVerticalAxis(ref VerticalAxis va, int y)
        {
            // ca stays null unless a custom axis contains y.
            Axis ca = null;

            // Within the left axis span the result is null and va stays Left, so the caller uses
            // the left axis.
            if (chartPnl.Axes.Left.IStartPos <= y && y <= chartPnl.Axes.Left.IEndPos)
            {
                return null;
            }

            // Custom axes are scanned in order, and the first whose span holds y wins. Only then
            // is va set to Custom.
            foreach (Steema.TeeChart.Axis cAxis in chartPnl.Axes.Custom)
            {
                if (cAxis.IStartPos <= y && y <= cAxis.IEndPos)
                {
                    va = VerticalAxis.Custom;
                    ca = cAxis;
                    return ca;
                }
            }
            // When y is outside every axis, the result is null and va stays Left, so InitShape
            // falls back to the left axis even though y is outside its span.
            return ca;
        }
        #endregion

        #region コメント削除
        /// <summary>
        /// コメント削除
        /// (存在するコメントアノテーションをすべて削除)
        /// </summary>
        private void DelComment()
        {
            // The tool list is walked from the last index down to the first.
            for (var i = chartPnl.Chart.Tools.Count - 1; i >= 0; i--)
            {
                // 注釈以外の場合、次のチャートツールへ渡す
                RectangleTool rectTool = chartPnl.Chart.Tools[i] as RectangleTool;
                // Only a RectangleTool that has a Tag is considered. Any other chart tool is left
                // alone.
                if (rectTool == null || rectTool.Tag == null)
                {
                    continue;
                }

                // Shape以外の場合、次のチャートツールへ渡す
                Shape shape = rectTool.Tag as Shape;
                // The Tag must be a Shape whose own Tag text is "comment". Then the shape and its
                // rectangle are disposed together.
                if (shape == null || shape.Tag.ToString() != "comment")
                {
                    continue;
                }

                shape.Dispose();
                rectTool.Dispose();
            }

            // The selected and copied comments are disposed apart from the tool scan, and both
            // fields are always cleared afterwards.
            if (selComment != null)
            {
                selComment.Dispose();
            }

            if (copyComment != null)
            {
                copyComment.Dispose();
            }

            selComment = null;
            copyComment = null;
        }
        #endregion

        #region コメント移動
        /// <summary>
        /// コメント移動
        /// </summary>
        private void MoveComment()
        {
            // Nothing moves while commentFlg is set or while the comment checkbox is unchecked.
            if (commentFlg || !cbComment.Checked)
            {
                return;
            }

            // Comment rectangles are matched with the same RectangleTool, Shape and "comment" test
            // that DelComment uses.
            for (var i = 0; i < chartPnl.Chart.Tools.Count; i++)
            {
                // 注釈以外の場合、次のチャートツールへ渡す
                RectangleTool rectTool = chartPnl.Chart.Tools[i] as RectangleTool;
                if (rectTool == null || rectTool.Tag == null)
                {
                    continue;
                }
                // Shape以外の場合、次のチャートツールへ渡す
                Shape shape = rectTool.Tag as Shape;
                if (shape == null || shape.Tag.ToString() != "comment")
                {
                    continue;
                }
                

                // 相対位置更新
                rectTool.Left = chartPnl.Axes.Bottom.CalcPosValue(shape.X0);

                // 相対位置更新
                if (shape.VertAxis == VerticalAxis.Left)
                {
                    rectTool.Top = chartPnl.Axes.Left.CalcPosValue(shape.Y0);
                }
                else
                {
                    rectTool.Top = shape.CustomVertAxis.CalcPosValue(shape.Y0);
                }

                // フォント変更
                if ((bool)((FontDialog)rectTool.Shape.Font.Tag).Tag)
                {
                    rectTool.Shape.Font.Size = annoFont.Size;
                }
            }
        }

        #endregion
        #endregion

        #region 直線処理

        #region 直線削除
        /// <summary>
        /// 直線削除、カラー復旧
        /// </summary>
        private void DelDrawLine()
        {
            // ドローラインを削除
            for (var i = drawLine1.Lines.Count - 1; i >= 0; i--)
            {
                // Each line is made the Selected one because DeleteSelected works on the
                // selection. Counting down keeps the index within the list as lines go.
                drawLine1.Selected = drawLine1.Lines[i];
                drawLine1.DeleteSelected();
            }
            // The selection and copy references and commentFlg are reset so no deleted line stays
            // referenced.
            selLine = null;
            copyLine = null;
            commentFlg = false;
        }

        #endregion
        #endregion

        #region タイトル処理

        /// <summary>
        /// タイトル表示
        /// </summary>
        private int SetTitleVisible(Graphics3D g)
        {
            //タイトル表示後の左位置をセットします
            int width = 0;

            // 左上位置を初期化します
            g.SetTextAlign(StringAlignment.Near);

            // When the left axis is hidden or there is no stock info, no title is drawn and the
            // returned width is 0.
            if (chartPnl.Axes.Left.Visible == false || stockInfoList == null)
            {
                return width;
            }

            // In chart and non-time-series modes, and for saya candles, the title is drawn at (5,
            // 2) in the left axis label font, in the user's "date" colour.
            if (frmInf.FunctionInfo.ChartTypeNm == "チャート" || frmInf.FunctionInfo.ChartTypeNm == "非時系列"
                || stockInfoList[0].DispStyle == "rbStyleSayaCandle")
            {
                ChartFont font = chartPnl.Axes.Left.Labels.Font;
                // SetGraphicsLabel returns the drawn width. Adding 5 leaves a gap that
                // SetAnnoExplan counts when it checks for overlap.
                width = SetGraphicsLabel(g, GetTitle(), Color.FromArgb(Program.masterStorage.GetUserRgbTrgDetail(Program.masterStorage.mstUsrId.colorid, "C", Master.ColorControlList["date"]).rgb[0]), font.Name, font.Size, 5, 2, false, false) + 5;
            }
            else if (frmInf.FunctionInfo.ChartTypeNm == "サヤチャート")
            {
                // A saya chart needs two stock entries for its two captions. With fewer, nothing
                // is drawn.
                if (this.stockInfoList.Count < 2 || stockInfoList[0].DispStyle == "rbStyleSayaCandle")
                {
                    return width;
                }

                // In combo styles, the first caption (■) goes at the plot's left on the left axis,
                // and the second (□) at the plot's right on the right axis.
                if (stockInfoList[0].DispStyle == "rbStyleCombo" || stockInfoList[0].DispStyle == "rbStyleComboSaya")
                {
                    // コンボチャート、縦軸のCustomはフォントが不定のため、LeftとRightを使用
                    ChartFont fonttitle1 = chartPnl.Axes.Left.Labels.Font;
                    this.SetGraphicsLabel(g, "■" + stockInfoList[0].Caption, fonttitle1.Brush.Color, fonttitle1.Name, fonttitle1.Size, chartPnl.Axes.Bottom.IStartPos, chartPnl.Axes.Left.IStartPos, false, true);

                    ChartFont fonttitle2 = chartPnl.Axes.Right.Labels.Font;
                    this.SetGraphicsLabel(g, "□" + stockInfoList[1].Caption, fonttitle2.Brush.Color, fonttitle2.Name, fonttitle2.Size, chartPnl.Axes.Bottom.IEndPos, chartPnl.Axes.Right.IStartPos, true, true);
                }
                else if (stockInfoList[0].DispStyle == "rbStyleUpDn")
                {
                    // The up/down style puts its second caption on the first custom axis, so it
                    // draws nothing when there are no custom axes.
                    if (chartPnl.Axes.Custom.Count == 0)
                    {
                        return width;
                    }

                    ChartFont fonttitle1 = chartPnl.Axes.Left.Labels.Font;
                    this.SetGraphicsLabel(g, "■" + stockInfoList[0].Caption, fonttitle1.Brush.Color, fonttitle1.Name, fonttitle1.Size, chartPnl.Axes.Bottom.IEndPos, chartPnl.Axes.Right.IStartPos, true, true);

                    ChartFont fonttitle2 = chartPnl.Axes.Custom[0].Labels.Font;
                    this.SetGraphicsLabel(g, "□" + stockInfoList[1].Caption, fonttitle2.Brush.Color, fonttitle2.Name, fonttitle2.Size, chartPnl.Axes.Bottom.IEndPos, chartPnl.Axes.Custom[0].IStartPos, true, true);
                }
            }
            // Only the first branch sets width. Saya captions draw in their own places and return
            // 0.
            return width;
        }
        #endregion

        #region 凡例処理
        /// <summary>
        /// 各種凡例を表示します
        /// </summary>
        /// <param name="g">グラフィック</param>
        /// <param name="titleWidth">タイトル文字列の幅</param>
        private void SetAnnoExplan(Graphics3D g, int titleWidth)
        {
            // チャート背景色によって、反対色を返す

            Color reColor = Commons.GetReBaseColor(chartPnl.Panel.Color);

            // 左上位置を初期化します
            g.SetTextAlign(StringAlignment.Near);
            // Default origin (5, 2) at the top left. Each legend branch below replaces left, and
            // the indicator legends also replace top.
            int left = 5;
            int top = 2;
            int width = 0;

            g.Font.Name = chartFont.Name;
            g.Font.Size = chartFont.Size;

            // Non-time-series legends are right-aligned to the plot's right edge. They are drawn
            // right to left: the 下げ mark, then the 上げ mark, then the description, each time
            // subtracting the returned width from left.
            if (frmInf.FunctionInfo.ChartTypeNm == "非時系列")
            {
                if (mainSeries == null)
                {
                    return;
                }
                PointFigure pointFigure;
                if ((pointFigure = mainSeries as PointFigure) != null && stockInfoList[0].DispStyle == "rbNonTimePAFAmt")
                {
                    // The width is measured on the same three pieces joined together, so the fit
                    // check matches what gets drawn.
                    width = (int)g.TextWidth("P&F 転換枠(" + stockInfoList[0].Option1 + ") 転換額(" + stockInfoList[0].Option2 + ")："
                        + Master.GetLineTypeMark(Master.LineType.cross) + "上げ " + Master.GetLineTypeMark(Master.LineType.circle) + "下げ");

                    // The legend is drawn only if it ends up clear of the title. For example,
                    // IEndPos 900 and legend width 300 allow a title up to 599 wide; a 650-wide
                    // title causes the legend to be skipped.
                    if (titleWidth < chartPnl.Axes.Bottom.IEndPos - width)
                    {
                        left = chartPnl.Axes.Bottom.IEndPos;
                        // The mark colours come from the point-and-figure series' up and down
                        // symbols.
                        var up = pointFigure.UpSymbol;
                        var dn = pointFigure.DownSymbol;
                        left -= SetGraphicsLabel(g, Master.GetLineTypeMark(Master.LineType.circle) + "下げ", dn.Color, g.Font.Name, g.Font.Size, left, top, true);
                        left -= SetGraphicsLabel(g, Master.GetLineTypeMark(Master.LineType.cross) + "上げ ", up.Color, g.Font.Name, g.Font.Size, left, top, true);
                        left -= SetGraphicsLabel(g, "P&F 転換枠(" + stockInfoList[0].Option1 + ") 転換額(" + stockInfoList[0].Option2 + ")：", reColor, g.Font.Name, g.Font.Size, left, top, true);
                    }
                }
                else
                {
                    Candle candle;
                    // New-price bars take the series' down-close colour and the form's
                    // mainUpCloseColor field.
                    if ((candle = mainSeries as Candle) != null && stockInfoList[0].DispStyle == "rbNonTimeShin")
                    {
                        width = (int)g.TextWidth("新値足 本数(" + stockInfoList[0].Option1 + ")：" + Master.GetLineTypeMark(Master.LineType.square) + "上げ "
                            + Master.GetLineTypeMark(Master.LineType.square) + "下げ");

                        if (titleWidth < chartPnl.Axes.Bottom.IEndPos - width)
                        {
                            left = chartPnl.Axes.Bottom.IEndPos;
                            left -= SetGraphicsLabel(g, Master.GetLineTypeMark(Master.LineType.square) + "下げ", candle.DownCloseColor, g.Font.Name, g.Font.Size, left, top, true);
                            left -= SetGraphicsLabel(g, Master.GetLineTypeMark(Master.LineType.square) + "上げ ", mainUpCloseColor, g.Font.Name, g.Font.Size, left, top, true);
                            left -= SetGraphicsLabel(g, "新値足 本数(" + stockInfoList[0].Option1 + ")：", reColor, g.Font.Name, g.Font.Size, left, top, true);
                        }
                    }
                    else
                    {
                        Renko renko;
                        // Renko follows the same layout, using the series' down-swing colour and
                        // mainUpCloseColor.
                        if ((renko = mainSeries as Renko) != null && stockInfoList[0].DispStyle == "rbNonTimeRenko")
                        {
                            width = (int)g.TextWidth("練行足 転換幅(" + stockInfoList[0].Option1 + ")：" + Master.GetLineTypeMark(Master.LineType.square) + "上げ "
                                + Master.GetLineTypeMark(Master.LineType.square) + "下げ");

                            if (titleWidth < chartPnl.Axes.Bottom.IEndPos - width)
                            {
                                left = chartPnl.Axes.Bottom.IEndPos;
                                left -= SetGraphicsLabel(g, Master.GetLineTypeMark(Master.LineType.square) + "下げ", renko.DownSwingColor, g.Font.Name, g.Font.Size, left, top, true);
                                left -= SetGraphicsLabel(g, Master.GetLineTypeMark(Master.LineType.square) + "上げ ", mainUpCloseColor, g.Font.Name, g.Font.Size, left, top, true);
                                left -= SetGraphicsLabel(g, "練行足 転換幅(" + stockInfoList[0].Option1 + ")：", reColor, g.Font.Name, g.Font.Size, left, top, true);
                            }
                        }
                        else
                        {
                            Kagi kagi;
                            // Kagi takes both colours from the series' up and down swing lines.
                            if ((kagi = mainSeries as Kagi) != null && stockInfoList[0].DispStyle == "rbNonTimeKagi")
                            {
                                width = (int)g.TextWidth("カギ足 転換幅(" + stockInfoList[0].Option1 + ")：" + Master.GetLineTypeMark(Master.LineType.line) + "上げ "
                                    + Master.GetLineTypeMark(Master.LineType.line) + "下げ");

                                if (titleWidth < chartPnl.Axes.Bottom.IEndPos - width)
                                {
                                    left = chartPnl.Axes.Bottom.IEndPos;
                                    left -= SetGraphicsLabel(g, Master.GetLineTypeMark(Master.LineType.line) + "下げ", kagi.DownSwing.Color, g.Font.Name, g.Font.Size, left, top, true);
                                    left -= SetGraphicsLabel(g, Master.GetLineTypeMark(Master.LineType.line) + "上げ ", kagi.UpSwing.Color, g.Font.Name, g.Font.Size, left, top, true);
                                    left -= SetGraphicsLabel(g, "カギ足 転換幅(" + stockInfoList[0].Option1 + ")：", reColor, g.Font.Name, g.Font.Size, left, top, true);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // In time-series modes the chart-plus legend is drawn only when there are lines
                // and the left axis is visible.
                if (cpParam.chartPlusLine != null && cpParam.chartPlusLine.Count > 0 && chartPnl.Axes.Left.Visible != false)
                {
                    // rbText loses its <BR> markers, while in subLegend they become spaces. The
                    // measured buffer follows the same rule as the drawn pieces.
                    string buff = cpParam.rbText.Replace("<BR>","") + cpParam.subLegend.Replace("<BR>", " ") + "：";
                    for (int i = 0; i < cpParam.chartPlusLine.Count; i++)
                    {
                        buff = buff + cpParam.chartPlusLine[i].LineTypeMark + cpParam.chartPlusLine[i].LineLegend;
                    }

                    width = (int)g.TextWidth(buff);
                    // Here the legend starts at IEndPos minus its width and is drawn left to
                    // right. Each call adds the returned width to left.
                    left = chartPnl.Axes.Bottom.IEndPos - width;
                    // The legend is skipped when the title's width reaches past its starting
                    // point.
                    if (titleWidth < left)
                    {
                        left += SetGraphicsLabel(g, cpParam.rbText.Replace("<BR>", "") + cpParam.subLegend.Replace("<BR>", " ") + "：", reColor, g.Font.Name, g.Font.Size, left, top, false);
                        for (int i = 0; i < cpParam.chartPlusLine.Count; i++)
                        {
                            left += SetGraphicsLabel(g, cpParam.chartPlusLine[i].LineTypeMark + cpParam.chartPlusLine[i].LineLegend, cpParam.chartPlusLine[i].LineColor, g.Font.Name, g.Font.Size, left, top, false);
                        }
                    }
                    // 縦軸単位表示
                    SetVolumeUnitCP(g, cpParam);
                }

                if (indParam1.indicatorLine != null && indParam1.indicatorLine.Count > 0)
                {
                    // The indicator legend is placed on the custom axis that GetCustomAxis finds
                    // for rbName. Without that axis nothing is drawn.
                    Axis customaxis = GetCustomAxis(indParam1.rbName);
                    if (customaxis != null && chartPnl.Axes.Left.Visible != false)
                    {
                        string buff = "";
                        // The OBV-up and volume-up indicators show only their line marks, with no
                        // description prefix.
                        if (indParam1.rbName != "rbOBVUp" && indParam1.rbName != "rbVolUp")
                        {
                            buff = indParam1.rbText.Replace("<BR>", "") + indParam1.subLegend + "：";
                        }

                        for (int i = 0; i < indParam1.indicatorLine.Count; i++)
                        {
                            buff = buff + indParam1.indicatorLine[i].LineTypeMark + indParam1.indicatorLine[i].LineLegend;
                        }

                        width = (int)g.TextWidth(buff);
                        left = chartPnl.Axes.Bottom.IEndPos - width;

                        // *** 縦軸単位表示の横幅を取得 ***
                        int unitWidth = SetVolumeUnit(g, customaxis, indParam1);

                        // The legend is drawn only when its start is positive and to the right of
                        // the unit label's right edge.
                        if (left > 0 && left > unitWidth)
                        {
                            // The legend sits one text height above the top of its custom axis.
                            top = customaxis.IStartPos - (int)g.TextHeight("A"); //fontサイズ分位置を上
                            if (indParam1.rbName != "rbOBVUp" && indParam1.rbName != "rbVolUp")
                            {
                                left += SetGraphicsLabel(g, indParam1.rbText.Replace("<BR>", "") + indParam1.subLegend + "：", reColor, g.Font.Name, g.Font.Size, left, top, false);
                            }
                            for (int i = 0; i < indParam1.indicatorLine.Count; i++)
                            {
                                left += SetGraphicsLabel(g, indParam1.indicatorLine[i].LineTypeMark + indParam1.indicatorLine[i].LineLegend, indParam1.indicatorLine[i].LineColor, g.Font.Name, g.Font.Size, left, top, false);
                            }
                        }
                    }
                }

                // The second indicator mirrors the first, but leaves out the prefix for the
                // OBV-down and volume-down names.
                if (indParam2.indicatorLine != null && indParam2.indicatorLine.Count > 0)
                {
                    Axis customaxis = GetCustomAxis(indParam2.rbName);
                    if (customaxis != null && chartPnl.Axes.Left.Visible != false)
                    {
                        string buff = "";

                        if (indParam2.rbName != "rbOBVDn" && indParam2.rbName != "rbVolDn")
                        {
                            buff = indParam2.rbText.Replace("<BR>", "") + indParam2.subLegend + "：";
                        }

                        for (int i = 0; i < indParam2.indicatorLine.Count; i++)
                        {
                            buff = buff + indParam2.indicatorLine[i].LineTypeMark + indParam2.indicatorLine[i].LineLegend;
                        }

                        width = (int)g.TextWidth(buff);
                        left = chartPnl.Axes.Bottom.IEndPos - width;

                        // *** 縦軸単位表示の横幅を取得 ***
                        int unitWidth = SetVolumeUnit(g, customaxis, indParam2);

                        // The same overlap rule as for the first indicator applies: the legend
                        // goes only to the right of the unit label.
                        if (left > 0 && left > unitWidth)
                        {
                            top = customaxis.IStartPos - (int)g.TextHeight("A"); //fontサイズ分位置を上

                            if (indParam2.rbName != "rbOBVDn" && indParam2.rbName != "rbVolDn")
                            {
                                left += SetGraphicsLabel(g, indParam2.rbText.Replace("<BR>", "") + indParam2.subLegend + "：", reColor, g.Font.Name, g.Font.Size, left, top, false);
                            }
                            for (int i = 0; i < indParam2.indicatorLine.Count; i++)
                            {
                                left += SetGraphicsLabel(g, indParam2.indicatorLine[i].LineTypeMark + indParam2.indicatorLine[i].LineLegend, indParam2.indicatorLine[i].LineColor, g.Font.Name, g.Font.Size, left, top, false);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region 縦軸単位表示
        /// <summary>
        /// 縦軸単位表示    CPの場合は出来高プラスの出来高のみ、Indと出来高の出来高のみ
        /// </summary>
        private int SetVolumeUnitCP(Graphics3D g, Master.ChartPlusParam cpParam)
        {
            // A unit is shown only when voldecp is not the character '0' and a chart-plus name is
            // set.
            if (mstRefcd.voldecp != '0' && !string.IsNullOrEmpty(cpParam.rbName))
            {
                // Only the price-volume chart-plus indicator gets a unit, and only on weekly (W)
                // or monthly (M) distance.
                if (cpParam.rbName == "rbPriVol")
                {
                    if (cbChartDist.SelectedValue.ToString() == "W" || cbChartDist.SelectedValue.ToString() == "M")
                    {
                        // The unit is drawn 10 pixels past the top axis labels, in the colour that
                        // contrasts with the panel background, and the drawn width is returned.
                        return SetGraphicsLabel(g,
                             "(×" + Commons.DispDecpList[mstRefcd.voldecp] + ")",
                              Commons.GetReBaseColor(chartPnl.Panel.Brush.Color),
                              chartFont.Name, chartFont.Size, chartPnl.Axes.Top.IEndPos + chartPnl.Axes.Top.Labels.Width + 10, chartPnl.Axes.Top.Labels.Top);
                    }
                }
            }

            // 0 means nothing was drawn.
            return 0;
        }
        /// <summary>
        /// 縦軸単位表示   CPの場合は出来高プラスの出来高のみ、Indと出来高の出来高のみ
        /// </summary>
        private int SetVolumeUnit(Graphics3D g, Axis axis, Master.IndicatorParam indParam)
        {
            // The indicator must be shown and named, and the axis must have title text, because
            // the title decides which axis gets the unit.
            if (mstRefcd.voldecp != '0' && indParam.dispChk && !string.IsNullOrEmpty(indParam.rbName)
                && axis.Title.Text != null)
            {
                // As in SetVolumeUnitCP, the unit appears only on weekly or monthly distance.
                if (cbChartDist.SelectedValue.ToString() == "W" || cbChartDist.SelectedValue.ToString() == "M")
                {
                    // The unit is drawn only when the indicator name and the axis title share the
                    // rbVol or rbOBV prefix, so it lands on the matching axis.
                    if ((indParam.rbName.StartsWith("rbVol") && axis.Title.Text.StartsWith("rbVol"))
                        || (indParam.rbName.StartsWith("rbOBV") && axis.Title.Text.StartsWith("rbOBV")))
                    {
                        // The result is the label's right edge, not its width. For example,
                        // IStartPos 50 and a label 40 wide return 90, and the caller draws the
                        // legend only if its left is beyond 90.
                        return SetGraphicsLabel(g,
                                 "(×" + Commons.DispDecpList[mstRefcd.voldecp] + ")",
                                  Commons.GetReBaseColor(chartPnl.Panel.Brush.Color),
                                  chartFont.Name, chartFont.Size, chartPnl.Axes.Bottom.IStartPos, axis.IStartPos, false, true)
                            + chartPnl.Axes.Bottom.IStartPos;
                    }
                }
            }

            // 0 tells the caller there is no unit label to keep clear of.
            return 0;
        }
        #endregion
    }
}
