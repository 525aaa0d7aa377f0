/*
 * Builds and drives a chart window for one or two symbols on a TeeChart panel. The constructors
 * fill the symbol list, the chart-plus parameters and the indicator parameters. Initial then runs
 * master lookup, control setup, data loading and axis and label setup in a fixed order.
 * ChartControl resolves request symbols and fetches history on background tasks. It then builds
 * the main, indicator and spread series, and sends DLS/ADS messages only for symbols whose
 * real-time request changed. Series are created by bar shape and coloured from the user's colour
 * settings, which SetEventColor reapplies. The setFlg, textChgFlg and static waitFlg flags mark
 * stretches where controls and the chart are being rebuilt.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Steema.TeeChart;
using Steema.TeeChart.Drawing;
using Steema.TeeChart.Styles;
using Steema.TeeChart.Tools;
using static zenlezo.DataStorage;
using static zenlezo.Master;

namespace zenlezo
{
    /// <summary>
    /// チャートフォーム（コンストラクタ・フィールド・共通処理）
    /// </summary>
    public partial class ChartFrm : EpForm
    {
        #region 定数・型
        /// <summary>最小値探索の初期値（どの値よりも大きい）</summary>
        private const double AXIS_MIN = 1.0E15;
        /// <summary>最大値探索の初期値（どの値よりも小さい）</summary>
        private const double AXIS_MAX = -1.0E15;
        /// <summary>ヒントの文字数（移動時・クリック時）</summary>
        private const int ANNO_LENGTH = 16;
        /// <summary>
        /// Passed as the length argument to Commons.annoText for the header and for every line of
        /// the indicator hint built in SetIndText.
        /// </summary>
        private const int ANNO_CLICK_LENGTH = 26;
        private int HEADER_B_MARGIN = 10;

        /// <summary>
        /// Delegate signatures: one takes a quote and whether it belongs to the main symbol, the
        /// other takes a reference code and a delivery month.
        /// </summary>
        private delegate void SetUpdateChartDelegate(QUOTE_DATA rt, bool mainFlg);
        private delegate void SetChartAlertDelegate(string refCd, string dlvm);

        /// <summary>アラート点滅タイマーの状態</summary>
        private class TimerState
        {
            /// <summary>
            /// A class rather than a struct, so every holder of the same reference sees changes to
            /// the counter.
            /// </summary>
            public int Counter;
        }

        /// <summary>グラフ以外の描画物の色設定用タグ</summary>
        private class ToolTag
        {
            public string title;
            public Master.RGBNo rgbNo;
        }

        /// <summary>待機表示の状態</summary>
        private class WaitProcess
        {
            public string WaitType = "";
        }

        #endregion

        #region フィールド
        /// <summary>
        /// Chart settings built from the symbol list. DataCnt.Key is the bar-kind code used in data
        /// requests and cache keys, Asi is the bar shape, AsiCount is the bar count and
        /// FunctionInfo describes the chart type. It stays null when a constructor receives an
        /// empty symbol list, until a later constructor body builds it.
        /// </summary>
        private Chartinf frmInf;
        /// <summary>
        /// Index 0 is the main symbol and drives titles, alerts and master data; index 1, when
        /// present, is the compared symbol.
        /// </summary>
        private List<StockSelectInfo> stockInfoList = new List<StockSelectInfo>();
        /// <summary>
        /// Master record of the second symbol, or an empty record when only one symbol is shown.
        /// </summary>
        private MasterStorage.MstRefcd mstRefcdSub = new MasterStorage.MstRefcd();

        /// <summary>
        /// Bars of the main symbol as returned by GetMemData; CandleSet derives the line, range and
        /// average overlays from it, position by position.
        /// </summary>
        private List<CHART_DATA> viewVolumeData = new List<CHART_DATA>();
        /// <summary>
        /// Bars of the second symbol; reset to an empty list on every load that has only one
        /// symbol.
        /// </summary>
        private List<CHART_DATA> viewVolumeDataSub = new List<CHART_DATA>();
        private List<CHART_DATA> viewVolumeDataSaya = new List<CHART_DATA>();
        /// <summary>
        /// Filled through the ref argument of GetMemData during ChartControl.
        /// </summary>
        private CHART_DATA baseVolumeData = new CHART_DATA();
        private QUOTE_DATA snapData = new QUOTE_DATA();
        private QUOTE_DATA snapDataSub = new QUOTE_DATA();
        private SortedSet<string> sayaDateList = new SortedSet<string>();

        private List<ScaleParam> scaleParamList = new List<ScaleParam>();
        /// <summary>
        /// Chart-plus settings; SetIndText picks it when a series group's name equals its rbName.
        /// </summary>
        private ChartPlusParam cpParam;
        /// <summary>
        /// Upper and lower indicator settings, whose names get an "Up" or "Dn" suffix in the
        /// constructor so that the two panes never share a group name.
        /// </summary>
        private IndicatorParam indParam1;
        private IndicatorParam indParam2;
        private object CPInf;
        private object indicator1;
        private object indicator2;
        private object NONTIMEInf;
        private SayaSet SAYAInf;

        /// <summary>
        /// The one series that represents the price bars; LineSet and CandleSet remove it from the
        /// panel before creating a replacement of another type, and SetNewTriangle reads its last Y
        /// value.
        /// </summary>
        private Series mainSeries;
        /// <summary>
        /// Empty point series added once in the constructor.
        /// </summary>
        private Series dummyPoint;
        private ClipSeries clip;
        private Annotation annoNon, annoMax, annoMin, anno, annoSub, annoCP, annoInd1, annoInd2, annoX, annoY;
        private DrawLineItem selLine, copyLine;
        private RectangleTool selComment, copyComment;

        /// <summary>
        /// Fonts for axis text, hints, alerts and the no-data message; the size arrays below list
        /// the selectable sizes, from 7 to 11.
        /// </summary>
        private ChartFont chartFont = new ChartFont("ＭＳ ゴシック", 9);
        private ChartFont annoFont = new ChartFont("ＭＳ ゴシック", 9);
        private ChartFont alertFont = new ChartFont("ＭＳ ゴシック", 9);
        private ChartFont nonDataFont = new ChartFont("ＭＳ ゴシック", 12);
        private int[] chartFontArr = { 7, 8, 9, 10, 11 };
        private int[] annoFontArr = { 7, 8, 9, 10, 11 };
        private int[] alertFontArr = { 7, 8, 9, 10, 11 };
        private Font m_printFont = PrintCtrl.H_BODY_FONT;

        /// <summary>
        /// Bar position mapped to date-label text; SetLabelVisible copies it into the bottom axis
        /// in ascending key order.
        /// </summary>
        private ConcurrentDictionary<int, string> BottomLabels = new ConcurrentDictionary<int, string>();
        /// <summary>
        /// X pixels of top-axis labels already drawn, used to skip overlapping labels.
        /// </summary>
        private List<int> TopLabelPosList = new List<int>();
        private int _posMax;
        private int _posMin;

        /// <summary>
        /// Static, so it is shared by every chart window. Initial sets it for the duration of a
        /// first load, and resize handling is skipped while it is set.
        /// </summary>
        private static bool waitFlg = false;
        private bool errFlg = false;
        /// <summary>
        /// True while ChartDispControl refills the combo boxes; ChartDispControl restores the
        /// previous value afterwards rather than forcing false.
        /// </summary>
        private bool setFlg = false;
        private bool dispFlg = true;
        private bool dispCountFlg = false;
        /// <summary>
        /// Last accepted text of the bar-count box, refreshed whenever the controls are rebuilt.
        /// </summary>
        private string dispCountOld = "";
        /// <summary>
        /// Cleared by Initial while it writes the last-bar values into the display.
        /// </summary>
        private bool textChgFlg = false;
        private bool menuFlg = false;
        private bool commentFlg = false;
        private bool printFlg = false;
        private bool dispWait = false;
        private WaitProcess process = new WaitProcess();

        private Point point;
        private int mouseX, mouseY;
        private CancellationTokenSource ctsO = new CancellationTokenSource();
        private CancellationTokenSource ctsH = new CancellationTokenSource();
        private CancellationTokenSource ctsL = new CancellationTokenSource();
        private CancellationTokenSource ctsC = new CancellationTokenSource();
        private CancellationTokenSource ctsTip;
        private Task tip;
        private System.Threading.Timer timer;

        private Color TxtBaseForeColor = Color.Black;
        private Color TxtBaseBackColor = Color.White;
        private Color TxtRvrsBackColor = Color.Yellow;
        /// <summary>
        /// Colour of the latest-value marker drawn right of the price axis.
        /// </summary>
        private Color triangle = Color.Red;
        /// <summary>
        /// Up colour of the main series, kept in step by SetSeriesColor and CandleSet.
        /// </summary>
        private Color mainUpCloseColor = Color.White;

        /// <summary>ワークスペース復元時の保存情報（データ読込後に反映）</summary>
        private mdiParent.CHART_SAVE_INFO restoreInfo;
        #endregion

        #region コンストラクタ
        public ChartFrm()
        {
            // The grid gets exactly one row with six empty cells, which later receives the last
            // bar's values.
            InitializeComponent();
            // 最終足の表示欄（１行）
            dataGridView1.Rows.Add("", "", "", "", "", "");
            dummyPoint = new Points() { Title = "dummy" };
            chartPnl.Series.Add(dummyPoint);
        }

        /// <summary>
        /// チャート画面を開く
        /// </summary>
        /// <param name="parent">親フォーム（印刷用はnull）</param>
        /// <param name="infoList">表示銘柄</param>
        /// <param name="cp">チャートプラス</param>
        /// <param name="ind1">指標（上段）</param>
        /// <param name="ind2">指標（下段）</param>
        /// <param name="checkList">チェックする表示オプション</param>
        public ChartFrm(Form parent, List<StockSelectInfo> infoList, ChartPlusParamMst cp, IndicatorParamMst ind1, IndicatorParamMst ind2, string[] checkList) : this()
        {
            // A null parent means a print chart: it is not made an MDI child, is not counted and
            // is not subscribed to colour changes.
            if (parent != null)
            {
                MdiParent = parent;
                ((mdiParent)parent).ChartFormOpenCount++;
                Program.mctrl.setColorHandler += SetEventColor;
            }
            stockInfoList = infoList;
            cpParam = new ChartPlusParam(cp);
            // 上段は ～Up、下段は ～Dn
            indParam1 = new IndicatorParam(ind1, ind1?.rbName + "Up");
            indParam2 = new IndicatorParam(ind2, ind2?.rbName + "Dn");
            // With an empty list, master lookup is skipped and frmInf stays null; the restore
            // constructor depends on this and fills the list afterwards.
            if (stockInfoList.Count > 0)
            {
                SetMstRefinfo(stockInfoList);
                frmInf = new Chartinf(stockInfoList);
            }
            SetChartTool();
            // Each name is searched through all nested controls; names that do not exist or are
            // not check boxes are ignored.
            if (checkList != null)
            {
                foreach (string name in checkList)
                {
                    if (Controls.Find(name, true).FirstOrDefault() is CheckBox cb) cb.Checked = true;
                }
            }
        }

        /// <summary>
        /// 印刷用のチャート（画面に出さない）
        /// </summary>
        /// <param name="parent">親フォーム（null）</param>
        /// <param name="infoList">表示銘柄</param>
        /// <param name="ashiType">足種（D/W/M）</param>
        public ChartFrm(Form parent, List<StockSelectInfo> infoList, string ashiType)
            : this(parent, infoList, Master.ChartPluslist["rbSMA"], null, null, new string[] { "cbDatePriceDisp" })
        {
            // Reads AsiCount and Asi from the frmInf created by the chained constructor, so
            // infoList must be non-empty here; only the bar kind is replaced by ashiType.
            frmInf = new Chartinf(stockInfoList, true, true, ashiType, frmInf.AsiCount, frmInf.Asi);
            Initial(true);
        }

        /// <summary>
        /// ワークスペースから復元したチャート
        /// </summary>
        public ChartFrm(Form parent, mdiParent.CHART_SAVE_INFO csi) : this(parent, new List<StockSelectInfo>(), null, null, null, null)
        {
            // RestoreStockInfo fills stockInfoList, and RestoreChartInfoBf applies the settings
            // that must be in place before loading; frmInf is built only after that.
            RestoreStockInfo(csi);
            RestoreChartInfoBf(csi);
            int count;
            // A blank or non-numeric saved count falls back to the default bar count.
            if (!int.TryParse(csi.di_cbDispCount, out count)) count = Chartinf.DEF_ASI_COUNT;
            frmInf = new Chartinf(stockInfoList, true, false, csi.di_cbChartDist, count, (Chartinf.AsiType)csi.di_cbChartType);
            restoreInfo = csi;
            Initial(true);
        }
        #endregion

        #region 初期表示
        /// <summary>
        /// チャート初期化（firstFlg:銘柄情報の取得・データ読込から行う）
        /// </summary>
        public void Initial(bool firstFlg = false)
        {
            try
            {
                // A first load resolves master data, rebuilds the controls and fetches the bars;
                // otherwise only titles, axes, labels and hints are refreshed from the data
                // already held.
                if (firstFlg)
                {
                    waitFlg = true;
                    // An unknown symbol stops the load here; the finally block still clears
                    // waitFlg and repaints.
                    if (!SetMstRefinfo(stockInfoList))
                    {
                        return;
                    }
                    ChartDispControl(true);
                    SetChartInit(false);
                    ChartControl(stockInfoList, false);
                }
                // These steps need mstRefcd and the series built above, so they run after any data
                // load.
                Text = GetTitle();
                ChartAxisControl(mstRefcd.dispdecp);
                SetChartNonData();
                SetMargin(true);
                // 最終足の表示
                textChgFlg = false;
                SetLastData("", false);
                SetDateValueText();
                textChgFlg = true;
                DatePriceDisp(chartPnl.Graphics3D);
                // Alerts are shown for the main symbol only.
                SetChartAlert(stockInfoList[0].Refcd, stockInfoList[0].DeliveryMonth);
                if (restoreInfo != null)
                {
                    RestoreChartInfoAf(restoreInfo);
                    restoreInfo = null;
                }
            }
            catch (Exception ex)
            {
                Log4e.err("Initial Exception=>", ex.Message, ex.StackTrace);
            }
            finally
            {
                if (firstFlg) waitFlg = false;
                chartPnl.Invalidate();
            }
        }

        /// <summary>
        /// 銘柄マスタ情報を取得し表示銘柄に反映（マスタにない銘柄はfalse）
        /// </summary>
        private bool SetMstRefinfo(List<StockSelectInfo> infoList)
        {
            // The first loop looks every symbol up before any are changed, so on failure no entry
            // in infoList is modified.
            if (infoList == null || infoList.Count == 0) return false;
            var msts = new List<MasterStorage.MstRefcd>();
            foreach (StockSelectInfo info in infoList)
            {
                MasterStorage.MstRefcd mst = Program.masterStorage.GetRefMst(info.Refcd);
                if (string.IsNullOrEmpty(mst.refcd))
                {
                    Log4e.inf("対象外[チャート]", string.Format("照会コード:{0}", info.Refcd));
                    // The warning box is shown only for a visible form; during construction the
                    // miss is only logged.
                    if (Visible)
                    {
                        MessageBox.Show("銘柄情報がありません。(" + info.Refcd + ")", "チャート", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    return false;
                }
                msts.Add(mst);
            }
            // Fields already set by the caller are kept; TblTyp and Datadisp are always
            // overwritten from the master.
            for (int i = 0; i < infoList.Count; i++)
            {
                StockSelectInfo info = infoList[i];
                if (string.IsNullOrEmpty(info.RefType)) info.RefType = msts[i].reftyp.ToString();
                if (string.IsNullOrEmpty(info.TngRefcd)) info.TngRefcd = msts[i].tngrefcd;
                info.TblTyp = msts[i].tbltyp;
                info.Datadisp = msts[i].datadisp;
                if (string.IsNullOrEmpty(info.Tdate)) info.Tdate = msts[i].tdate;
                if (string.IsNullOrEmpty(info.Caption)) info.Caption = Commons.GetCaption(info.DeliveryMonth, msts[i], false, false);
            }
            // The main symbol's record becomes mstRefcd; the sub record is reset to empty when
            // there is no second symbol.
            mstRefcd = msts[0];
            mstRefcdSub = msts.Count > 1 ? msts[1] : new MasterStorage.MstRefcd();
            return true;
        }

        /// <summary>
        /// 操作欄（足種・足の形・本数・ボタン）の表示制御
        /// </summary>
        /// <param name="distFlg">true:足種の一覧も作り直す</param>
        private void ChartDispControl(bool distFlg)
        {
            // The previous value is kept so that nested calls do not clear the flag of an outer
            // caller.
            bool keep = setFlg;
            setFlg = true;
            try
            {
                if (distFlg)
                {
                    // The data source is cleared before ValueMember and DisplayMember are set and
                    // before the new list is bound.
                    cbChartDist.DataSource = null;
                    cbChartDist.ValueMember = "Key";
                    cbChartDist.DisplayMember = "Value";
                    cbChartDist.DataSource = frmInf.AshiList;
                }
                cbChartDist.SelectedValue = frmInf.DataCnt.Key;

                // 足の形の一覧
                var types = new List<KeyValue<Chartinf.AsiType, string>>();
                // A non-time-series chart offers only its current shape. Its name is found by the
                // offset from paf, so paf itself maps to the first name, "P&F".
                bool nonTime = frmInf.FunctionInfo.ChartTypeNm == "非時系列";
                if (nonTime)
                {
                    string[] names = { "P&F", "練行足", "カギ足", "新値足" };
                    types.Add(new KeyValue<Chartinf.AsiType, string>(frmInf.Asi, names[(int)frmInf.Asi - (int)Chartinf.AsiType.paf]));
                }
                else if (frmInf.DataCnt.Key == "T")
                {
                    types.Add(new KeyValue<Chartinf.AsiType, string>(Chartinf.AsiType.line, "ライン"));
                }
                else
                {
                    types.Add(new KeyValue<Chartinf.AsiType, string>(Chartinf.AsiType.candleStick, "ローソク足"));
                    types.Add(new KeyValue<Chartinf.AsiType, string>(Chartinf.AsiType.candleBar, "バー"));
                    types.Add(new KeyValue<Chartinf.AsiType, string>(Chartinf.AsiType.line, "ライン"));
                    // Spread charts get area, range and average only in their candle display
                    // style.
                    if (frmInf.FunctionInfo.ChartTypeNm != "サヤチャート" || frmInf.FunctionInfo.DispStyle == "rbStyleSayaCandle")
                    {
                        types.Add(new KeyValue<Chartinf.AsiType, string>(Chartinf.AsiType.area, "エリア"));
                        types.Add(new KeyValue<Chartinf.AsiType, string>(Chartinf.AsiType.range, "レンジ"));
                        types.Add(new KeyValue<Chartinf.AsiType, string>(Chartinf.AsiType.average, "平均足"));
                    }
                }
                // A shape not offered for this chart falls back to candlestick, except for
                // non-time and tick charts, whose list already has a single fixed entry.
                if (types.FindIndex(x => x.Key == frmInf.Asi) == -1 && !nonTime && frmInf.DataCnt.Key != "T")
                {
                    frmInf.Asi = Chartinf.AsiType.candleStick;
                }
                cbChartType.DataSource = null;
                cbChartType.ValueMember = "Key";
                cbChartType.DisplayMember = "Value";
                cbChartType.DataSource = types;
                // If the list still lacks the current shape, as with a tick chart whose Asi is not
                // line, the first entry is selected.
                cbChartType.SelectedValue = types.FindIndex(x => x.Key == frmInf.Asi) == -1 ? types[0].Key : frmInf.Asi;
                // A one-entry list is shown but cannot be changed.
                cbChartType.Enabled = types.Count > 1;

                cbDispCount.Text = frmInf.AsiCount.ToString();
                dispCountOld = cbDispCount.Text;

                // 機能ごとの使用可否
                bool timeSeries = frmInf.FunctionInfo.ChartTypeNm == "チャート";
                btnChartPlus.Enabled = !nonTime;
                // Indicators are unavailable for non-time charts and for the up/down and combined
                // two-symbol styles.
                btnIndicator.Enabled = !nonTime && frmInf.FunctionInfo.DispStyle != "rbStyleUpDn" && frmInf.FunctionInfo.DispStyle != "rbStyleCombo" && frmInf.FunctionInfo.DispStyle != "rbStyleComboSaya";
                btnAlert.Enabled = timeSeries;
                cbArticle.Enabled = timeSeries && !string.IsNullOrEmpty(mstRefcd.chtltrl);
                cbDatePriceDisp.Enabled = !nonTime;
            }
            finally
            {
                setFlg = keep;
            }
        }

        /// <summary>
        /// 足データを読み込みチャートを作成
        /// </summary>
        /// <param name="infoList">表示銘柄</param>
        /// <param name="reloadFlg">true:サーバから読み直す</param>
        private void ChartControl(List<StockSelectInfo> infoList, bool reloadFlg)
        {
            string chttyp = frmInf.DataCnt.Key;
            // There is no real-time feed for print charts, which have no MDI parent, or for
            // non-time-series charts.
            bool realFlg = MdiParent != null && frmInf.FunctionInfo.ChartTypeNm != "非時系列";

            // 要求銘柄（つなぎは当日の限月）を決めてから履歴を読む
            var oldSymbols = infoList.Select(x => new { x.ReqSymbol.refcd, x.ReqSymbol.dlvm, x.ReqSymbol.reqFlg }).ToList();
            foreach (StockSelectInfo info in infoList)
            {
                Master.SetSymbol(info, frmInf);
            }

            // One fetch is started per symbol, all running concurrently; the task list follows
            // infoList order, so tasks[0] belongs to the main symbol.
            var tasks = new List<Task<bool>>();
            foreach (StockSelectInfo info in infoList)
            {
                string refcd = info.GetReqHist.refcd;
                string dlvm = info.GetReqHist.dlvm;
                // 再読込はメモリ上の足データを捨ててから要求する
                if (reloadFlg) Program.dataStorage.dicQtcht.TryRemove(refcd + dlvm + chttyp, out _);
                // refcd and dlvm are declared inside the loop, so each task captures its own
                // values.
                tasks.Add(Task.Run(() => Program.dataStorage.requestQtcht(refcd, dlvm, chttyp)));
            }
            CHART_DATA baseData = new CHART_DATA();
            Task<bool> task = tasks[0];
            // GetMemData receives the fetch task and the base bar by ref, and returns the bars for
            // display.
            viewVolumeData = GetMemData(infoList[0], chttyp, ref task, ref baseData);
            baseVolumeData = baseData;
            viewVolumeDataSub = new List<CHART_DATA>();
            if (infoList.Count > 1)
            {
                CHART_DATA baseSub = new CHART_DATA();
                task = tasks[1];
                viewVolumeDataSub = GetMemData(infoList[1], chttyp, ref task, ref baseSub);
            }

            // Cleared on every load; only a non-time-series chart sets it again.
            NONTIMEInf = null;
            if (frmInf.FunctionInfo.ChartTypeNm == "サヤチャート")
            {
                SetSayaData(infoList[0].DispStyle);
            }
            else if (frmInf.FunctionInfo.ChartTypeNm == "非時系列")
            {
                SetNonTimeSet();
            }

            // 主チャート・チャートプラス
            SetMainChart(infoList[0].DispStyle, frmInf);
            // 指標
            SetIndicator();
            if (frmInf.FunctionInfo.ChartTypeNm == "サヤチャート")
            {
                SetSayaChart(infoList[0].DispStyle);
                SetInitLoad(frmInf.Asi);
            }

            // リアルタイム要求（要求銘柄が変わったものは解除してから）
            if (!realFlg) return;
            for (int i = 0; i < infoList.Count; i++)
            {
                var old = oldSymbols[i];
                var now = infoList[i].ReqSymbol;
                // Example: old request A/m1 and new request A/m2, both with reqFlg set. changed is
                // true, so DLS cancels A/m1 and ADS requests A/m2. If nothing changed and both
                // flags are set, no message is sent.
                bool changed = old.refcd != now.refcd || old.dlvm != now.dlvm;
                if (old.reqFlg && (changed || !now.reqFlg))
                {
                    Program.commManage.SendText("DLS", new List<CommManage.SYMBOLS> { new CommManage.SYMBOLS { refcd = old.refcd, dlvm = old.dlvm } });
                }
                if (now.reqFlg && (changed || !old.reqFlg))
                {
                    Program.commManage.SendText("ADS", new List<CommManage.SYMBOLS> { new CommManage.SYMBOLS { refcd = now.refcd, dlvm = now.dlvm } });
                }
            }
        }

        /// <summary>
        /// チャートの大きさが変わったら余白・指標欄の位置を計算しなおす
        /// </summary>
        private void ChartPnl_SizeChanged(object sender, EventArgs e)
        {
            // Resizes are ignored before data exists, while a first load is running and after
            // disposal.
            if (IsDisposed || frmInf == null || waitFlg || stockInfoList.Count == 0 || string.IsNullOrEmpty(mstRefcd.refcd)) return;
            SetMargin(true);
        }

        /// <summary>
        /// 足の形変更後の表示更新
        /// </summary>
        private void SetChartExchange()
        {
            // Refreshes axes and alerts after a shape change; both hint displays are closed.
            ChartAxisControl(mstRefcd.dispdecp);
            SetChartNonData();
            OnOffDispTips(false);
            OnOffDispTipsXY(false);
            SetChartAlert(stockInfoList[0].Refcd, stockInfoList[0].DeliveryMonth);
        }

        /// <summary>
        /// 表示本数変更後の表示調整
        /// </summary>
        private void SetDispAdjust()
        {
            OnOffDispTips(false);
            OnOffDispTipsXY(false);
            // The crosshair is switched off because its position no longer matches the new bar
            // range.
            cursorTool1.Active = false;
            DatePriceDisp(chartPnl.Graphics3D);
        }
        #endregion

        #region 軸・座標
        /// <summary>
        /// 日付軸の表示範囲（足の位置 min～max）
        /// </summary>
        private void SetMinMaxBottom(int min, int max)
        {
            // Pads half a bar on each side. Example: positions 0 to 99 give the range -0.5 to
            // 99.5, so the first and last bars are fully inside.
            chartPnl.Axes.Bottom.SetMinMax(min - 0.5, max + 0.5);
        }

        /// <summary>
        /// グラフ描画範囲内か
        /// </summary>
        private bool IsChartPnlArea(int x, int y)
        {
            // The x test uses the bottom axis pixels. The y range joins the left axis with every
            // visible custom axis, so the indicator panes count as inside.
            if (x < chartPnl.Axes.Bottom.IStartPos || chartPnl.Axes.Bottom.IEndPos < x) return false;
            int top = chartPnl.Axes.Left.IStartPos;
            int bottom = chartPnl.Axes.Left.IEndPos;
            foreach (Axis axis in chartPnl.Axes.Custom)
            {
                if (!axis.Visible) continue;
                top = Math.Min(top, axis.IStartPos);
                bottom = Math.Max(bottom, axis.IEndPos);
            }
            return top <= y && y <= bottom;
        }

        /// <summary>
        /// 足の間隔（ピクセル）
        /// </summary>
        private int GetGridInterval(int from, int to)
        {
            // Absolute pixel distance between two bar positions; from 10 to 11 gives the width of
            // one bar slot.
            return Math.Abs(chartPnl.Axes.Bottom.CalcPosValue(to) - chartPnl.Axes.Bottom.CalcPosValue(from));
        }

        /// <summary>
        /// 価格軸上の２値の間隔（ピクセル）
        /// </summary>
        private int GetLeftGridInterval(double from, double to)
        {
            // Signed result. On a non-inverted price axis a higher price lies higher on screen, so
            // a `to` above `from` gives a negative value.
            return chartPnl.Axes.Left.CalcPosValue(to) - chartPnl.Axes.Left.CalcPosValue(from);
        }

        /// <summary>左余白（価格軸の目盛は軸側で確保される）</summary>
        private int GetMarginLeft()
        {
            return 4;
        }

        /// <summary>右余白（十字カーソルの価格表示の幅）</summary>
        private int GetMarginRight()
        {
            // The width of the largest axis value in the label format plus one extra digit, plus 8
            // pixels, leaves room for the crosshair price.
            string text = chartPnl.Axes.Left.Maximum.ToString(chartPnl.Axes.Left.Labels.ValueFormat);
            return (int)Math.Ceiling(chartPnl.Graphics3D.TextWidth(annoFont, text + "0")) + 8;
        }

        /// <summary>
        /// 指標名のカスタム軸
        /// </summary>
        private Axis GetCustomAxis(string rbName)
        {
            // The first custom axis whose title text equals the name; null for an empty name or no
            // match.
            if (string.IsNullOrEmpty(rbName)) return null;
            foreach (Axis axis in chartPnl.Axes.Custom)
            {
                if (axis.Title.Text == rbName) return axis;
            }
            return null;
        }

        /// <summary>
        /// タイトルのシリーズ位置（ない場合-1）
        /// </summary>
        private int GetSeriesTitleIndex(string title)
        {
            // Returns the first series with that title, or -1.
            for (int i = 0; i < chartPnl.Series.Count; i++)
            {
                if (chartPnl.Series[i].Title == title) return i;
            }
            return -1;
        }

        /// <summary>
        /// 座標軸・目盛線
        /// </summary>
        private void SetAxisLine(Graphics3D g)
        {
            // Grid lines follow the visibility of the left and bottom axes; the right and top axes
            // never show a grid.
            chartPnl.Axes.Left.Grid.Visible = chartPnl.Axes.Left.Visible;
            chartPnl.Axes.Bottom.Grid.Visible = chartPnl.Axes.Bottom.Visible;
            chartPnl.Axes.Right.Grid.Visible = false;
            chartPnl.Axes.Top.Grid.Visible = false;
        }

        /// <summary>
        /// 価格軸・日付軸の表示（日付軸は日付ラベルを全て渡し、表示範囲に入るものだけが出る。範囲に一つもなくても行番号は出ない）
        /// </summary>
        private void SetLabelVisible(Graphics3D g)
        {
            bool exist = mainSeries != null && mainSeries.Count > 0;
            chartPnl.Axes.Bottom.Visible = exist;
            chartPnl.Axes.Bottom.Labels.Visible = exist;
            // The label list is cleared on every call, so with no bars the axis is hidden and
            // empty.
            chartPnl.Axes.Bottom.Labels.Items.Clear();
            if (!exist) return;
            if (frmInf.FunctionInfo.ChartTypeNm == "非時系列")
            {
                // 非時系列は日付を飛び飛びに（透明）
                foreach (var label in NonTimeLabels().Where(x => x.Key >= PosMin && x.Key <= PosMax))
                {
                    chartPnl.Axes.Bottom.Labels.Items.Add(label.Key, label.Value);
                }
                return;
            }
            foreach (var label in BottomLabels.OrderBy(x => x.Key))
            {
                // TeeChart's line break is replaced by "\n" so that date labels wrap.
                chartPnl.Axes.Bottom.Labels.Items.Add(label.Key, label.Value.Replace(Steema.TeeChart.Utils.NewLine, "\n"));
            }
        }

        /// <summary>
        /// 最新値の三角印（価格軸の右）
        /// </summary>
        private void SetNewTriangle(Graphics3D g)
        {
            if (mainSeries == null || mainSeries.Count == 0 || !chartPnl.Axes.Left.Visible) return;
            if (frmInf.FunctionInfo.ChartTypeNm == "非時系列") return;
            double last = mainSeries.YValues.Last;
            // Skipped when the last price lies outside the visible price range, so the marker
            // never sits outside the plot.
            if (last < chartPnl.Axes.Left.Minimum || chartPnl.Axes.Left.Maximum < last) return;
            var font = new ChartFont(chartFont.Name, chartFont.Size);
            font.Color = triangle;
            g.Font = font;
            g.SetTextAlign(StringAlignment.Near);
            // Vertically centred on the last price and placed one pixel right of the plot's right
            // edge.
            int y = chartPnl.Axes.Left.CalcPosValue(last) - (int)(g.TextHeight("◀") / 2);
            g.TextOut(chartPnl.Axes.Bottom.IEndPos + 1, y, "◀");
        }

        /// <summary>
        /// 上部ラベル（価格帯別出来高の目盛）
        /// </summary>
        private void GetAxisDrawLabelTop(object sender, GetAxisDrawLabelEventArgs e)
        {
            // 重なるラベルは出さない
            foreach (int x in TopLabelPosList)
            {
                // A label is dropped when its X is closer than its own text width to a label
                // already drawn; otherwise its X is recorded.
                if (Math.Abs(x - e.X) < chartPnl.Graphics3D.TextWidth(chartPnl.Axes.Top.Labels.Font, e.Text ?? ""))
                {
                    e.DrawLabel = false;
                    return;
                }
            }
            TopLabelPosList.Add(e.X);
        }

        /// <summary>
        /// 印刷中はカーソル・ヒントを出さない
        /// </summary>
        private void SetPrint()
        {
            if (!printFlg) return;
            cursorTool1.Active = false;
            OnOffDispTips(false);
            OnOffDispTipsXY(false);
        }
        #endregion

        #region 文字描画・注釈
        /// <summary>
        /// チャート上に文字を描き、その幅を返す
        /// </summary>
        /// <param name="rightFlg">true:leftを右端とする</param>
        /// <param name="upFlg">true:topの１行上に描く</param>
        private int SetGraphicsLabel(Graphics3D g, string text, Color color, string fontName, int fontSize, int left, int top, bool rightFlg = false, bool upFlg = false)
        {
            var font = new ChartFont(fontName, fontSize);
            font.Color = color;
            g.Font = font;
            // The width is measured in the chosen font and returned, so callers can place the next
            // piece of text.
            int width = (int)Math.Ceiling(g.TextWidth(text));
            if (upFlg)
            {
                top -= (int)Math.Ceiling(g.TextHeight(text));
            }
            g.SetTextAlign(StringAlignment.Near);
            // Example: width 40, left 200 and rightFlg set give a start x of 160, so the text ends
            // at 200.
            g.TextOut(rightFlg ? left - width : left, top, text);
            return width;
        }

        /// <summary>
        /// ヒント用注釈の初期化
        /// </summary>
        private void IniTool(ref Annotation a, TextFormat format)
        {
            // Reuses an existing annotation and creates one only on first use; all of them start
            // inactive.
            if (a == null)
            {
                a = new Annotation(chartPnl.Chart);
            }
            a.Active = false;
            // Fixed size, unlike the crosshair and high/low annotations, which size themselves to
            // their text.
            a.AutoSize = false;
            a.TextAlign = StringAlignment.Near;
            a.Shape.Shadow.Visible = false;
            a.Shape.TextFormat = format;
            a.Shape.Font.Name = annoFont.Name;
            a.Shape.Font.Size = annoFont.Size;
        }

        /// <summary>
        /// 十字カーソルの日付・価格注釈の初期化
        /// </summary>
        private void IniToolXY(ref Annotation a)
        {
            if (a == null)
            {
                a = new Annotation(chartPnl.Chart);
            }
            a.Active = false;
            a.AutoSize = true;
            a.TextAlign = StringAlignment.Center;
            a.Shape.Shadow.Visible = false;
            a.Shape.Font.Name = annoFont.Name;
            a.Shape.Font.Size = annoFont.Size;
        }

        /// <summary>
        /// 最高値・最安値注釈の初期化
        /// </summary>
        private void IniToolMaxMin(ref Annotation a)
        {
            if (a == null)
            {
                a = new Annotation(chartPnl.Chart);
            }
            a.Active = false;
            a.AutoSize = true;
            a.TextAlign = StringAlignment.Near;
            // The Tag is cleared each time.
            a.Tag = null;
            a.Shape.Shadow.Visible = false;
            a.Shape.Font.Name = annoFont.Name;
            a.Shape.Font.Size = annoFont.Size;
        }

        /// <summary>
        /// クリック位置の値をヒント表示
        /// </summary>
        private void SetDispValue(int markPoint, int x, int y)
        {
            // The hint is placed 10 pixels right of and below the pointer.
            ToolTipsCP(true, markPoint, x + 10, y + 10);
        }

        /// <summary>
        /// チャートプラス・指標のシリーズのまとまり
        /// </summary>
        private Steema.TeeChart.Styles.SeriesGroup GetSeriesGroup(string rbName)
        {
            return chartPnl.Series.Groups.FirstOrDefault(x => x.Name == rbName) ?? new Steema.TeeChart.Styles.SeriesGroup(rbName);
        }

        /// <summary>
        /// カーソル位置のチャートプラス・指標の値をヒント文字列にする
        /// </summary>
        private void SetIndText(Steema.TeeChart.Styles.SeriesGroup group, ref int cnt, ref string text, Color textCol)
        {
            string rbText;
            List<ChartLine> lines;
            // A group matching neither the chart-plus nor the upper indicator is read from the
            // lower indicator.
            if (cpParam != null && cpParam.rbName == group.Name)
            {
                rbText = cpParam.rbText;
                lines = cpParam.chartPlusLine;
            }
            else
            {
                IndicatorParam ind = indParam1.rbName == group.Name ? indParam1 : indParam2;
                rbText = ind.rbText;
                lines = ind.indicatorLine;
            }
            // The crosshair X is rounded to the nearest bar position, which is then looked up in
            // each series' X values.
            double x = Math.Round(cursorTool1.XValue, 0);
            text = Commons.annoText(textCol, (rbText ?? "").Replace("<BR>", ""), "", "", ANNO_CLICK_LENGTH, true, 1);
            cnt = 1;
            for (int k = 0; k < lines.Count; k++)
            {
                // Line k is the series whose Tag, as an RGB number, equals k.
                Series s = group.Series.FirstOrDefault(v => v.Tag is RGBNo t && (int)t == k);
                // The Bollinger lower bands have no series of their own: line k is read from the
                // LowBand of line k-2, so k=3 uses the band on series 1.
                if (s == null && group.Name == "rbBB" && k >= 3)
                {
                    // ボリンジャーバンドの－σは＋σの LowBand
                    Series band = group.Series.FirstOrDefault(v => v.Tag is RGBNo t && (int)t == k - 2);
                    s = (band?.Function as Steema.TeeChart.Functions.Bollinger)?.LowBand;
                }
                int idx = s == null ? -1 : s.XValues.IndexOf(x);
                // A missing series, a missing position or a null point all give an empty value;
                // others show four decimals.
                string val = idx == -1 || s.IsNull(idx) ? "" : s.YValues[idx].ToString("###0.0000");
                text += "<br>" + Commons.annoText(lines[k].LineColor, lines[k].LineLegend, "", val, ANNO_CLICK_LENGTH, true, 2);
                // cnt ends as the header plus one per line: three lines give 4.
                cnt++;
            }
        }
        #endregion

        #region シリーズ作成
        /// <summary>
        /// ティックのライン
        /// </summary>
        private void LineSet(string title)
        {
            // The existing series is reused only if it is already a FastLine still on the panel;
            // otherwise it is replaced.
            if (!(mainSeries is FastLine) || !chartPnl.Series.Contains(mainSeries))
            {
                if (mainSeries != null) chartPnl.Series.Remove(mainSeries);
                mainSeries = new FastLine();
                chartPnl.Series.Add(mainSeries);
            }
            mainSeries.Title = title;
            mainSeries.Tag = RGBNo.RGB01;
            mainSeries.Active = true;
            SetSeriesColor(mainSeries, title);
        }

        /// <summary>
        /// 主シリーズ（足の形ごとの表示シリーズも作る）
        /// </summary>
        private void CandleSet(string title, Chartinf.AsiType asi)
        {
            // P&F, renko and kagi get their own series types; every other shape uses Candle.
            Type type = asi == Chartinf.AsiType.paf ? typeof(PointFigure) : asi == Chartinf.AsiType.renko ? typeof(Renko)
                      : asi == Chartinf.AsiType.kagi ? typeof(Kagi) : typeof(Candle);
            if (mainSeries == null || mainSeries.GetType() != type || !chartPnl.Series.Contains(mainSeries))
            {
                if (mainSeries != null) chartPnl.Series.Remove(mainSeries);
                mainSeries = (Series)Activator.CreateInstance(type);
                chartPnl.Series.Add(mainSeries);
            }
            mainSeries.Title = title;
            mainSeries.Active = true;
            // Called for every shape, candle or not.
            SetNonTimeSeries();

            Candle candle = mainSeries as Candle;
            if (candle == null)
            {
                // P&F・練行足・カギ足の上げ・下げの色
                SetSeriesColor(mainSeries, title);
                return;
            }
            // サヤチャートのラインはローソク足の線表示
            bool saya = frmInf.FunctionInfo.ChartTypeNm == "サヤチャート" || frmInf.FunctionInfo.ChartTypeNm == "非時系列";
            // The shape value is cast to CandleStyles for the bar shape, and for the line shape on
            // spread and non-time charts; this requires those AsiType values to equal the matching
            // CandleStyles values.
            candle.Style = asi == Chartinf.AsiType.candleBar || (saya && asi == Chartinf.AsiType.line) ? (CandleStyles)asi : CandleStyles.CandleStick;
            string key = title + Chartinf.GetAsiTypeMark(asi);
            // A shape-specific colour key, the title plus the shape mark, is used when configured;
            // otherwise the plain title is used.
            SetSeriesColor(candle, Master.ColorControlList.ContainsKey(key) ? key : title);
            mainUpCloseColor = candle.UpCloseColor;
            if (saya) return;
            if (asi != Chartinf.AsiType.line && asi != Chartinf.AsiType.area && asi != Chartinf.AsiType.range && asi != Chartinf.AsiType.average) return;

            // ライン・エリア・レンジ・平均足は主シリーズを隠し、表示用シリーズを重ねる
            candle.Active = false;
            string subTitle = "candle" + Chartinf.GetAsiTypeMark(asi);
            if (asi == Chartinf.AsiType.average)
            {
                Candle ave = new Candle() { Title = subTitle };
                chartPnl.Series.Add(ave);
                SetSeriesColor(ave, subTitle);
                // Average bars are computed from the first bar on, since each open depends on the
                // previous bar.
                for (int i = 0; i < viewVolumeData.Count; i++) AveCandleDataUpdate(ave, i);
                return;
            }
            // Range draws two lines, high tagged RGB01 and low tagged RGB02; line and area draw
            // only the close.
            Master.RGBNo[] tags = asi == Chartinf.AsiType.range ? new[] { RGBNo.RGB01, RGBNo.RGB02 } : new[] { RGBNo.RGB01 };
            foreach (Master.RGBNo tag in tags)
            {
                FastLine line = new FastLine() { Title = subTitle, Tag = tag };
                chartPnl.Series.Add(line);
                SetSeriesColor(line, subTitle);
                for (int i = 0; i < viewVolumeData.Count; i++)
                {
                    line.Add(i, asi == Chartinf.AsiType.range ? (tag == RGBNo.RGB01 ? viewVolumeData[i].high : viewVolumeData[i].low) : viewVolumeData[i].close);
                }
                if (asi == Chartinf.AsiType.area)
                {
                    // Area fills the region of the close line at 60% transparency, using the pen
                    // colour or the series colour when the pen colour is empty.
                    SeriesRegionTool region = new SeriesRegionTool(chartPnl.Chart) { Series = line, Tag = subTitle };
                    region.Brush.Color = line.LinePen.Color.IsEmpty ? line.Color : line.LinePen.Color;
                    region.Brush.Transparency = 60;
                }
            }
        }

        /// <summary>
        /// 平均足（index番目）の計算
        /// </summary>
        private void AveCandleDataUpdate(Candle candle, int index)
        {
            if (index < 0 || index >= viewVolumeData.Count) return;
            CHART_DATA d = viewVolumeData[index];
            // Example first bar with O=100, H=110, L=95, C=105: close=410/4=102.5,
            // open=(100+105)/2=102.5, high=110, low=95. The next bar's open is (102.5+102.5)/2.
            double close = (d.open + d.high + d.low + d.close) / 4;
            // The first bar, or a series that has fewer points than index, falls back to the bar's
            // own open and close.
            double open = index == 0 || candle.Count < index
                ? (d.open + d.close) / 2
                : (candle.OpenValues[index - 1] + candle.CloseValues[index - 1]) / 2;
            double high = Math.Max(d.high, Math.Max(open, close));
            double low = Math.Min(d.low, Math.Min(open, close));
            // An existing bar is updated in place and the series invalidated; otherwise the bar is
            // appended at position index.
            if (index < candle.Count)
            {
                candle[index].Open = open;
                candle[index].High = high;
                candle[index].Low = low;
                candle[index].Close = close;
                candle.Invalidate();
            }
            else
            {
                candle.Add(index, open, high, low, close);
            }
        }

        /// <summary>
        /// シリーズの色（色設定名はシリーズ名）
        /// </summary>
        private void SetSeriesColor(Series s, string key)
        {
            // Keys absent from ColorControlList leave the series colours unchanged.
            if (!Master.ColorControlList.ContainsKey(key)) return;
            MasterStorage.UserRgb rgb = Program.masterStorage.GetUserRgbTrgDetail(Program.masterStorage.mstUsrId.colorid, "C", Master.ColorControlList[key]);
            SetSeriesColor(s, rgb);
        }

        private void SetSeriesColor(Series s, MasterStorage.UserRgb rgb)
        {
            // Does nothing for a colour entry without a user or without values.
            if (rgb.userid == null || rgb.rgb == null) return;
            // Two-symbol styles use one colour per symbol, rgb[1] for series whose title ends in
            // "Sub" and rgb[0] otherwise, with white up bars.
            if (s is Candle candle && (s.Title == "rbStyleCombo" || s.Title == "rbStyleComboSaya" || s.Title == "rbStyleUpDn" || s.Title.StartsWith("rbStyle") && s.Title.EndsWith("Sub")))
            {
                // ２銘柄表示は銘柄ごとに１色（基準銘柄・比較銘柄）、陽線は白抜き
                Color one = Color.FromArgb(rgb.rgb[s.Title.EndsWith("Sub") ? 1 : 0]);
                candle.UpCloseColor = Color.White;
                candle.DownCloseColor = one;
                candle.Pointer.Pen.Color = one;
                candle.Color = one;
                if (s == mainSeries) mainUpCloseColor = candle.UpCloseColor;
                return;
            }
            if (s is Candle)
            {
                candle = (Candle)s;
                // A normal candle uses rgb[0] for up, rgb[1] for down and rgb[2] for the outline
                // and series colour.
                candle.UpCloseColor = Color.FromArgb(rgb.rgb[0]);
                candle.DownCloseColor = Color.FromArgb(rgb.rgb[1]);
                candle.Pointer.Pen.Color = Color.FromArgb(rgb.rgb[2]);
                candle.Color = candle.Pointer.Pen.Color;
                if (s == mainSeries) mainUpCloseColor = candle.UpCloseColor;
                return;
            }
            if (s is PointFigure pf)
            {
                pf.UpSymbol.Color = Color.FromArgb(rgb.rgb[0]);
                pf.DownSymbol.Color = Color.FromArgb(rgb.rgb[1]);
                return;
            }
            if (s is Renko renko)
            {
                // 凡例の上げの色は mainUpCloseColor
                renko.UpSwingColor = mainUpCloseColor = Color.FromArgb(rgb.rgb[0]);
                renko.DownSwingColor = Color.FromArgb(rgb.rgb[1]);
                return;
            }
            if (s is Kagi kagi)
            {
                kagi.UpSwing.Color = Color.FromArgb(rgb.rgb[0]);
                kagi.DownSwing.Color = Color.FromArgb(rgb.rgb[1]);
                return;
            }
            // Other series take their slot from the Tag's offset from RGB01. Example: Tag RGB02
            // gives colour rgb[1], and width rgb[11] when the array has more than 11 values;
            // otherwise width 1, and never less than 1.
            int no = s.Tag is Master.RGBNo tag ? (int)tag - (int)RGBNo.RGB01 : 0;
            Color col = Color.FromArgb(rgb.rgb[no]);
            int width = rgb.rgb.Length > 10 + no ? rgb.rgb[10 + no] : 1;
            if (s is FastLine line)
            {
                line.LinePen.Color = col;
                line.LinePen.Width = Math.Max(1, width);
            }
            else if (s is Volume vol)
            {
                vol.LinePen.Color = col;
            }
            s.Color = col;
        }

        /// <summary>
        /// 色設定の反映
        /// </summary>
        private void SetColor(List<MasterStorage.UserRgb> urList)
        {
            foreach (MasterStorage.UserRgb rgb in urList)
            {
                if (rgb.userid == null) continue;
                // One colour entry can apply to several keys, since every key mapped to its detail
                // type is processed.
                foreach (var key in Master.ColorControlList.Where(x => x.Value.Equals(rgb.detailtype)).Select(x => x.Key).ToList())
                {
                    switch (key)
                    {
                        // The grid colour applies to both the normal and the spread grids.
                        case "grid":
                            SetGridColor(rgb);
                            SetGridColorSaya(rgb);
                            break;
                        case "gridInd": SetGridColorInd(rgb); break;
                        case "date": SetDateColor(rgb); break;
                        case "ohlc": SetOHLCColor(rgb); break;
                        case "dateprice": SetDatePriceColor(rgb); break;
                        case "pricedisp": SetPriceDispColor(rgb); break;
                        case "trendline":
                            drawLine1.Pen.Color = Color.FromArgb(rgb.rgb[0]);
                            drawLine1.Pen.Width = Math.Max(1, rgb.rgb.Length > 10 ? rgb.rgb[10] : 1);
                            break;
                        default:
                            foreach (Series s in chartPnl.Series)
                            {
                                // The main series also matches its title plus the current shape
                                // mark, the same key CandleSet prefers.
                                if (s.Title == key || (s == mainSeries && s.Title + Chartinf.GetAsiTypeMark(frmInf.Asi) == key))
                                {
                                    SetSeriesColor(s, rgb);
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 色設定変更の通知
        /// </summary>
        public override void SetEventColor(object sender, MainCtrl.SetColorArgs e)
        {
            // The handler stays subscribed, so it can still run after the form closes; a disposed
            // form is skipped.
            if (IsDisposed) return;
            try
            {
                // Reloads all chart colour entries for the user's colour set and reapplies them,
                // then repaints; errors are only logged.
                SetColor(Program.masterStorage.GetUserRgbTrgData(Program.masterStorage.mstUsrId.colorid, "C"));
                chartPnl.Invalidate();
            }
            catch (Exception ex)
            {
                Log4e.err("SetEventColor Exception=>", ex.Message);
            }
        }
        #endregion
    }
}
