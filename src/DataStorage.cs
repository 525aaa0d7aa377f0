/*
 * Declares the record types passed between the server requests and the screens, and the
 * thread-safe maps that hold them. requestQuote and the other request methods fill these maps
 * under keys built by joining strings such as refcd+dlvm+chttyp. The record types are structs, so
 * every read from a map gives a copy, and list-valued entries are replaced with new lists rather
 * than edited. serverWorkspace is a plain List, replaced whole by DownloadWorkspace.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace zenlezo
{
    /// <summary>
    /// 相場・チャート・文字データの保持（Program.dataStorage）
    /// リアルは CommManage が更新し、過去分はヒストリカルサーバー（HTTP）に要求する。
    /// </summary>
    public partial class DataStorage
    {
        #region 受け渡しデータ
        /// <summary>
        /// 相場データ（値型：画面側は写しを書き換えて書き戻す）
        /// 価格は整数（表示桁は銘柄マスタの小数桁）、値なしは Commons.VALUE_7F。
        /// </summary>
        public struct QUOTE_DATA
        {
            /// <summary>
            /// ParseQuote sets these fields by name through reflection, so each field name must
            /// equal the item name in the quote message, and only string, long, int and char fields
            /// are filled; renaming a field stops it being set.
            /// </summary>
            public string refcd;        // 銘柄コード
            public string dlvm;         // 限月（Commons.DLVM_SUM は合計行）
            public string tdate;        // 取引日
            public string ddate;        // データ日付
            public string dtime;        // データ時刻
            public string qflag;        // "T":ティック "M":日替り "C":売買停止状態
            public string cbds;         // 売買停止区分
            public int excseq;          // 立会順
            /// <summary>
            /// Prices are scaled integers: with two display decimals, a close of 15012 means
            /// 150.12.
            /// </summary>
            public long open;
            public long high;
            public long low;
            public long close;
            public long ask;
            public long bid;
            public long sett;           // 清算値
            public long psett;          // 前日清算値
            public long pclose;         // 前日終値
            public long volume;
            public long pvol;           // 前日出来高
            public long openint;        // 取組高
            public long poi;            // 前日取組高
            /// <summary>
            /// Filled from the first character of the message value, or a space when the value is
            /// empty.
            /// </summary>
            public char opencd;
            public char highcd;
            public char lowcd;
            public char closecd;
            public long maxprice;       // 上場来（期間）高値・安値・出来高・取組高とその日付
            public string maxpriced;
            public long minprice;
            public string minpriced;
            public long maxvol;
            public string maxvold;
            public long minvol;
            public string minvold;
            public long maxoi;
            public string maxoid;
            public long minoi;
            public string minoid;
        }

        /// <summary>
        /// チャート（足）データ
        /// </summary>
        public struct CHART_DATA
        {
            /// <summary>
            /// Filled by requestQtcht from the local chart table in this column order; prices are
            /// double here, unlike the long values of QUOTE_DATA.
            /// </summary>
            public string ddate;
            public string dtime;
            public string tdate;
            public string datedisp;
            public int excseq;
            public double open;
            public double high;
            public double low;
            public double close;
            public long volume;         // 値なしは -1
            public long openint;        // 値なしは -1
            public string dlvmorg;      // つなぎ足の元限月
            public long tvol;
        }

        /// <summary>
        /// ヘッドライン
        /// </summary>
        public struct LTHD_DATA
        {
            /// <summary>
            /// lthead may contain commas, because requestLthd rejoins every field after the fourth.
            /// </summary>
            public string refcd;        // 文字コード
            public string ftype;        // "D":削除
            public string ddate;        // 日付
            public string ldate;        // 配信日時（yyyyMMddHHmmss）
            public string lthead;       // 見出し
        }

        /// <summary>
        /// チャートデータ期間
        /// </summary>
        public struct MIN_MAX_DATE
        {
            /// <summary>
            /// requestChartMinMaxDate copies these from h[3] and h[4] of the reply header.
            /// </summary>
            public string min_date;
            public string max_date;
        }

        /// <summary>
        /// サーバーワークスペース
        /// </summary>
        public struct SERVER_WS
        {
            /// <summary>
            /// seqno is kept as the server's string and is sent back unchanged by UploadWorkspace
            /// and DeleteServerWorkspace.
            /// </summary>
            public string seqno;
            public string wsname;
            public string data;         // mdiParent.WORK_SPACE_INFO の JSON
        }
        #endregion

        #region 保持データ
        /// <summary>相場：キー refcd（当日リアル）/ refcd+取引日（過去）</summary>
        public ConcurrentDictionary<string, List<QUOTE_DATA>> dicQuote = new ConcurrentDictionary<string, List<QUOTE_DATA>>();
        /// <summary>チャート：キー refcd+dlvm+chttyp</summary>
        public ConcurrentDictionary<string, List<CHART_DATA>> dicQtcht = new ConcurrentDictionary<string, List<CHART_DATA>>();
        /// <summary>チャート期間：キー refcd+dlvm+chttyp</summary>
        public ConcurrentDictionary<string, MIN_MAX_DATE> dicChartDate = new ConcurrentDictionary<string, MIN_MAX_DATE>();
        /// <summary>スナップショット一覧：キー スナップショットコード</summary>
        public ConcurrentDictionary<string, List<CommManage.SYMBOLS>> dicSnapshotList = new ConcurrentDictionary<string, List<CommManage.SYMBOLS>>();
        /// <summary>最新値：キー refcd+dlvm</summary>
        public ConcurrentDictionary<string, QUOTE_DATA> dicSnapshot = new ConcurrentDictionary<string, QUOTE_DATA>();
        /// <summary>ヘッドライン：キー 要求元の指定キー</summary>
        public ConcurrentDictionary<string, List<LTHD_DATA>> dicLtrlHeader = new ConcurrentDictionary<string, List<LTHD_DATA>>();
        /// <summary>本文：キー refcd+ddate</summary>
        public ConcurrentDictionary<string, string> dicLtrlBody = new ConcurrentDictionary<string, string>();
        /// <summary>本文の有無：キー refcd+ddate</summary>
        public ConcurrentDictionary<string, bool> dicLtrlBodyEnable = new ConcurrentDictionary<string, bool>();
        /// <summary>サーバーワークスペース一覧</summary>
        public List<SERVER_WS> serverWorkspace = new List<SERVER_WS>();
        /// <summary>ドル円</summary>
        public QUOTE_DATA quoteUsdJpy = new QUOTE_DATA();
        /// <summary>
        /// Dollar-yen as a float after applying the display decimals; it stays 0 until a USDJPY
        /// quote with a close or settlement value reaches SetLatest.
        /// </summary>
        public float fltQuoteUsdJpy = 0;
        #endregion
    }
}
