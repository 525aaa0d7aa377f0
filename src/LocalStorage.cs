/*
 * Keeps two SQLite files, master.db and historical.db, in a data folder under the current
 * directory. GetDbPath is the entry to both: the first call for a path in a process creates the
 * folder and runs the CREATE TABLE IF NOT EXISTS scripts, and later calls return the path at once.
 * Every operation opens its own connection and disposes it at the end. Master data arrives as
 * comma lines with a header row and is written by UpdateRows in one transaction, while the
 * remaining methods add late chart columns, purge old chart and literal rows, and compact a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SQLite = System.Data.SQLite;

namespace zenlezo
{
    /// <summary>
    /// ローカルデータベース（SQLite）
    /// MASTER: 銘柄・限月・カレンダー・保有日数・ユーザー設定、HISTORICAL: チャート・文字履歴。
    /// ファイルはカレントディレクトリの data\ に作り、無いテーブルは最初の GetDbPath で作る。
    /// </summary>
    public class LocalStorage
    {
        /// <summary>
        /// Selects master.db or historical.db in GetDbPath.
        /// </summary>
        public enum SelectDB
        {
            MASTER,
            HISTORICAL,
        }

        // mst_refcd の列（MasterStorage.ReadMstRefcd が読む順、サーバーの行もこの順）
        private static readonly string[] RefcdColumns = {
            "refcd", "valid", "calrefcd", "mrgrefcd", "chtltrl", "tngrefcd", "djerefcd", "viewtime", "exccd", "invtyp",
            "country", "currency", "gccd1", "gccd3", "disptyp", "comtyp", "reftyp", "tbltyp", "datatyp", "datadisp",
            "endecp", "dispdecp", "voldecp", "prevnext", "tsunagi", "volflg", "oiflg", "sayaflg", "usjyflg", "tcmspot",
            "minusflg", "chtview", "chttick", "chtmin", "chtday", "chtweek", "chtmon", "actdlvm", "minmove", "dlvmsmax",
            "dispnum", "unitrate", "excprev", "excnext", "brdprev", "brdnext", "refshort", "refname", "unitname", "edate",
            "ldate", "cls2valid", "dispmax", "prtquote", "prtchart", "mpfquote", "flag1", "flag2", "flag3", "flag4",
            "intresv1", "intresv2", "intresv3", "intresv4" };
        /// <summary>
        /// Columns typed INTEGER in mst_refcd; every other column in RefcdColumns is TEXT.
        /// </summary>
        private static readonly string[] RefcdIntColumns = { "minmove", "dlvmsmax", "dispnum", "dispmax", "intresv1", "intresv2", "intresv3", "intresv4" };

        // チャートテーブルと保有日数（mst_stkdata）の列
        private static readonly string[,] ChtTables = {
            { "qtcht", "stkday" }, { "tick", "stktick" }, { "ttce01", "stkm01" }, { "ttce05", "stkm05" }, { "ttce15", "stkm15" }, { "ttce60", "stkm60" } };
        // 後から追加されたチャートテーブルの列
        private static readonly string[,] ChtNewColumns = { { "dlvmorg", "TEXT" }, { "tvol", "INTEGER" } };

        /// <summary>
        /// Paths whose schema has run in this process; entries are never removed, so each schema
        /// runs at most once per path.
        /// </summary>
        private static readonly HashSet<string> created = new HashSet<string>();

        /// <summary>
        /// データベースファイルのパス（無ければファイルとテーブルを作る）
        /// </summary>
        public static string GetDbPath(SelectDB db)
        {
            // Resolved at each call, so the folder follows the working directory at that moment.
            string dir = Path.Combine(Environment.CurrentDirectory, "data");
            string path = Path.Combine(dir, db == SelectDB.MASTER ? "master.db" : "historical.db");
            lock (created)
            {
                if (!created.Contains(path))
                {
                    Directory.CreateDirectory(dir);
                    // The path is recorded only after the scripts succeed, so a failure is retried
                    // on the next call.
                    Execute(path, db == SelectDB.MASTER ? MasterSchema() : HistoricalSchema());
                    created.Add(path);
                }
            }
            return path;
        }

        private static IEnumerable<string> MasterSchema()
        {
            // Builds e.g. "refcd TEXT, valid TEXT, ..., minmove INTEGER, ..." with refcd as the
            // key.
            yield return "CREATE TABLE IF NOT EXISTS mst_refcd ("
                + string.Join(", ", RefcdColumns.Select(c => c + (RefcdIntColumns.Contains(c) ? " INTEGER" : " TEXT")))
                + ", PRIMARY KEY (refcd))";
            yield return "CREATE TABLE IF NOT EXISTS mst_dlvm (refcd TEXT, dlvm TEXT, firsttrade TEXT, lasttrade TEXT, finalsett TEXT, ldate TEXT, PRIMARY KEY (refcd, dlvm))";
            yield return "CREATE TABLE IF NOT EXISTS mst_bcal (refcd TEXT, clyear TEXT, clmonth TEXT, clday TEXT, ldate TEXT, PRIMARY KEY (refcd, clyear, clmonth))";
            yield return "CREATE TABLE IF NOT EXISTS mst_stkdata (exccd TEXT, stkquote TEXT, stktick TEXT, stkm01 TEXT, stkm05 TEXT, stkm15 TEXT, stkm60 TEXT, stkday TEXT, stkweek TEXT, ldate TEXT, PRIMARY KEY (exccd))";
            yield return "CREATE TABLE IF NOT EXISTS usercfg (userid TEXT, cfgkey TEXT, cfgval TEXT, ldate TEXT, PRIMARY KEY (userid, cfgkey))";
        }

        private static IEnumerable<string> HistoricalSchema()
        {
            // New files already carry dlvmorg and tvol; AlterChtTble adds them to older files.
            for (int i = 0; i < ChtTables.GetLength(0); i++)
            {
                yield return "CREATE TABLE IF NOT EXISTS " + ChtTables[i, 0] + " (refcd TEXT, dlvm TEXT, chttyp TEXT, ddate TEXT, dtime TEXT, tdate TEXT, datedisp TEXT, excseq INTEGER, "
                    + "open REAL, high REAL, low REAL, close REAL, volume INTEGER, openint INTEGER, dlvmorg TEXT, tvol INTEGER, ldate TEXT, "
                    + "PRIMARY KEY (refcd, dlvm, chttyp, ddate, dtime))";
            }
            yield return "CREATE TABLE IF NOT EXISTS ltrlhist (refcd TEXT, ddate TEXT, body TEXT, ldate TEXT, PRIMARY KEY (refcd, ddate))";
        }

        private static SQLite.SQLiteConnection Open(string path)
        {
            // The opened connection is returned for the caller to dispose.
            var builder = new SQLite.SQLiteConnectionStringBuilder { DataSource = path, Version = 3 };
            var cnn = new SQLite.SQLiteConnection(builder.ToString());
            cnn.Open();
            return cnn;
        }

        /// <summary>
        /// Runs the statements in order on one connection without a transaction; a failing one
        /// throws and skips the rest.
        /// </summary>
        private static void Execute(string path, IEnumerable<string> sqls)
        {
            using (var cnn = Open(path))
            using (var cmd = new SQLite.SQLiteCommand(cnn))
            {
                foreach (var sql in sqls)
                {
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// テーブルの最終更新日時（MAX(ldate)）。データが無ければ "0"。
        /// </summary>
        public static string GetLastUpdate(string dbPath, string table, string refcd)
        {
            using (var cnn = Open(dbPath))
            using (var cmd = new SQLite.SQLiteCommand(cnn))
            {
                // An empty refcd reads the whole table; for yyyyMMddHHmmss text, as usercfg writes
                // it, the string MAX is also the latest time.
                cmd.CommandText = "SELECT MAX(ldate) FROM " + table + (string.IsNullOrEmpty(refcd) ? "" : " WHERE refcd = @refcd");
                cmd.Parameters.AddWithValue("@refcd", refcd);
                var last = cmd.ExecuteScalar();
                // An empty table makes MAX return NULL, which comes back as "0".
                return (last == null || last is DBNull || last.ToString() == "") ? "0" : last.ToString();
            }
        }

        /// <summary>
        /// ユーザー設定値の取得（無ければ ""）
        /// </summary>
        public static string GetUserCfg(string userid, string key)
        {
            using (var cnn = Open(GetDbPath(SelectDB.MASTER)))
            using (var cmd = new SQLite.SQLiteCommand(cnn))
            {
                cmd.CommandText = "SELECT cfgval FROM usercfg WHERE userid = @userid AND cfgkey = @key";
                cmd.Parameters.AddWithValue("@userid", userid);
                cmd.Parameters.AddWithValue("@key", key);
                // No row gives null and a NULL cfgval gives DBNull, whose text is empty, so both
                // return "".
                return cmd.ExecuteScalar()?.ToString() ?? "";
            }
        }

        /// <summary>
        /// ユーザー設定値の保存
        /// </summary>
        public static void UpdateUserCfg(string userid, string key, string value)
        {
            using (var cnn = Open(GetDbPath(SelectDB.MASTER)))
            using (var cmd = new SQLite.SQLiteCommand(cnn))
            {
                // Replaces any row with the same userid and cfgkey; ldate is local time.
                cmd.CommandText = "INSERT OR REPLACE INTO usercfg (userid, cfgkey, cfgval, ldate) VALUES (@userid, @key, @value, @ldate)";
                cmd.Parameters.AddWithValue("@userid", userid);
                cmd.Parameters.AddWithValue("@key", key);
                cmd.Parameters.AddWithValue("@value", value);
                cmd.Parameters.AddWithValue("@ldate", DateTime.Now.ToString("yyyyMMddHHmmss"));
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Empties the table; GetDbPath still ensures it exists first.
        /// </summary>
        public void DeleteMstDlvmData() { Execute(GetDbPath(SelectDB.MASTER), new[] { "DELETE FROM mst_dlvm" }); }
        public void DeleteMstBcalData() { Execute(GetDbPath(SelectDB.MASTER), new[] { "DELETE FROM mst_bcal" }); }
        public void DeleteMstStkData() { Execute(GetDbPath(SelectDB.MASTER), new[] { "DELETE FROM mst_stkdata" }); }

        /// <summary>
        /// 受信行（1行目はヘッダー、以降カンマ区切り）をテーブルに書く
        /// </summary>
        private void UpdateRows(string table, string[] columns, List<string> lines, bool replaceAll)
        {
            // One transaction covers the delete and all inserts: if any row throws, disposal
            // without Commit rolls everything back and the table is left as before.
            using (var cnn = Open(GetDbPath(SelectDB.MASTER)))
            using (var tran = cnn.BeginTransaction())
            using (var cmd = new SQLite.SQLiteCommand(cnn))
            {
                cmd.Transaction = tran;
                if (replaceAll)
                {
                    cmd.CommandText = "DELETE FROM " + table;
                    cmd.ExecuteNonQuery();
                }
                cmd.CommandText = "INSERT OR REPLACE INTO " + table + " (" + string.Join(", ", columns) + ") VALUES ("
                    + string.Join(", ", columns.Select(c => "@" + c)) + ")";
                // Skip(1) drops the header line; an empty batch inserts nothing, but with
                // replaceAll still leaves the table cleared.
                foreach (string line in lines.Skip(1))
                {
                    // Plain split without quote handling: field i binds to columns[i] and extra
                    // fields are ignored.
                    string[] broken = line.Split(',');
                    cmd.Parameters.Clear();
                    for (int i = 0; i < columns.Length; i++)
                    {
                        cmd.Parameters.AddWithValue("@" + columns[i], broken[i]);
                    }
                    cmd.ExecuteNonQuery();
                }
                tran.Commit();
            }
        }

        /// <summary>
        /// 銘柄マスタの更新（全件受信なので入れ替える）
        /// </summary>
        public void UpdateMstRefcd(List<string> lines)
        {
            // replaceAll clears the table first, so rows missing from this batch disappear; the
            // other tables only upsert by primary key.
            UpdateRows("mst_refcd", RefcdColumns, lines, true);
        }

        public void UpdateMstDlvm(List<string> lines)
        {
            UpdateRows("mst_dlvm", new[] { "refcd", "dlvm", "firsttrade", "lasttrade", "finalsett", "ldate" }, lines, false);
        }

        public void UpdateMstBcal(List<string> lines)
        {
            UpdateRows("mst_bcal", new[] { "refcd", "clyear", "clmonth", "clday", "ldate" }, lines, false);
        }

        public void UpdateMstStkData(List<string> lines)
        {
            UpdateRows("mst_stkdata", new[] { "exccd", "stkquote", "stktick", "stkm01", "stkm05", "stkm15", "stkm60", "stkday", "stkweek", "ldate" }, lines, false);
        }

        /// <summary>
        /// チャートテーブルに後から追加された列が無ければ追加する
        /// </summary>
        public void AlterChtTble()
        {
            using (var cnn = Open(GetDbPath(SelectDB.HISTORICAL)))
            using (var cmd = new SQLite.SQLiteCommand(cnn))
            {
                for (int i = 0; i < ChtTables.GetLength(0); i++)
                {
                    var cols = new List<string>();
                    // One row per existing column; its name field is compared with ChtNewColumns.
                    cmd.CommandText = "PRAGMA table_info(" + ChtTables[i, 0] + ")";
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read()) cols.Add(reader["name"].ToString());
                    }
                    for (int j = 0; j < ChtNewColumns.GetLength(0); j++)
                    {
                        if (cols.Contains(ChtNewColumns[j, 0])) continue;
                        // Existing rows get NULL in the new column.
                        cmd.CommandText = "ALTER TABLE " + ChtTables[i, 0] + " ADD COLUMN " + ChtNewColumns[j, 0] + " " + ChtNewColumns[j, 1];
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// 取引所ごとの保有日数（mst_stkdata）を過ぎたチャートデータを削除
        /// </summary>
        public void DeleteStkData()
        {
            // Resolving the master path first makes sure its tables exist before they are
            // attached.
            string master = GetDbPath(SelectDB.MASTER);
            using (var cnn = Open(GetDbPath(SelectDB.HISTORICAL)))
            using (var cmd = new SQLite.SQLiteCommand(cnn))
            {
                // Attaches master.db as m so each DELETE can join chart rows to their exchange's
                // retention days.
                cmd.CommandText = "ATTACH DATABASE @master AS m";
                cmd.Parameters.AddWithValue("@master", master);
                cmd.ExecuteNonQuery();
                for (int i = 0; i < ChtTables.GetLength(0); i++)
                {
                    // E.g. stkday "30" for a row's exchange deletes qtcht rows whose ddate is
                    // before today minus 30 days as yyyyMMdd; 0, or a value CAST turns into 0,
                    // keeps everything.
                    cmd.CommandText = "DELETE FROM " + ChtTables[i, 0] + " WHERE EXISTS (SELECT 1 FROM m.mst_stkdata s JOIN m.mst_refcd r ON r.exccd = s.exccd"
                        + " WHERE r.refcd = " + ChtTables[i, 0] + ".refcd AND CAST(s." + ChtTables[i, 1] + " AS INTEGER) > 0"
                        + " AND " + ChtTables[i, 0] + ".ddate < strftime('%Y%m%d', 'now', 'localtime', '-' || CAST(s." + ChtTables[i, 1] + " AS INTEGER) || ' days'))";
                    // The DELETE has no parameters; @master was only needed for ATTACH.
                    cmd.Parameters.Clear();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// 文字履歴の削除（[HEADLINE] DATESPAN 日より前）
        /// </summary>
        public void DeleteLtrlhist()
        {
            using (var cnn = Open(GetDbPath(SelectDB.HISTORICAL)))
            using (var cmd = new SQLite.SQLiteCommand(cnn))
            {
                cmd.CommandText = "DELETE FROM ltrlhist WHERE ddate < @limit";
                // Rows whose ddate is before DATESPAN days ago, compared as yyyyMMdd text, are
                // removed.
                cmd.Parameters.AddWithValue("@limit", DateTime.Now.AddDays(-Program.masterStorage.serverInfo.DATESPAN).ToString("yyyyMMdd"));
                cmd.ExecuteNonQuery();
            }
        }

        public void VacuumData(SelectDB db)
        {
            // Rebuilds the file to give back space freed by the deletes; Execute opens no
            // transaction, which VACUUM requires.
            Execute(GetDbPath(db), new[] { "VACUUM" });
        }
    }
}
