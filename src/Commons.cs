/*
 * Provides the shared helpers behind the quote and chart screens: turning the server's raw integer
 * values into display strings through decimal-place codes, choosing the latest price from
 * settlement and current values, formatting dates, times and delivery months, and validating
 * WinForms input fields. Many helpers read the master data in Program.masterStorage, and when it
 * has not been created they fall back to an empty result or a freshly constructed record. The
 * validation helpers show a warning box, move focus back to the offending control and return
 * false, so callers can stop at the first failure. The file also measures and pads text for
 * tooltips, opens a page in Edge through a Selenium driver, and finds MDI child forms by their
 * key.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using OpenQA.Selenium.Edge;

namespace zenlezo
{
    /// <summary>
    /// 共通処理（値・日付の編集、入力チェック、色、要求シンボル、チャート足の作成など）
    /// </summary>
    public static partial class Commons
    {
        #region 定数
        /// <summary>値なし（サーバーの 0x7FFFFFFF）</summary>
        public const long VALUE_7F = 0x7FFFFFFF;
        /// <summary>合計行の限月コード（限月行の後に並ぶ）</summary>
        public const string DLVM_SUM = "999999";
        /// <summary>つなぎ足の限月コード</summary>
        public const string DLVM_TUNAGI = "TUNAGI";
        /// <summary>つなぎ足の表示名</summary>
        public const string DLVM_TUNAGI_DISP = "つなぎ";
        /// <summary>限月を持たない銘柄の限月コード（画面側）</summary>
        private const string DLVM_NON = "000000";
        /// <summary>サーバーへの要求の全限月（限月を持たない銘柄・つなぎ）</summary>
        private const string DLVM_ALL = "      ";
        /// <summary>リアル要求コマンド</summary>
        public const string TEGSEND_DLS = "DLS";
        public const string TEGSEND_ADS = "ADS";
        public const string TEGSEND_GPS = "GPS";
        /// <summary>チャートを出さないジャンル(gccd1)</summary>
        public const string TCI_EQ = "EQ";
        public const string TCI_LS = "LS";
        public const string TCI_CY = "CY";
        /// <summary>前回終了時のウインドウ保存ファイル</summary>
        public const string WINDOW_SAVE_FILE = "window.json";
        /// <summary>ウインドウの見えない枠の幅（Windows 10）</summary>
        public static readonly Point WDIFF = new Point(7, 7);

        /// <summary>値の種類</summary>
        public enum PTYPE { PRICE, CHG, ASKBID, VOLINT, VOL }

        /// <summary>相場表(その他)の表示形式（dispType の値。TDraw.DISP_TYPE と同じ並び）</summary>
        public enum DispType { LMT = 1, FOURPRI = 2, SAYABLOCK = 3, VOLUME = 4, OPENINT = 5 }

        /// <summary>
        /// 相場表(その他)のコンテキストメニュー位置。QuoteOtherForm の Q_CONTEXT
        /// (PREV, LATEST, NEXT, SP01, MARKET, CHART, VIEW_CHART, BRAND, SP02, QUOTE, DLVM, PRICE,
        /// SAYA_BLOCK, VOLUME, OPENINT, SP03, COPY) と同じ番号。アラートの項目はメニューに無く、IDX_ALERT は
        /// QuoteForm の "CM" の分岐が隠す Items[4]（市況）と同じ位置。
        /// </summary>
        public enum ContextMenuIndex
        {
            /// <summary>
            /// Each value is the item's position in the context menu, so the separators account for
            /// the gaps. IDX_ALERT shares the value 4 with IDX_MARKET, so converting 4 back to a
            /// name is ambiguous; compare these members by number.
            /// </summary>
            IDX_LATEST = 1, IDX_NEXTDAY = 2, IDX_MARKET = 4, IDX_CHART = 5, IDX_CHARTVIEW = 6,
            IDX_QUOTE = 9, IDX_LMTPRI = 10, IDX_FPRI = 11, IDX_STOCK = 12, IDX_VOLUME = 13, IDX_OI = 14,
            IDX_ALERT = 4
        }

        /// <summary>相場表の色領域（TDraw.CA と同じもの）</summary>
        internal static class QUOTE_COLOR_AREA
        {
            /// <summary>
            /// Enum members are compile-time constants, so these aliases let quote colour code use
            /// either this name or TDraw.CA interchangeably.
            /// </summary>
            public const TDraw.CA BASE = TDraw.CA.BASE;
            public const TDraw.CA REV = TDraw.CA.REV;
        }

        /// <summary>
        /// 小数桁コード → 表示倍率（サーバーの整数値 × 倍率 = 表示値）。
        /// '0'～'9' は小数桁数、'A'～'D' は 10～10000 倍（出来高単位など）。
        /// </summary>
        public static readonly Dictionary<char, decimal> DispDecpList = new Dictionary<char, decimal>
        {
            { ' ', 1m }, { '0', 1m }, { '1', 0.1m }, { '2', 0.01m }, { '3', 0.001m }, { '4', 0.0001m },
            { '5', 0.00001m }, { '6', 0.000001m }, { '7', 0.0000001m }, { '8', 0.00000001m }, { '9', 0.000000001m },
            { 'A', 10m }, { 'B', 100m }, { 'C', 1000m }, { 'D', 10000m },
        };
        #endregion

        #region 値の編集
        /// <summary>銘柄マスタ（マスタ未読込・未登録なら既定値）</summary>
        private static MasterStorage.MstRefcd GetMst(string refcd)
        {
            // Before the master is loaded, callers get a newly constructed record, so checks such
            // as minusflg and cls2valid see its default field values instead of throwing.
            return Program.masterStorage == null ? new MasterStorage.MstRefcd() : Program.masterStorage.GetRefMst(refcd);
        }

        /// <summary>小数桁コードの倍率（未定義のコードは 1）</summary>
        private static decimal DecpRate(char decp)
        {
            decimal rate;
            // An unknown code falls back to a rate of 1, so the raw integer is shown unscaled.
            return DispDecpList.TryGetValue(decp, out rate) ? rate : 1m;
        }

        /// <summary>
        /// 有効値か。VALUE_7F は無効、0 は zeroFlg の時だけ有効、負の値は前日比と
        /// マイナス値を持つ銘柄(minusflg)の価格だけ有効。
        /// </summary>
        public static bool EnableValue(string refcd, PTYPE ptype, long value, bool zeroFlg = false)
        {
            // Both signs of the no-value marker are rejected first, so even a change value can
            // never pass as the marker.
            if (value == VALUE_7F || value == -VALUE_7F) return false;
            // A change may be zero or negative, so it is accepted as soon as it is not the marker.
            if (ptype == PTYPE.CHG) return true;
            if (value == 0) return zeroFlg;
            // Volume and open interest never accept negatives; prices and quotes accept them only
            // for products flagged minusflg.
            if (value < 0) return (ptype == PTYPE.PRICE || ptype == PTYPE.ASKBID) && GetMst(refcd).minusflg;
            return true;
        }

        /// <summary>
        /// 最新値：清算値があれば清算値、なければ現在値。銘柄マスタの cls2valid が '1' の銘柄は
        /// 現在値を先に見る。どちらもなければ VALUE_7F。
        /// </summary>
        public static long ValueLatest(string refcd, long sett, long close, bool zeroFlg = false)
        {
            // cls2valid '1' swaps the priority. For example, with sett = VALUE_7F and close =
            // 1500, the settlement fails the check and 1500 is returned; with both valid and the
            // flag set, close wins.
            bool closeFirst = GetMst(refcd).cls2valid == '1';
            long first = closeFirst ? close : sett;
            long second = closeFirst ? sett : close;
            // zeroFlg is passed through, so a zero price counts only when the caller allows it.
            if (EnableValue(refcd, PTYPE.PRICE, first, zeroFlg)) return first;
            if (EnableValue(refcd, PTYPE.PRICE, second, zeroFlg)) return second;
            return VALUE_7F;
        }

        /// <summary>
        /// 値の表示文字列（3桁区切り、価格は小数桁コードの桁、前日比は符号付き）。
        /// 無効値は空文字。価格コード(prcd)の色分けは呼び出し側で行う。
        /// </summary>
        public static string EditPrice(string refcd, PTYPE ptype, char decp, long value, char prcd = ' ', string suffix = "")
        {
            // Volume and open interest treat zero as valid so that "0" is displayed, while a zero
            // price is blank.
            if (!EnableValue(refcd, ptype, value, ptype == PTYPE.VOLINT || ptype == PTYPE.VOL)) return "";
            decimal val = value;
            int digit = 0;
            // Volume types skip scaling and keep digit 0, so they always show as whole numbers.
            if (ptype != PTYPE.VOLINT && ptype != PTYPE.VOL)
            {
                decimal rate = DecpRate(decp);
                val = value * rate;
                // The digit count is read from the rate's own text, which keeps its decimal scale:
                // '2' gives 0.01, "0.01" and 2 digits, while 'A' gives 10 and 0 digits.
                digit = GetDigit(rate.ToString(CultureInfo.InvariantCulture));
            }
            // For example, value 123456 with decp '2' becomes 1234.56 and then "1,234.56". The
            // invariant culture keeps ',' and '.' fixed.
            string str = val.ToString("N" + digit, CultureInfo.InvariantCulture);
            // Only positive changes get '+'. Negative values already carry '-' from formatting,
            // and zero stays unsigned, as in "0.00".
            if (ptype == PTYPE.CHG && value > 0) str = "+" + str;
            return str + suffix;
        }

        /// <summary>最新値（清算値・現在値）の表示文字列</summary>
        public static string EditValueLatest(string refcd, char decp, long sett, long close, char prcd = ' ', string suffix = "")
        {
            // zeroFlg is not passed, so a zero latest value becomes VALUE_7F and shows blank.
            return EditPrice(refcd, PTYPE.PRICE, decp, ValueLatest(refcd, sett, close), prcd, suffix);
        }

        /// <summary>前日比（最新値 - 前日の最新値）の表示文字列。どちらかが無効なら空文字。</summary>
        public static string EditValueChg(PTYPE ptype, string refcd, char decp, long sett, long close, long psett, long pclose, string suffix = "")
        {
            long now = ValueLatest(refcd, sett, close);
            long prev = ValueLatest(refcd, psett, pclose);
            if (now == VALUE_7F || prev == VALUE_7F) return "";
            // For non-price types the change uses code '0', so it is shown unscaled. For example,
            // now 1520, prev 1500 and decp '1' give 20 × 0.1 = "+2.0".
            return EditPrice(refcd, PTYPE.CHG, ptype == PTYPE.PRICE ? decp : '0', now - prev, ' ', suffix);
        }

        /// <summary>売り・買い気配の表示文字列。清算値が出た後は気配を出さない。</summary>
        public static string EditValueAskBid(string refcd, char decp, long sett, long value)
        {
            // A valid settlement means the session has settled, so quotes are blanked. A zero
            // settlement does not count, because zeroFlg is false here.
            if (EnableValue(refcd, PTYPE.PRICE, sett)) return "";
            return EditPrice(refcd, PTYPE.ASKBID, decp, value);
        }

        /// <summary>小数点以下の桁数（"12.345" → 3、"12" → 0）</summary>
        public static int GetDigit(string value)
        {
            // Only '.' is treated as the separator, which is why EditPrice passes
            // invariant-culture text.
            var tmp = value.Split('.');
            return tmp.Length > 1 ? tmp[1].Length : 0;
        }

        /// <summary>呼値の単位（最小変動値 × 表示倍率）</summary>
        public static decimal GetTransUnit(char dispdecp, int minmove)
        {
            // For example, minmove 5 with code '1' gives a unit of 0.5.
            return minmove * DecpRate(dispdecp);
        }

        /// <summary>単位の倍数に切り捨て（1234.5 を 10 単位 → 1230）</summary>
        public static decimal RoundDown(decimal value, decimal unit)
        {
            // A unit of zero or less returns the value unchanged, which avoids dividing by zero.
            // Math.Floor rounds toward negative infinity, so -1234.5 with a unit of 10 gives
            // -1240.
            if (unit <= 0) return value;
            return Math.Floor(value / unit) * unit;
        }

        /// <summary>
        /// ドル建ての自銘柄の値を円に換算する：自銘柄の表示値(小数桁 decp) × ドル円 × 単位換算率(unitrate) を
        /// 換算元銘柄(djerefcd)の小数桁 srcDecp の整数値にする（四捨五入。相場表はその小数桁で表示する）。
        /// </summary>
        public static long CalcExchangeValue(char reftyp, char decp, char srcDecp, long value, double usdjpy, double unitrate)
        {
            // Worked example: value 12345, decp '2' → 123.45; usdjpy 150, unitrate 0 → rate 150;
            // 18517.5 ÷ 1 for srcDecp '0' → rounded away from zero to 18518.
            decimal src = value * DecpRate(decp);
            // A unitrate of zero is treated as 1, so the conversion is by the exchange rate alone.
            decimal rate = Convert.ToDecimal(usdjpy) * (unitrate == 0 ? 1m : Convert.ToDecimal(unitrate));
            return (long)Math.Round(src * rate / DecpRate(srcDecp), MidpointRounding.AwayFromZero);
        }
        #endregion

        #region 日付・時刻・限月
        /// <summary>"yyyyMMdd" を fmt({0}=年,{1}=月,{2}=日)で編集。chk の時は日付でない値(0, VALUE_7F 等)も nullText。</summary>
        public static string DateFormatYMD(string fmt, string ymd, bool chk = false, string nullText = "")
        {
            // At least eight non-blank characters are required. Anything after the eighth
            // character, such as a time part, is ignored.
            if (ymd == null || ymd.Trim().Length < 8) return nullText;
            // With chk set, the first eight characters must parse as a real date, so "00000000"
            // yields nullText.
            if (chk && StrToDateTime(ymd.Substring(0, 8)) == DateTime.MinValue) return nullText;
            // Without chk, the pieces are cut by position only and never validated.
            return string.Format(fmt, ymd.Substring(0, 4), ymd.Substring(4, 2), ymd.Substring(6, 2));
        }

        /// <summary>"yyyyMMdd" を fmt({0}=月,{1}=日)で編集</summary>
        public static string DateFormatMD(string fmt, string ymd)
        {
            if (ymd == null || ymd.Length < 8) return "";
            return string.Format(fmt, ymd.Substring(4, 2), ymd.Substring(6, 2));
        }

        /// <summary>日付(時刻付きも可)を "yyyy/MM/dd" に編集</summary>
        public static string DateFormatYMDSLA(string ymd)
        {
            return DateFormatYMD("{0}/{1}/{2}", ymd);
        }

        /// <summary>時刻部分（"yyyyMMddHHmm[ss]" なら8桁目から、"HHmm[ss]" なら先頭から）</summary>
        private static string TimePart(string value, int len)
        {
            // A full date-time is cut from position 8. A bare time of at most six characters is
            // cut from the start. Anything else, such as a plain eight-digit date or a
            // four-character value when six are wanted, returns null.
            if (value == null) return null;
            value = value.Trim();
            if (value.Length >= 8 + len) return value.Substring(8, len);
            if (value.Length >= len && value.Length <= 6) return value.Substring(0, len);
            return null;
        }

        /// <summary>時刻 "HHmm[ss]" を fmt({0}=時,{1}=分)で編集</summary>
        public static string TimeFormatHM(string fmt, string hhmm, string nullText)
        {
            string t = TimePart(hhmm, 4);
            // The hour and minute digits are not range-checked.
            return t == null ? nullText : string.Format(fmt, t.Substring(0, 2), t.Substring(2, 2));
        }

        /// <summary>日時・時刻を "HH:mm" に編集（時刻のない日付は nullText）</summary>
        public static string TimeFormatHMColon(string value, string nullText)
        {
            return TimeFormatHM("{0}:{1}", value, nullText);
        }

        /// <summary>日時・時刻を "HH:mm:ss" に編集（時刻のない日付は nullText）</summary>
        public static string TimeFormatHMSColon(string value, string nullText)
        {
            // Six time digits are needed, so an "HHmm" value with no seconds returns nullText.
            string t = TimePart(value, 6);
            return t == null ? nullText : string.Format("{0}:{1}:{2}", t.Substring(0, 2), t.Substring(2, 2), t.Substring(4, 2));
        }

        /// <summary>
        /// 日付文字列("yyyyMMdd[HHmm[ss]]"、区切り文字は無視)を日時に。日付でなければ DateTime.MinValue。
        /// </summary>
        public static DateTime StrToDateTime(string value)
        {
            if (string.IsNullOrEmpty(value)) return DateTime.MinValue;
            // Every non-digit character, such as '/', ':', '-' or a space, is dropped first. Only
            // digit strings of 6, 8, 12 or 14 characters can then match.
            string digits = new string(value.Where(char.IsDigit).ToArray());
            string[] formats = { "yyyyMMdd", "yyyyMMddHHmm", "yyyyMMddHHmmss", "yyyyMM" };
            DateTime dt;
            // The format is chosen by the length of the digit string. A "yyyyMM" value parses to
            // the first day of that month, and a ten-digit value with only an hour matches none of
            // the formats.
            if (DateTime.TryParseExact(digits, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)) return dt;
            return DateTime.MinValue;
        }

        /// <summary>その週の月曜日("yyyyMMdd")</summary>
        public static string FirstDayOfThisWeek(DateTime date)
        {
            // DayOfWeek counts Sunday as 0, so the shift maps Sunday to 6 days back, Monday to 0
            // and Saturday to 5, which always lands on the Monday.
            int diff = ((int)date.DayOfWeek + 6) % 7;
            return date.Date.AddDays(-diff).ToString("yyyyMMdd");
        }

        /// <summary>年月の限月か（つなぎ・限月なし(000000・空白)は違う）</summary>
        private static bool IsMonth(string dlvm)
        {
            // Six leading digits and a month other than "00" are required, so "TUNAGI", "000000"
            // and the six-space code all fail. Months above 12 are not rejected.
            return dlvm != null && dlvm.Length >= 6 && dlvm.Substring(0, 6).All(char.IsDigit) && dlvm.Substring(4, 2) != "00";
        }

        /// <summary>限月 "yyyyMM" を fmt({0}=年下2桁,{1}=月)で編集（限月なしは空文字）</summary>
        public static string DlvmFormatYYMM(string fmt, string dlvm)
        {
            // TUNAGI must be checked before IsMonth, because IsMonth rejects it and the result
            // would otherwise be blank.
            if (dlvm == DLVM_TUNAGI) return DLVM_TUNAGI_DISP;
            return IsMonth(dlvm) ? string.Format(fmt, dlvm.Substring(2, 2), dlvm.Substring(4, 2)) : "";
        }

        /// <summary>限月 "yyyyMM" を fmt({0}=年,{1}=月)で編集（限月なしは空文字）</summary>
        public static string DlvmFormatYYYYMM(string fmt, string dlvm)
        {
            if (dlvm == DLVM_TUNAGI) return DLVM_TUNAGI_DISP;
            return IsMonth(dlvm) ? string.Format(fmt, dlvm.Substring(0, 4), dlvm.Substring(4, 2)) : "";
        }

        /// <summary>限月表示("yy/MM 停止区分")の限月部分（位置合わせの幅を限月だけで測る）</summary>
        public static string GetDlvmString(string text)
        {
            if (text == null) return "";
            // Returns the token before the first space, so a trailing status label is left out of
            // width measurements.
            return text.Trim().Split(' ')[0];
        }

        /// <summary>限月マスタに当日以降の有効な限月があるか（入力・選択された限月を確認）</summary>
        public static bool ChkDlvmMst(ComboBox dlvmCombo, string refcd)
        {
            var item = dlvmCombo.SelectedItem as Master.KeyValue<string, string>;
            // A selected list item's key wins. Typed text has its slashes removed before
            // comparison.
            string dlvm = item != null ? item.Key : dlvmCombo.Text.Replace("/", "").Trim();
            // The continuous-contract and no-month codes are accepted without consulting the
            // master.
            if (dlvm == DLVM_TUNAGI || dlvm == DLVM_NON) return true;
            List<MasterStorage.MstDlvm> list;
            // Only membership in the product's list is checked; no dates of the entry are compared
            // here. A missing master or an unknown product fails with the message.
            if (Program.masterStorage != null && Program.masterStorage.dicMstDlvm.TryGetValue(refcd, out list) && list.Any(x => x.dlvm == dlvm))
            {
                return true;
            }
            ShowCheckMessage(dlvmCombo, "限月が正しくありません。", "入力チェック");
            return false;
        }

        /// <summary>
        /// 取引日の中心限月。ザラ場(intra)は中心限月交代情報を優先し、それ以外は
        /// 銘柄の期近・先限区分(prevnext 'N' なら先限)で取引中の限月から選ぶ。
        /// </summary>
        public static string GetActDlvm(string refcd, string tdate, bool intra)
        {
            if (Program.masterStorage == null) return "";
            var mst = GetMst(refcd);
            // An empty trading date falls back to the master's trading date, and then to today.
            if (string.IsNullOrEmpty(tdate)) tdate = mst.tdate ?? DateTime.Now.ToString("yyyyMMdd");
            List<MasterStorage.MstActDlvm> acts;
            if (intra && Program.masterStorage.dicMstActDlvm.TryGetValue(refcd, out acts))
            {
                // The yyyyMMdd strings are fixed-width digits, so ordinal string comparison
                // follows date order. Both ends of the range are inclusive, and no match falls
                // through to the open months.
                var act = acts.FirstOrDefault(x => string.Compare(x.starttrade, tdate) <= 0 && string.Compare(tdate, x.endtrade) <= 0);
                if (!string.IsNullOrEmpty(act.dlvm)) return act.dlvm;
            }
            var open = Program.masterStorage.OpenDlvm(refcd, tdate, false);
            if (open.Count == 0) return "";
            // 'N' takes the last entry of the returned list, and any other value takes the first.
            return mst.prevnext == 'N' ? open.Last().dlvm : open.First().dlvm;
        }

        /// <summary>チャート履歴を要求する限月（つなぎ・限月のない銘柄は全限月の空白6文字）</summary>
        public static string GetHistDlvm(string refcd, string dlvm, string tngrefcd)
        {
            // A blank value, the continuous contract and the no-month code all map to six spaces,
            // which requests every month.
            if (string.IsNullOrWhiteSpace(dlvm) || dlvm == DLVM_TUNAGI || dlvm == DLVM_NON) return DLVM_ALL;
            return dlvm;
        }

        /// <summary>
        /// 取引日が変わって取引中の限月が変わったか。新たに加わった限月を addDlvm、
        /// 外れた限月を delDlvm に返す。
        /// </summary>
        public static bool IsDlvmChange(string refcd, string tdate, ref List<string> addDlvm, ref List<string> delDlvm)
        {
            if (Program.masterStorage == null) return false;
            // The previous open day comes from the master's calendar. Only when none is found is
            // the calendar previous day used.
            string prev = Program.masterStorage.NextOpenDate(refcd, tdate, -1);
            if (string.IsNullOrEmpty(prev)) prev = StrToDateTime(tdate).AddDays(-1).ToString("yyyyMMdd");
            var before = Program.masterStorage.OpenDlvm(refcd, prev, true).Select(x => x.dlvm).ToList();
            var after = Program.masterStorage.OpenDlvm(refcd, tdate, true).Select(x => x.dlvm).ToList();
            // Except is a set difference and also drops duplicates. Both ref lists are replaced
            // with new lists, not appended to.
            addDlvm = after.Except(before).ToList();
            delDlvm = before.Except(after).ToList();
            return addDlvm.Count > 0 || delDlvm.Count > 0;
        }

        /// <summary>相場表とビューチャートを結ぶ一意キー（現在日時）</summary>
        public static string GetDateTimeKey()
        {
            // The resolution is one millisecond, so two calls within the same millisecond return
            // the same key.
            return DateTime.Now.ToString("yyyyMMddHHmmssfff");
        }

        /// <summary>チャートの見出し（銘柄名 限月）</summary>
        public static string GetCaption(string dlvm, MasterStorage.MstRefcd mst, bool shortName = false, bool withCode = false)
        {
            string caption = shortName ? mst.refshort : mst.refname;
            if (withCode) caption += "(" + mst.refcd + ")";
            if (dlvm == DLVM_TUNAGI) return caption + " " + DLVM_TUNAGI_DISP;
            // Spot products (tcmspot) and values that are not year-months get no month suffix. The
            // code, when requested, sits before the month.
            if (mst.tcmspot || !IsMonth(dlvm)) return caption;
            return caption + " " + DlvmFormatYYYYMM("{0}/{1}", dlvm);
        }
        #endregion

        #region 入力チェック
        /// <summary>チェックエラーのメッセージを出してコントロールにフォーカスを戻す</summary>
        private static void ShowCheckMessage(Control ctrl, string text, string caption)
        {
            MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            // Focus returns after the modal box closes, so the user lands on the field in error.
            ctrl.Focus();
        }

        /// <summary>必須チェック（テキストは入力、一覧・コンボは選択、日付はチェック）</summary>
        public static bool ChkReq(Control ctrl, string name)
        {
            bool ok;
            // A ListBox needs a selection, while a ComboBox also accepts typed text. A
            // DateTimePicker is checked only when its checkbox is shown, and every other control
            // is judged by its text.
            if (ctrl is ListBox) ok = ((ListBox)ctrl).SelectedIndex != -1;
            else if (ctrl is ComboBox) ok = ((ComboBox)ctrl).SelectedIndex != -1 || ctrl.Text.Trim() != "";
            else if (ctrl is DateTimePicker) ok = !((DateTimePicker)ctrl).ShowCheckBox || ((DateTimePicker)ctrl).Checked;
            else ok = ctrl.Text.Trim() != "";
            if (!ok)
            {
                // Only a TextBox gets the "enter" wording; every other control gets the "select"
                // wording.
                ShowCheckMessage(ctrl, string.Format(ctrl is TextBox ? "{0}を入力して下さい。" : "{0}を選択して下さい。", name), "必須チェック");
            }
            return ok;
        }

        /// <summary>数値の取り出し（空なら必須の時だけエラー、数値でなければエラー）</summary>
        private static bool ChkNumber(TextBox txt, string name, bool req, bool integer, out decimal value, out bool empty)
        {
            value = 0;
            empty = txt.Text.Trim() == "";
            // Whitespace-only text counts as empty. When the field is required, ChkReq shows the
            // required message and returns false. Callers must test the empty output before range
            // checks, because value stays 0.
            if (empty) return !req || ChkReq(txt, name);
            // The integer style rejects "1.0", and neither style accepts thousands separators such
            // as "1,000".
            NumberStyles style = integer ? NumberStyles.AllowLeadingSign : NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;
            if (!decimal.TryParse(txt.Text.Trim(), style, CultureInfo.InvariantCulture, out value))
            {
                ShowCheckMessage(txt, string.Format(integer ? "{0}は整数で入力して下さい。" : "{0}は数値で入力して下さい。", name), "数値チェック");
                return false;
            }
            return true;
        }

        /// <summary>範囲のメッセージ</summary>
        private static bool RangeError(TextBox txt, string name, decimal min, decimal? max)
        {
            // The "#0.#########" format drops trailing zeros and shows up to nine decimals, so
            // 0.50 is shown as "0.5".
            string text = max == null
                ? string.Format("{0}は、{1}以上で入力して下さい。", name, min.ToString("#0.#########"))
                : string.Format("{0}は、{1}～{2}の範囲で入力して下さい。", name, min.ToString("#0.#########"), max.Value.ToString("#0.#########"));
            ShowCheckMessage(txt, text, "範囲チェック");
            return false;
        }

        /// <summary>数値(小数可)の必須・下限(・上限)チェック</summary>
        public static bool ChkReqDblMin(TextBox txt, string name, bool req, decimal startNum, decimal? endNum = null)
        {
            decimal value;
            bool empty;
            if (!ChkNumber(txt, name, req, false, out value, out empty)) return false;
            if (empty) return true;
            // A null endNum means no upper bound. For example, with startNum 0, endNum 100 and an
            // input of 150, the range message shows 0～100.
            if (value < startNum || (endNum != null && value > endNum)) return RangeError(txt, name, startNum, endNum);
            return true;
        }

        /// <summary>整数の必須・下限チェック</summary>
        public static bool ChkReqNumMin(TextBox txt, string name, bool req, int startNum)
        {
            decimal value;
            bool empty;
            if (!ChkNumber(txt, name, req, true, out value, out empty)) return false;
            if (empty) return true;
            if (value < startNum) return RangeError(txt, name, startNum, null);
            return true;
        }

        /// <summary>数値(マイナス・小数可)の必須チェック</summary>
        public static bool ChkReqMnsDblMin(TextBox txt, string name, bool req)
        {
            decimal value;
            bool empty;
            // Only parsing is done: negatives and decimals pass, and no bound is applied.
            return ChkNumber(txt, name, req, false, out value, out empty);
        }

        /// <summary>上限 ＞ 下限（equal の時は上限 ≧ 下限）。どちらかが空ならチェックしない。</summary>
        public static bool ChkNumMaxMin(TextBox txtMax, string minText, string maxName, string minName, bool equal)
        {
            decimal max, min;
            // NumberStyles.Number also allows thousands separators. If either side fails to parse,
            // including when it is empty, the check is skipped and true is returned.
            if (!decimal.TryParse(txtMax.Text.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out max)
                || !decimal.TryParse((minText ?? "").Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out min))
            {
                return true;
            }
            // For example, max 10 and min 10 pass only when equal is set; otherwise the message is
            // shown.
            if (max > min || (equal && max == min)) return true;
            ShowCheckMessage(txtMax, string.Format(equal ? "{0}は、{1}以上の値を入力して下さい。" : "{0}は、{1}より大きい値を入力して下さい。", maxName, minName), "範囲チェック");
            return false;
        }

        /// <summary>単位(呼値)の倍数か。空や単位なしはチェックしない。</summary>
        public static bool ChkDecimal(TextBox txt, string name, decimal unit)
        {
            decimal value;
            if (unit <= 0 || !decimal.TryParse(txt.Text.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out value)) return true;
            // Decimal remainder is exact: 1.25 with a unit of 0.05 passes, while 1.27 leaves 0.02
            // and fails.
            if (value % unit == 0) return true;
            ShowCheckMessage(txt, string.Format("{0}は、{1}単位で入力して下さい。", name, unit.ToString("#0.#########")), "入力チェック");
            return false;
        }

        /// <summary>終了日 ＞ 開始日（equal の時は同日も可）</summary>
        public static bool ChkDateMaxMin(DateTimePicker dateMax, DateTime min, string maxName, string minName, bool equal)
        {
            // Only the date parts are compared, so times of day are ignored. The picker's Checked
            // state is not consulted.
            if (dateMax.Value.Date > min.Date || (equal && dateMax.Value.Date == min.Date)) return true;
            ShowCheckMessage(dateMax, string.Format(equal ? "{0}は、{1}以降の日付を入力して下さい。" : "{0}は、{1}より後の日付を入力して下さい。", maxName, minName), "範囲チェック");
            return false;
        }
        #endregion

        #region 文字
        /// <summary>描画サイズ</summary>
        public static SizeF GetTextSize(Graphics g, string text, Font font)
        {
            // This uses GDI+ measurement, whereas GetFontSizeWidth uses GDI through TextRenderer.
            // Their widths differ, so avoid mixing them for one layout.
            return g.MeasureString(text ?? "", font);
        }

        /// <summary>表示幅(ピクセル)＋余白</summary>
        public static int GetFontSizeWidth(string text, Font font, int margin = 0)
        {
            return TextRenderer.MeasureText(text ?? "", font).Width + margin;
        }

        /// <summary>バイト数（全角は2、半角英数・半角カナは1）</summary>
        public static int GetByteCount(string text)
        {
            if (text == null) return 0;
            // For example, "AB" plus one half-width kana plus one kanji counts as 1 + 1 + 1 + 2 =
            // 5. Each UTF-16 unit is counted separately.
            return text.Sum(c => (c <= '\u007f' || (c >= '\uff61' && c <= '\uff9f')) ? 1 : 2);
        }

        /// <summary>
        /// ツールチップの1行。kind 1 は左詰め、kind 2 は値を length バイト幅に右寄せ。
        /// html の時は色を font タグで付ける（Color.Empty は色なし）。
        /// </summary>
        public static string annoText(Color color, string label, string mark, string value, int length, bool html, int kind)
        {
            string head = (label ?? "") + (mark ?? "");
            string text = head + (value ?? "");
            if (kind == 2)
            {
                // For example, with length 20, a head of 5 bytes and a value of 5 bytes, the
                // padding is 10 spaces. At least one space is kept even when the text overflows.
                // Kinds other than 2 are left unpadded.
                int pad = length - GetByteCount(head) - GetByteCount(value);
                text = head + new string(' ', Math.Max(pad, 1)) + (value ?? "");
            }
            if (html && !color.IsEmpty)
            {
                // The colour is written as #RRGGBB, and the alpha channel is ignored.
                text = string.Format("<font color=\"#{0:X2}{1:X2}{2:X2}\">{3}</font>", color.R, color.G, color.B, text);
            }
            return text;
        }
        #endregion

        #region プログラム
        /// <summary>アプリケーション名</summary>
        public static string GetAppTitle()
        {
            return mdiParent.ApplicationTitle;
        }

        /// <summary>ワークスペースファイルのフォルダ（カレントの workspace、末尾に区切り）</summary>
        public static string GetWorkspacePath()
        {
            // The folder is relative to the current directory, not the executable's folder.
            // CreateDirectory does nothing if the folder already exists. The trailing separator
            // lets callers append file names directly.
            string path = Path.Combine(Environment.CurrentDirectory, "workspace");
            Directory.CreateDirectory(path);
            return path + Path.DirectorySeparatorChar;
        }

        /// <summary>URL のページ部分（リンクの判定用）</summary>
        public static string GetTarget(string url)
        {
            Uri uri;
            // A relative or unparsable URL, or one whose path is only "/", is returned unchanged,
            // and null becomes an empty string.
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.AbsolutePath != "/") return uri.AbsolutePath;
            return url ?? "";
        }

        /// <summary>親フォーム（StockSelectFrm.parentForm と同じ）</summary>
        public static mdiParent parentForm(this Form form)
        {
            // As an extension method, this lets any form call form.parentForm().
            return StockSelectFrm.parentForm(form);
        }

        /// <summary>
        /// インディカティブ画面(serverInfo.QUOTES10 + query)を Edge で開く。ドライバーは
        /// .\Edge\&lt;バージョン&gt;\msedgedriver.exe の最新版。開けなければメッセージを出して null。
        /// </summary>
        public static EdgeDriver ShowEdge(string query, Point location, Size size, ref int processId, Form owner)
        {
            EdgeDriverService service = null;
            EdgeDriver edge = null;
            try
            {
                // The master is dereferenced inside the try, so a missing master also ends in the
                // warning message and a null result.
                string url = Program.masterStorage.serverInfo.QUOTES10 + query;
                string folder = Path.Combine(Environment.CurrentDirectory, "Edge");
                // Every driver below the Edge folder is ordered by the version parsed from its
                // folder name, and the highest is taken.
                string driver = Directory.Exists(folder)
                    ? Directory.GetFiles(folder, "msedgedriver.exe", SearchOption.AllDirectories).OrderBy(x => EdgeVersion(x)).LastOrDefault()
                    : null;
                // When no driver file is found, the service is pointed at the Edge folder itself.
                service = EdgeDriverService.CreateDefaultService(driver == null ? folder : Path.GetDirectoryName(driver), "msedgedriver.exe");
                service.HideCommandPromptWindow = true;
                edge = new EdgeDriver(service, new EdgeOptions());
                // The process id is handed back through ref so the caller can track the driver
                // process.
                processId = service.ProcessId;
                // An empty size keeps the browser's own placement.
                if (!size.IsEmpty)
                {
                    edge.Manage().Window.Position = location;
                    edge.Manage().Window.Size = size;
                }
                edge.Navigate().GoToUrl(url);
                return edge;
            }
            catch (Exception ex)
            {
                Log4e.err("インディカティブ表示", ex.Message);
                // 起動できなかったドライバーは EdgeDriver 自身が片付ける
                if (edge != null) edge.Quit();
                MessageBox.Show(owner, "Microsoft Edge を起動できませんでした。", GetAppTitle(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
        }

        /// <summary>ドライバーのフォルダ名のバージョン（.\Edge\&lt;バージョン&gt;\msedgedriver.exe）</summary>
        private static Version EdgeVersion(string file)
        {
            Version v;
            // The name of the driver's parent folder is parsed. A name that is not a version
            // becomes 0.0 and sorts lowest.
            return Version.TryParse(Path.GetFileName(Path.GetDirectoryName(file)), out v) ? v : new Version();
        }

        /// <summary>quoteViewKey が key の子フォームを探す</summary>
        public static bool GetChildForm<T>(mdiParent parent, string key, ref T form) where T : Form
        {
            if (parent == null || string.IsNullOrEmpty(key)) return false;
            foreach (Form child in parent.MdiChildren)
            {
                // Children that are disposed or not of type T are skipped.
                if (!(child is T) || child.IsDisposed) continue;
                var field = typeof(T).GetField("quoteViewKey");
                var prop = typeof(T).GetProperty("quoteViewKey");
                // A public member named quoteViewKey is found by reflection, with a field taking
                // priority over a property. When T has neither, the value is null and nothing
                // matches.
                object value = field != null ? field.GetValue(child) : prop != null ? prop.GetValue(child, null) : null;
                // string.Equals(object) is true only when the member holds a string with the same
                // content, so a key of another type never matches.
                if (key.Equals(value))
                {
                    form = (T)child;
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
