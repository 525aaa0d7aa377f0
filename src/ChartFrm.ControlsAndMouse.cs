/*
 * Handles the chart form's toolbar buttons, combo boxes, check boxes, TeeChart draw events,
 * scrolling and mouse input. Most handlers that open a dialog or rebuild the chart first ask the
 * MDI parent for ConnectCheck and return if it fails. Afterwards they call ReconnectProc when the
 * parent reports ReconnectComplete. Several form fields are shared between the handlers. setFlg
 * blocks re-entry while a combo or scroll handler runs, and waitFlg makes the draw handlers skip
 * their work during a rebuild. dispCountFlg and dispCountOld track edits in the visible-count
 * combo, and menuFlg, commentFlg and point decide between the context menu, comments, tips and the
 * cursor tool. The visible bar window is PosMin..PosMax; the wheel and the scroll bar move it and
 * pass it to the bottom axis through SetMinMaxBottom.
 */
using Steema.TeeChart.Drawing;
using Steema.TeeChart.Editors;
using Steema.TeeChart.Styles;
using Steema.TeeChart.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace zenlezo
{
    /// <summary>
    /// チャートフォームクラス
    /// </summary>
    public partial class ChartFrm : EpForm
    {
        /// <summary>
        /// データ一覧ボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnDataList_Click(object sender, EventArgs e)
        {
            // A failed connection check ends the handler before any data or dialog is touched.
            if (!((mdiParent)MdiParent).ConnectCheck())
            {
                return;
            }
            // Declared outside the try so the finally block can dispose whichever list form a
            // branch created; it stays null when a branch returns early because its data is empty.
            DataListSubFrm dataListSub = null;
            // One warning text is shared by every empty-data branch below.
            string str = "表示対象のデータがありません。";
            // The caption always starts from the first stock's delivery month, so stockInfoList
            // must hold at least one entry here.
            string sub_caption = zenlezo.Commons.GetCaption(stockInfoList[0].DeliveryMonth, mstRefcd);
            try
            {
                // 非時系列の場合
                if (frmInf.FunctionInfo.ChartTypeNm == "非時系列")
                {
                    // ポイントアンドフィガーデータの場合
                    if (stockInfoList[0].DispStyle == "rbNonTimePAFAmt")
                    { 
                        // NONTIMEInf is cast to the set type that matches DispStyle, so the cast
                        // relies on NONTIMEInf having been built for this same style.
                        if (((PnfSet)NONTIMEInf).pnfList.Count == 0)
                        {
                            MessageBox.Show(str, "データ一覧", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                        // The caption gains the current classification's display value in
                        // brackets, giving "caption [value]" before the form is built.
                        sub_caption += " [" + frmInf.DataCnt.Value + "]";
                        dataListSub = new DataListSubFrm(((PnfSet)NONTIMEInf).pnfList, chartPnl.Series, sub_caption, chartPnl.Axes.Left.Labels.ValueFormat, frmInf.DType, mstRefcd);

                        
                    }
                    // 新値足データの場合
                    else if (stockInfoList[0].DispStyle == "rbNonTimeShin")
                    {
                        // New-price-bar data counts as empty when ShinneList has no entries.
                        if (((ShinneSet)NONTIMEInf).ShinneList.Count == 0)
                        {
                            MessageBox.Show(str, "データ一覧", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                        sub_caption += " [" + frmInf.DataCnt.Value + "]";
                        dataListSub = new DataListSubFrm(((ShinneSet)NONTIMEInf).ShinneList, chartPnl.Series, sub_caption, chartPnl.Axes.Left.Labels.ValueFormat, frmInf.DType, mstRefcd);
                    }
                    // 練行足データの場合
                    else if (stockInfoList[0].DispStyle == "rbNonTimeRenko")
                    {
                        // Renko needs both bricks and box labels; each null test comes before its
                        // Count so an unbuilt list shows the warning instead of throwing.
                        if (((RenkoSet)NONTIMEInf).bricks == null || ((RenkoSet)NONTIMEInf).bricks.Count == 0 || ((RenkoSet)NONTIMEInf).renko.BoxLabels == null || ((RenkoSet)NONTIMEInf).renko.BoxLabels.Count == 0)
                        {
                            MessageBox.Show(str, "データ一覧", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                        sub_caption += " [" + frmInf.DataCnt.Value + "]";
                        // The Renko list form also gets the brick size, read by viewing the renko
                        // series as CustomTimeOHLC.
                        dataListSub = new DataListSubFrm(((RenkoSet)NONTIMEInf).renko.BoxLabels, ((RenkoSet)NONTIMEInf).bricks, chartPnl.Series, sub_caption, chartPnl.Axes.Left.Labels.ValueFormat, frmInf.DType, (((RenkoSet)NONTIMEInf).renko as CustomTimeOHLC).BoxSize, mstRefcd);
                    }
                    // 奇抜足データの場合
                    else if (stockInfoList[0].DispStyle == "rbNonTimeKagi")
                    {
                        // Kagi data is checked through GetPointListCnt, while the rows passed on
                        // come from GetBoxLabelList.
                        if (((KagiSet)NONTIMEInf).GetPointListCnt() == 0)
                        {
                            MessageBox.Show(str, "データ一覧", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                        sub_caption += " [" + frmInf.DataCnt.Value + "]";
                        dataListSub = new DataListSubFrm(((KagiSet)NONTIMEInf).GetBoxLabelList(), chartPnl.Series, sub_caption, chartPnl.Axes.Left.Labels.ValueFormat, frmInf.DType, mstRefcd);
                    }
                }
                else if (stockInfoList[0].DispStyle == "rbStyleSayaCandle")
                {
                    // The spread-candle view reads its rows from viewVolumeDataSaya and also needs
                    // the main series to hold at least one X value.
                    if (viewVolumeDataSaya.Count == 0 || mainSeries.XValues.Count == 0)
                    {
                        MessageBox.Show(str, "データ一覧", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    // Spread captions join both legs, for example "first / second [value]", so a
                    // second entry in stockInfoList and mstRefcdSub are required.
                    sub_caption += " / " + zenlezo.Commons.GetCaption(stockInfoList[1].DeliveryMonth, mstRefcdSub) + " [" + frmInf.DataCnt.Value + "]";
                    dataListSub = new DataListSubFrm(viewVolumeDataSaya, chartPnl.Series, sub_caption, chartPnl.Axes.Left.Labels.ValueFormat, mstRefcd, frmInf.DType);
                }
                else
                {
                    // Every other time-series style lists viewVolumeData and needs points in the
                    // main series.
                    if (viewVolumeData.Count == 0 || mainSeries.XValues.Count == 0)
                    {
                        MessageBox.Show(str, "データ一覧", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    sub_caption += " [" + frmInf.DataCnt.Value + "]";
                    dataListSub = new DataListSubFrm(viewVolumeData, chartPnl.Series, sub_caption, chartPnl.Axes.Left.Labels.ValueFormat, mstRefcd, frmInf.DType);
                }
                // The owner is set before ShowDialog so the list opens tied to this chart form.
                dataListSub.Owner = this;
                // Mono の ShowDialog は MDI 子の Owner を親に置き換えるので、表示後にこのチャートへ戻す
                dataListSub.Shown += (o, a) => dataListSub.Owner = this;
                // ShowDialog blocks until the user closes the list; the finally block then
                // disposes it.
                dataListSub.ShowDialog();
            }
            catch (Exception ex)
            {
                // Errors are only logged; the user gets no message and the form is still disposed
                // in finally.
                Log4e.err("BtnDataList_Click Exception=>", ex.Message, ex.StackTrace);
            }
            finally
            {
                if (dataListSub != null)
                {
                    dataListSub.Dispose();
                }
            }

            // Runs after the modal list closes, so a reconnect that completed while it was open is
            // handled here.
            if (((mdiParent)MdiParent).ReconnectComplete)
            {
                ((mdiParent)MdiParent).ReconnectProc();
            }
        }
        /// <summary>
        /// チャートアラート設定ボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnAlert_Click(object sender, EventArgs e)
        {
            if (!((mdiParent)MdiParent).ConnectCheck())
            {
                return;
            }
            // The alert settings form is shown modally with this chart as owner and disposed as
            // soon as it closes.
            ChartAlertSettingForm alertSet = new ChartAlertSettingForm();
            alertSet.Owner = this;
            alertSet.ShowDialog();
            alertSet.Dispose();
            // Same reconnect step as the other dialog handlers, run only after the modal form has
            // closed.
            if (((mdiParent)MdiParent).ReconnectComplete)
            {
                ((mdiParent)MdiParent).ReconnectProc();
            }
        }
        /// <summary>
        /// 再読込ボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void BtnReload_Click(object sender, EventArgs e)
        {
            if (!((mdiParent)MdiParent).ConnectCheck())
            {
                return;
            }

            try
            {
                // waitFlg makes ChartPnl_BeforeDrawSeries and ChartPnl_AfterDraw return at once
                // while the chart is being rebuilt.
                waitFlg = true;
                // コードマスタ情報再取得可否
                if (!SetMstRefinfo(stockInfoList))
                {
                    // Returning here still runs the finally block, which clears waitFlg and
                    // repaints.
                    return;
                }
                // ChartDispControl is called with true here, while the classification handler
                // passes false.
                ChartDispControl(true);
                // 描画初期化
                SetChartInit(false);
                // The task only marshals back through Invoke, so ChartControl and Initial run on
                // the UI thread; the await lets the click handler return to the message loop
                // before the rebuild starts.
                await Task.Run(() =>
                {
                    // If the form was closed before the task ran, Invoke is skipped.
                    if (this.IsDisposed)
                    {
                        return;
                    }
                    this.Invoke(new Action(() =>
                    {
                        // DoEvents processes pending window messages between the long steps so the
                        // form keeps repainting during the rebuild.
                        Application.DoEvents();
                        // チャート描画
                        ChartControl(stockInfoList, true);
                        Application.DoEvents();
                        // 初期化処理
                        Initial();
                        Application.DoEvents();
                    }));
                });
            }
            catch (Exception ex)
            {
                Log4e.err("BtnReload_Click Exception=>", ex.Message, ex.StackTrace);
            }
            finally
            {
                // Cleared in finally so drawing resumes even after an exception or early return;
                // Invalidate then forces a full repaint with the new data.
                waitFlg = false;
                chartPnl.Invalidate();
            }
            // After the awaited rebuild, MdiParent is tested for null before it is cast.
            if (MdiParent != null && ((mdiParent)MdiParent).ReconnectComplete)
            {
                ((mdiParent)MdiParent).ReconnectProc();
            }
        }
        /// <summary>
        /// データ分類選択変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void CbChartDist_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Connection is checked before setFlg, so a failed check leaves the combo's state
            // untouched.
            if (!((mdiParent)MdiParent).ConnectCheck())
            {
                return;
            }

            // setFlg prevents this handler from running while another handler that holds the flag
            // is mid-update.
            if (setFlg)
                return;

            setFlg = true;

            try
            {
                waitFlg = true;
                // The previous classification key is kept so the width defaults below are rebuilt
                // only when the key really changed.
                string oldDist = frmInf.DataCnt.Key;
                // The new classification is found in AshiList by the key of the selected KeyValue
                // item.
                frmInf.DataCnt = frmInf.AshiList.Find(x => x.Key == (cbChartDist.SelectedItem as Master.KeyValue<string, string>).Key);
                ChartDispControl(false);

                if (frmInf.FunctionInfo.ChartTypeNm == "非時系列" && oldDist != frmInf.DataCnt.Key)
                {
                    // format is filled through ref by the Get...Init helpers, and its string form
                    // is what gets stored in the options.
                    decimal format = 0;
                    // ポイントアンドフィガー
                    string ashiName = "";
                    // Point-and-figure keeps its width name in Option2 and its width value in
                    // Option3, while Renko and Kagi use Option1 and Option2.
                    if (frmInf.FunctionInfo.DispStyle == "rbNonTimePAFAmt")
                    {
                        // The default is rebuilt only when a width is already stored; an empty
                        // Option3 is left as it is.
                        if (!string.IsNullOrEmpty(stockInfoList[0].Option3))
                        {
                            // 値幅の初期設定を作成
                            ashiName = zenlezo.Commons.GetPAFAmtInit(mstRefcd, stockInfoList[0].DeliveryMonth, frmInf.DataCnt.Key, ref format);
                            // Options are overwritten only when the new width differs as text, for
                            // example a format of 5 compared with a stored "10".
                            if (format.ToString() != stockInfoList[0].Option3)
                            {
                                stockInfoList[0].Option2 = ashiName;
                                stockInfoList[0].Option3 = format.ToString();
                            }
                        }
                    }
                    // 練行足
                    else if (frmInf.FunctionInfo.DispStyle == "rbNonTimeRenko")
                    {
                        if (!string.IsNullOrEmpty(stockInfoList[0].Option2))
                        {
                            // 値幅の初期設定を作成
                            ashiName = zenlezo.Commons.GetRenkoAmtInit(mstRefcd, stockInfoList[0].DeliveryMonth, frmInf.DataCnt.Key, ref format);
                            // Same rule for Renko: the name and width are replaced only when the
                            // recalculated width string differs.
                            if (format.ToString() != stockInfoList[0].Option2)
                            {
                                stockInfoList[0].Option1 = ashiName;
                                stockInfoList[0].Option2 = format.ToString();
                            }
                        }
                    }
                    // 奇抜足
                    else if (frmInf.FunctionInfo.DispStyle == "rbNonTimeKagi")
                    {
                        if (!string.IsNullOrEmpty(stockInfoList[0].Option2))
                        {
                            // 転換の初期設定を作成
                            ashiName = zenlezo.Commons.GetKagiAmtInit(mstRefcd, stockInfoList[0].DeliveryMonth, frmInf.DataCnt.Key, ref format);
                            // Kagi uses the same rule, for its reversal amount.
                            if (format.ToString() != stockInfoList[0].Option2)
                            {
                                stockInfoList[0].Option1 = ashiName;
                                stockInfoList[0].Option2 = format.ToString();
                            }
                        }
                    }
                }

                // 描画初期化
                SetChartInit(false);
                // Same UI-thread rebuild as in BtnReload_Click, but ChartControl is called with
                // false.
                await Task.Run(() =>
                {
                    if (this.IsDisposed)
                    {
                        return;
                    }
                    this.Invoke(new Action(() =>
                    {
                        Application.DoEvents();
                        // チャート描画
                        ChartControl(stockInfoList, false);
                        Application.DoEvents();
                        // 初期化処理
                        Initial();
                        Application.DoEvents();
                    }));
                });
            }
            catch (Exception ex)
            {
                Log4e.err("CbChartDist_SelectionChangeCommitted Exception=>", ex.Message, ex.StackTrace);
            }
            finally
            {
                // Both flags are cleared in finally, so an exception cannot leave later handlers
                // or drawing blocked.
                setFlg = false;
                waitFlg = false;
                // The combo is reset to the key actually held in DataCnt so the display matches
                // the state that was applied.
                cbChartDist.SelectedValue = frmInf.DataCnt.Key;
                chartPnl.Invalidate();
            }
            // Reconnect runs after the awaited rebuild and only when the form still has an MDI
            // parent.
            if (MdiParent != null && ((mdiParent)MdiParent).ReconnectComplete)
            {
                ((mdiParent)MdiParent).ReconnectProc();
            }
        }
        /// <summary>
        /// チャート種類選択変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbChartType_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (!((mdiParent)MdiParent).ConnectCheck())
            {
                return;
            }
            if (setFlg)
                return;

            setFlg = true;
            try
            {
                // The selected value is cast straight to AsiType, so the combo's values must be
                // AsiType members.
                frmInf.Asi = (Chartinf.AsiType)cbChartType.SelectedValue;
                // For spread charts that are not spread candles, the style is switched on the
                // existing candle series instead of rebuilding the chart; the cast to CandleStyles
                // depends on the two enums sharing numeric values.
                if (frmInf.FunctionInfo.ChartTypeNm == "サヤチャート" && frmInf.FunctionInfo.DispStyle != "rbStyleSayaCandle")
                {
                    (mainSeries as Candle).Style = (CandleStyles)frmInf.Asi;
                    SAYAInf.candle.Style = (CandleStyles)frmInf.Asi;
                    // Line style gets round pen caps on both the main series and SAYAInf.candle,
                    // and every other style gets flat caps.
                    if (frmInf.Asi == Chartinf.AsiType.line)
                    {
                        (mainSeries as Candle).Pointer.Pen.EndCap = LineCap.Round;
                        SAYAInf.candle.Pointer.Pen.EndCap = LineCap.Round;
                    }
                    else
                    {
                        (mainSeries as Candle).Pointer.Pen.EndCap = LineCap.Flat;
                        SAYAInf.candle.Pointer.Pen.EndCap = LineCap.Flat;
                    }
                }
                else
                {
                    // All other charts rebuild their main series from the display style and the
                    // new type.
                    SetMainChart(stockInfoList[0].DispStyle, frmInf);
                }
                // 表示情報更新

                SetChartExchange();
                // The Y range view is refreshed after SetChartExchange because the visible value
                // range can change with the new type.
                SetYrangeView();
                // User colors are applied again because the series were restyled or rebuilt above.
                foreach (Series sr in chartPnl.Series)
                {
                    if (sr is Candle)
                    {
                        // A candle's color is looked up first by its title plus the type mark,
                        // then by the plain title; when both keys exist, both colors are applied
                        // in that order.
                        if (Master.ColorControlList.ContainsKey(sr.Title + Chartinf.GetAsiTypeMark(frmInf.Asi)))
                        {
                            SetColor(new List<MasterStorage.UserRgb> { Program.masterStorage.GetUserRgbTrgDetail(Program.masterStorage.mstUsrId.colorid, "C", Master.ColorControlList[sr.Title + Chartinf.GetAsiTypeMark(frmInf.Asi)]) });
                        }
                        if (Master.ColorControlList.ContainsKey(sr.Title))
                        {
                            SetColor(new List<MasterStorage.UserRgb> { Program.masterStorage.GetUserRgbTrgDetail(Program.masterStorage.mstUsrId.colorid, "C", Master.ColorControlList[sr.Title]) });
                        }
                    }
                    // Active FastLine series whose titles start with "candle" take their color
                    // from the plain-title entry.
                    if (sr is FastLine && sr.Active)
                    {
                        if (sr.Title.StartsWith("candle"))
                        {
                            SetColor(new List<MasterStorage.UserRgb> { Program.masterStorage.GetUserRgbTrgDetail(Program.masterStorage.mstUsrId.colorid, "C", Master.ColorControlList[sr.Title]) });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log4e.err("CbChartType_SelectionChangeCommitted Exception=>", ex.Message, ex.StackTrace);
            }
            finally
            {
                setFlg = false;
                // The combo is set back to frmInf.Asi so it shows the type actually in use, even
                // after a failure.
                cbChartType.SelectedValue = frmInf.Asi;
                chartPnl.Invalidate();
            }
            if (((mdiParent)MdiParent).ReconnectComplete)
            {
                ((mdiParent)MdiParent).ReconnectProc();
            }
        }
        /// <summary>
        /// 表本数コンボボックスドロップダウンイベント
        /// </summary>
        private void CbDispCount_DropDown(object sender, EventArgs e)
        {
            // Ignored during an update so the text is not cleared while another handler is writing
            // it.
            if (setFlg)
                return;
            // The text is saved and cleared so the full list is shown, and dispCountFlg arms
            // ChgDispCount for the choice that follows.
            dispCountOld = cbDispCount.Text;
            cbDispCount.Text = "";
            dispCountFlg = true;
        }
        /// <summary>
        /// 表本数コンボボックスドロップダウンクローズイベント
        /// </summary>
        private void CbDispCount_DropDownClosed(object sender, EventArgs e)
        {
            // Reached when no list item was picked and the text changed from the saved value.
            if (cbDispCount.SelectedIndex == -1 && dispCountOld != cbDispCount.Text)
            {
                // Textがブランクの場合
                if (cbDispCount.Text == "" && dispCountOld != "")
                {
                    // An untouched, cleared box gets its old text back, for example "100" when the
                    // list is closed without a choice.
                    cbDispCount.Text = dispCountOld;
                }
                else
                {
                    // Otherwise the applied count is shown first, and ChgDispCount returns early
                    // if setFlg or dispCountFlg blocks it.
                    cbDispCount.Text = frmInf.AsiCount.ToString();
                    ChgDispCount();
                }
            }
            else
            {
                // コンボボックスを戻す
                if (cbDispCount.Text != "")
                {
                    // A non-empty text that differs from the applied count is rolled back to the
                    // saved text.
                    if (cbDispCount.Text != frmInf.AsiCount.ToString())
                    {
                        cbDispCount.Text = dispCountOld;
                    }
                }
            }
        }
        /// <summary>
        /// 表本数コンボボックス選択変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbDispCount_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Typed text that matches no item gives index -1 and is handled by the Leave and
            // Enter-key paths instead.
            if (cbDispCount.SelectedIndex == -1)
                return;
            // dispCountFlg must already be armed here, by DropDown or Enter; ChgDispCount clears
            // it in its finally block and the next line re-arms it.
            ChgDispCount();
            dispCountFlg = true;
        }
        /// <summary>
        /// 表本数コンボボックスエンターイベント
        /// </summary>
        private void CbDispCount_Enter(object sender, EventArgs e)
        {
            // The text on entry is saved and the flag armed so Leave can undo an edit that was
            // never confirmed.
            dispCountOld = cbDispCount.Text;
            dispCountFlg = true;
        }
        /// <summary>
        /// 表本数コンボボックスリーブイベント
        /// </summary>
        private void CbDispCount_Leave(object sender, EventArgs e)
        {
            // While armed, leaving restores the saved text and disarms, so a value typed without
            // Enter is discarded.
            if (dispCountFlg)
            {
                cbDispCount.Text = dispCountOld;
                dispCountFlg = false;
                return;
            }
            // Nothing is done when the text is non-empty and unchanged, or while an update holds
            // setFlg.
            if ((cbDispCount.Text != "" && cbDispCount.Text == dispCountOld) || setFlg)
                return;

            ChgDispCount();
        }
        /// <summary>
        /// 表本数コンボボックスKeyPressイベント
        /// </summary>
        private void CbDispCount_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Return)
            {
                // Enter confirms the typed text: it is saved as the old value and applied, then
                // the flag is re-armed for the Leave that follows.
                dispCountOld = cbDispCount.Text;
                ChgDispCount();
                dispCountFlg = true;
            }
        }
        /// <summary>
        /// 表本数コンボボックス変更メソッド
        /// </summary>
        private void ChgDispCount()
        {
            // Runs only when dispCountFlg is armed and no other update holds setFlg, so stray text
            // changes never reload the chart.
            if (setFlg || !dispCountFlg)
                return;
            try
            {
                setFlg = true;
                // Typed text with no selected item must be digits only and lie between 10 and 500.
                if (cbDispCount.SelectedItem == null)
                {
                    var flg = Regex.IsMatch(cbDispCount.Text, "^[0-9]+$");
                    // The regex test comes first so Parse never sees non-digits.
                    if (!flg || System.Int32.Parse(cbDispCount.Text) < 10 || System.Int32.Parse(cbDispCount.Text) > 500)
                    {
                        MessageBox.Show("本数は10～500の間で入力して下さい。", "本数指示エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        // Bad text is clamped, for example "abc" or "5" to "10" and "900" to
                        // "500", then applied below.
                        if (!flg || System.Int32.Parse(cbDispCount.Text) < 10)
                        {
                            cbDispCount.Text = "10";
                        }
                        else
                        {
                            cbDispCount.Text = "500";
                        }
                        dispCountOld = cbDispCount.Text;
                        cbDispCount.Focus();
                    }
                }

                // A selected item wins over the text; when its count equals AsiCount, the early
                // return still runs the finally block.
                if (cbDispCount.SelectedIndex != -1)
                {
                    if (frmInf.AsiCount == System.Int32.Parse(cbDispCount.SelectedItem.ToString()))
                        return;
                    frmInf.AsiCount = System.Int32.Parse(cbDispCount.SelectedItem.ToString());
                }
                else
                {
                    // An empty text or an unchanged count leaves the chart as it is.
                    if (cbDispCount.Text == "" || frmInf.AsiCount == System.Int32.Parse(cbDispCount.Text))
                        return;
                    frmInf.AsiCount = System.Int32.Parse(cbDispCount.Text);
                }

                // The chart is reloaded at the new count, then the Y range and layout are
                // recomputed in that order.
                SetInitLoad(frmInf.Asi);
                // YscaleView
                SetYrangeView();
                // 表示調整
                SetDispAdjust();
                return;
            }
            catch (Exception ex)
            {
                Log4e.err("ChgDispCount Exception=>", ex.Message, ex.StackTrace);
                return;
            }
            finally
            {
                // The text and saved value are always synced to the applied count, and both flags
                // are cleared.
                cbDispCount.Text = frmInf.AsiCount.ToString();
                dispCountOld = frmInf.AsiCount.ToString();
                chartPnl.Invalidate();
                setFlg = false;
                dispCountFlg = false;
            }
        }
        #region "チェックボックス"
        /// <summary>
        /// 日付表示チェックボックスイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbDatePriceDisp_CheckedChanged(object sender, EventArgs e)
        {
            // Date and price labels are redrawn with the chart's current Graphics3D, then the
            // chart is repainted.
            DatePriceDisp(chartPnl.Graphics3D);
            chartPnl.Invalidate();
        }

        /// <summary>
        /// ヒントチェックボックスイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbDispTips_CheckedChanged(object sender, EventArgs e)
        {
            // Tip settings are rebuilt from the checkbox before the repaint.
            InitDispTips();
            chartPnl.Invalidate();
        }

        /// <summary>
        /// ライン描画チェックボックスイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbLine_CheckedChanged(object sender, EventArgs e)
        {
            // The line tool follows the checkbox, and the line and comment options share one
            // context menu.
            drawLine1.EnableDraw = cbLine.Checked;
            if (cbLine.Checked)
            {
                // The cursor tool is turned off so right clicks go to the menu instead of the
                // crosshair.
                cursorTool1.Active = false;
                chartPnl.ContextMenuStrip = contextMenuStrip1;
            }
            else
            {
                // 描画線削除
                DelDrawLine();
                // 右クリックメニュー使用可否
                if (!cbComment.Checked)
                {
                    // The menu is removed only when comments are also off.
                    chartPnl.ContextMenuStrip = null;
                }
            }
        }

        /// <summary>
        /// 説明文チェックボックスイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbExplan_CheckedChanged(object sender, EventArgs e)
        {
            // The explanation text is drawn in ChartPnl_BeforeDrawSeries when cbExplan is checked,
            // so a repaint is all that is needed.
            chartPnl.Invalidate();
        }

        /// <summary>
        /// コメント追記チェックボックスイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbComment_CheckedChanged(object sender, EventArgs e)
        {
            if (cbComment.Checked)
            {
                // Same menu handling as CbLine_CheckedChanged, with the roles of the two
                // checkboxes swapped.
                cursorTool1.Active = false;
                chartPnl.ContextMenuStrip = contextMenuStrip1;
            }
            else
            {
                // コメント削除
                DelComment();
                // 右クリックメニュー使用可否
                if (!cbLine.Checked)
                {
                    // The menu is removed only when line drawing is also off.
                    chartPnl.ContextMenuStrip = null;
                }
            }
        }
        /// <summary>
        /// コラムチェックボックスイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbArticle_CheckedChanged(object sender, EventArgs e)
        {
            // Any owned commentary window is closed and disposed whichever way the box is toggled;
            // a later left click opens a new one.
            if (OwnedForms.Length > 0)
            {
                foreach (Form f in OwnedForms)
                {
                    if (f is LiteralBodyFrm)
                    {
                        f.Close();
                        f.Dispose();
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// チャート書き込み前のイベント
        /// </summary>
        private void ChartPnl_BeforeDraw(object sender, Graphics3D g)
        {
        }

        /// <summary>
        /// チャート軸書き込み前のイベント
        /// </summary>
        private void ChartPnl_BeforeDrawAxes(object sender, Graphics3D g)
        {
        }
        /// <summary>
        /// チャートデータ書き込み前のイベント
        /// </summary>
        private void ChartPnl_BeforeDrawSeries(object sender, Graphics3D g)
        {
            // プログレスバー表示中は終了
            if (waitFlg)
                return;

            // ローソク足の幅調整
            SetSeriesWidth();
            // 座標軸・目盛線設定
            SetAxisLine(g);
            // 価格軸日付軸表示判定
            SetLabelVisible(g);
            // ｙrange表示判定
            var now_size = SetTitleVisible(g);
            // 説明文表示
            if (cbExplan.Checked)
                SetAnnoExplan(g, now_size);

            // 出来高表示エリア
            if (cpParam != null && cpParam.rbName == "rbPriVol" && mainSeries != null && mainSeries.XValues.Count > 0)
            {
                // The price-volume area is laid out only in the rbPriVol style and only when the
                // main series has points.
                SetPriVolRect(g);
            }
            else
            {
                // Outside that style the top axis is hidden.
                chartPnl.Axes.Top.Visible = false;
            }
            // Drawn before the date and price labels on each repaint.
            SetNewTriangle(g);
            // 日付時系列価格表示
            DatePriceDisp(g);
            // 現在表示エリアに色付け
            if (frmInf.Asi == Chartinf.AsiType.area)
            {
                // In area style, every SeriesRegionTool with a Tag has its bounds widened one
                // point past the visible window, for example PosMin 20 and PosMax 119 give 19 to
                // 120.
                foreach (var obj in chartPnl.Chart.Tools)
                {
                    if ((obj is SeriesRegionTool) && (((SeriesRegionTool)obj).Tag != null))
                    {
                        var target = obj as SeriesRegionTool;
                        target.LowerBound =  PosMin - 1;
                        target.UpperBound = PosMax + 1;
                    }
                }
            }
            //　コメント移動判定
            MoveComment();
            // プリント判定
            SetPrint();
        }

        /// <summary>
        /// チャートデータ書き込み後のイベント
        /// </summary>
        private void ChartPnl_AfterDraw(object sender, Graphics3D g)
        {
            // プログレスバー表示中は終了
            if (waitFlg)
                return;
            // 上部ラベル文字列設定リスト
            TopLabelPosList = new List<int>();
            // チャートアラートライン設定（上部ラベル以外）
            SetChartAlertLtrl(g);
        }

        /// <summary>
        /// チャートマウスホイールイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chart_MouseWheel(object sender, MouseEventArgs e)
        {
            // The current window is copied so the shifted range can be checked before anything
            // changes.
            int tempEnd = PosMax;
            int tempStart = PosMin;
            // One wheel notch of 120 moves the window one bar; integer division turns 240 into 2
            // and 60 into 0, and a positive delta shifts the window to the right.
            int MoveCount = e.Delta / 120;

            // 表本数を下回ると非処理 または データ数超えると非処理
            if (tempStart + MoveCount < 0 || tempEnd + MoveCount > hScrollBar1.Maximum)
                return;

            // Reached only when the shifted window stays between 0 and the scroll bar's maximum;
            // the axis is moved first, then the stored positions.
            SetMinMaxBottom(tempStart + MoveCount, tempEnd + MoveCount);
            PosMin += MoveCount;
            PosMax += MoveCount;
            // スクロールバー調整
            if (chartPnl.Axes.Bottom.Maximum < 0)
            {
                // A negative axis maximum or minimum clamps the stored position to 0 before the
                // scroll bar is synced.
                PosMax = 0;
            }
            if (chartPnl.Axes.Bottom.Minimum < 0)
            {
                PosMin = 0;
            }
            // The scroll bar, then the Y range view, are updated from the new PosMin and PosMax.
            SetHorScrollBar();
            // YscaleView
            SetYrangeView();
            chartPnl.Invalidate();
        }

        /// <summary>
        /// 横スクロールバースクロールイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            // setFlg blocks nested scroll events, and waitFlg stops the draw handlers while the
            // window is moving.
            if (setFlg)
                return;
            try
            {
                setFlg = true;
                waitFlg = true;

                // Events that don't change the value skip the recalculation but still repaint in
                // finally.
                if (e.NewValue - e.OldValue != 0)
                {
                    PosMin = e.NewValue;
                    // The window always spans AsiCount bars from the new value, for example a
                    // value of 50 with 100 bars gives 50 to 149.
                    PosMax = e.NewValue + frmInf.AsiCount - 1;
                    SetMinMaxBottom(PosMin, PosMax);
                    // This return still runs the finally block, which clears both flags and
                    // repaints.
                    if (PosMax < 0)
                        return;
                    // YscaleView
                    SetYrangeView();
                }
            }
            catch (Exception ex)
            {
                Log4e.err("HScrollBar1_Scroll Exception=>", ex.Message, ex.StackTrace);
                return;
            }
            finally
            {
                setFlg = false;
                waitFlg = false;
                chartPnl.Invalidate();
            }
        }

        /// <summary>
        /// チャートクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chart_Click(object sender, MouseEventArgs e)
        {
            // menuFlg is cleared on each click; only the right-click branch below sets it, which
            // keeps Chart_ClickOff from closing the menu.
            menuFlg = false;
            if ((cbLine.Checked || cbComment.Checked) && e.Button == MouseButtons.Right)
            {
                // In line or comment mode a right click is kept for the context menu: tips and
                // cursor are hidden, and the click point is stored in point.
                menuFlg = true;
                OnOffDispTips(false);
                OnOffDispTipsXY(false);
                cursorTool1.Active = false;
                point = e.Location;
                return;

            }
            // commentFlg is set by a left click on a comment; while it is set, chart clicks only
            // hide tips and cursor.
            if (commentFlg)
            {
                OnOffDispTips(false);
                OnOffDispTipsXY(false);
                cursorTool1.Active = false;
                return;
            }

            // コンボチャートの場合は終了
            if (mainSeries != null)
            {
                // Combo charts have no cursor or tip handling.
                if (mainSeries.Title == "rbStyleCombo" || mainSeries.Title == "rbStyleComboSaya")
                {
                    return;
                }
            }

            // Pixel coordinates are turned into axis values; X becomes a bar index once rounded.
            double cursor_x = chartPnl.Axes.Bottom.CalcPosPoint(e.X);
            double cursor_y = chartPnl.Axes.Left.CalcPosPoint(e.Y);

            // Rounding picks the nearest bar, for example 12.6 gives 13; Math.Round rounds halves
            // to even, so 12.5 gives 12.
            int arrayPos = int.Parse(Math.Round(cursor_x, 0).ToString());

            // 解説文がある かつ 解説文表示チェックがある かつ　クリックボタンが左 かつ　メニュー画面がチャート画面 かつ　表示タイプが日足 場合はコラムフォームの表示制御
            if (mstRefcd.chtltrl != "" && cbArticle.Checked && e.Button == MouseButtons.Left && formIdent == mdiParent.FORM_IDENT.CHART && cbChartDist.SelectedValue.ToString() == "D" && arrayPos >= 0 && viewVolumeData.Count > arrayPos)
            {
                // Only this commentary branch checks the connection, because it may fetch text for
                // the clicked date.
                if (!((mdiParent)MdiParent).ConnectCheck())
                {
                    return;
                }

                LiteralBodyFrm lit;
                // With no owned form, a new commentary window is built for the clicked bar's date;
                // otherwise the first owned form is taken as the open commentary window and only
                // its data is changed.
                if (OwnedForms.Length == 0)
                {
                    // 解説文のプレビュー画面を開く
                    lit = new LiteralBodyFrm(mstRefcd.chtltrl, (viewVolumeData[arrayPos].tdate), stockInfoList[0].Caption, "C", this, false);
                    // A Cancel result set while the window is built means it could not be
                    // prepared, so it is closed and disposed instead of shown.
                    if (lit.DialogResult != DialogResult.Cancel)
                    {
                        lit.formIdent = mdiParent.FORM_IDENT.CHART_BODY;
                        lit.nWorkSpace = nWorkSpace;
                        lit.Owner = this;
                        // The window subscribes to color changes and logs which commentary was
                        // opened.
                        Program.mctrl.setColorHandler += lit.SetEventColor;
                        // ログの収集
                        lit.OutputLtrlLog(mstRefcd.chtltrl);
                    }
                    else
                    {
                        lit.Close();
                        lit.Dispose();
                        lit = null;
                    }
                }
                else
                {
                    lit = (LiteralBodyFrm)OwnedForms[0];
                    lit.ChangeData(mstRefcd.chtltrl, (viewVolumeData[arrayPos].tdate));
                }
                if (lit != null)
                {
                    // Shown without blocking, so the user can keep clicking bars to change its
                    // date.
                    lit.Show();
                }
                if (((mdiParent)MdiParent).ReconnectComplete)
                {
                    ((mdiParent)MdiParent).ReconnectProc();
                }
            }
            else
            {
                // グラフより右左にある場合は終了
                if (!IsChartPnlArea(e.X, e.Y))
                {
                    // Clicks outside the plot area hide tips and cursor.
                    OnOffDispTips(false);
                    OnOffDispTipsXY(false);
                    cursorTool1.Active = false;
                    return;
                }
                // ポインターの座標(y値だけ無理やり)
                cursorTool1.YValue = cursor_y;
                cursorTool1.XValue = cursor_x;

                // A left click shows a vertical cursor; tips are placed with mouseX and mouseY
                // saved by Mouse_Move, not with this event's coordinates.
                if (e.Button == MouseButtons.Left)
                {
                    // 縦カーソル
                    cursorTool1.Style = CursorToolStyles.Vertical;
                    // ポインターの座標(y値だけ無理やり)
                    cursorTool1.YValue = cursor_y;
                    cursorTool1.XValue = cursor_x;
                    // ポインターを表示　表示ONだとラインの上に表示され邪魔かも
                    cursorTool1.Active = true;
                    OnOffDispTipsXY(false);
                    if (cbDispTips.Checked)
                    {
                        SetDispTipsInit(arrayPos, mouseX, mouseY, true);
                    }
                }
                else if(e.Button == MouseButtons.Right)
                {
                    // 十字カーソル
                    cursorTool1.Style = CursorToolStyles.Both;
                    // ポインターの座標(y値だけ無理やり)
                    cursorTool1.YValue = cursor_y;
                    cursorTool1.XValue = cursor_x;
                    // ポインターを表示　表示ONだとラインの上に表示され邪魔かも
                    cursorTool1.Active = true;

                    // A right click shows the crosshair with X/Y tips instead of the normal tips.
                    OnOffDispTips(false);
                    SetDispTipsXY(arrayPos, mouseX, mouseY);
                    chartPnl.Invalidate();
                }
                else
                {
                    // ポインターを非表示
                    cursorTool1.Active = false;
                    // Any other button hides the cursor and both tip kinds.
                    OnOffDispTips(false);
                    OnOffDispTipsXY(false);
                }
            }

        }

        /// <summary>
        /// チャートクリックOFFイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chart_ClickOff(object sender, MouseEventArgs e)
        {
            // The context menu is closed on release unless a right click for the menu set menuFlg;
            // the flag is then set so a second release does not close it again.
            if (!menuFlg)
            {
                contextMenuStrip1.Close();
                menuFlg = true;
            }
        }

        /// <summary>
        /// マウスムーブイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Mouse_Move(object sender, MouseEventArgs e)
        {
            // Move events at the same position are ignored; otherwise the position is saved for
            // Chart_Click's tip placement.
            if(mouseX == e.X && mouseY == e.Y)
            {
                return;
            }
            mouseX = e.X;
            mouseY = e.Y;

            // Moving clears menuFlg, so the next release outside a menu click closes the context
            // menu.
            menuFlg = false;
            if (commentFlg)
            {
                // While a comment is selected, tips and cursor stay hidden.
                OnOffDispTips(false);
                OnOffDispTipsXY(false);
                cursorTool1.Active = false;
                return;
            }
            // ラインチェックボックスONで右クリックの時は終了
            if (cbLine.Checked && e.Button == MouseButtons.Right)
            {
                // Right-dragging in line mode is left to line drawing, so tips and cursor are
                // hidden.
                OnOffDispTips(false);
                OnOffDispTipsXY(false);
                cursorTool1.Active = false;
                return;
            }
            // チャート範囲外
            if (!IsChartPnlArea(e.X, e.Y))
            {
                OnOffDispTips(false);
                OnOffDispTipsXY(false);
                cursorTool1.Active = false;
                return;
            }
            // ポインターの初期化
            var arrayPos = int.Parse(Math.Round(chartPnl.Axes.Bottom.CalcPosPoint(e.X), 0).ToString());

            // Normal tips are shown for left drags and for moves where the event button equals the
            // buttons currently held, as when nothing is pressed; the last argument is true only
            // when a button is pressed.
            if ((e.Button != MouseButtons.Middle && e.Button != MouseButtons.Right && e.Button == Control.MouseButtons) || e.Button == MouseButtons.Left)
            {
                OnOffDispTipsXY(false);
                SetDispTipsInit(arrayPos, mouseX, mouseY, (e.Button != MouseButtons.None));
            }
            else if (e.Button == MouseButtons.Right)
            {
                // A right drag shows X/Y tips in place of the normal ones.
                OnOffDispTips(false);
                SetDispTipsXY(arrayPos, mouseX, mouseY);
            }
            else
            {
                // Middle-button moves hide both kinds of tips.
                OnOffDispTips(false);
                OnOffDispTipsXY(false);
            }

            // カーソルラインを描く
            if (e.Button != MouseButtons.None && e.Button != MouseButtons.Middle)
            {
                // 右クリックなら
                if (e.Button == MouseButtons.Right)
                {
                    // 十字カーソル
                    cursorTool1.Style = CursorToolStyles.Both;
                }
                else
                {
                    // 縦カーソル
                    cursorTool1.Style = CursorToolStyles.Vertical;
                }
                // The cursor is visible only while the left or right button is held: a crosshair
                // for right, a vertical line otherwise.
                cursorTool1.Active = true;
            }
            else
            {
                // カーソル非表示
                cursorTool1.Active = false;
            }
        }

        /// <summary>
        /// コメントクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Comment_Click(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // A right click on a comment sets menuFlg so Chart_ClickOff leaves the context
                // menu open.
                menuFlg = true;
            }
            else if (e.Button == MouseButtons.Left)
            {
                // A left click selects the comment; the set commentFlg makes Chart_Click and
                // Mouse_Move keep tips and cursor hidden.
                commentFlg = true;
            }
            // ヒントとY軸ツールチップを非表示
            OnOffDispTips(false);
            OnOffDispTipsXY(false);
            // カーソルツールを非表示
            cursorTool1.Active = false;
            // The click position is stored for the context menu actions that follow.
            point = e.Location;
        }
    }
}
