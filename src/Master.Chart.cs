/*
 * Holds fixed chart tables and reads the signed-in user's chart colors. ChartDetails is the one
 * source for ColorControlList (control or series name to color group), DetailTypeList (group names
 * under "C") and PartsList (part names per group, keyed like "CDETAIL6"). All three are built when
 * the class is first used. GetRgbColor and GetRgbLineWidth find the user's row for a group through
 * UserRgbRow. They fall back to black and width 1 when that row has no rgb values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace zenlezo
{
    /// <summary>
    /// チャートの固定情報（表示スタイル、色設定の区分と部品、チャートプラス・指標、線種、アラート）
    /// </summary>
    public static partial class Master
    {
        #region 表示スタイル
        /// <summary>チャートの表示スタイル（DispStyle はメインシリーズの名前）</summary>
        public class FunctionInfo
        {
            /// <summary>
            /// Each of the nine DispStyle values is also a key of ColorControlList, which maps it
            /// to its color group.
            /// </summary>
            public string DispStyle { get; set; }
            /// <summary>"チャート" / "非時系列" / "サヤチャート"</summary>
            public string ChartTypeNm { get; set; }
            /// <summary>表示スタイルの名称（印刷用）</summary>
            public string GetChartType { get; set; }
        }

        /// <summary>
        /// One time-series style, four non-time styles and four spread styles, grouped by
        /// ChartTypeNm.
        /// </summary>
        public static readonly List<FunctionInfo> FunctionList = new List<FunctionInfo>
        {
            new FunctionInfo { DispStyle = "candle", ChartTypeNm = "チャート", GetChartType = "時系列" },
            new FunctionInfo { DispStyle = "rbNonTimePAFAmt", ChartTypeNm = "非時系列", GetChartType = "ポイント＆フィギュア" },
            new FunctionInfo { DispStyle = "rbNonTimeShin", ChartTypeNm = "非時系列", GetChartType = "新値足" },
            new FunctionInfo { DispStyle = "rbNonTimeRenko", ChartTypeNm = "非時系列", GetChartType = "練行足" },
            new FunctionInfo { DispStyle = "rbNonTimeKagi", ChartTypeNm = "非時系列", GetChartType = "カギ足" },
            new FunctionInfo { DispStyle = "rbStyleSayaCandle", ChartTypeNm = "サヤチャート", GetChartType = "サヤ足" },
            new FunctionInfo { DispStyle = "rbStyleCombo", ChartTypeNm = "サヤチャート", GetChartType = "コンボ" },
            new FunctionInfo { DispStyle = "rbStyleComboSaya", ChartTypeNm = "サヤチャート", GetChartType = "コンボ(サヤ)" },
            new FunctionInfo { DispStyle = "rbStyleUpDn", ChartTypeNm = "サヤチャート", GetChartType = "騰落" },
        };
        #endregion

        #region 色設定
        /// <summary>
        /// 色設定の区分（サーバーの色設定 GUS の detailtype の番号）。
        /// "Q"(相場表) は DETAIL1～6 が TDraw.CT の順、"L"(ティッカー) は DETAIL2、"C"(チャート) は ChartDetails。
        /// </summary>
        public enum DetailTypeNo
        {
            /// <summary>
            /// Numbering starts at 1 so each value equals the server's detailtype number, e.g.
            /// DETAIL6 is 6. 0 has no name and is what a failed ColorControlList lookup leaves
            /// behind.
            /// </summary>
            DETAIL1 = 1, DETAIL2, DETAIL3, DETAIL4, DETAIL5, DETAIL6, DETAIL7, DETAIL8, DETAIL9, DETAIL10,
            DETAIL11, DETAIL12, DETAIL13, DETAIL14, DETAIL15, DETAIL16, DETAIL17, DETAIL18, DETAIL19, DETAIL20,
            DETAIL21, DETAIL22, DETAIL23, DETAIL24, DETAIL25, DETAIL26, DETAIL27, DETAIL28, DETAIL29, DETAIL30,
            /// <summary>
            /// ChartDetails has one row for each of the 36 members. PartsList flags the parts of
            /// groups 6 through 26 inclusive: chart plus, indicators, trend line, indicator grid
            /// and spread axis.
            /// </summary>
            DETAIL31, DETAIL32, DETAIL33, DETAIL34, DETAIL35, DETAIL36,
        }

        /// <summary>色設定の色の位置（UserRgb.rgb の添字。線の太さは +10 の位置）</summary>
        public enum RGBNo
        {
            /// <summary>
            /// RGB01 is 0, so a member is the index of its color in rgb. PartsList numbers a
            /// group's parts from it, e.g. the five Bollinger parts become RGB01 to RGB05.
            /// </summary>
            RGB01, RGB02, RGB03, RGB04, RGB05, RGB06, RGB07, RGB08, RGB09, RGB10,
            /// <summary>
            /// The line width for a color sits ten slots later, e.g. RGB03 has its color at index 2
            /// and its width at 12.
            /// </summary>
            RGB11, RGB12, RGB13, RGB14, RGB15, RGB16, RGB17, RGB18, RGB19, RGB20,
        }

        /// <summary>
        /// チャートの色設定区分：区分、名称、部品(RGB01～の名称)、対応するコントロール・シリーズ名。
        /// 6～23 はチャートプラス・指標（OpeLog.C_LV3_4 の順）。
        /// </summary>
        private static readonly object[][] ChartDetails =
        {
            new object[] { DetailTypeNo.DETAIL1, "グリッド", "グリッド線,目盛文字,背景,三角", "grid" },
            new object[] { DetailTypeNo.DETAIL2, "日付", "文字,背景", "date" },
            new object[] { DetailTypeNo.DETAIL3, "四本値", "文字,背景,反転背景", "ohlc" },
            new object[] { DetailTypeNo.DETAIL4, "高値・安値日付", "高値文字,高値背景,安値文字,安値背景", "dateprice" },
            new object[] { DetailTypeNo.DETAIL5, "価格表示", "線,背景,文字,バー背景,指標文字,カーソル", "pricedisp" },
            new object[] { DetailTypeNo.DETAIL6, "移動平均", "短期,中期,長期", "rbSMA" },
            new object[] { DetailTypeNo.DETAIL7, "高安移動平均", "高値,安値", "rbHL" },
            new object[] { DetailTypeNo.DETAIL8, "指数平滑移動平均", "短期,中期,長期", "rbEMA" },
            new object[] { DetailTypeNo.DETAIL9, "一目均衡表", "転換線,基準線,先行スパン1,先行スパン2,遅行スパン", "rbIchi" },
            new object[] { DetailTypeNo.DETAIL10, "ボリンジャーバンド", "移動平均,+σ1,+σ2,-σ1,-σ2", "rbBB" },
            new object[] { DetailTypeNo.DETAIL11, "エンベロープ", "移動平均,上限,下限", "rbEnv" },
            new object[] { DetailTypeNo.DETAIL12, "パラボリック", "上昇,下降", "rbPara" },
            new object[] { DetailTypeNo.DETAIL13, "価格帯別出来高", "出来高", "rbPriVol" },
            new object[] { DetailTypeNo.DETAIL14, "RSI", "RSI", "rbRSIUp,rbRSIDn" },
            new object[] { DetailTypeNo.DETAIL15, "RSI(平滑)", "RSI,平滑", "rbRSISUp,rbRSISDn" },
            new object[] { DetailTypeNo.DETAIL16, "ストキャスティクス", "%K,%D", "rbSTKDUp,rbSTKDDn" },
            new object[] { DetailTypeNo.DETAIL17, "スローストキャスティクス", "%D,SD", "rbSTDSDUp,rbSTDSDDn" },
            new object[] { DetailTypeNo.DETAIL18, "RCI", "短期,長期", "rbRCIUp,rbRCIDn" },
            new object[] { DetailTypeNo.DETAIL19, "移動平均乖離率", "乖離率", "rbMADUp,rbMADDn" },
            new object[] { DetailTypeNo.DETAIL20, "MACD", "MACD,シグナル", "rbMACDUp,rbMACDDn" },
            new object[] { DetailTypeNo.DETAIL21, "ボリュームレシオ", "VR", "rbVRUp,rbVRDn" },
            new object[] { DetailTypeNo.DETAIL22, "OBV", "OBV", "rbOBVUp,rbOBVDn" },
            new object[] { DetailTypeNo.DETAIL23, "出来高・取組高", "出来高,取組高", "rbVolUp,rbVolDn" },
            new object[] { DetailTypeNo.DETAIL24, "トレンドライン", "線", "trendline" },
            new object[] { DetailTypeNo.DETAIL25, "指標グリッド", "上段左軸,上段左文字,上段右軸,上段右文字,下段左軸,下段左文字,下段右軸,下段右文字", "gridInd" },
            new object[] { DetailTypeNo.DETAIL26, "サヤ軸", "左軸,左文字,右軸,右文字", "rbStyleComboSayabo" },
            new object[] { DetailTypeNo.DETAIL27, "ローソク足", "陽線,陰線,陽線枠,陰線枠", "candle,candleAve" },
            new object[] { DetailTypeNo.DETAIL28, "バー・ライン", "上げ・終値,下げ・安値", "candleBar,candleLine,candleArea,candleRange" },
            new object[] { DetailTypeNo.DETAIL29, "ポイント＆フィギュア", "上げ,下げ", "rbNonTimePAFAmt" },
            new object[] { DetailTypeNo.DETAIL30, "新値足", "上げ,下げ", "rbNonTimeShin" },
            new object[] { DetailTypeNo.DETAIL31, "練行足", "上げ,下げ", "rbNonTimeRenko" },
            new object[] { DetailTypeNo.DETAIL32, "カギ足", "上げ,下げ", "rbNonTimeKagi" },
            new object[] { DetailTypeNo.DETAIL33, "サヤ足", "陽線,陰線", "rbStyleSayaCandle" },
            new object[] { DetailTypeNo.DETAIL34, "コンボ", "基準銘柄,比較銘柄,サヤ", "rbStyleCombo,rbStyleComboSaya" },
            new object[] { DetailTypeNo.DETAIL35, "騰落", "基準銘柄,比較銘柄", "rbStyleUpDn,rbStyleUpDnSub" },
            new object[] { DetailTypeNo.DETAIL36, "アラート", "線,文字", "alert" },
        };

        /// <summary>コントロール・シリーズ名 → チャートの色設定区分</summary>
        public static readonly Dictionary<string, DetailTypeNo> ColorControlList =
            ChartDetails.SelectMany(x => ((string)x[3]).Split(',').Select(k => new { k, no = (DetailTypeNo)x[0] }))
                        .ToDictionary(x => x.k, x => x.no);

        /// <summary>色設定区分の名称（キー：データ種別 "C"）</summary>
        public static readonly Dictionary<string, List<KeyValue<DetailTypeNo, string>>> DetailTypeList =
            new Dictionary<string, List<KeyValue<DetailTypeNo, string>>>
            {
                { "C", ChartDetails.Select(x => new KeyValue<DetailTypeNo, string>((DetailTypeNo)x[0], (string)x[1])).ToList() },
            };

        /// <summary>色設定区分の部品名（キー："C" + 区分名。フラグはチャートプラス・指標などの線）</summary>
        public static readonly Dictionary<string, List<KeyValueFlg<RGBNo, string, bool>>> PartsList =
            ChartDetails.ToDictionary(
                x => "C" + (DetailTypeNo)x[0],
                x => ((string)x[2]).Split(',').Select((name, i) => new KeyValueFlg<RGBNo, string, bool>(
                    (RGBNo)i, name, (DetailTypeNo)x[0] >= DetailTypeNo.DETAIL6 && (DetailTypeNo)x[0] <= DetailTypeNo.DETAIL26)).ToList());

        /// <summary>ログイン中のユーザーの色設定の行（読込前・未設定は既定値）</summary>
        private static MasterStorage.UserRgb UserRgbRow(string datatype, DetailTypeNo detail)
        {
            List<MasterStorage.UserRgb> list;
            // Program.masterStorage can still be null here, which the next check handles.
            var ms = Program.masterStorage;
            // Any missing link (no MasterStorage yet, no colorid, or no color set under that id)
            // yields a freshly made UserRgb instead of a lookup.
            if (ms == null || ms.mstUsrId.colorid == null || !ms.colorCnfs.TryGetValue(ms.mstUsrId.colorid, out list))
            {
                return new MasterStorage.UserRgb();
            }
            // Takes the first row whose datatype and detail both match; the callers here always
            // ask for datatype "C".
            return list.Find(x => x.datatype == datatype && x.detailtype == detail);
        }

        /// <summary>チャートの色（未設定は黒）</summary>
        public static Color GetRgbColor(DetailTypeNo detail, RGBNo no)
        {
            // Only the chart datatype "C" is read here; other datatypes in the same color set are
            // ignored.
            var row = UserRgbRow("C", detail);
            // The stored int is read as ARGB with alpha in the top byte, so 0xFF0000FF is opaque
            // blue, while a value with a zero top byte gives a transparent color.
            return row.rgb == null ? Color.Black : Color.FromArgb(row.rgb[(int)no]);
        }

        /// <summary>チャートの線の太さ（色の位置 +10。未設定は 1）</summary>
        public static int GetRgbLineWidth(DetailTypeNo detail, RGBNo no)
        {
            // Reads the same row as GetRgbColor, so both fall back together when colors are not
            // loaded.
            var row = UserRgbRow("C", detail);
            // Example: RGB02 reads its width from rgb[11].
            return row.rgb == null ? 1 : row.rgb[(int)no + 10];
        }
        #endregion
    }
}
