/*
 * Holds the shared data that screens use: chart symbol-selection records, key/value pairs for
 * combo boxes, fixed delivery-month choices and scale settings. SetSymbol reads the reference
 * master for a StockSelectInfo and fills its two SymbolInfo members. The historical request always
 * takes the GetHistDlvm month. The real-time request takes the same month unless the pick is the
 * continuous month on a table type other than '1'; in that case it takes the active month for the
 * trade date. reqFlg then decides whether any real-time request is made.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace zenlezo
{
    /// <summary>
    /// 画面が共通で使う固定情報（銘柄選択情報、キーと値、色設定の区分、チャートプラス・指標、アラート）
    /// </summary>
    public static partial class Master
    {
        #region 銘柄選択
        /// <summary>要求シンボル</summary>
        public class SymbolInfo
        {
            public string refcd;
            public string dlvm;
            /// <summary>リアル要求(ADS)の対象か</summary>
            public bool reqFlg;
        }

        /// <summary>チャートの銘柄選択情報</summary>
        public class StockSelectInfo
        {
            public string RefType { get; set; }
            public string Refcd { get; set; }
            public string TngRefcd { get; set; }
            public string Caption { get; set; }
            public string DeliveryMonth { get; set; }
            public string DispStyle { get; set; }
            public string Option1 { get; set; }
            public string Option2 { get; set; }
            public string Option3 { get; set; }
            /// <summary>
            /// Character codes whose meaning is set by the reference master; SetSymbol reads the
            /// master's own tbltyp and datadisp rather than these copies.
            /// </summary>
            public char TblTyp { get; set; }
            public char Datadisp { get; set; }
            /// <summary>
            /// When Span is true, SetSymbol compares End with the trade date to decide on a
            /// real-time request; Start is not read here.
            /// </summary>
            public bool Span { get; set; }
            public DateTime Start { get; set; }
            public DateTime End { get; set; }
            /// <summary>リアル要求で使っている取引日</summary>
            public string Tdate { get; set; }
            /// <summary>リアル要求シンボル（つなぎは中心限月）</summary>
            public SymbolInfo ReqSymbol { get; } = new SymbolInfo();
            /// <summary>履歴要求シンボル（キャッシュのキー refcd + dlvm + 足種別）</summary>
            public SymbolInfo GetReqHist { get; } = new SymbolInfo();

            /// <summary>サヤチャートの印刷用文字列（種類と倍率）</summary>
            public string GetSayaPrintStr(string chartType, Chartinf.AsiType asi)
            {
                // Only chartType and Option1 appear in the result, so the asi argument does not
                // change the text; chartType "X" with Option1 "2" gives "X 倍率×2".
                return string.Format("{0} 倍率×{1}", chartType, Option1);
            }

            /// <summary>非時系列チャートの印刷用文字列（凡例と同じ設定値）</summary>
            public string GetNoTimePrintStr()
            {
                // The result starts with a space so it can be appended to other text; a null or
                // unlisted DispStyle falls through and returns "".
                switch (DispStyle)
                {
                    case "rbNonTimePAFAmt": return " P&F 転換枠(" + Option1 + ") 転換額(" + Option2 + ")";
                    case "rbNonTimeShin": return " 新値足 本数(" + Option1 + ")";
                    case "rbNonTimeRenko": return " 練行足 転換幅(" + Option1 + ")";
                    case "rbNonTimeKagi": return " カギ足 転換幅(" + Option1 + ")";
                }
                return "";
            }
        }

        /// <summary>
        /// 要求シンボルを決める。履歴は GetHistDlvm の限月、リアルはつなぎなら取引日の中心限月
        /// （限月のない銘柄は全限月）。
        /// 非時系列と銘柄の表示区分 'H'(過去のみ) はリアル要求しない。
        /// </summary>
        internal static void SetSymbol(StockSelectInfo info, Chartinf inf)
        {
            var mst = Program.masterStorage.GetRefMst(info.Refcd);
            // A trade date that is already set is kept, so the master's tdate only fills an empty
            // one.
            if (string.IsNullOrEmpty(info.Tdate)) info.Tdate = mst.tdate;
            info.GetReqHist.refcd = info.Refcd;
            info.GetReqHist.dlvm = Commons.GetHistDlvm(info.Refcd, info.DeliveryMonth, info.TngRefcd);
            info.ReqSymbol.refcd = info.Refcd;
            // Three cases. A specific month reuses the history month. The continuous month on a
            // tbltyp '1' symbol also reuses it. Otherwise GetActDlvm picks the active month for
            // Tdate, and its last argument is true only when inf is non-null and its DType is not
            // "0".
            info.ReqSymbol.dlvm = info.DeliveryMonth != Commons.DLVM_TUNAGI ? info.GetReqHist.dlvm
                : mst.tbltyp == '1' ? info.GetReqHist.dlvm : Commons.GetActDlvm(info.Refcd, info.Tdate, inf != null && inf.DType != "0");
            // All four conditions must hold: the master is not display type 'H', a month was
            // found, the style is not a non-time chart ("rbNonTime…"), and for a span the End date
            // is on or after the trade date. For example, a span ending two days before Tdate gets
            // no real-time request.
            info.ReqSymbol.reqFlg = mst.datadisp != 'H' && !string.IsNullOrEmpty(info.ReqSymbol.dlvm)
                && (info.DispStyle == null || !info.DispStyle.StartsWith("rbNonTime"))
                && (!info.Span || info.End.Date >= Commons.StrToDateTime(info.Tdate).Date);
        }

        /// <summary>キーと値（コンボのValueMember "Key"、DisplayMember "Value"）</summary>
        public class KeyValue<TKey, TValue>
        {
            public TKey Key { get; set; }
            public TValue Value { get; set; }
            public KeyValue(TKey key, TValue value)
            {
                Key = key;
                Value = value;
            }
            /// <summary>
            /// A null Value shows as an empty string in a combo rather than throwing.
            /// </summary>
            public override string ToString()
            {
                return Value == null ? "" : Value.ToString();
            }
        }

        /// <summary>キーと値とフラグ（色設定の部品：フラグは線の太さを設定できるか）</summary>
        public class KeyValueFlg<TKey, TValue, TFlg> : KeyValue<TKey, TValue>
        {
            public TFlg Flg { get; set; }
            public KeyValueFlg(TKey key, TValue value, TFlg flg) : base(key, value)
            {
                Flg = flg;
            }
        }

        /// <summary>照会データ区分（MasterStorage.lstRefType：キー reftype、値 名称）</summary>
        public static List<KeyValue<string, string>> RefType
        {
            get
            {
                // Builds a new list from lstRefType on every read, so changes made to the returned
                // list are not kept.
                return Program.masterStorage.lstRefType.Select(x => new KeyValue<string, string>(x.reftype, x.reftypenm)).ToList();
            }
        }

        /// <summary>限月のある銘柄の限月選択の先頭（つなぎ）</summary>
        public static readonly List<KeyValue<string, string>> DlvmList = new List<KeyValue<string, string>>
        {
            new KeyValue<string, string>(Commons.DLVM_TUNAGI, Commons.DLVM_TUNAGI_DISP),
        };

        /// <summary>限月のない銘柄の限月選択</summary>
        public static readonly List<KeyValue<string, string>> DlvmNonList = new List<KeyValue<string, string>>
        {
            new KeyValue<string, string>("000000", "－"),
        };

        /// <summary>最高値・最安値の日付を出さない銘柄（銘柄コードの先頭）</summary>
        public static readonly string[] MAX_MIN_SHORT = new string[0];

        /// <summary>スケール設定</summary>
        public class ScaleParam
        {
            // 未設定は null（画面に合わせる）
            public string scaleCnf = null;
            /// <summary>
            /// These text fields start as "" while scaleCnf starts as null, which marks "not set".
            /// </summary>
            public string txtMax = "";
            public string txtMin = "";
            public string txtSmplMax = "";
            public string txtSmplMin = "";
            public string txtScale = "";
            public string tabName = "";
            public bool scale;
            public bool minBase;
        }
        #endregion
    }
}
