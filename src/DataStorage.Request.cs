/*
 * Sends requests to the historical server and applies live quote updates to the shared maps of
 * DataStorage. Post packs a data type, the stored encrypted credentials and name/value pairs into
 * one HTTP POST, checks the reply header and returns the body lines. Most request methods parse
 * those lines into the maps. Quotes from the receive thread go through SetSnapshot, SetRealTick
 * and SetPastTick, which copy the stored list, upsert by dlvm and store the new list. SetLatest
 * keeps the newest value per refcd+dlvm and the dollar-yen rate. Chart bars and older article
 * bodies are cached in the local SQLite historical database, so only newer data is fetched.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SQLite = System.Data.SQLite;

namespace zenlezo
{
    /// <summary>
    /// ヒストリカルサーバー（HISTSV+HISTREQ）への要求と、リアル受信時の更新
    /// </summary>
    public partial class DataStorage
    {
        // 足種別 → チャートテーブル（分足は 1:1分 5:5分 F:15分 S:30分 H:60分 P:120分 Q:240分）
        private static string ChartTable(string chttyp)
        {
            // Several bar types share one table: F and S both go to ttce15, H, P and Q to ttce60,
            // and any unknown code falls to qtcht. Every query on these tables therefore also
            // filters on chttyp to keep the types apart.
            switch (chttyp)
            {
                case "T": return "tick";
                case "1": return "ttce01";
                case "5": return "ttce05";
                case "F":
                case "S": return "ttce15";
                case "H":
                case "P":
                case "Q": return "ttce60";
                default: return "qtcht";
            }
        }

        /// <summary>
        /// HTTP要求。ヘッダー行（"コード,OK,..."）を h に、以降の行を返す。失敗時は null。
        /// </summary>
        private static List<string> Post(string dataType, string code, out string[] h, params string[] prms)
        {
            // Keys go in with TryAdd, so a duplicate name keeps its first value; the three fixed
            // entries are added first and cannot be overridden through prms.
            ConcurrentDictionary<string, string> sendDatas = new ConcurrentDictionary<string, string>();
            sendDatas.TryAdd("DataType", dataType);
            sendDatas.TryAdd("UserCode", Program.masterStorage.encrypt_userid);
            sendDatas.TryAdd("Password", Program.masterStorage.encrypt_password);
            // prms is read as name, value pairs; an odd last element has no partner and is
            // ignored, and a null value is sent as an empty string.
            for (int i = 0; i + 1 < prms.Length; i += 2)
            {
                sendDatas.TryAdd(prms[i], prms[i + 1] ?? "");
            }

            // h stays null when the transport itself fails, so callers read h only after a
            // non-null result.
            h = null;
            HttpRequest request = new HttpRequest();
            if (!request.PostRequestTxt(HttpRequest.REQMODE.HISTORICAL, sendDatas, "UTF-8"))
            {
                Log4e.err(dataType, string.Format("取得エラー({0})", request.GetException()));
                return null;
            }
            List<string> lines = request.GetResult();
            // The first line and the expected reply code go to CheckHeader, and the header fields
            // come back through ref h; on a rejected header h[3] and h[4] are written to the log.
            if (!request.CheckHeader(lines.FirstOrDefault(), code, ref h))
            {
                Log4e.err(dataType, string.Format("取得エラー({0} : {1})", h[3], h[4]));
                return null;
            }
            // Only the lines after the header are returned, so a reply with a header and no data
            // gives an empty list rather than null; callers tell failure (null) from no data
            // (Count 0).
            return lines.Skip(1).ToList();
        }

        /// <summary>
        /// 相場電文の項目（"名前=値" の並び）を QUOTE_DATA にする
        /// </summary>
        internal static QUOTE_DATA ParseQuote(IEnumerable<string> items)
        {
            // QUOTE_DATA is a struct, so it is boxed into an object first: FieldInfo.SetValue on
            // the box changes that one boxed copy, whereas passing a QUOTE_DATA variable would box
            // a fresh copy on each call and lose every assignment. The unboxing cast at the end
            // returns the filled copy.
            object q = new QUOTE_DATA();
            foreach (string item in items)
            {
                // Items without '=' and items whose name is not a public field of QUOTE_DATA are
                // skipped, so unknown names in a message are tolerated; a field is filled only
                // when its name matches the item name exactly.
                int p = item.IndexOf('=');
                FieldInfo fi = p < 0 ? null : typeof(QUOTE_DATA).GetField(item.Substring(0, p));
                if (fi == null) { continue; }
                string v = item.Substring(p + 1);
                // Values are parsed by field type: "close=12345" sets close to 12345, and
                // "opencd=" sets opencd to a space; a non-numeric or empty value for a long or int
                // field throws FormatException out of this method.
                if (fi.FieldType == typeof(string)) { fi.SetValue(q, v); }
                else if (fi.FieldType == typeof(long)) { fi.SetValue(q, long.Parse(v)); }
                else if (fi.FieldType == typeof(int)) { fi.SetValue(q, int.Parse(v)); }
                else if (fi.FieldType == typeof(char)) { fi.SetValue(q, v == "" ? ' ' : v[0]); }
            }
            return (QUOTE_DATA)q;
        }

        #region リアル受信時の更新（CommManage の受信スレッドから）
        /// <summary>
        /// スナップショット受信：当日相場（キー refcd）を置き換える。全限月でなければ該当限月だけ。
        /// </summary>
        internal void SetSnapshot(List<QUOTE_DATA> snap, bool allMonths)
        {
            // The snapshot is taken to carry one refcd, read from its first quote; an empty
            // snapshot changes nothing.
            if (snap.Count == 0) { return; }
            string refcd = snap[0].refcd;
            // With allMonths the list starts empty, so months missing from the snapshot are
            // dropped; otherwise the stored list is copied and only the months sent change. For
            // example, stored A,B,C with a partial snapshot B' gives A,B',C, and a full snapshot
            // gives just B'.
            List<QUOTE_DATA> list = allMonths || !dicQuote.ContainsKey(refcd) ? new List<QUOTE_DATA>() : new List<QUOTE_DATA>(dicQuote[refcd]);
            foreach (QUOTE_DATA q in snap)
            {
                // Upsert by dlvm: a known month is replaced in place and a new one is appended at
                // the end.
                int i = list.FindIndex(x => x.dlvm == q.dlvm);
                if (i < 0) { list.Add(q); } else { list[i] = q; }
                SetLatest(q);
            }
            // A new list is stored instead of editing the old one, so a reader still holding the
            // previous list never sees it change.
            dicQuote[refcd] = list;
        }

        /// <summary>
        /// ティック受信：当日相場の該当限月を置き換える
        /// </summary>
        internal void SetRealTick(QUOTE_DATA tick)
        {
            List<QUOTE_DATA> list;
            // The day's list is updated only when refcd is already loaded (by requestQuote or a
            // snapshot); otherwise the tick reaches only SetLatest.
            if (dicQuote.TryGetValue(tick.refcd, out list))
            {
                // Copied before the change for the same reason as in SetSnapshot.
                list = new List<QUOTE_DATA>(list);
                int i = list.FindIndex(x => x.dlvm == tick.dlvm);
                if (i < 0) { list.Add(tick); } else { list[i] = tick; }
                dicQuote[tick.refcd] = list;
            }
            SetLatest(tick);
        }

        /// <summary>
        /// 過去ティック受信：取得済みの過去日相場（キー refcd+tdate）の該当限月を置き換える
        /// </summary>
        internal void SetPastTick(QUOTE_DATA tick)
        {
            List<QUOTE_DATA> list;
            // Past days use the refcd+tdate key that requestQuote stores a past day under, so a
            // tick for a day never requested is dropped; unlike live ticks, past ticks do not
            // touch the latest values.
            string key = tick.refcd + tick.tdate;
            if (dicQuote.TryGetValue(key, out list))
            {
                list = new List<QUOTE_DATA>(list);
                int i = list.FindIndex(x => x.dlvm == tick.dlvm);
                if (i < 0) { list.Add(tick); } else { list[i] = tick; }
                dicQuote[key] = list;
            }
        }

        /// <summary>
        /// Keeps the newest quote per refcd+dlvm in dicSnapshot, moves the master trade date
        /// forward and refreshes the dollar-yen rate used for conversion.
        /// </summary>
        private void SetLatest(QUOTE_DATA q)
        {
            MasterStorage ms = Program.masterStorage;
            dicSnapshot[q.refcd + q.dlvm] = q;
            // The master trade date is updated only for known codes whose master already has a
            // non-empty tdate.
            if (ms.dicMstRefcd.ContainsKey(q.refcd) && !string.IsNullOrEmpty(ms.GetRefMst(q.refcd).tdate))
            {
                ms.UpdateTradeDate(q.refcd, q.tdate);
            }
            // ドル円（換算用）
            if (q.refcd == ms.serverInfo.USDJPY && q.dlvm != Commons.DLVM_SUM)
            {
                // The sum row is skipped, so the stored rate always comes from a single contract
                // month.
                quoteUsdJpy = q;
                // The close is used when present, otherwise the settlement price; when both are
                // VALUE_7F the earlier float rate is kept.
                long v = q.close != Commons.VALUE_7F ? q.close : q.sett;
                if (v != Commons.VALUE_7F)
                {
                    // dispdecp is a digit character, so subtracting '0' gives the number of
                    // decimals: a close of 15012 with dispdecp '2' gives 15012 / 10^2 = 150.12.
                    fltQuoteUsdJpy = (float)(v / Math.Pow(10, ms.GetRefMst(q.refcd).dispdecp - '0'));
                }
            }
        }
        #endregion

        /// <summary>
        /// 相場表データ要求。tdate は yyyyMMdd、"G"/"L"+yyyyMMdd（翌・前営業日）、"99999999"（最新）。
        /// 当日（リアル表示の銘柄）は dicQuote[refcd] に入れて "" を返し、過去日は取得した取引日 tdate を
        /// 返して dicQuote[refcd + tdate] に入れる。データが無ければ ""。
        /// </summary>
        public Task<string> requestQuote(string disptyp, string refcd, string tdate, string dlvm = "")
        {
            // Runs on a thread-pool thread; the caller awaits the returned key and then reads
            // dicQuote under it.
            return Task.Run(() =>
            {
                MasterStorage ms = Program.masterStorage;
                MasterStorage.MstRefcd mst = ms.GetRefMst(refcd);
                string date = tdate;
                // A G or L prefix is resolved to the next or previous open day on the code's
                // calendar (calrefcd) before the live test.
                if (date.StartsWith("G"))
                {
                    date = ms.NextOpenDate(mst.calrefcd, date.Substring(1), 1);
                }
                else if (date.StartsWith("L"))
                {
                    date = ms.NextOpenDate(mst.calrefcd, date.Substring(1), -1);
                }
                // Live means datadisp is not 'H' and the date is either "99999999" or the current
                // trade date. Such requests always send "99999999" and are stored under plain
                // refcd, the key the real-time handlers update.
                bool live = mst.datadisp != 'H' && (date == "99999999" || date == ms.GetTradeDate(refcd));

                string[] h;
                List<string> rows = Post("HQT", "RQT", out h, "Refcd", refcd, "Tdate", live ? "99999999" : date,
                    "Disptyp", disptyp, "Dlvm", dlvm);
                // A failed request and an empty reply both return "" and leave dicQuote unchanged.
                if (rows == null || rows.Count == 0)
                {
                    return "";
                }
                // For a past day the key is h[3] from the reply header, so the entry is stored
                // under the day the server actually returned, not the requested string with its
                // G/L prefix.
                string key = live ? "" : h[3];
                // Each row is a comma-separated list of name=value items read by ParseQuote; the
                // whole list replaces any earlier one under the same key.
                dicQuote[refcd + key] = rows.Select(r => ParseQuote(r.Split(','))).ToList();
                return key;
            });
        }

        /// <summary>
        /// チャートデータの期間（dicChartDate[refcd+dlvm+chttyp]）
        /// </summary>
        public bool requestChartMinMaxDate(string refcd, string dlvm, string chttyp)
        {
            string[] h;
            // Only the header matters here: h[3] and h[4] become the first and last chart dates,
            // and the body lines are discarded.
            if (Post("HMM", "RMM", out h, "Refcd", refcd, "Dlvm", dlvm, "Chttyp", chttyp) == null)
            {
                return false;
            }
            dicChartDate[refcd + dlvm + chttyp] = new MIN_MAX_DATE { min_date = h[3], max_date = h[4] };
            return true;
        }

        /// <summary>
        /// チャートデータ取得（dicQtcht[refcd+dlvm+chttyp]）。
        /// ローカルの履歴テーブルにある最後の足以降をサーバーに要求して保存し、保存分すべてを読み込む。
        /// </summary>
        public bool requestQtcht(string refcd, string dlvm, string chttyp)
        {
            // Bars are kept in the local historical database and only bars from the latest stored
            // one onward are requested, so repeated calls fetch just the tail.
            string table = ChartTable(chttyp);
            try
            {
                using (var cnn = new SQLite.SQLiteConnection("Data Source=" + LocalStorage.GetDbPath(LocalStorage.SelectDB.HISTORICAL)))
                {
                    cnn.Open();
                    string since;
                    // since is the greatest ddate||dtime string stored for this refcd, dlvm and
                    // chttyp, or "" when nothing is stored yet.
                    using (var cmd = new SQLite.SQLiteCommand("SELECT MAX(ddate || dtime) FROM " + table + " WHERE refcd = @refcd AND dlvm = @dlvm AND chttyp = @chttyp", cnn))
                    {
                        cmd.Parameters.AddWithValue("@refcd", refcd);
                        cmd.Parameters.AddWithValue("@dlvm", dlvm);
                        cmd.Parameters.AddWithValue("@chttyp", chttyp);
                        object o = cmd.ExecuteScalar();
                        since = o == null || o is DBNull ? "" : o.ToString();
                    }

                    // 最後の足（途中の足）も送られてくるので置き換える
                    string[] h;
                    List<string> rows = Post("HCH", "RCH", out h, "Refcd", refcd, "Dlvm", dlvm, "Chttyp", chttyp, "Since", since);
                    // When the server fails, the stored bars are still loaded below, so a chart
                    // can be drawn from the cache alone.
                    if (rows != null)
                    {
                        // All rows of one download share the same ldate stamp.
                        string ldate = DateTime.Now.ToString("yyyyMMddHHmmss");
                        // The inserts run in one transaction: a parse error in any row throws
                        // before Commit, the transaction is disposed uncommitted, and none of the
                        // batch is kept.
                        using (var tran = cnn.BeginTransaction())
                        using (var cmd = new SQLite.SQLiteCommand("INSERT OR REPLACE INTO " + table
                            + " (refcd, dlvm, chttyp, ddate, dtime, tdate, datedisp, excseq, open, high, low, close, volume, openint, dlvmorg, tvol, ldate)"
                            + " VALUES (@refcd, @dlvm, @chttyp, @ddate, @dtime, @tdate, @datedisp, @excseq, @open, @high, @low, @close, @volume, @openint, @dlvmorg, @tvol, @ldate)", cnn, tran))
                        {
                            foreach (string row in rows)
                            {
                                // Field order in each row is ddate, dtime, tdate, datedisp,
                                // excseq, open, high, low, close, volume, openint, dlvmorg, tvol;
                                // a shorter row throws IndexOutOfRangeException and ends in the
                                // catch below.
                                string[] f = row.Split(',');
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddWithValue("@refcd", refcd);
                                cmd.Parameters.AddWithValue("@dlvm", dlvm);
                                cmd.Parameters.AddWithValue("@chttyp", chttyp);
                                cmd.Parameters.AddWithValue("@ddate", f[0]);
                                cmd.Parameters.AddWithValue("@dtime", f[1]);
                                cmd.Parameters.AddWithValue("@tdate", f[2]);
                                cmd.Parameters.AddWithValue("@datedisp", f[3]);
                                cmd.Parameters.AddWithValue("@excseq", int.Parse(f[4]));
                                cmd.Parameters.AddWithValue("@open", double.Parse(f[5]));
                                cmd.Parameters.AddWithValue("@high", double.Parse(f[6]));
                                cmd.Parameters.AddWithValue("@low", double.Parse(f[7]));
                                cmd.Parameters.AddWithValue("@close", double.Parse(f[8]));
                                cmd.Parameters.AddWithValue("@volume", long.Parse(f[9]));
                                cmd.Parameters.AddWithValue("@openint", long.Parse(f[10]));
                                cmd.Parameters.AddWithValue("@dlvmorg", f[11]);
                                cmd.Parameters.AddWithValue("@tvol", long.Parse(f[12]));
                                cmd.Parameters.AddWithValue("@ldate", ldate);
                                cmd.ExecuteNonQuery();
                            }
                            tran.Commit();
                        }
                    }

                    // The whole stored series is read back sorted by ddate then dtime, so dicQtcht
                    // holds the old and new bars in time order.
                    List<CHART_DATA> list = new List<CHART_DATA>();
                    using (var cmd = new SQLite.SQLiteCommand("SELECT ddate, dtime, tdate, datedisp, excseq, open, high, low, close, volume, openint, dlvmorg, tvol FROM " + table
                        + " WHERE refcd = @refcd AND dlvm = @dlvm AND chttyp = @chttyp ORDER BY ddate, dtime", cnn))
                    {
                        cmd.Parameters.AddWithValue("@refcd", refcd);
                        cmd.Parameters.AddWithValue("@dlvm", dlvm);
                        cmd.Parameters.AddWithValue("@chttyp", chttyp);
                        using (var rd = cmd.ExecuteReader())
                        {
                            while (rd.Read())
                            {
                                list.Add(new CHART_DATA
                                {
                                    ddate = rd.GetString(0),
                                    dtime = rd.GetString(1),
                                    tdate = rd.GetString(2),
                                    datedisp = rd.GetString(3),
                                    excseq = Convert.ToInt32(rd.GetValue(4)),
                                    open = Convert.ToDouble(rd.GetValue(5)),
                                    high = Convert.ToDouble(rd.GetValue(6)),
                                    low = Convert.ToDouble(rd.GetValue(7)),
                                    close = Convert.ToDouble(rd.GetValue(8)),
                                    volume = Convert.ToInt64(rd.GetValue(9)),
                                    openint = Convert.ToInt64(rd.GetValue(10)),
                                    dlvmorg = rd.GetString(11),
                                    tvol = Convert.ToInt64(rd.GetValue(12)),
                                });
                            }
                        }
                    }
                    dicQtcht[refcd + dlvm + chttyp] = list;
                    // True when the server answered (even with no new rows) or the cache has bars;
                    // false when both give nothing or an exception is thrown.
                    return rows != null || 0 < list.Count;
                }
            }
            catch (Exception ex)
            {
                Log4e.err("チャートデータ取得", refcd + dlvm + chttyp, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// ヘッドライン取得（dicLtrlHeader[key]）。where は文字マスタの条件（例 "(hlitem16='1' OR hlitem01='1')"）、
        /// ddate はその日以前（"" は最新から）、maxcount は件数（"" は NEWROW）、kind は H:市況 N:ニュース。
        /// </summary>
        public bool requestLthd(string key, string where, string ddate, string maxcount, string kind)
        {
            string[] h;
            // An empty maxcount is replaced by the NEWROW setting from serverInfo.
            List<string> rows = Post("HLH", "RLH", out h, "Where", where, "Ddate", ddate,
                "MaxCount", string.IsNullOrEmpty(maxcount) ? Program.masterStorage.serverInfo.NEWROW.ToString() : maxcount, "Kind", kind);
            if (rows == null)
            {
                return false;
            }
            List<LTHD_DATA> list = new List<LTHD_DATA>();
            foreach (string row in rows)
            {
                string[] f = row.Split(',');
                // The headline is the fifth field onward joined back with commas, because the
                // headline text itself can contain commas.
                LTHD_DATA d = new LTHD_DATA { refcd = f[0], ftype = f[1], ddate = f[2], ldate = f[3], lthead = string.Join(",", f.Skip(4)) };
                list.Add(d);
                // Each listed article is marked as having a body under refcd+ddate, the same key
                // requestLtct fills.
                dicLtrlBodyEnable[d.refcd + d.ddate] = true;
            }
            // The list replaces any earlier one for key; an empty reply stores an empty list and
            // still returns true.
            dicLtrlHeader[key] = list;
            return true;
        }

        /// <summary>
        /// 本文取得（dicLtrlBody[refcd+ddate]）。direction は E:指定の記事 P:前の記事 N:次の記事
        /// （where の条件の中で）で、P/N の時は refcd・ddate をその記事のものにする。
        /// 最新の取引日より前の本文はローカルの文字履歴（ltrlhist）に保存し、次からはそこから読む。
        /// </summary>
        public bool requestLtct(ref string refcd, ref string ddate, string where, string kind, string direction, string key)
        {
            string dbPath = LocalStorage.GetDbPath(LocalStorage.SelectDB.HISTORICAL);
            // 最新の取引日より前の記事はもう変わらない
            string tradeDate = Program.masterStorage.GetRefMst().Max(r => r.tdate) ?? DateTime.Now.ToString("yyyyMMdd");
            // yyyyMMdd strings compare in date order, so past means ddate is earlier than the
            // cut-off.
            bool past = string.Compare(ddate, tradeDate) < 0;
            try
            {
                // Only a direct (E) request can be answered locally, because P and N need the
                // server to find the neighbouring article; a cache miss falls through to the
                // server.
                if (direction == "E" && past)
                {
                    using (var cnn = new SQLite.SQLiteConnection("Data Source=" + dbPath))
                    using (var cmd = new SQLite.SQLiteCommand("SELECT body FROM ltrlhist WHERE refcd = @refcd AND ddate = @ddate", cnn))
                    {
                        cnn.Open();
                        cmd.Parameters.AddWithValue("@refcd", refcd);
                        cmd.Parameters.AddWithValue("@ddate", ddate);
                        object body = cmd.ExecuteScalar();
                        if (body != null && !(body is DBNull))
                        {
                            dicLtrlBody[refcd + ddate] = body.ToString();
                            return true;
                        }
                    }
                }

                string[] h;
                List<string> rows = Post("HLC", "RLC", out h, "Refcd", refcd, "Ddate", ddate, "Where", where, "Kind", kind,
                    "Direction", direction, "Key", key);
                if (rows == null)
                {
                    return false;
                }
                // The reply header names the article actually returned, and the ref parameters
                // pass that refcd and ddate back to the caller.
                refcd = h[3];
                ddate = h[4];
                // Body lines are joined with a newline into one text.
                string text = string.Join("\n", rows);
                dicLtrlBody[refcd + ddate] = text;
                dicLtrlBodyEnable[refcd + ddate] = true;

                // The returned ddate is tested, not the requested one, so a P/N result older than
                // the cut-off is cached too.
                if (string.Compare(ddate, tradeDate) < 0)
                {
                    using (var cnn = new SQLite.SQLiteConnection("Data Source=" + dbPath))
                    using (var cmd = new SQLite.SQLiteCommand("INSERT OR REPLACE INTO ltrlhist (refcd, ddate, body, ldate) VALUES (@refcd, @ddate, @body, @ldate)", cnn))
                    {
                        cnn.Open();
                        cmd.Parameters.AddWithValue("@refcd", refcd);
                        cmd.Parameters.AddWithValue("@ddate", ddate);
                        cmd.Parameters.AddWithValue("@body", text);
                        cmd.Parameters.AddWithValue("@ldate", DateTime.Now.ToString("yyyyMMddHHmmss"));
                        cmd.ExecuteNonQuery();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Log4e.err("本文取得", refcd + ddate, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// ドル円（換算用）：スナップショットを取ってリアル登録する（接続・再接続の後）
        /// </summary>
        public bool requestForexInfo()
        {
            string usdjpy = Program.masterStorage.serverInfo.USDJPY;
            // The dlvm string is passed as given to both sends.
            List<CommManage.SYMBOLS> list = new List<CommManage.SYMBOLS> { new CommManage.SYMBOLS { refcd = usdjpy, dlvm = "      " } };
            // ADS is sent only after GPS was sent successfully; the result is that of the last
            // send.
            if (!Program.commManage.SendText("GPS", list))
            {
                return false;
            }
            return Program.commManage.SendText("ADS", list);
        }

        /// <summary>
        /// スナップショット一覧（dicSnapshotList[code]）
        /// </summary>
        public bool requestSnapshotList(string code)
        {
            string[] h;
            List<string> rows = Post("HSL", "RSL", out h, "Code", code);
            if (rows == null)
            {
                return false;
            }
            // Each row gives refcd and dlvm in its first two fields; any further fields are
            // ignored.
            dicSnapshotList[code] = rows.Select(r => r.Split(',')).Select(f => new CommManage.SYMBOLS { refcd = f[0], dlvm = f[1] }).ToList();
            return true;
        }

        /// <summary>
        /// お知らせ一覧の文面（通知 M004）
        /// </summary>
        public bool CheckInformation(ref StringBuilder sb)
        {
            string key = "information";
            // The five newest headlines of kind H for INFO_REFCD are stored under "information";
            // when the request fails, || stops before the dictionary lookup.
            if (!requestLthd(key, "refcd='" + Program.masterStorage.serverInfo.INFO_REFCD + "'", "", "5", "H") || dicLtrlHeader[key].Count == 0)
            {
                return false;
            }
            // sb is appended to, not cleared, so any text already in it stays ahead of the notice.
            sb.Append("新しいお知らせがあります。\n\n");
            foreach (LTHD_DATA d in dicLtrlHeader[key])
            {
                DateTime dt;
                // Dates in yyyyMMdd are shown as yyyy/MM/dd; anything else is shown unchanged.
                string date = DateTime.TryParseExact(d.ddate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out dt) ? dt.ToString("yyyy/MM/dd") : d.ddate;
                sb.Append(date + "  " + d.lthead.Trim() + "\n");
            }
            return true;
        }

        /// <summary>
        /// サーバーワークスペース一覧（serverWorkspace）
        /// </summary>
        public bool DownloadWorkspace()
        {
            string[] h;
            List<string> rows = Post("HWL", "RWL", out h);
            if (rows == null)
            {
                // On failure the list is reset to empty, so no earlier server list remains.
                serverWorkspace = new List<SERVER_WS>();
                return false;
            }
            // Each row splits into at most three tab-separated parts, so tabs inside the JSON data
            // stay in the last part; a row with fewer than three parts throws.
            serverWorkspace = rows.Select(r => r.Split(new[] { '\t' }, 3))
                .Select(f => new SERVER_WS { seqno = f[0], wsname = f[1], data = f[2] }).ToList();
            return true;
        }

        /// <summary>
        /// サーバーワークスペース保存（seqno "-1" は新規）
        /// </summary>
        public bool UploadWorkspace(string seqno, string wsname, mdiParent.WORK_SPACE_INFO wsi)
        {
            string data;
            // stored under the name chosen in the dialog, without a local file: it lives on the server
            wsi.wsname = wsname;
            wsi.filename = null;
            // The object is serialized to JSON in memory and decoded as UTF-8 to be sent as the
            // Data value.
            using (var ms = new System.IO.MemoryStream())
            {
                JsonSerializer.Serializer<mdiParent.WORK_SPACE_INFO>().WriteObject(ms, wsi);
                data = Encoding.UTF8.GetString(ms.ToArray());
            }
            string[] h;
            // Success is any non-null reply; the body is not read.
            return Post("HWU", "RWU", out h, "Seqno", seqno, "Wsname", wsname, "Data", data) != null;
        }

        /// <summary>
        /// サーバーワークスペース削除
        /// </summary>
        public bool DeleteServerWorkspace(string seqno)
        {
            string[] h;
            // Success is any non-null reply.
            return Post("HWD", "RWD", out h, "Seqno", seqno) != null;
        }
    }
}
