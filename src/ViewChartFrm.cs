/*
 * Shows one symbol's close prices for its latest trading day as a line in an MDI child, and keeps
 * the line current from real-time ticks. The constructor builds the chart and resolves the request
 * month through ChangeData without subscribing. Initial then loads bars from Program.dataStorage,
 * formats the axes, colours and draws the line, and subscribes with "ADS". Ticks that pass
 * OnMsgEventRealTick's filters are posted to the UI thread, where UpdateData appends or replaces
 * the last bar and redraws. reqSent pairs each "ADS" with one "DLS", which is sent on symbol
 * change and on close.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Steema.TeeChart;
using Steema.TeeChart.Styles;

namespace zenlezo
{
    /// <summary>
    /// ビューチャート（相場表から開く当日の１分足ライン、リアルタイム更新）
    /// </summary>
    public class ViewChartFrm : EpForm
    {
        private const string CHTTYP = "1";
        private System.ComponentModel.IContainer components = null;
        private TChart chartPnl;
        private FastLine line;
        private List<DataStorage.CHART_DATA> viewData = new List<DataStorage.CHART_DATA>();
        private int HEADER_B_MARGIN = 10;

        /// <summary>相場表と結ぶキー</summary>
        public string quoteViewKey = "";
        /// <summary>表示限月</summary>
        public string dlvm = "";
        /// <summary>足データ・リアルタイムの限月（つなぎは当日の限月、限月のない銘柄は全限月の空白）</summary>
        private string reqDlvm = "";
        /// <summary>
        /// True while this form holds an "ADS" subscription. SendSymbol flips it, so a symbol is
        /// never requested twice or released without having been requested.
        /// </summary>
        private bool reqSent = false;

        public ViewChartFrm(mdiParent parent, string refcd, string dlvm)
        {
            components = new System.ComponentModel.Container();
            chartPnl = new TChart { Dock = DockStyle.Fill, Name = "chartPnl" };
            chartPnl.Axes.Bottom.Labels.Visible = true;
            chartPnl.Panel.MarginTop = 8;
            // 下軸の時刻ラベルは下余白に描く（ChartFrm と同じ）
            chartPnl.Panel.MarginBottom = (int)(chartPnl.Graphics3D.TextHeight(chartPnl.Axes.Bottom.Labels.Font, "A") * 1.3);
            // 時刻ラベルは前のラベルと重なるものを描かない（毎時のラベルは小さい画面で重なる）。間に数字一字分を空ける
            int labelRight = int.MinValue;
            chartPnl.BeforeDraw += (s, g) => labelRight = int.MinValue;
            chartPnl.Axes.Bottom.GetAxisDrawLabel += (s, e) =>
            {
                // The width of the label plus one extra digit is halved, so neighbouring labels
                // keep at least one digit of space between them. Example: a label at X=100 with
                // half-width 18 covers 82 to 118. The next label at X=130 with the same half-width
                // would start at 112, which is below 118, so it is hidden.
                int half = (int)Math.Ceiling(chartPnl.Graphics3D.TextWidth(chartPnl.Axes.Bottom.Labels.Font, e.Text + "0") / 2);
                e.DrawLabel = e.X - half >= labelRight;
                if (e.DrawLabel) labelRight = e.X + half;
            };
            line = new FastLine() { Title = "view" };
            chartPnl.Series.Add(line);
            Controls.Add(chartPnl);
            Name = "ViewChartFrm";
            Text = "ビューチャート";
            ClientSize = new Size(360, 220);
            MdiParent = parent;
            // SendSymbol sends nothing here if no subscription was made.
            FormClosed += (s, e) => SendSymbol("DLS");
            ChangeData(refcd, dlvm, false);
        }

        /// <summary>
        /// 表示銘柄の変更（reqFlg:リアルタイム要求を付け替える）
        /// </summary>
        public void ChangeData(string refcd, string dlvm, bool reqFlg)
        {
            // The old symbol is released before mstRefcd and reqDlvm are overwritten, because
            // SendSymbol builds the release message from those fields.
            if (reqFlg) SendSymbol("DLS");
            mstRefcd = Program.masterStorage.GetRefMst(refcd);
            this.dlvm = dlvm;
            // For the continuous selection, the request uses the month active on the master's
            // trade date; any other month goes through GetHistDlvm. Reloading and re-subscribing
            // are left to Initial.
            reqDlvm = dlvm == Commons.DLVM_TUNAGI ? Commons.GetActDlvm(refcd, mstRefcd.tdate, true) : Commons.GetHistDlvm(refcd, dlvm, null);
        }

        /// <summary>
        /// 当日の足を読み込んで表示
        /// </summary>
        public void Initial()
        {
            try
            {
                string refcd = mstRefcd.refcd;
                string key = refcd + reqDlvm + CHTTYP;
                // The request runs on the thread pool, and this call waits for its result, so the
                // form blocks until the data is in dicQtcht.
                bool ok = Task.Run(() => Program.dataStorage.requestQtcht(refcd, reqDlvm, CHTTYP)).Result;
                List<DataStorage.CHART_DATA> all;
                // Only bars whose tdate equals the last bar's tdate are kept; if the cache holds
                // two days, the earlier day is dropped. A failed request, a missing key or an
                // empty list gives an empty line.
                viewData = ok && Program.dataStorage.dicQtcht.TryGetValue(key, out all) && all.Count > 0
                    ? all.Where(x => x.tdate == all.Last().tdate).ToList()
                    : new List<DataStorage.CHART_DATA>();
                Text = "ビューチャート " + Commons.GetCaption(dlvm, mstRefcd, false, false);
                int dec;
                // The number of decimal places comes from dispdecp: 2 gives "#,##0.00", while 0, a
                // negative value or an unparsable one gives "#,##0".
                chartPnl.Axes.Left.Labels.ValueFormat = int.TryParse(mstRefcd.dispdecp.ToString(), out dec) && dec > 0 ? "#,##0." + new string('0', dec) : "#,##0";
                SetColor();
                Redraw();
                SendSymbol("ADS");
            }
            catch (Exception ex)
            {
                Log4e.err("ViewChartFrm.Initial Exception=>", ex.Message, ex.StackTrace);
            }
        }

        private void Redraw()
        {
            line.BeginUpdate();
            line.Clear();
            chartPnl.Axes.Bottom.Labels.Items.Clear();
            string hour = "";
            for (int i = 0; i < viewData.Count; i++)
            {
                line.Add(i, viewData[i].close);
                string h = Commons.TimeFormatHMColon(viewData[i].datedisp, "");
                // A label is placed on the first bar of each new hour, compared by the first two
                // characters of the formatted time. For bars at 09:00, 09:01 and 10:00, labels
                // appear at indexes 0 and 2. Times shorter than two characters get no label.
                if (h.Length >= 2 && h.Substring(0, 2) != hour)
                {
                    hour = h.Substring(0, 2);
                    chartPnl.Axes.Bottom.Labels.Items.Add(i, h);
                }
            }
            line.EndUpdate();
        }

        private void SendSymbol(string cmd)
        {
            if (MdiParent == null || string.IsNullOrEmpty(mstRefcd.refcd)) return;
            // 要求中の銘柄だけ解除、未要求の銘柄だけ要求
            if ((cmd == "ADS") == reqSent) return;
            // Any command other than "ADS" counts as a release. Example: "ADS" with reqSent false
            // sends the request and sets reqSent to true. A second "ADS" then returns early, and
            // "DLS" sends the release and clears the flag.
            reqSent = cmd == "ADS";
            Program.commManage.SendText(cmd, new List<CommManage.SYMBOLS> { new CommManage.SYMBOLS { refcd = mstRefcd.refcd, dlvm = reqDlvm } });
        }

        /// <summary>
        /// リアルタイム（最終足を更新、時刻が進めば足を追加）
        /// </summary>
        public override void OnMsgEventRealTick(object sender, MainCtrl.MsgEventRealTickArgs e)
        {
            var rt = e.RealTick;
            if (IsDisposed || rt.qflag != "T" || rt.refcd != mstRefcd.refcd || rt.dlvm != reqDlvm) return;
            if (!Commons.EnableValue(rt.refcd, Commons.PTYPE.PRICE, rt.close, true)) return;
            try
            {
                // Ticks arrive off the UI thread, so the update is posted to it. A failure to post
                // is only logged.
                BeginInvoke(new Action(() => UpdateData(rt)));
            }
            catch (Exception ex)
            {
                Log4e.inf("リアル更新(ViewChart)", ex.Message);
            }
        }

        private void UpdateData(DataStorage.QUOTE_DATA rt)
        {
            if (IsDisposed) return;
            int last = viewData.Count - 1;
            // A tick from another trading day starts a new day: the old bars are dropped, and the
            // tick becomes the first bar.
            if (last >= 0 && viewData[last].tdate != rt.tdate)
            {
                viewData.Clear();
                last = -1;
            }
            // ChkRoundDate turns a time into a comparable string for the bar it belongs to. With
            // no bars the stored value is empty, which sorts before any non-empty target, so the
            // first tick adds a bar.
            string stored = last < 0 ? "" : Commons.ChkRoundDate(CHTTYP, viewData[last].ddate, viewData[last].dtime, viewData[last].tdate, viewData[last].excseq);
            string target = Commons.ChkRoundDate(CHTTYP, rt.ddate, rt.dtime, rt.tdate, rt.excseq);
            if (stored.CompareTo(target) < 0)
            {
                viewData.Add(Commons.AddChartData(CHTTYP, rt, last < 0 ? new DataStorage.CHART_DATA() : viewData[last], 1));
            }
            else if (stored.CompareTo(target) == 0)
            {
                // A tick inside the current bar replaces that bar with the updated one. A tick
                // older than the last bar changes nothing, though the line is still redrawn.
                viewData[last] = Commons.UpdChartData(CHTTYP, rt, viewData[last], 1, false);
            }
            Redraw();
        }

        /// <summary>
        /// 色設定の反映（チャートの色設定のグリッド・背景、ラインは終値の色）
        /// </summary>
        private void SetColor()
        {
            MasterStorage.UserRgb grid = Program.masterStorage.GetUserRgbTrgDetail(Program.masterStorage.mstUsrId.colorid, "C", Master.ColorControlList["grid"]);
            if (grid.userid == null || grid.rgb == null) return;
            // rgb[0] colours the axis lines and grid, rgb[1] the label text, rgb[2] the panel
            // background and rgb[3] the price line.
            chartPnl.Panel.Brush.Color = Color.FromArgb(grid.rgb[2]);
            foreach (Axis a in new[] { chartPnl.Axes.Left, chartPnl.Axes.Bottom })
            {
                a.AxisPen.Color = Color.FromArgb(grid.rgb[0]);
                a.Grid.Color = Color.FromArgb(grid.rgb[0]);
                a.Labels.Font.Brush.Color = Color.FromArgb(grid.rgb[1]);
            }
            line.LinePen.Color = Color.FromArgb(grid.rgb[3]);
        }

        public override void SetEventColor(object sender, MainCtrl.SetColorArgs e)
        {
            if (IsDisposed) return;
            SetColor();
            chartPnl.Invalidate();
        }

        #region 印刷
        public override bool IsExistData()
        {
            return viewData.Count > 0;
        }

        public override float GetHwH(PrintPageEventArgs e)
        {
            return PrintCtrl.Instance.GetFormPrintableArea(e).Height - 5;
        }

        public override float GetHeaderH(PrintPageEventArgs args)
        {
            return PrintCtrl.H_BODY_FONT.Height * 2 + HEADER_B_MARGIN;
        }

        public override void WriteHeader(PrintPageEventArgs e, float x, ref float y, float w)
        {
            e.Graphics.DrawString(Text, PrintCtrl.H_BODY_FONT, Brushes.Black, new RectangleF(x, y, w, GetHeaderH(e)));
            y += GetHeaderH(e);
        }

        public override object[] getImg4Print()
        {
            // Environment.TickCount in the name gives prints at different times different files,
            // which are written to the current directory.
            string myFile = "tmp_" + Environment.TickCount + ".emf";
            var mf1 = chartPnl.Export.Image.Metafile;
            mf1.Height = chartPnl.Height;
            mf1.Width = chartPnl.Width;
            mf1.Save(myFile);
            return new object[] { new Metafile(myFile), myFile };
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
