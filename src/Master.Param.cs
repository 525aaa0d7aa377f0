/*
 * Defines the chart plus and indicator parameter tables and turns a chosen name and its parameter
 * texts into colored legend lines. ChartPlusParam and IndicatorParam look up their master, build
 * the "(a,b,c)" sub-legend through SubLegend, and call MakeLines. MakeLines fills each legend
 * template and colors it through GetRgbColor. Colors are read once at construction, so a color
 * change shows only in objects built afterwards. The alert helpers re-read the "alert" colors on
 * every call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace zenlezo
{
    /// <summary>
    /// チャートプラス・指標の設定、線種、アラート
    /// </summary>
    public static partial class Master
    {
        #region 線種
        public enum LineType { cross, circle, square, line }

        /// <summary>凡例の線種の記号</summary>
        public static string GetLineTypeMark(LineType type)
        {
            switch (type)
            {
                case LineType.cross: return "×";
                case LineType.circle: return "○";
                case LineType.square: return "■";
                default: return "―";
            }
        }
        #endregion

        #region チャートプラス・指標
        /// <summary>チャートプラス・指標の1本の線</summary>
        public class ChartLine
        {
            public Color LineColor;
            public string LineLegend;
            public string LineTypeMark;
            /// <summary>
            /// DetailTypeNo and TagNm together select this line's color and width slot in the
            /// user's color row.
            /// </summary>
            public DetailTypeNo DetailTypeNo;
            /// <summary>シリーズの Tag（色の位置）</summary>
            public RGBNo TagNm;
        }

        /// <summary>
        /// チャートプラスの種類：名前、名称、パラメータの初期値、線の凡例（{0}～{4} はパラメータ）、線種
        /// </summary>
        public class ChartPlusParamMst
        {
            public string rbName;
            public string rbText;
            public string txt1, txt2, txt3, txt4, txt5;
            public string[] legends;
            public LineType mark;

            public ChartPlusParamMst(string rbName, string rbText, string txts, string legends, LineType mark = LineType.line)
            {
                this.rbName = rbName;
                this.rbText = rbText;
                // Appending four commas guarantees at least five entries: "10" becomes 10 plus
                // four empties, and "" becomes five empties. Entries past the fifth are dropped.
                var t = (txts + ",,,,").Split(',');
                txt1 = t[0]; txt2 = t[1]; txt3 = t[2]; txt4 = t[3]; txt5 = t[4];
                // An empty legend string gives no lines at all, which is how rbNone ends up with
                // an empty line list.
                this.legends = legends == "" ? new string[0] : legends.Split(',');
                this.mark = mark;
            }

            /// <summary>パラメータから線（凡例・色）を作る</summary>
            internal List<ChartLine> MakeLines(string name, params string[] txts)
            {
                DetailTypeNo detail;
                // For indicators the name carries the Up or Dn suffix, e.g. "rbRSIUp", which
                // ColorControlList also holds. An unknown name leaves detail at 0.
                ColorControlList.TryGetValue(name, out detail);
                // Makes one line per legend, numbered from RGB01. For example, rbBB with
                // "25","1","2" yields 移動平均, +1σ, +2σ, -1σ and -2σ, colored from DETAIL10. A
                // placeholder beyond the texts passed makes string.Format throw.
                return legends.Select((legend, i) => new ChartLine
                {
                    LineLegend = string.Format(legend, txts.Cast<object>().ToArray()),
                    LineTypeMark = GetLineTypeMark(mark),
                    DetailTypeNo = detail,
                    TagNm = (RGBNo)i,
                    LineColor = GetRgbColor(detail, (RGBNo)i),
                }).ToList();
            }
        }

        /// <summary>指標の種類（上段 ～Up・下段 ～Dn で共通）</summary>
        public class IndicatorParamMst : ChartPlusParamMst
        {
            public IndicatorParamMst(string rbName, string rbText, string txts, string legends, LineType mark = LineType.line)
                : base(rbName, rbText, txts, legends, mark) { }
        }

        /// <summary>パラメータの見出し "(5,25,75)"</summary>
        private static string SubLegend(params string[] txts)
        {
            // Null and empty texts are dropped, so positions collapse: ("9","","3") gives "(9,3)",
            // and all-empty gives "", as for OBV.
            var list = txts.Where(x => !string.IsNullOrEmpty(x)).ToArray();
            return list.Length == 0 ? "" : "(" + string.Join(",", list) + ")";
        }

        /// <summary>
        /// Keyed by rbName; a repeated name would make ToDictionary throw when the class is first
        /// used.
        /// </summary>
        public static readonly Dictionary<string, ChartPlusParamMst> ChartPluslist = new List<ChartPlusParamMst>
        {
            new ChartPlusParamMst("rbNone", "なし", "", ""),
            new ChartPlusParamMst("rbSMA", "移動平均", "5,25,75", "{0},{1},{2}"),
            new ChartPlusParamMst("rbHL", "高安移動平均", "10", "高値{0},安値{0}"),
            new ChartPlusParamMst("rbEMA", "指数平滑移動平均", "5,25,75", "{0},{1},{2}"),
            new ChartPlusParamMst("rbIchi", "一目均衡表", "9,26,26,52,26", "転換線,基準線,先行スパン1,先行スパン2,遅行スパン"),
            new ChartPlusParamMst("rbBB", "ボリンジャーバンド", "25,1,2", "移動平均,+{1}σ,+{2}σ,-{1}σ,-{2}σ"),
            new ChartPlusParamMst("rbEnv", "エンベロープ", "25,3", "移動平均,+{1}%,-{1}%"),
            new ChartPlusParamMst("rbPara", "パラボリック", "0.02,0.2", "上昇,下降", LineType.circle),
            new ChartPlusParamMst("rbPriVol", "価格帯別出来高", "20", "出来高", LineType.square),
        }.ToDictionary(x => x.rbName);

        /// <summary>指標（キーは上段 ～Up と下段 ～Dn）</summary>
        public static readonly Dictionary<string, IndicatorParamMst> Indicatorlist = new List<IndicatorParamMst>
        {
            new IndicatorParamMst("rbRSI", "RSI", "14", "RSI{0}"),
            new IndicatorParamMst("rbRSIS", "RSI(平滑)", "14,3", "RSI{0},平滑{1}"),
            new IndicatorParamMst("rbSTKD", "ストキャスティクス", "9,3", "%K{0},%D{1}"),
            new IndicatorParamMst("rbSTDSD", "スローストキャスティクス", "9,3,3", "%D{1},SD{2}"),
            new IndicatorParamMst("rbRCI", "RCI", "9,26", "RCI{0},RCI{1}"),
            new IndicatorParamMst("rbMAD", "移動平均乖離率", "25", "乖離率{0}"),
            new IndicatorParamMst("rbMACD", "MACD", "12,26,9", "MACD,シグナル{2}"),
            new IndicatorParamMst("rbVR", "ボリュームレシオ", "25", "VR{0}"),
            new IndicatorParamMst("rbOBV", "OBV", "", "OBV"),
            new IndicatorParamMst("rbVol", "出来高・取組高", "", "出来高,取組高", LineType.square),
        }.SelectMany(x => new[] { "Up", "Dn" }.Select(s => new KeyValuePair<string, IndicatorParamMst>(x.rbName + s, x)))
         .ToDictionary(x => x.Key, x => x.Value);

        /// <summary>チャートに表示中のチャートプラス</summary>
        public class ChartPlusParam
        {
            public string rbName, txt1, txt2, txt3, txt4, txt5;
            public string rbText = "";
            public string subLegend = "";
            public List<ChartLine> chartPlusLine = new List<ChartLine>();

            public ChartPlusParam(string rbName, string txt1, string txt2, string txt3, string txt4, string txt5)
            {
                // Null becomes "" because Dictionary.TryGetValue throws on a null key.
                this.rbName = rbName ?? "";
                this.txt1 = txt1; this.txt2 = txt2; this.txt3 = txt3; this.txt4 = txt4; this.txt5 = txt5;
                ChartPlusParamMst mst;
                // rbNone is in the table, so it gets the text なし and the sub-legend of whatever
                // texts were passed, but no lines. A name found nowhere keeps the empty defaults.
                if (ChartPluslist.TryGetValue(this.rbName, out mst))
                {
                    rbText = mst.rbText;
                    subLegend = SubLegend(txt1, txt2, txt3, txt4, txt5);
                    chartPlusLine = mst.MakeLines(this.rbName, txt1, txt2, txt3, txt4, txt5);
                }
            }

            /// <summary>初期値から（null はチャートプラスなし）</summary>
            public ChartPlusParam(ChartPlusParamMst mst)
                : this(mst == null ? "" : mst.rbName, mst?.txt1, mst?.txt2, mst?.txt3, mst?.txt4, mst?.txt5) { }

            /// <summary>印刷用文字列 "移動平均(5,25,75)"</summary>
            public string getPrintStr()
            {
                // For example, rbNone with no texts gives just なし, and an unknown name gives an
                // empty string.
                return rbText + subLegend;
            }
        }

        /// <summary>チャートに表示中の指標</summary>
        public class IndicatorParam
        {
            /// <summary>
            /// When false, nothing is looked up: the name and texts are kept, but the text,
            /// sub-legend and lines stay empty.
            /// </summary>
            public bool dispChk;
            public string rbName, txt1, txt2, txt3;
            public string rbText = "";
            public string subLegend = "";
            public List<ChartLine> indicatorLine = new List<ChartLine>();

            public IndicatorParam(bool dispChk, string rbName, string txt1, string txt2, string txt3)
            {
                this.dispChk = dispChk;
                // Indicatorlist holds each master twice, under its name plus Up and plus Dn, so a
                // bare "rbRSI" finds nothing. Both "rbRSIUp" and "rbRSIDn" reach the same master
                // and the same color group, DETAIL14.
                this.rbName = rbName ?? "";
                this.txt1 = txt1; this.txt2 = txt2; this.txt3 = txt3;
                IndicatorParamMst mst;
                if (dispChk && Indicatorlist.TryGetValue(this.rbName, out mst))
                {
                    rbText = mst.rbText;
                    subLegend = SubLegend(txt1, txt2, txt3);
                    // Only three texts are passed, so indicator legends may use {0} to {2}; e.g.
                    // rbSTDSD with 9,3,3 gives "%D3" and "SD3".
                    indicatorLine = mst.MakeLines(this.rbName, txt1, txt2, txt3);
                }
            }

            /// <summary>初期値から。name は上段・下段の名前（null は表示なし）</summary>
            public IndicatorParam(IndicatorParamMst mst, string name)
                : this(mst != null, mst == null ? "" : name, mst?.txt1, mst?.txt2, mst?.txt3) { }

            /// <summary>印刷用文字列 "RSI(14)"</summary>
            public string getPrintStr()
            {
                return rbText + subLegend;
            }
        }
        #endregion

        #region アラート
        /// <summary>アラート線の Tag</summary>
        public class AlertTag
        {
            public int idx;
            public double close;
            public Color charColor;

            public AlertTag(int idx, double close, Color charColor)
            {
                this.idx = idx;
                this.close = close;
                this.charColor = charColor;
            }
        }

        /// <summary>アラート線の色・太さ</summary>
        public class AlertInfo
        {
            public Color Line;
            public Color Char;
            public int LineWidth;
        }

        /// <summary>アラート線の色・太さ（チャートの色設定 "alert"）</summary>
        public static AlertInfo alertInfo
        {
            // Builds a new AlertInfo on every read, so it reflects the colors loaded at that
            // moment.
            get
            {
                // "alert" maps to DETAIL36; the indexer would throw if the name were absent from
                // ColorControlList.
                var detail = ColorControlList["alert"];
                return new AlertInfo
                {
                    Line = GetRgbColor(detail, RGBNo.RGB01),
                    Char = GetRgbColor(detail, RGBNo.RGB02),
                    LineWidth = GetRgbLineWidth(detail, RGBNo.RGB01),
                };
            }
        }

        /// <summary>目標に達したか（上抜け "U" は終値 ≧ 目標、下抜け "L" は終値 ≦ 目標）</summary>
        private static bool AlertReached(double alertprc, double close, string setflg)
        {
            // Equality counts in both directions: a target of 100 with a close of 100 is reached
            // for both "U" and "L". Any other setflg is never reached.
            return (setflg == "U" && close >= alertprc) || (setflg == "L" && close <= alertprc);
        }

        /// <summary>点滅中のアラート線の色（達した線は奇数回目に反転色）</summary>
        public static Color GetAlertLineColor(double alertprc, double close, string setflg, int counter)
        {
            Color line = alertInfo.Line;
            // Odd counters invert, so stepping the counter makes a reached line blink: 1 and 3 are
            // inverted, 0 and 2 are normal. A negative odd counter gives -1 in C# and never
            // inverts.
            return AlertReached(alertprc, close, setflg) && counter % 2 == 1 ? Invert(line) : line;
        }

        /// <summary>点滅中のアラート文字の色（達した線は奇数回目に反転色）</summary>
        public static Color GetAlertCharColor(double alertprc, double close, string setflg, int counter)
        {
            Color chr = alertInfo.Char;
            return AlertReached(alertprc, close, setflg) && counter % 2 == 1 ? Invert(chr) : chr;
        }

        private static Color Invert(Color c)
        {
            // Keeps alpha and flips each channel, e.g. (255,0,0) becomes (0,255,255). Mid gray 128
            // only moves to 127, so it barely changes.
            return Color.FromArgb(c.A, 255 - c.R, 255 - c.G, 255 - c.B);
        }
        #endregion
    }
}
