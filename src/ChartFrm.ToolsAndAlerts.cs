/*
 * Sets up and resets the TeeChart tools of a chart window, sizes its fonts to the window, and
 * drives blinking price-alert lines. SetChartInit clears the series, the stored data, the tools
 * and the annotations before a reload, and SetChartTool builds the reusable "no data" annotation
 * and clip and applies the user's colours. Alerts flow in a fixed order. SetEventChartAlert queues
 * SetChartAlert on the UI thread, which builds one ColorLine per matching user alert.
 * UpdChartAlert re-checks those lines against each new close, and SetChartTimer starts a
 * thread-pool timer whose TimerTask recolours the lines until a tick limit is passed.
 * SetChartAlertLtrl and DatePriceDisp draw with a supplied Graphics3D. The context-menu handlers
 * copy and paste trend lines and comment rectangles through the shared selLine, selComment,
 * copyLine and copyComment fields and the stored click point.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

using MessageBox = System.Windows.Forms.MessageBox;
using Font = System.Drawing.Font;
using Cursor = System.Windows.Forms.Cursor;
using Cursors = System.Windows.Forms.Cursors;
using DrawingPoint = System.Drawing.Point;

using zenlezo.Properties;
using Steema.TeeChart.Tools;
using Steema.TeeChart.Drawing;
using Steema.TeeChart;
using Steema.TeeChart.Styles;

namespace zenlezo
{
    public partial class ChartFrm : EpForm
    {
        /// <summary>
        /// Identifies the current blink run: TimerTask compares the state it receives with this
        /// field and drops callbacks from any earlier timer, so only the newest SetChartTimer call
        /// drives the colours.
        /// </summary>
        private TimerState alertTimerState;

        /// <summary>
        /// チャートツールの初期設定を行います。
        /// （ツールの表示状態、利用可否など）
        /// </summary>
        private void SetChartTool()
        {
            //情報表示初期化
            InitPriceDisp();
            InitDispTips();
            InitDispTipsXY();

            //「該当データなし」初期化
            if (annoNon == null)
            {
                // The annotation is created only on the first call; later calls reuse the same
                // instance and only reset its Active flag below.
                annoNon = new Steema.TeeChart.Tools.Annotation(chartPnl.Chart)
                {
                    Left = 20,
                    Top = 20,
                    TextAlign = StringAlignment.Near,
                    AutoSize = true
                };
                annoNon.Shape.Shadow.Visible = false;
                annoNon.Shape.Brush.Color = Color.Snow;
                // Font name and size come from nonDataFont, while colour, shadow and transparency
                // are fixed here.
                annoNon.Shape.Font.Name = nonDataFont.Name;
                annoNon.Shape.Font.Size = nonDataFont.Size;
                annoNon.Shape.Font.Brush.Color = Color.Black;
                annoNon.Shape.Transparency = 0;//透過
                annoNon.Shape.TextFormat = TextFormat.Normal;
                annoNon.Shape.ShapeStyle = TextShapeStyle.Rectangle;
            }
            // Hidden on every setup; SetChartNonData is what turns it back on when the data is
            // empty.
            annoNon.Active = false;

            //クリップ
            if (clip == null)
            {
                // Created once and kept across calls, like annoNon.
                clip = new ClipSeries(chartPnl.Chart);
            }

            //基準値調整
            scaleParamList = new System.Collections.Generic.List<Master.ScaleParam>();

            //表示色反映
            SetGridColor(Program.masterStorage.GetUserRgbTrgDetail(Program.masterStorage.mstUsrId.colorid, "C", Master.ColorControlList["grid"]));
            // Each colour setter uses the same lookup as the grid colour above: the user's
            // colorid, category "C", and the control key from ColorControlList.
            SetDateColor(Program.masterStorage.GetUserRgbTrgDetail(Program.masterStorage.mstUsrId.colorid, "C", Master.ColorControlList["date"]));
            SetOHLCColor(Program.masterStorage.GetUserRgbTrgDetail(Program.masterStorage.mstUsrId.colorid, "C", Master.ColorControlList["ohlc"]));
            SetDatePriceColor(Program.masterStorage.GetUserRgbTrgDetail(Program.masterStorage.mstUsrId.colorid, "C", Master.ColorControlList["dateprice"]));
            SetPriceDispColor(Program.masterStorage.GetUserRgbTrgDetail(Program.masterStorage.mstUsrId.colorid, "C", Master.ColorControlList["pricedisp"]));

            //トレンドラインチャートの初期化
            drawLine1.Pen.Color = Master.GetRgbColor(Master.ColorControlList["trendline"], Master.RGBNo.RGB01);
            // Both colour and width come from the RGB01 entry of the "trendline" key, so trend
            // lines follow the user's colour settings.
            drawLine1.Pen.Width = Master.GetRgbLineWidth(Master.ColorControlList["trendline"], Master.RGBNo.RGB01);
            // Trend-line drawing follows the cbLine check box; the context menu also uses that box
            // to decide whether a selected line counts.
            drawLine1.EnableDraw = cbLine.Checked;
            drawLine1.SelectNewLines = false;

            // The bottom and top axes are tied to the left axis as partner.
            chartPnl.Axes.Bottom.UsePartnerAxis = true;
            chartPnl.Axes.Bottom.PartnerAxis = chartPnl.Axes.Left;
            chartPnl.Axes.Top.UsePartnerAxis = true;
            chartPnl.Axes.Top.PartnerAxis = chartPnl.Axes.Left;
            // Top-axis labels are produced by GetAxisDrawLabelTop; this subscription is added each
            // time SetChartTool runs.
            chartPnl.Axes.Top.GetAxisDrawLabel += new GetAxisDrawLabelEventHandler(GetAxisDrawLabelTop);
        }

        /// <summary>
        /// 該当データなしチャートを初期化
        /// </summary>
        /// <param name="msg">データなし時に表示するメッセージ</param>
        /// <param name="flg">汎用表示　true：汎用表示 msgを起点に表示（デフォルト：該当データなし）</param>
        private void SetChartNonData(string msg = "該当データなし", bool flg = false)
        {
            //該当データなし設定
            if (flg)
            {
                // With flg set, msg is shown as given and errFlg is raised, and none of the data
                // lists are checked.
                annoNon.Text = msg;
                annoNon.Active = true;
                errFlg = true;
            }
            else
            {
                // For the chart type named "サヤチャート" this branch only ever turns the annotation on;
                // turning it off relies on the earlier reset in SetChartInit.
                if(frmInf.FunctionInfo.ChartTypeNm == "サヤチャート")
                {
                    // For rbStyleSayaCandle only viewVolumeDataSaya is checked; for the combo,
                    // up/down and combo-saya styles the message appears only when both
                    // viewVolumeData and viewVolumeDataSub are empty or null.
                    if ((stockInfoList[0].DispStyle == "rbStyleSayaCandle" && (viewVolumeDataSaya == null || viewVolumeDataSaya.Count == 0)) ||
                        ((stockInfoList[0].DispStyle == "rbStyleCombo"|| stockInfoList[0].DispStyle == "rbStyleUpDn" || stockInfoList[0].DispStyle == "rbStyleComboSaya") && (viewVolumeData == null || viewVolumeData.Count == 0) && (viewVolumeDataSub == null || viewVolumeDataSub.Count == 0)))
                    {
                        annoNon.Text = msg;
                        annoNon.Active = true;
                    }
                }
                else if (frmInf.FunctionInfo.ChartTypeNm != "サヤチャート")
                {
                    if (viewVolumeData == null || viewVolumeData.Count == 0)
                    {
                        // The first stock's caption is put before the message, so the default text
                        // reads as the caption followed by "該当データなし".
                        annoNon.Text = stockInfoList[0].Caption + msg;
                        annoNon.Active = true;
                    }
                    //該当データなし以外は初期化
                    else
                    {
                        // When data exists, the text is cleared and the annotation hidden, so an
                        // earlier message doesn't remain.
                        annoNon.Text = "";
                        annoNon.Active = false;
                    }
                }
            }
        }

        /// <summary>
        /// チャート初期表示条件（チャートフォント・チャートスタイル等）を設定します。
        /// </summary>
        /// <param name="refreshFlg">リフレッシュフラグ</param>
        private void SetChartInit(bool refreshFlg = false)
        {
            //リフレッシュ中断
            if (timer != null)
            {
                // Pauses the alert blink timer without disposing it, so no TimerTask recolouring
                // runs during the reload; SetChartTimer later disposes and replaces it.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            
            //フォント設定
            SetFontName();
            // Sizes depend on the panel's share of the screen, so they are applied before
            // SetDateValueText measures the grid text.
            SetFontSize();

            //イベント動作フラグの初期化
            textChgFlg = false;
            // textChgFlg stays false while SetLastData and SetDateValueText update the grid, so
            // code that reads the flag sees these programmatic changes as distinct from later
            // ones.
            SetLastData("", true);
            SetDateValueText();
            textChgFlg = true;

            //エラーフラグの初期化
            errFlg = false;

            //該当データなし初期化
            annoNon.Active = false;

            //マックス、ミニマム注釈の初期化
            annoMax.Active = false;
            annoMin.Active = false;
            
            // The Tags hold bar indices for the high and low annotations; null makes DatePriceDisp
            // hide them until new indices are assigned.
            annoMax.Tag = null;
            annoMin.Tag = null;

            //保存用データの初期化
            viewVolumeData = new List<DataStorage.CHART_DATA>();
            // Fresh empty lists mean SetChartNonData and DatePriceDisp treat the chart as having
            // no data until the next load fills them.
            viewVolumeDataSub = new List<DataStorage.CHART_DATA>();
            viewVolumeDataSaya = new List<DataStorage.CHART_DATA>();
            snapData = new DataStorage.QUOTE_DATA();
            snapDataSub = new DataStorage.QUOTE_DATA();
            baseVolumeData = new DataStorage.CHART_DATA();

            //その他
            DelComment();
            // Removes user comments and drawn trend lines along with the data.
            DelDrawLine();

            //サヤチャートツールの初期化
            for (int cnt = chartPnl.Chart.Tools.Count - 1; cnt >= 0; cnt--)
            {
                // Iterates backward so disposing entries doesn't skip any; only region tools that
                // carry a Tag are removed, so untagged ones survive the reset.
                if (chartPnl.Chart.Tools[cnt] is SeriesRegionTool tool && tool.Tag != null)
                {
                    tool.Dispose();
                }
            }
            
            //メインシリーズの初期化
            mainSeries?.Clear();
            
            //自由項目チャートの初期化
            chartPnl.Series.Clear(true);
            //ダミーポイント追加（初期表示なし時右軸・下軸の描画設定が正しく行われなくなるのを防ぐ）
            chartPnl.Series.Add(dummyPoint);
            
            //Y軸設定初期化
            chartPnl.Axes.Left.Labels.OnAxis = true;
            // Left-axis ticks appear only where labels are drawn.
            chartPnl.Axes.Left.TickOnLabelsOnly = true;
            
            //X軸設定初期化
            chartPnl.Axes.Bottom.Labels.Visible = false;
            chartPnl.Axes.Bottom.Labels.OnAxis = true;
            // Bottom-axis labels start hidden, with the same on-axis and labels-only tick settings
            // as the left axis.
            chartPnl.Axes.Bottom.TickOnLabelsOnly = true;
            
            //横軸ラベルをY軸対称にしたい場合はtrue、左寄りにしたい場合はfalse
            chartPnl.Axes.Bottom.Labels.AutoSize = true;

            //ラベル設定初期化
            BottomLabels.Clear();

            //チャートの表示情報も初期化
            chartPnl.Axes.Left.Visible = false;
            // All three axes are hidden until later drawing code makes them visible again.
            chartPnl.Axes.Right.Visible = false;
            chartPnl.Axes.Bottom.Visible = false;

            //移動平均線（表示設定＞系列表示）などが削除されずに残るのを防ぐ
            chartPnl.Axes.Custom.Clear();
        }

        /// <summary>
        /// チャートタイトルを取得
        /// </summary>
        /// <returns></returns>
        private string GetTitle()
        {
            // Builds the window title from the first stock's caption and the data count; a spread
            // chart joins the second stock's caption with "・", e.g. "A・B [300]" versus "A [300]"
            // for a normal chart.
            string caption = Commons.GetCaption(stockInfoList[0].DeliveryMonth, mstRefcd, false, false);
            if (frmInf.FunctionInfo.ChartTypeNm == "サヤチャート")
            {
                caption = caption + "・" + Commons.GetCaption(stockInfoList[1].DeliveryMonth, mstRefcdSub, false, false)
                                 + " [" + frmInf.DataCnt.Value + "]";
            }
            else
            {
                caption = caption + " [" + frmInf.DataCnt.Value + "]";
            }

            return caption;
        }

        /// <summary>
        /// フォント名を設定
        /// </summary>
        private void SetFontName()
        {
            // Axis labels take the chart font and every annotation takes annoFont; only names are
            // set here, and SetFontSize sets the sizes.
            chartPnl.Axes.Left.Labels.Font.Name = chartFont.Name;
            chartPnl.Axes.Bottom.Labels.Font.Name = chartFont.Name;
            chartPnl.Axes.Top.Labels.Font.Name = chartFont.Name;
            chartPnl.Axes.Right.Labels.Font.Name = chartFont.Name;
            annoMax.Shape.Font.Name = annoFont.Name;
            annoMin.Shape.Font.Name = annoFont.Name;
            anno.Shape.Font.Name = annoFont.Name;
            annoSub.Shape.Font.Name = annoFont.Name;
            annoCP.Shape.Font.Name = annoFont.Name;
            annoInd1.Shape.Font.Name = annoFont.Name;
            annoInd2.Shape.Font.Name = annoFont.Name;
            annoX.Shape.Font.Name = annoFont.Name;
            annoY.Shape.Font.Name = annoFont.Name;
        }

        /// <summary>
        /// 表示サイズ、フォントサイズを設定
        /// </summary>
        private void SetFontSize()
        {
            // Index 0–4 into the font-size arrays; 4, the largest class, is kept when the panel is
            // at least two thirds of the screen in both width and height.
            var windowSize = 4;
            // Automatic sizing applies only under an MDI parent whose blnAutoFont is on; otherwise
            // the middle size, 2, is used.
            if (MdiParent != null && ((mdiParent)MdiParent).blnAutoFont)
            {
                Screen sc = Screen.FromControl(this);
                // Integer division, and either dimension can lower the class: on a 1920×1080
                // screen, a 500×400 panel passes the 1/6 test (320, 180) but fails the 1/3 test
                // (640 > 500), giving class 1.
                if (sc.Bounds.Width / 6 > chartPnl.Width || sc.Bounds.Height / 6 > chartPnl.Height)
                {
                    windowSize = 0;
                }
                else if (sc.Bounds.Width / 3 > chartPnl.Width || sc.Bounds.Height / 3 > chartPnl.Height)
                {
                    windowSize = 1;
                }
                else if (sc.Bounds.Width / 2 > chartPnl.Width || sc.Bounds.Height / 2 > chartPnl.Height)
                {
                    windowSize = 2;
                }
                else if (sc.Bounds.Width / 6 * 4 > chartPnl.Width || sc.Bounds.Height / 6 * 4 > chartPnl.Height)
                {
                    // 1/6 × 4 is two thirds, e.g. 1280×720 on a 1920×1080 screen; smaller panels
                    // that passed every earlier test get class 3.
                    windowSize = 3;
                }
            }
            else
            {
                windowSize = 2;
            }
            // All three size arrays are indexed by the same class, so each needs at least five
            // entries.
            chartFont.Size = chartFontArr[windowSize];
            annoFont.Size = annoFontArr[windowSize];
            alertFont.Size = alertFontArr[windowSize];
            chartPnl.Axes.Left.Labels.Font.Size = chartFont.Size;
            chartPnl.Axes.Bottom.Labels.Font.Size = chartFont.Size;
            chartPnl.Axes.Top.Labels.Font.Size = chartFont.Size;
            chartPnl.Axes.Right.Labels.Font.Size = chartFont.Size;
            // Custom axes, which carry the extra indicator series, get the same label size as the
            // main axes.
            foreach (Axis axisCustom in chartPnl.Axes.Custom)
            {
                axisCustom.Labels.Font.Size = chartFont.Size;
            }
            annoMax.Shape.Font.Size = annoFont.Size;
            annoMin.Shape.Font.Size = annoFont.Size;
            anno.Shape.Font.Size = annoFont.Size;
            annoSub.Shape.Font.Size = annoFont.Size;
            annoCP.Shape.Font.Size = annoFont.Size;
            annoInd1.Shape.Font.Size = annoFont.Size;
            annoInd2.Shape.Font.Size = annoFont.Size;
            annoX.Shape.Font.Size = annoFont.Size;
            annoY.Shape.Font.Size = annoFont.Size;
        }

        /// <summary>
        /// 日付テキスト表示コントロールの日付、時刻の文字幅調整
        /// </summary>
        private void SetDateValueText()
        {
            int dataWidth = 90;
            int timeWidth = 80;
            int minimumWidth = 60;
            if (dataGridView1.RowCount == 0)
            {
                // With no rows there is no cell text to measure, so the widths are left as they
                // are.
                return;
            }

            // The single row is stretched to the grid's full height.
            dataGridView1.Rows[0].Height = dataGridView1.Height;

            int FontSizeWidth = Commons.GetFontSizeWidth("日付 YYYY/MM/DD", dataGridView1.Font);
            // Each date and time column gets the larger of a fixed floor (90 and 80 px) and the
            // measured width of a sample label in the grid font.
            dataGridView1.Columns[0].MinimumWidth = dataWidth < FontSizeWidth ? FontSizeWidth : dataWidth;

            FontSizeWidth = Commons.GetFontSizeWidth("時刻 HH:mm:ss", dataGridView1.Font);
            dataGridView1.Columns[1].MinimumWidth = timeWidth < FontSizeWidth ? FontSizeWidth : timeWidth;

            // Columns 2–5 share one width measured from the text in cell 5 (with an extra argument
            // of 10); e.g. a measured 72 px beats the 60 px floor, so all four columns get 72.
            FontSizeWidth = Commons.GetFontSizeWidth(dataGridView1.Rows[0].Cells[5].Value.ToString(), dataGridView1.Font, 10);
            if (minimumWidth < FontSizeWidth)
            {
                dataGridView1.Columns[2].MinimumWidth = FontSizeWidth;
                dataGridView1.Columns[3].MinimumWidth = FontSizeWidth;
                dataGridView1.Columns[4].MinimumWidth = FontSizeWidth;
                dataGridView1.Columns[5].MinimumWidth = FontSizeWidth;
            }
            else
            {
                dataGridView1.Columns[2].MinimumWidth = minimumWidth;
                dataGridView1.Columns[3].MinimumWidth = minimumWidth;
                dataGridView1.Columns[4].MinimumWidth = minimumWidth;
                dataGridView1.Columns[5].MinimumWidth = minimumWidth;
            }
        }

        /// <summary>
        /// Can be called from any thread; BeginInvoke queues SetChartAlert on the UI thread with
        /// the first stock's code and delivery month, and any exception raised while queuing is
        /// logged with its message.
        /// </summary>
        public override void SetEventChartAlert()
        {
            try
            {
                this.BeginInvoke(new SetChartAlertDelegate(SetChartAlert), new object[] { stockInfoList[0].Refcd, stockInfoList[0].DeliveryMonth });
            }
            catch (Exception e)
            {
                Log4e.err("SetEventChartAlert Exception=>", e.Message);
            }
        }

        /// <summary>
        /// 対象銘柄のアラートを表示
        /// </summary>
        /// <param name="refCd">銘柄コード</param>
        /// <param name="dlvm">限月</param>
        private void SetChartAlert(string refCd, string dlvm)
        {
            try
            {
                //ローソク足以外なら処理しない
                if (stockInfoList[0].DispStyle != "candle")
                {
                    return;
                }

                bool timerFlg = false;
                //注文ライン削除
                for (int j = 0; j < chartPnl.Chart.Tools.Count; j++)
                {
                    // Every ColorLine is treated as an alert line and removed; j-- re-checks the
                    // same index because the loop treats disposal as removing the entry from
                    // Tools.
                    if (chartPnl.Chart.Tools[j] is ColorLine)
                    {
                        chartPnl.Chart.Tools[j].Dispose();
                        j--;
                    }
                }

                //終値取得
                double closeVal;
                // With no closes, the method returns after the old lines are gone, so no alert
                // lines are shown.
                if (mainSeries.YValues.Count == 0)
                {
                    return;
                }
                else
                {
                    closeVal = mainSeries.YValues.Last;
                }

                //対象銘柄のアラートに一致するものをカスタム線する
                for (int i = 0; i < Program.masterStorage.mstUsrAlt.Count; i++)
                {
                    MasterStorage.UserAlert user = Program.masterStorage.mstUsrAlt[i];
                    // Alerts flagged "N" are skipped; each remaining alert for this code and month
                    // gets a line whose Tag keeps its index into mstUsrAlt, so UpdChartAlert and
                    // TimerTask find the alert by position and rely on that list keeping its
                    // order.
                    if (user.dispflg != "N" && user.refcd == refCd && user.dlvm == dlvm)
                    {
                        ColorLine tmp = new ColorLine(chartPnl.Chart)
                        {
                            Tag = new Master.AlertTag(i, closeVal, Master.alertInfo.Char),
                            AllowDrag = false,
                            Axis = chartPnl.Axes.Left,
                            Draw3D = false,
                            OriginalCursor = Cursors.Default,
                            Value = user.alertprc,
                            Active = true,
                            Pen = {
                                Color = Master.alertInfo.Line,
                                Width = Master.alertInfo.LineWidth
                            }
                        };
                        //閉値が目標と同じ方向ならアラート表示を開始、そうでないなら終了
                        if((user.alertprc <= closeVal && user.setflg == "U")||(user.alertprc >= closeVal && user.setflg == "L"))
                        {
                            // "U" counts as reached when the alert price is at or below the close
                            // and "L" when it is at or above; e.g. price 100, close 105, "U" means
                            // reached and blinking starts.
                            timerFlg = true;
                        }
                        else if (user.dispflg == "C")
                        {
                            // An unreached "C" alert is hidden until UpdChartAlert sees the close
                            // reach it, while a "D" alert stays visible.
                            tmp.Active = false;
                        }
                    }
                }

                // One timer serves all lines, so it is started once even when several alerts are
                // reached.
                if (timerFlg)
                {
                    // アラートタイマー設定
                    SetChartTimer();
                }

                // 再描画を行います
                chartPnl.Invalidate();
            }
            catch (Exception e)
            {
                Log4e.err("SetChartAlert Exception=>", e.StackTrace);
            }
        }

        /// <summary>
        /// アラートを更新
        /// </summary>
        /// <param name="refCd">銘柄コード</param>
        /// <param name="dlvm">限月</param>
        /// <param name="closeVal">終値</param>
        private void UpdChartAlert(string refCd, string dlvm, double closeVal)
        {
            try
            {
                //ローソク足以外なら処理しない
                if (stockInfoList[0].DispStyle != "candle")
                {
                    return;
                }

                bool timerFlg = false;
                //対象カスタム線のアラートをチェック
                for (int i = 0; i < chartPnl.Chart.Tools.Count; i++)
                {
                    // Every ColorLine is expected to carry an AlertTag, as SetChartAlert sets; the
                    // cast and the index lookup depend on that.
                    if (chartPnl.Chart.Tools[i] is ColorLine tmp)
                    {
                        Master.AlertTag alertTag = (Master.AlertTag)tmp.Tag;
                        MasterStorage.UserAlert user = Program.masterStorage.mstUsrAlt[alertTag.idx];
                        //該当のアラートの表示文字色を変更
                        if (user.dispflg == "D")
                        {
                            // "D" alerts blink when the close crosses the price in their direction
                            // since the last check: for "U" with price 100, a stored close of 98
                            // and a new close of 101 meets 100 > 98 and 100 ≤ 101.
                            if ((user.alertprc > alertTag.close && user.alertprc <= closeVal && user.setflg == "U") ||
                                 (user.alertprc < alertTag.close && user.alertprc >= closeVal && user.setflg == "L"))
                            {
                                timerFlg = true;
                            }
                            else if ((user.alertprc <= alertTag.close && user.alertprc > closeVal && user.setflg == "U") ||
                                    (user.alertprc >= alertTag.close && user.alertprc < closeVal && user.setflg == "L"))
                            {
                                // A cross back the other way resets the line and caption colours
                                // to the base alert colours and still restarts the timer.
                                tmp.Pen.Color = Master.alertInfo.Line;
                                alertTag.charColor = Master.alertInfo.Char;
                                timerFlg = true;
                            }
                        }
                        //該当のアラートの表示をON・OFF
                        else if (user.dispflg == "C")
                        {
                            //アラートON状態で目標値をクリアしてしまいその値がアラートから外れるならOFF
                            if (tmp.Active)
                            {
                                // A visible "C" line stays visible while its condition holds and
                                // is hidden once the close moves back out of range.
                                if ((user.alertprc <= closeVal && user.setflg == "U") ||
                                    (user.alertprc >= closeVal && user.setflg == "L"))
                                {
                                }
                                else
                                {
                                    tmp.Active = false;
                                }
                            }
                            //アラートON状態になっていないかつ目標値をクリアしたならON
                            else
                            {
                                if ((user.alertprc <= closeVal && user.setflg == "U") ||
                                    (user.alertprc >= closeVal && user.setflg == "L"))
                                {
                                    // A hidden "C" line appears and starts blinking once the close
                                    // reaches the price.
                                    tmp.Active = true;
                                    timerFlg = true;
                                }
                            }
                        }
                        // The new close is stored and written back to Tag, so the next call tests
                        // its crossing against this value.
                        alertTag.close = closeVal;
                        tmp.Tag = alertTag;
                    }
                }

                if (timerFlg)
                {
                    // アラートタイマー設定
                    SetChartTimer();
                }

                // 再描画を行います
                chartPnl.Invalidate();
            }
            catch (Exception e)
            {
                Log4e.err("UpdChartAlert Exception=>", e.StackTrace);
            }
        }

        /// <summary>
        /// アラートのタイマー設定
        /// </summary>
        private void SetChartTimer()
        {
            // A new state object for each run; storing it in alertTimerState makes callbacks still
            // queued from the previous timer return without effect.
            TimerState state = new TimerState { Counter = 0 };
            alertTimerState = state;
            // タイマーを設定する
            // 発動時間の設定
            // カウンターが起動する条件
            // 点滅中のタイマーは止めてから置き換える（TimerTask が止めるのは timer だけ）
            timer?.Dispose();
            // The first tick comes after 1000 ms and later ticks every INTERVAL milliseconds.
            timer = new System.Threading.Timer(TimerTask, state, 1000, Program.masterStorage.serverInfo.INTERVAL);

        }

        /// <summary>
        /// アラート点滅開始
        /// </summary>
        /// <param name="timerState"></param>
        private void TimerTask(object timerState)
        {
            // The timer fires on a thread pool thread, so the work is passed to the UI thread.
            // Once the window is gone the blink timer is released. It returns early if the panel
            // is gone.
            if (InvokeRequired || !IsHandleCreated)
            {
                try
                {
                    BeginInvoke(new TimerCallback(TimerTask), timerState);
                }
                catch (InvalidOperationException)
                {
                    // BeginInvoke throws this once the window handle is gone, and the timer is
                    // then disposed so it stops firing.
                    timer?.Dispose();
                }
                return;
            }
            if (chartPnl == null)
            {
                return;
            }
            // A state that is no longer the current one belongs to a replaced timer, so its tick
            // is ignored.
            TimerState state = timerState as TimerState;
            if (state != alertTimerState)
            {
                return;
            }
            // カウンターを＋１する
            Interlocked.Increment(ref state.Counter);
            // Once the counter passes IMPRESS the timer is paused, but this tick still recolours;
            // with IMPRESS 10, ticks 1–11 recolour and tick 11 pauses the timer.
            if (state.Counter > Program.masterStorage.serverInfo.IMPRESS)
            {
                // 規定回数を超えたら、タイマーを止める
                timer.Change(Timeout.Infinite, Timeout.Infinite);

            }
            //対象のカスタム線を点滅させる
            for (int i = 0; i < chartPnl.Chart.Tools.Count; i++)
            {
                if (chartPnl.Chart.Tools[i] is ColorLine tmp)
                {
                    MasterStorage.UserAlert user = Program.masterStorage.mstUsrAlt[((Master.AlertTag)tmp.Tag).idx];
                    double closeVal = mainSeries.YValues.Last;
                    // Line and caption colours come from Master helpers given the alert price, the
                    // latest close, the direction flag and the tick count.
                    tmp.Pen.Color = Master.GetAlertLineColor(user.alertprc, closeVal, user.setflg, state.Counter);
                    tmp.Pen.Width = Master.alertInfo.LineWidth;
                    Master.AlertTag alertTag = (Master.AlertTag)tmp.Tag;
                    alertTag.charColor = Master.GetAlertCharColor(user.alertprc, closeVal, user.setflg, state.Counter);
                    // The updated caption colour is written back so SetChartAlertLtrl draws the
                    // text in it.
                    tmp.Tag = alertTag;
                }
            }
            // 再描画を行います
            chartPnl.Invalidate();
        }

        /// <summary>
        /// アラートキャプション表示
        /// </summary>
        /// <param name="g"></param>
        private void SetChartAlertLtrl(Graphics3D g)
        {
            for (int i = 0; i < chartPnl.Chart.Tools.Count; i++)
            {
                //カスタム線の内容で処理を実施
                if (chartPnl.Chart.Tools[i] is ColorLine tmp && tmp.Active)
                {
                    // Only active lines whose price lies inside the current left-axis range get a
                    // caption; others would be drawn off the plot.
                    if (chartPnl.Axes.Left.Maximum >= tmp.Value && chartPnl.Axes.Left.Minimum <= tmp.Value)
                    {
                        Master.AlertTag alertTag = (Master.AlertTag)tmp.Tag;
                        //AlertLine値キャプション表示
                        g.Font.Color = alertTag.charColor;
                        g.Font.Name = alertFont.Name;
                        g.Font.Size = alertFont.Size;
                        // Captions start at the left edge of the bottom axis.
                        int x = chartPnl.Axes.Bottom.IStartPos;
                        // The caption sits one text line above the alert line, and is pushed down
                        // to 0 if that would go off the top.
                        int y = mainSeries.CalcYPosValue(tmp.Value) - (int)g.TextHeight("A");
                        if(0 > y)
                        {
                            y = 0;
                        }
                        // The text is "Alert (price)" using the line's value.
                        g.TextOut(x, y, string.Format("Alert ({0})", tmp.Value.ToString()));
                    }

                }
            }
        }

        /// <summary>
        /// チャート表示エリアの最大値と最小値の情報表示
        /// </summary>
        private void InitPriceDisp()
        {
            // Passed by ref, so IniToolMaxMin can replace the annotation instances held in these
            // fields.
            IniToolMaxMin(ref annoMax);
            IniToolMaxMin(ref annoMin);
        }

        /// <summary>
        /// チャート表示エリアの最大値と最小値の情報表示
        /// </summary>
        /// <param name="g"></param>
        private void DatePriceDisp(Graphics3D g)
        {
            //情報表示コンボボックスがｆａｌｓｅなら終了
            //汎用サヤチャートはデータ表示しない
            //C株は最高値、最安値は表示しない
            if (!cbDatePriceDisp.Checked ||
                mainSeries == null ||
                viewVolumeData == null ||
                viewVolumeData.Count == 0 ||
                mainSeries.ValuesLists.Count == 2)
            {
                // Both annotations are hidden when the check box is off, there is no series or
                // data, or the main series has only two value lists.
                annoMin.Active = false;
                annoMax.Active = false;
                return;
            }

            // Positions of the high and low lists in the main series' ValuesLists, used to place
            // the annotations vertically.
            int SERIES_HIGH = 2;
            int SERIES_LOW = 3;

            double high = 0;
            double low = 0;
            int max = 0;
            int min = 0;
            string maxDateDisp = "";
            string minDateDisp = "";

            //設定画面での基準値調整が有効でないなら
            //チャートエリアに最大値、最小値を表示する
            if (scaleParamList.Count == 0 || (scaleParamList.Count > 0 && (scaleParamList[0].scaleCnf == null || scaleParamList[0].scaleCnf == "rbScreenDisp")))
            {
                // The Tags hold the bar indices of the high and low; without them there is nothing
                // to label.
                if (annoMin.Tag == null || annoMax.Tag == null)
                {
                    annoMin.Active = false;
                    annoMax.Active = false;
                    return;
                }
                max = (int)annoMax.Tag;
                min = (int)annoMin.Tag;

                if (frmInf.FunctionInfo.ChartTypeNm == "サヤチャート")
                {
                    // A spread chart reads its values from viewVolumeDataSaya, so the Tag indices
                    // must be valid in that list.
                    high = viewVolumeDataSaya[max].high;
                    low = viewVolumeDataSaya[min].low;
                }
                else
                {
                    high = viewVolumeData[max].high;
                    low = viewVolumeData[min].low;
                }

            }
            //設定画面での基準値調整が有効なら
            //基準値に合わせて、実最大値、最小値を表示する
            else
            {
                // With base-value scaling on, the shown high and low come from FindMinMax over
                // PosMin to PosMax instead of the stored bar data, while the Tags still supply the
                // positions and dates.
                FindMinMax(mainSeries, PosMin, PosMax, out low, out high);
                if (annoMin.Tag == null || annoMax.Tag == null)
                {
                    annoMin.Active = false;
                    annoMax.Active = false;
                    return;
                }
                max = (int)annoMax.Tag;
                min = (int)annoMin.Tag;
            }

            if (frmInf.FunctionInfo.ChartTypeNm == "サヤチャート")
            {
                maxDateDisp = Commons.DateFormatYMDSLA(viewVolumeDataSaya[max].datedisp);
                minDateDisp = Commons.DateFormatYMDSLA(viewVolumeDataSaya[min].datedisp);
            }
            else
            {
                maxDateDisp = Commons.DateFormatYMDSLA(viewVolumeData[max].datedisp);
                minDateDisp = Commons.DateFormatYMDSLA(viewVolumeData[min].datedisp);
            }

            //最大値を表示
            g.Font = annoFont;
            // For codes matched by ChkMaxMinDisp only the date is shown, without the price.
            if (ChkMaxMinDisp())
            {
                annoMax.Text = maxDateDisp + " " + high;
            }
            else
            {
                annoMax.Text = maxDateDisp;
            }

            // Centres the label on its bar and clamps it inside the panel: text width 100, bar x
            // 900, panel width 950 and MarginLeft 30 give an edge of 920, so left goes from 850 to
            // 820.
            int x = (int)g.TextWidth(annoMax.Text);
            int left = mainSeries.CalcXPos(max) - x / 2;
            int rChartEdge = chartPnl.Width - (int)chartPnl.Panel.MarginLeft;
            if (rChartEdge < left + x)
            {
                left -= ((left + x) - rChartEdge);
            }
            else if (0 > left)
            {
                left = 0;
            }

            annoMax.Bounds = new Rectangle()
            {
                Location = new DrawingPoint(left, mainSeries.CalcPosValue(mainSeries.ValuesLists[SERIES_HIGH][max]) - 15)
            };
            annoMax.AutoSize = true;
            // The label is shown only while the value lies inside the left-axis range.
            annoMax.Active = chartPnl.Axes.Left.Maximum >= high && chartPnl.Axes.Left.Minimum <= high;

            //最安値を表示
            if (ChkMaxMinDisp())
            {
                annoMin.Text = minDateDisp + " " + low;
            }
            else
            {
                annoMin.Text = minDateDisp;
            }
            x = (int)g.TextWidth(annoMin.Text);
            left = mainSeries.CalcXPos(min) - x / 2;
            if (rChartEdge < left + x)
            {
                left -= ((left + x) - rChartEdge);
            }
            else if (0 > left)
            {
                left = 0;
            }

            annoMin.Bounds = new Rectangle()
            {
                Location = new DrawingPoint(left, mainSeries.CalcPosValue(mainSeries.ValuesLists[SERIES_LOW][min]) - 5)
            };
            annoMin.AutoSize = true;
            annoMin.Active = chartPnl.Axes.Left.Maximum >= low && chartPnl.Axes.Left.Minimum <= low;
        }

        /// <summary>
        /// chkBoxのチェックと表示・非表示
        /// 自分をメインチャートに入れていた銘柄が、百指標の銘柄かをチェックし
        /// 表示非表示を返す
        /// </summary>
        private bool ChkMaxMinDisp()
        {
            // Returns false when the main code, or a non-null sub code, starts with any prefix in
            // MAX_MIN_SHORT, which hides the prices in DatePriceDisp.
            foreach (string v in Master.MAX_MIN_SHORT)
            {
                if (mstRefcd.refcd.StartsWith(v) || (mstRefcdSub.refcd != null && mstRefcdSub.refcd.StartsWith(v)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// コンテキストメニュー表示処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenuStrip1_Opened(object sender, EventArgs e)
        {
            // Selections are rebuilt on every opening, so stale ones from a previous opening never
            // apply.
            selLine = null;
            selComment = null;

            if (cbLine.Checked)
            {
                // A selected trend line counts only while line drawing is enabled.
                if (drawLine1.Selected != null)
                {
                    selLine = drawLine1.Selected;
                    selComment = null;
                }
            }

            foreach (var tool in chartPnl.Chart.Tools)
            {
                // Hit-tests the stored click point against each active RectangleTool's bounds; the
                // first hit becomes the selected comment.
                if (tool is RectangleTool comment && comment.Active
                    && point.X >= comment.Left && point.X <= comment.Left + comment.Width
                    && point.Y >= comment.Top && point.Y <= comment.Top + comment.Height)
                {
                    selComment = comment;
                    break;
                }
            }

            if (selLine == null && selComment == null)
            {
                // Items 0 and 2 need a selected line or comment, item 1 needs something copied,
                // and item 3 is shown only while comments are enabled.
                contextMenuStrip1.Items[0].Enabled = false;
                contextMenuStrip1.Items[2].Enabled = false;
            }
            else
            {
                contextMenuStrip1.Items[0].Enabled = true;
                contextMenuStrip1.Items[2].Enabled = true;
            }

            if (copyLine == null && copyComment == null)
            {
                contextMenuStrip1.Items[1].Enabled = false;
            }
            else
            {
                contextMenuStrip1.Items[1].Enabled = true;
            }

            contextMenuStrip1.Items[3].Visible = cbComment.Checked;

        }

        /// <summary>
        /// コピーコンテキストメニュー処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (selLine != null)
            {
                // A line copy keeps a reference to the selected item itself, and Paste builds a
                // new item from it.
                copyLine = selLine;
                copyComment = null;
            }
            else if (selComment != null)
            {
                //同じインスタンスは別として新規登録できなので
                //参照するToolは一旦クローンを作って非アクティブにしておく
                copyComment = (RectangleTool)selComment.Clone();
                copyComment.Active = false;
                // Paste reads this Tag as the FontDialog for the new comment, so it is set on the
                // clone from the source.
                copyComment.Shape.Font.Tag = selComment.Shape.Font.Tag;

                copyLine = null;
            }
        }

        /// <summary>
        /// ペーストコンテキストメニュー処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (copyLine != null)
            {
                // The new item uses the copied line's Style and Pen.
                DrawLineItem tmp = new DrawLineItem(drawLine1)
                {
                    Style = copyLine.Style,
                    Pen = copyLine.Pen,
                };

                //クリック位置を起点に同じ幅・高さで貼り付ける
                var width = copyLine.EndPos.X - copyLine.StartPos.X;
                var height = copyLine.EndPos.Y - copyLine.StartPos.Y;

                var startPos = new PointDouble(chartPnl.Axes.Bottom.CalcPosPoint(point.X), chartPnl.Axes.Left.CalcPosPoint(point.Y));
                var endPos = new PointDouble(startPos.X + width, startPos.Y + height);

                tmp.StartPos = startPos;
                tmp.EndPos = endPos;

                drawLine1.Lines.Add(tmp);
            }
            else if (copyComment != null)
            {
                // A comment is rebuilt at the click position with the copied text and the
                // FontDialog kept in the font Tag.
                SetComment(point.X, point.Y, copyComment.Text, null, (FontDialog)copyComment.Shape.Font.Tag);
            }
            // Redraws at once so the pasted line or comment appears.
            chartPnl.Refresh();
        }
    }
}
