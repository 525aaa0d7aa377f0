/*
 * Records a user operation on the server. log joins up to four level codes into one Uproc string,
 * posts it with the stored encrypted credentials, a reference code and a chart-type value, and
 * reports the outcome as a completed Task<bool>. The static dictionaries map readable names to the
 * one-character codes that callers pass in. All the work, including the HTTP post, runs before the
 * task is returned. Failures are logged and yield false instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Threading.Tasks;


namespace zenlezo
{
    class OpeLog
    {
        public OpeLog(){

        }

        /// <summary>
        /// NONE fills unused level slots so that Uproc keeps one character per level; for example
        /// log(LV1["OPERATION"], U_LV2["LOGIN"]) sends "UI00".
        /// </summary>
        public const string NONE = "0";
        /// <summary>
        /// Default for refcd and ctype, which are still posted, as empty fields, rather than left
        /// out.
        /// </summary>
        public const string NULLS = "";

        /// <summary>
        /// Every value in this and the following tables is a single character, so each level adds
        /// exactly one character to Uproc.
        /// </summary>
        public static Dictionary<String, string> LV1 = new Dictionary<string, string>
        {
            {"QUOTE", "Q"},
            {"SNAPSHOT", "S"},
            {"CHART", "C"},
            {"LTRL", "L"},
            {"OPERATION", "U"},
            {"FILE", "F"},
            {"PRINT", "P"},
            {"INDICATIVE", "I"},
            {"CONVWNI", "V"},
            {"TICKER", "T"},
            {"HELP", "H"},
        };
        /// <summary>
        /// The same letter appears in several second-level tables (Q in Q_LV2 and P_LV2, C in C_LV2
        /// and P_LV2), so a letter alone does not identify a name.
        /// </summary>
        public static Dictionary<string, string> Q_LV2 = new Dictionary<string, string>
        {
            {"QUOTE", "Q"},
            {"DLVM", "D"},
            {"FPRICE", "4"},
            {"SAYABLOCK", "Y"},
            {"VOLUME", "V"},
            {"OPENINT", "I"},
        };
        public static Dictionary<string, string> C_LV2 = new Dictionary<string, string>
        {
            {"CHART", "C"},
            {"NONTIME_PAF", "P"},
            {"NONTIME_NEW", "S"},
            {"NONTIME_REN", "R"},
            {"NONTIME_KAGI", "K"},
            {"SAYA_CANDLE", "W"},
            {"SAYA_SYNC", "X"},
            {"SAYA_UPDN", "Y"},
            {"SAYA_SYNCBAR", "Z"},
            {"VIEW", "V"},
            {"ALERT", "A"},
        };
        public static Dictionary<string, string> L_LV2 = new Dictionary<string, string>
        {
            { "LTCT", "L" },
        };
        public static Dictionary<string, string> U_LV2 = new Dictionary<string, string>
        {
            {"C_PASSWORD", "P"},
            {"LOGIN", "I"},
            {"LOGOUT", "O"},
        };
        public static Dictionary<string, string> P_LV2 = new Dictionary<string, string>
        {
            {"QUOTE", "Q"},
            {"CHART", "C"},
            {"LTRL", "L"},
            {"DATA", "D"},
            {"SNAP", "S"},
        };
        public static Dictionary<string, string> I_LV2 = new Dictionary<string, string>
        {
            {"TCE", "T"},
            {"ODE", "O"},
            {"OSE", "S"},
        };
        public static Dictionary<string, string> H_LV2 = new Dictionary<string, string>
        {
            {"GUIDE", "O"},
            {"INFOMATION", "I"},
        };
        // parabollicだけ利用不可
        public static Dictionary<string, string> C_LV3_4 = new Dictionary<string, string>
        {
            {"MA", "1"},
            {"HIGHLOW", "2"},
            {"EXPO_SMOOTH", "3"},
            {"ICHIMOKU", "4"},
            {"BOLLINGER", "5"},
            {"ENVELOPE", "6"},
            {"PARABOLIC", "7"},  // 利用不可
            {"PRICE_RANGE", "8"},
            {"RSI", "A"},
            {"SMOOTH", "B"},
            {"STCASTICS", "C"},
            {"S_STCASTICS", "D"},
            {"RANK_CORREL", "E"},
            {"MA_DIVER", "F"},
            {"MACD", "G"},
            {"V_RAITO", "H"},
            {"OBV", "I"},
            {"VOL_INT", "J"},
        };

        /// <summary>
        /// Values are not minute counts: MIN005 maps to "5" but MIN015 maps to "F" and MIN060 to
        /// "H".
        /// </summary>
        public static Dictionary<string, string> C_TYPE = new Dictionary<string, string>
        {
            {"DAY", "D"},
            {"WEEK", "W"},
            {"MONTH", "M"},
            {"TICK", "T"},
            {"MIN001", "1"},
            {"MIN005", "5"},
            {"MIN015", "F"},
            {"MIN060", "H"},
            {"MIN120", "P"},
            {"MIN240", "Q"},
        };

        /// <summary>
        /// For example log(LV1["CHART"], C_LV2["VIEW"]) gives Uproc "CV00" with empty Refcd and
        /// Chtashi. A null level argument throws inside the try, so it is logged and returns false.
        /// </summary>
        public static Task<bool> log(string lv1, string lv2 = OpeLog.NONE, string refcd = OpeLog.NULLS, string ctype = OpeLog.NULLS, string lv3 = OpeLog.NONE, string lv4 = OpeLog.NONE) {
            try {

                // Uprocを繋げる
                string uproc =    lv1.ToString()
                                + lv2.ToString()
                                + lv3.ToString()
                                + lv4.ToString();

                // POSTデータを生成する
                ConcurrentDictionary<string, string>
                processReq = new ConcurrentDictionary<string, string>();
                // Six distinct keys, so no TryAdd here can fail on a duplicate.
                processReq.TryAdd("DataType", "WUL");
                processReq.TryAdd("UserCode", Program.masterStorage.encrypt_userid);
                processReq.TryAdd("Password", Program.masterStorage.encrypt_password);
                processReq.TryAdd("Uproc", uproc);
                processReq.TryAdd("Refcd", refcd);
                processReq.TryAdd("Chtashi", ctype);

                // ウェブアプリにパラメータをPOSTする
                HttpRequest req = new HttpRequest();
                if (true == req.PostRequestTxt(HttpRequest.REQMODE.OPERATION,
                        processReq, "UTF-8", 0)) {

                    // Only the first result line is checked. An empty result makes First throw,
                    // and the catch turns that into false.
                    string headerAry = req.GetResult().First();
                    string[] responseAry = null;
                    // A header that fails the "RUL" check is the first logged failure case and
                    // returns false.
                    if (false == req.CheckHeader(headerAry, "RUL", ref responseAry)) {
                        Log4e.inf("操作ログ", string.Format("書き込み１ {0} {1} {2} {3} {4} {5}", lv1, lv2, lv3, lv4, refcd, ctype));
                        return Task.FromResult(false);
                    }

                } else {
                    // The post itself returned false; this is the second logged failure case.
                    Log4e.inf("操作ログ", string.Format("書き込み２ {0} {1} {2} {3} {4} {5}", lv1, lv2, lv3, lv4, refcd, ctype));
                    return Task.FromResult(false);
                }
            } catch (Exception ex) {
                    Log4e.inf("操作ログ", ex.Message);
                    return Task.FromResult(false);
            }

            // Reached only when the post succeeded and the header passed CheckHeader.
            return Task.FromResult(true);
        }
    }
}
