using System;
using System.Collections.Generic;
using System.Linq;

namespace zenlezo
{
    /// <summary>
    /// チャート表示情報（機能・足種・表示本数・足の形）
    /// </summary>
    public class Chartinf
    {
        /// <summary>
        /// 足の形。ローソク足・バー・ラインの値は Candle.Style（CandleStyles）と同じ数値にする。
        /// </summary>
        public enum AsiType
        {
            candleStick = 0,    // ローソク足
            candleBar = 1,      // バー
            line = 3,           // ライン
            average = 4,        // 平均足
            area = 5,           // エリア
            range = 6,          // レンジ
            paf = 7,            // ポイント＆フィギュア
            renko = 8,          // 練行足
            kagi = 9,           // カギ足
            shinne = 10,        // 新値足
        }

        /// <summary>表示本数の初期値</summary>
        public const int DEF_ASI_COUNT = 100;

        /// <summary>足種（キー、表示名）。分足はティック以外の日中足。</summary>
        private static readonly string[,] ASHI = {
            { "T", "ティック" }, { "1", "1分足" }, { "5", "5分足" }, { "F", "15分足" }, { "H", "60分足" },
            { "D", "日足" }, { "W", "週足" }, { "M", "月足" } };

        /// <summary>機能情報（チャート種別名・表示スタイル）</summary>
        public Master.FunctionInfo FunctionInfo { get; private set; }
        /// <summary>選択中の足種</summary>
        public Master.KeyValue<string, string> DataCnt { get; set; }
        /// <summary>表示本数</summary>
        public int AsiCount { get; set; }
        /// <summary>足の形</summary>
        public AsiType Asi { get; set; }
        /// <summary>選べる足種</summary>
        public List<Master.KeyValue<string, string>> AshiList { get; private set; }

        /// <summary>
        /// データ区分　"2":ティック　"1":分足　"0":日足・週足・月足
        /// </summary>
        public string DType
        {
            get
            {
                if (DataCnt == null) return "0";
                if (DataCnt.Key == "T") return "2";
                if (DataCnt.Key == "D" || DataCnt.Key == "W" || DataCnt.Key == "M") return "0";
                return "1";
            }
        }

        /// <summary>
        /// チャート表示情報を作成
        /// </summary>
        /// <param name="infoList">表示銘柄</param>
        /// <param name="keepFlg">true:足種・本数・足の形を引き継ぐ</param>
        /// <param name="printFlg">true:印刷用（日足・週足・月足のみ）</param>
        /// <param name="dataKey">足種</param>
        /// <param name="asiCount">表示本数</param>
        /// <param name="asi">足の形</param>
        public Chartinf(List<Master.StockSelectInfo> infoList, bool keepFlg = false, bool printFlg = false,
                        string dataKey = "D", int asiCount = DEF_ASI_COUNT, AsiType asi = AsiType.candleStick)
        {
            string dispStyle = infoList[0].DispStyle;
            FunctionInfo = Master.FunctionList.Find(x => x.DispStyle == dispStyle);

            AshiList = CreateAshiList(infoList, printFlg);
            if (!keepFlg)
            {
                dataKey = "D";
                asiCount = DEF_ASI_COUNT;
                asi = AsiType.candleStick;
            }
            DataCnt = AshiList.Find(x => x.Key == dataKey)
                      ?? AshiList.Find(x => x.Key == "D")
                      ?? AshiList[0];
            AsiCount = asiCount < 10 ? DEF_ASI_COUNT : asiCount;

            // 非時系列は表示スタイルで足の形が決まる
            switch (dispStyle)
            {
                case "rbNonTimePAFAmt": asi = AsiType.paf; break;
                case "rbNonTimeRenko": asi = AsiType.renko; break;
                case "rbNonTimeKagi": asi = AsiType.kagi; break;
                case "rbNonTimeShin": asi = AsiType.shinne; break;
                default:
                    if (asi >= AsiType.paf) asi = AsiType.candleStick;
                    break;
            }
            Asi = asi;
        }

        /// <summary>
        /// 銘柄マスタのチャート表示可否から選べる足種を作成
        /// </summary>
        private List<Master.KeyValue<string, string>> CreateAshiList(List<Master.StockSelectInfo> infoList, bool printFlg)
        {
            bool tick = true, min = true, day = true, week = true, mon = true;
            foreach (Master.StockSelectInfo info in infoList)
            {
                MasterStorage.MstRefcd mst = Program.masterStorage.GetRefMst(info.Refcd);
                if (string.IsNullOrEmpty(mst.refcd)) continue;
                tick &= mst.chttick;
                min &= mst.chtmin;
                day &= mst.chtday;
                week &= mst.chtweek;
                mon &= mst.chtmon;
            }
            // ティックは時系列チャートのみ
            if (infoList.Count > 1 || infoList[0].DispStyle != "candle") tick = false;
            if (printFlg) { tick = false; min = false; }

            var list = new List<Master.KeyValue<string, string>>();
            for (int i = 0; i < ASHI.GetLength(0); i++)
            {
                string key = ASHI[i, 0];
                bool ok = key == "T" ? tick : key == "D" ? day : key == "W" ? week : key == "M" ? mon : min;
                if (ok) list.Add(new Master.KeyValue<string, string>(key, ASHI[i, 1]));
            }
            if (list.Count == 0)
            {
                list.Add(new Master.KeyValue<string, string>("D", "日足"));
            }
            return list;
        }

        /// <summary>
        /// 足の形を表すシリーズ名・色設定名の接尾辞
        /// </summary>
        public static string GetAsiTypeMark(AsiType asi)
        {
            switch (asi)
            {
                case AsiType.candleBar: return "Bar";
                case AsiType.line: return "Line";
                case AsiType.average: return "Ave";
                case AsiType.area: return "Area";
                case AsiType.range: return "Range";
                default: return "";
            }
        }
    }
}
