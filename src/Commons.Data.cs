using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace zenlezo
{
    /// <summary>
    /// 共通処理（色、相場データ・要求シンボル、チャートの足）
    /// </summary>
    public static partial class Commons
    {
        #region 色
        /// <summary>
        /// 相場表の色の並び。TDraw.CT の順（FUTURE1, FUTURE2, SPOT1, SPOT2, SNAP1, SNAP2）が
        /// 色設定("Q")の DETAIL1～DETAIL6、各 enum の位置が RGB 番号。
        /// </summary>
        private static readonly Type[] QuoteColorNames =
        {
            typeof(TDraw.CTF1), typeof(TDraw.CTF2), typeof(TDraw.CTP1), typeof(TDraw.CTP2), typeof(TDraw.CTS1), typeof(TDraw.CTS2)
        };

        /// <summary>
        /// 名前で色を取得。先物(reftyp '1','2')は先物、それ以外(tcmspot 含む)は現物の色表を使い、
        /// datatype "S"（スナップショット）は "Q" のスナップショットの色表(SNAP1/SNAP2)を使う。
        /// 色表に無い名前は先物の色表で探す。設定が無ければ背景は白、文字は黒。
        /// </summary>
        internal static Color GetColorByName(List<MasterStorage.UserRgb> rgb, string refcd, string datatype, TDraw.CA area, string name)
        {
            var mst = GetMst(refcd);
            int rev = area == TDraw.CA.REV ? 1 : 0;
            int table = (datatype == "S" ? (int)TDraw.CT.SNAP1 : (mst.reftyp == '1' || mst.reftyp == '2') && !mst.tcmspot ? (int)TDraw.CT.FUTURE1 : (int)TDraw.CT.SPOT1) + rev;
            int slot = Array.IndexOf(Enum.GetNames(QuoteColorNames[table]), name);
            if (slot < 0)
            {
                table = (int)TDraw.CT.FUTURE1 + rev;
                slot = Array.IndexOf(Enum.GetNames(QuoteColorNames[table]), name);
            }
            var detail = (Master.DetailTypeNo)(table + 1);
            var row = rgb == null ? new MasterStorage.UserRgb() : rgb.Find(x => x.datatype == (datatype == "S" ? "Q" : datatype) && x.detailtype == detail);
            if (slot < 0 || row.rgb == null)
            {
                return (name == "BACKGROUND" || name.EndsWith("_BG")) ? Color.White : Color.Black;
            }
            return Color.FromArgb(row.rgb[slot]);
        }

        /// <summary>値の上下による反転色（ARGB）。上げは REV_UP、下げは REV_DN、変化なし・値なしは REV_VONL。</summary>
        public static int GetUpDownColor(List<MasterStorage.UserRgb> rgb, string refcd, string datatype, bool fore, long prev, long now)
        {
            string dir = (prev == VALUE_7F || now == VALUE_7F || prev == now) ? "VONL" : now > prev ? "UP" : "DN";
            return GetColorByName(rgb, refcd, datatype, TDraw.CA.REV, "REV_" + dir + (fore ? "_TX" : "_BG")).ToArgb();
        }

        /// <summary>最新値（清算値・現在値）の選択。ok が有効値の判定。</summary>
        private static long PickLatest(string refcd, long sett, long close, Func<long, bool> ok)
        {
            bool closeFirst = GetMst(refcd).cls2valid == '1';
            long first = closeFirst ? close : sett;
            long second = closeFirst ? sett : close;
            return ok(first) ? first : ok(second) ? second : VALUE_7F;
        }

        /// <summary>
        /// 前日比の色（CHG_UP / CHG_SAME / CHG_DN）。zeroNow / zeroPrev は当日・前日の 0 を値とみなすか。
        /// </summary>
        public static Color CreateChgColor(List<MasterStorage.UserRgb> rgb, string datatype, string refcd, long sett, long close, long psett, long pclose, bool zeroNow, bool zeroPrev)
        {
            long now = PickLatest(refcd, sett, close, v => v != VALUE_7F && (zeroNow || v != 0));
            long prev = PickLatest(refcd, psett, pclose, v => v != VALUE_7F && (zeroPrev || v != 0));
            string name = (now == VALUE_7F || prev == VALUE_7F || now == prev) ? "CHG_SAME" : now > prev ? "CHG_UP" : "CHG_DN";
            return GetColorByName(rgb, refcd, datatype, TDraw.CA.BASE, name);
        }

        /// <summary>前日比の色のブラシ</summary>
        public static Brush CreateChgBrush(List<MasterStorage.UserRgb> rgb, string datatype, string refcd, long sett, long close, long psett, long pclose)
        {
            return new SolidBrush(CreateChgColor(rgb, datatype, refcd, sett, close, psett, pclose, false, false));
        }

        /// <summary>背景色の上で読める文字色（明るい背景は黒、暗い背景は白）</summary>
        public static Color GetReBaseColor(Color back)
        {
            return back.GetBrightness() > 0.5f ? Color.Black : Color.White;
        }
        #endregion

        #region 相場データ・要求シンボル
        /// <summary>保持している相場データの写し（キー refcd + 取引日。当日は ""）。限月はユーザーの表示限月（OpenDlvm(..., true)）だけ</summary>
        public static List<DataStorage.QUOTE_DATA> SelectData(string refcd, string key)
        {
            List<DataStorage.QUOTE_DATA> list;
            if (Program.dataStorage != null && Program.dataStorage.dicQuote.TryGetValue(refcd + key, out list))
            {
                lock (list)
                {
                    return list.FindAll(x => x.dlvm == DLVM_SUM || !Program.masterStorage.dicMstDlvm.ContainsKey(refcd)
                        || Program.masterStorage.OpenDlvm(refcd, x.tdate, true).Exists(d => d.dlvm == x.dlvm));
                }
            }
            return new List<DataStorage.QUOTE_DATA>();
        }

        /// <summary>銘柄のリアル要求シンボル（取引中の限月ごと。限月のない銘柄は全限月）</summary>
        public static List<CommManage.SYMBOLS> SetRequestParms(string refcd)
        {
            var list = new List<CommManage.SYMBOLS>();
            var mst = GetMst(refcd);
            string tdate = string.IsNullOrEmpty(mst.tdate) ? DateTime.Now.ToString("yyyyMMdd") : mst.tdate;
            if (mst.tbltyp != '1' && Program.masterStorage != null)
            {
                foreach (var dlvm in Program.masterStorage.OpenDlvm(refcd, tdate, true))
                {
                    list.Add(new CommManage.SYMBOLS { refcd = refcd, dlvm = dlvm.dlvm });
                }
            }
            if (list.Count == 0)
            {
                list.Add(new CommManage.SYMBOLS { refcd = refcd, dlvm = DLVM_ALL });
            }
            return list;
        }

        /// <summary>限月を指定して登録(ADS)・解除(DLS)を送り、要求中の一覧を合わせる</summary>
        public static void RequestSymbol(string cmd, string refcd, List<string> dlvms, ref List<CommManage.SYMBOLS> listRequest)
        {
            var syms = dlvms.Select(x => new CommManage.SYMBOLS { refcd = refcd, dlvm = x }).ToList();
            if (syms.Count == 0) return;
            Program.commManage.SendText(cmd, syms);
            var list = listRequest;
            if (cmd == TEGSEND_ADS)
            {
                list.AddRange(syms.Where(x => !list.Contains(x)));
            }
            else if (cmd == TEGSEND_DLS)
            {
                list.RemoveAll(x => syms.Contains(x));
            }
        }

        /// <summary>合計行に有効な出来高(kind 0)・取組高(kind 1)があるか</summary>
        public static bool IsContainSumRecord(string refcd, List<DataStorage.QUOTE_DATA> list, int kind)
        {
            return list.Any(x => x.dlvm == DLVM_SUM && EnableValue(refcd, PTYPE.VOLINT, kind == 0 ? x.volume : x.openint, true));
        }
        #endregion

        #region チャートの足
        /// <summary>分足の足種別と分数（OpeLog.C_TYPE の記号と分数の両方）</summary>
        private static readonly Dictionary<string, int> MinuteKeys = new Dictionary<string, int>
        {
            { "1", 1 }, { "5", 5 }, { "F", 15 }, { "15", 15 }, { "S", 30 }, { "30", 30 },
            { "H", 60 }, { "60", 60 }, { "P", 120 }, { "120", 120 }, { "Q", 240 }, { "240", 240 },
        };

        /// <summary>日足・週足・月足か</summary>
        private static bool IsDayKey(string key)
        {
            return key == "D" || key == "W" || key == "M";
        }

        /// <summary>
        /// 足の区切りのキー（文字列の大小で前後を比べる）。日足は取引日、週足はその週の月曜、
        /// 月足は年月、ティックはデータ日時、分足はデータ日時を足の開始時刻に切り捨てたもの。
        /// 値がなければ ""（どの足より前）。立会順は区切りに影響しない。
        /// </summary>
        public static string ChkRoundDate(string key, string ddate, string dtime, string tdate, int excseq)
        {
            ddate = ddate ?? "";
            dtime = (dtime ?? "").Trim();
            tdate = tdate ?? "";
            switch (key)
            {
                case "D": return tdate;
                case "W": return tdate.Length < 8 ? "" : FirstDayOfThisWeek(StrToDateTime(tdate));
                case "M": return tdate.Length < 6 ? "" : tdate.Substring(0, 6);
                case "T": return ddate == "" ? "" : ddate + dtime.PadRight(6, '0');
            }
            int min;
            if (ddate == "" || dtime.Length < 4 || !MinuteKeys.TryGetValue(key, out min)) return ddate;
            int m = int.Parse(dtime.Substring(0, 2)) * 60 + int.Parse(dtime.Substring(2, 2));
            m -= m % min;
            return ddate + (m / 60).ToString("00") + (m % 60).ToString("00");
        }

        /// <summary>
        /// 足から steps 本先の足の日付表示(datedisp)。日足は営業日カレンダー（無ければ土日を除く）、
        /// 週足は週、月足は月の初日、分足・ティックは分単位で進める。
        /// </summary>
        public static string GetRoundDate(string refcd, string key, string ddate, string dtime, string tdate, int steps)
        {
            if (IsDayKey(key))
            {
                DateTime day = StrToDateTime(tdate);
                if (day == DateTime.MinValue) return "";
                if (key == "W") return StrToDateTime(FirstDayOfThisWeek(day)).AddDays(7 * steps).ToString("yyyyMMdd");
                if (key == "M") return new DateTime(day.Year, day.Month, 1).AddMonths(steps).ToString("yyyyMMdd");
                if (steps <= 0) return day.ToString("yyyyMMdd");
                if (Program.masterStorage != null)
                {
                    var mst = GetMst(refcd);
                    string next = Program.masterStorage.NextOpenDate(string.IsNullOrEmpty(mst.calrefcd) ? refcd : mst.calrefcd, tdate, steps);
                    if (!string.IsNullOrEmpty(next)) return next;
                }
                while (steps > 0)
                {
                    day = day.AddDays(1);
                    if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday) steps--;
                }
                return day.ToString("yyyyMMdd");
            }
            int min;
            if (!MinuteKeys.TryGetValue(key, out min)) min = 1;
            DateTime time = StrToDateTime(ChkRoundDate(key, ddate, dtime, tdate, 0));
            if (time == DateTime.MinValue) return "";
            return time.AddMinutes(min * steps).ToString("yyyyMMddHHmmss");
        }

        /// <summary>サーバーの整数値を表示値に（× 表示倍率 × 倍率）</summary>
        private static double ToChart(long value, decimal rate)
        {
            return decimal.ToDouble(value * rate);
        }

        /// <summary>足に使う価格（日足系は清算値・現在値の最新値、分足・ティックは現在値）</summary>
        private static long BarPrice(string key, DataStorage.QUOTE_DATA rt)
        {
            return IsDayKey(key) ? ValueLatest(rt.refcd, rt.sett, rt.close, true) : rt.close;
        }

        /// <summary>
        /// 相場から新しい足を作る。価格は表示値(× mag)、出来高は同じ取引日の前の足からの増分
        /// （tvol は足の最後の当日累計出来高）。日足系の始値・高値・安値は当日の四本値も使う。
        /// </summary>
        public static DataStorage.CHART_DATA AddChartData(string key, DataStorage.QUOTE_DATA rt, DataStorage.CHART_DATA prev, decimal mag)
        {
            decimal rate = DecpRate(GetMst(rt.refcd).dispdecp) * mag;
            bool day = IsDayKey(key);
            long price = BarPrice(key, rt);
            double p = EnableValue(rt.refcd, PTYPE.PRICE, price, true) ? ToChart(price, rate) : prev.close;
            string round = ChkRoundDate(key, rt.ddate, rt.dtime, rt.tdate, rt.excseq);
            var bar = new DataStorage.CHART_DATA
            {
                ddate = rt.ddate,
                dtime = rt.dtime,
                tdate = rt.tdate,
                excseq = rt.excseq,
                datedisp = day ? rt.tdate : key == "T" ? round : round + "00",
                open = p,
                high = p,
                low = p,
                close = p,
                dlvmorg = rt.dlvm,
                openint = EnableValue(rt.refcd, PTYPE.VOLINT, rt.openint, true) ? rt.openint : prev.openint,
            };
            if (!day && key != "T" && round.Length >= 12) bar.dtime = round.Substring(8, 4) + "00";
            if (day)
            {
                if (EnableValue(rt.refcd, PTYPE.PRICE, rt.open, true)) bar.open = ToChart(rt.open, rate);
                MergeDayHighLow(ref bar, rt, rate);
            }
            long vol = EnableValue(rt.refcd, PTYPE.VOLINT, rt.volume, true) ? rt.volume : 0;
            bar.volume = (!day && prev.tdate == rt.tdate) ? Math.Max(vol - prev.tvol, 0) : vol;
            bar.tvol = vol;
            return bar;
        }

        /// <summary>
        /// 最後の足を相場で更新する（高値・安値を広げ終値を置き換え、出来高を増分だけ足す）。
        /// dayValue の時、日足系は当日の始値・高値・安値も取り込む。
        /// </summary>
        public static DataStorage.CHART_DATA UpdChartData(string key, DataStorage.QUOTE_DATA rt, DataStorage.CHART_DATA bar, decimal mag, bool dayValue = true)
        {
            decimal rate = DecpRate(GetMst(rt.refcd).dispdecp) * mag;
            bool day = IsDayKey(key);
            long price = BarPrice(key, rt);
            if (EnableValue(rt.refcd, PTYPE.PRICE, price, true))
            {
                double p = ToChart(price, rate);
                bar.close = p;
                bar.high = Math.Max(bar.high, p);
                bar.low = Math.Min(bar.low, p);
            }
            if (day && dayValue)
            {
                if (key == "D" && EnableValue(rt.refcd, PTYPE.PRICE, rt.open, true)) bar.open = ToChart(rt.open, rate);
                MergeDayHighLow(ref bar, rt, rate);
            }
            if (EnableValue(rt.refcd, PTYPE.VOLINT, rt.volume, true))
            {
                long baseVol = bar.volume < 0 ? 0 : bar.volume;
                bar.volume = bar.tdate == rt.tdate ? baseVol + Math.Max(rt.volume - bar.tvol, 0) : baseVol + rt.volume;
                bar.tvol = rt.volume;
            }
            if (EnableValue(rt.refcd, PTYPE.VOLINT, rt.openint, true)) bar.openint = rt.openint;
            if (day)
            {
                bar.tdate = rt.tdate;
                bar.ddate = rt.ddate;
                bar.dtime = rt.dtime;
            }
            return bar;
        }

        /// <summary>当日の高値・安値で足の高値・安値を広げる</summary>
        private static void MergeDayHighLow(ref DataStorage.CHART_DATA bar, DataStorage.QUOTE_DATA rt, decimal rate)
        {
            if (EnableValue(rt.refcd, PTYPE.PRICE, rt.high, true)) bar.high = Math.Max(bar.high, ToChart(rt.high, rate));
            if (EnableValue(rt.refcd, PTYPE.PRICE, rt.low, true)) bar.low = Math.Min(bar.low, ToChart(rt.low, rate));
        }
        #endregion

        #region 非時系列の値幅
        /// <summary>
        /// 値幅の初期値：最小値は呼値の単位、初期値は保持している足の最終値 × ratio を単位で切り捨て
        /// （足が無い時は単位の10倍）。
        /// </summary>
        private static string GetAmtInit(MasterStorage.MstRefcd mst, string dlvm, string chttyp, ref decimal min, decimal ratio)
        {
            min = GetTransUnit(mst.dispdecp, mst.minmove);
            if (min <= 0) min = DecpRate(mst.dispdecp);
            decimal amt = min * 10;
            List<DataStorage.CHART_DATA> bars;
            if (Program.dataStorage != null
                && Program.dataStorage.dicQtcht.TryGetValue(mst.refcd + GetHistDlvm(mst.refcd, dlvm, mst.tngrefcd) + chttyp, out bars)
                && bars.Count > 0)
            {
                amt = Math.Max(RoundDown(Convert.ToDecimal(bars.Last().close) * ratio, min), min);
            }
            return amt.ToString("#0.#########");
        }

        /// <summary>ポイント＆フィギュア(額)の転換額の初期値（価格の1%）</summary>
        public static string GetPAFAmtInit(MasterStorage.MstRefcd mst, string dlvm, string chttyp, ref decimal min)
        {
            return GetAmtInit(mst, dlvm, chttyp, ref min, 0.01m);
        }

        /// <summary>練行足の転換幅の初期値（価格の1%）</summary>
        public static string GetRenkoAmtInit(MasterStorage.MstRefcd mst, string dlvm, string chttyp, ref decimal min)
        {
            return GetAmtInit(mst, dlvm, chttyp, ref min, 0.01m);
        }

        /// <summary>カギ足の転換幅の初期値（価格の2%）</summary>
        public static string GetKagiAmtInit(MasterStorage.MstRefcd mst, string dlvm, string chttyp, ref decimal min)
        {
            return GetAmtInit(mst, dlvm, chttyp, ref min, 0.02m);
        }

        /// <summary>ポイント＆フィギュア(額)の転換額の最小値</summary>
        public static decimal GetPAFAmtMin(MasterStorage.MstRefcd mst, string dlvm, string chttyp, ref decimal min)
        {
            GetAmtInit(mst, dlvm, chttyp, ref min, 0.01m);
            return min;
        }

        /// <summary>練行足の転換幅の最小値</summary>
        public static decimal GetRenkoAmtMin(MasterStorage.MstRefcd mst, string dlvm, string chttyp, ref decimal min)
        {
            GetAmtInit(mst, dlvm, chttyp, ref min, 0.01m);
            return min;
        }

        /// <summary>カギ足の転換幅の最小値</summary>
        public static decimal GetKagiAmtMin(MasterStorage.MstRefcd mst, string dlvm, string chttyp, ref decimal min)
        {
            GetAmtInit(mst, dlvm, chttyp, ref min, 0.02m);
            return min;
        }
        #endregion
    }
}
