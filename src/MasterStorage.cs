/*
 * Loads and holds the application's master data and per-user settings in memory, fetched from an
 * HTTP master service and a local SQLite database, and answers lookups from the rest of the
 * program. The constructor reads connection settings from an INI file, then prunes old logs and
 * older copies of msedgedriver.exe. Initial runs a fixed chain of requests. Each posts a DataType
 * code with the encrypted credentials, checks the reply header line and parses comma-separated
 * rows into shared lists and ConcurrentDictionary fields. Some masters go only to SQLite and are
 * read back by ReadLocalMaster, so later steps that consult dicMstRefcd depend on that read.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows.Forms;
using SQLite = System.Data.SQLite;

namespace zenlezo
{
    /// <summary>
    /// アプリマスタ管理
    /// </summary>
    public class MasterStorage
    {
        // ユーザID情報（他のトレンドチャートソフトで使われる事がある理由からユーザIDにする）
        public struct MstUsrId
        {
            /// <summary>
            /// Within this class only inv is written, by RequestMstUsrInv. colorid, userlevel and
            /// dlvmumax are read by RequestUserRgb's caller, GetUserInv and OpenDlvm. Every other
            /// member is carried as it stands.
            /// </summary>
            public string usergroup {get;set;}
            public string userlevel { get; set; }
            public int realumax { get; set; }
            /// <summary>
            /// dlvmumax caps how many delivery months OpenDlvm returns when its limit flag is set.
            /// OpenDlvm reads it through Program.masterStorage rather than through whichever
            /// instance it runs on.
            /// </summary>
            public int dlvmumax { get; set; }
            public int initdisp { get; set; }
            public bool wspace { get; set; }
            public bool autonet { get; set; }
            public string expired { get; set; }
            public string username { get; set; }
            public string colorid { get; set; }
            public bool noverup { get; set; }
            /// <summary>
            /// Each entry is one whole reply line from the GIV request, stored unchanged.
            /// ReadMstRefcd binds every entry as its own SQL parameter in an invtyp IN list, so the
            /// text must match the invtyp column exactly.
            /// </summary>
            public List<string> inv { get; set; }
        }

        // 取引所情報
        public struct MstExc
        {
            /// <summary>
            /// One exchange row, built by RequestMstExc from eight comma-separated columns in this
            /// field order. excseq and excmainte go through int.Parse, so a non-numeric column
            /// throws and fails the whole exchange load.
            /// </summary>
            public string exccd {get;set;}
            public string citycd { get; set; }
            public string isomic { get; set; }
            public int excseq { get; set; }
            public int excmainte { get; set; }
            public string excshort { get; set; }
            public string excname { get; set; }
            public string ldate { get; set; }
        }
        // 通貨情報
        public struct MstCountry
        {
            public string country { get; set; }
            public string cntshort { get; set; }
            public string cntname { get; set; }
            public string ldate { get; set; }
        }
        // 地域情報
        public struct MstCity
        {
            public string citycd { get; set; }
            public int stnddiff { get; set; }
            public int dlsvdiff { get; set; }
            public string stndstart { get; set; }
            public string dlsvstart { get; set; }
            public string cityname { get; set; }
            public string ldate { get; set; }
        }
        // 課金取引所情報
        public struct MstInvExc
        {
            public string invexc { get; set; }
            public int invseq { get; set; }
            public int invmainte { get; set; }
            public string invshort { get; set; }
            public string invname { get; set; }
            public string ldate { get; set; }
        }
        // 銘柄情報
        public struct MstRefcd
        {
            /// <summary>
            /// One instrument row. ReadMstRefcd reads it from the SQLite mst_refcd table and stores
            /// it in dicMstRefcd keyed by refcd. Because it is a struct, every read from the
            /// dictionary hands out a copy, and a change must be written back to take effect.
            /// </summary>
            public string refcd {get;set;}
            /// <summary>
            /// valid is true only when the column text is exactly "t". Any other text, "1"
            /// included, gives false, unlike the flag columns further down, which test for "1".
            /// </summary>
            public bool valid {get;set;}
            public string calrefcd { get; set; }
            public string mrgrefcd { get; set; }
            public string chtltrl { get; set; }
            public string tngrefcd { get; set; }
            public string djerefcd { get; set; }
            public string viewtime { get; set; }
            public string exccd { get; set; }
            public string invtyp { get; set; }
            public string country { get; set; }
            public string currency { get; set; }
            public string gccd1 { get; set; }
            public string gccd3 { get; set; }
            public string disptyp { get; set; }
            /// <summary>
            /// Each char field holds the first character of its text column, or a space when the
            /// column is empty. Longer column text is cut to its first character.
            /// </summary>
            public char comtyp { get; set; }
            public char reftyp { get; set; }
            public char tbltyp { get; set; }
            public char datatyp { get; set; }
            public char datadisp { get; set; }
            public char endecp { get; set; }
            public char dispdecp { get; set; }
            public char voldecp { get; set; }
            public char prevnext { get; set; }
            public char tsunagi { get; set; }
            /// <summary>
            /// The bool flags from volflg to actdlvm, and the print and flag1-4 flags below, are
            /// true only when the column text is exactly "1". Empty, "t" or any other value gives
            /// false.
            /// </summary>
            public bool volflg { get; set; }
            public bool oiflg { get; set; }
            public bool sayaflg { get; set; }
            public bool usjyflg { get; set; }
            public bool tcmspot { get; set; }
            public bool minusflg { get; set; }
            public bool chtview { get; set; }
            public bool chttick { get; set; }
            public bool chtmin { get; set; }
            public bool chtday { get; set; }
            public bool chtweek { get; set; }
            public bool chtmon { get; set; }
            public bool actdlvm { get; set; }
            /// <summary>
            /// minmove, dlvmsmax, dispnum, dispmax and intresv1-4 are read with int.Parse, and
            /// unitrate with double.Parse. An empty or non-numeric column therefore throws out of
            /// ReadMstRefcd instead of defaulting to zero.
            /// </summary>
            public int minmove { get; set; }
            public int dlvmsmax { get; set; }
            public int dispnum { get; set; }
            public double unitrate { get; set; }
            public string excprev { get; set; }
            public string excnext { get; set; }
            public string brdprev { get; set; }
            public string brdnext { get; set; }
            public string refshort { get; set; }
            public string refname { get; set; }
            public string unitname { get; set; }
            public string edate { get; set; }
            public string ldate { get; set; }
            public char cls2valid { get; set; }
            public int dispmax { get; set; }
            public bool prtquote { get; set; }
            public bool prtchart { get; set; }
            public bool mpfquote { get; set; }
            public bool flag1 { get; set; }
            public bool flag2 { get; set; }
            public bool flag3 { get; set; }
            public bool flag4 { get; set; }
            public int intresv1 { get; set; }
            public int intresv2 { get; set; }
            public int intresv3 { get; set; }
            public int intresv4 { get; set; }
            /// <summary>
            /// tdate is not read from SQLite. RequestTradeDate and UpdateTradeDate fill it as
            /// eight-character YYYYMMDD text. It stays null for codes the trade-date reply did not
            /// mention.
            /// </summary>
            public string tdate {get;set;}
        }
        // 営業日カレンダー情報
        public struct MstBcal
        {
            /// <summary>
            /// One month of a business calendar for one refcd. clday holds one character per day,
            /// indexed by day minus one. IsOpenDate, NextOpenDate and MonthInitOpenDate treat '0'
            /// as an open day, and IsOpenDate treats '1' as closed.
            /// </summary>
            public string refcd { get; set; }
            public string clyear { get; set; }
            public string clmonth { get; set; }
            public string clday { get; set; }
            public string ldate { get; set; }
        }
        // 限月情報
        public struct MstDlvm
        {   
            /// <summary>
            /// One delivery month of an instrument. OpenDlvm compares firsttrade and lasttrade as
            /// strings against its date argument, so they need the same eight-digit YYYYMMDD layout
            /// for the comparison to follow date order.
            /// </summary>
            public string refcd { get; set; }
            public string dlvm { get; set; }
            public string firsttrade { get; set; }
            public string lasttrade { get; set; }
            public string finalsett { get; set; }
            public string ldate { get; set; }
        }
        // 海外中心限月情報
        public struct MstMjDlvm
        {
            /// <summary>
            /// Filled by RequestMstMjDlvm from the first three reply columns, in this order.
            /// </summary>
            public string refcd { get; set; }
            public string dlvm { get; set; }
            public string ldate { get; set; }
        }
        // 中心限月銘柄情報
        public struct MstActBmst
        {
            /// <summary>
            /// Built by RequestMstActBmst from ten reply columns. The is_ flags are true only for
            /// "t", and daysess_type, act_cond and act_status go through int.Parse.
            /// </summary>
            public string refcd { get; set; }
            public bool is_valid { get; set; }
            public bool is_takedlvm { get; set; }
            public bool is_ichidai { get; set; }
            public int daysess_type { get; set; }
            public int act_cond { get; set; }
            public string takedlvm { get; set; }
            public string chg_start { get; set; }
            public string chg_end { get; set; }
            public int act_status { get; set; }
        }
        // 中心限月交代情報
        public struct MstActDlvm
        {
            /// <summary>
            /// Built by RequestMstActDlvm from eight reply columns in this order, and grouped into
            /// per-refcd lists in dicMstActDlvm.
            /// </summary>
            public string refcd { get; set; }
            public string dlvm { get; set; }
            public string starttrade { get; set; }
            public string startdate { get; set; }
            public string starttime { get; set; }
            public string endtrade { get; set; }
            public string enddate { get; set; }
            public string endtime { get; set; }
        }
        // ジャンル情報
        public struct MstGccd : IEquatable<MstGccd>, IComparable<MstGccd>
        {
            /// <summary>
            /// Genre row from RequestMstGccd. Its columns arrive with ldate before dispnum, and
            /// sprint is reduced to '1' or '0'.
            /// </summary>
            public string gccd1 { get; set; }
            public string gccd3 { get; set; }
            public string gcname { get; set; }
            public int dispnum { get;set; }
            public char sprint { get;set; }
            public string ldate { get; set; }

            /// <summary>
            /// Sorts by dispnum ascending through the difference of the two values. For example,
            /// this row with dispnum 3 against another with 5 returns -2, so this row comes first.
            /// </summary>
            public int CompareTo(MstGccd other)
            {
                MstGccd other2 = other;
                if (other2.dispnum == dispnum) return 1;
                return dispnum - other2.dispnum;
            }
            /// <summary>
            /// Value equality over all six fields, so two rows that differ only in ldate are not
            /// equal.
            /// </summary>
            public bool Equals(MstGccd other)
            {
                MstGccd other2 = other;
                if (other2.gccd1 == gccd1 && other2.gccd3 == gccd3 && other2.gcname == gcname && other2.dispnum == dispnum && other2.sprint == sprint && other2.ldate == ldate)
                {
                    return true;
                }
                return false;
            }
        }
        // 銘柄データ保有日数
        public struct MstStkData
        {
            public string exccd {get;set;}
            public string stkquote {get;set;}
            public string stktick {get;set;}
            public string stkm01 {get;set;}
            public string stkm05 { get; set; }
            public string stkm15 { get; set; }
            public string stkm60 { get; set; }
            public string stkday { get; set; }
            public string stkweek { get; set; }
            public string ldate { get; set; }
        }
        public struct UserRgb
        {
            /// <summary>
            /// One colour row for a colour id, data type and detail type. RequestUserRgb sizes rgb
            /// to RGB_COUNT_MAX, and UpdateServerUserRgb sends exactly that many values back in one
            /// tab-separated row.
            /// </summary>
            public string userid { get; set; }
            public string datatype { get; set; }
            public Master.DetailTypeNo detailtype { get; set; }
            public string ldate { get; set; }
            /// <summary>
            /// Each int is later passed to Color.FromArgb(int) by GetUserRgbTrgColor, which reads
            /// it as a packed ARGB value.
            /// </summary>
            public int[] rgb { get; set; }
            
            /// <summary>
            /// Assigns all five properties from the arguments. rgb keeps the caller's array
            /// reference rather than a copy, so later edits to that array show through this struct.
            /// </summary>
            public UserRgb(string userid, string datatype, Master.DetailTypeNo detailtype, string ldate, int[] rgb)
            {
                this.userid = userid;
                this.datatype = datatype;
                this.detailtype = detailtype;
                this.ldate = ldate;
                this.rgb = rgb;
            }
        }

        // 文字マスタ
        public struct MstLtrl
        {
            /// <summary>
            /// Text master row, built by RequestMstLtrl from at least 46 comma-separated columns in
            /// this field order. A shorter line throws and fails the whole text-master load.
            /// </summary>
            public string refcd { get; set; }
            public bool valid { get; set; }
            public string cxfxflg { get; set; }
            public string gccd1 { get; set; }
            public string gccd2 { get; set; }
            public string gccd3 { get; set; }
            public string selectcd { get; set; }
            public string ltrlname { get; set; }
            public string hlitem01 { get; set; }
            public string hlitem02 { get; set; }
            public string hlitem03 { get; set; }
            public string hlitem04 { get; set; }
            public string hlitem05 { get; set; }
            public string hlitem06 { get; set; }
            public string hlitem07 { get; set; }
            public string hlitem08 { get; set; }
            public string hlitem09 { get; set; }
            public string hlitem10 { get; set; }
            public string hlitem11 { get; set; }
            public string hlitem12 { get; set; }
            public string hlitem13 { get; set; }
            public string hlitem14 { get; set; }
            public string hlitem15 { get; set; }
            public string hlitem16 { get; set; }
            public string hlitem17 { get; set; }
            public string hlitem18 { get; set; }
            public string hlitem19 { get; set; }
            public string hlitem20 { get; set; }
            public string hlitem21 { get; set; }
            public string hlitem22 { get; set; }
            public string hlitem23 { get; set; }
            public string hlitem24 { get; set; }
            public string hlitem25 { get; set; }
            public string hlitem26 { get; set; }
            public string hlitem27 { get; set; }
            public string hlitem28 { get; set; }
            public string hlitem29 { get; set; }
            public string hlitem30 { get; set; }
            public string hlitem31 { get; set; }
            public string hlitem32 { get; set; }
            public string enddate { get; set; }
            public string lastdate { get; set; }
            public string gcname { get; set; }
            public string ref3img { get; set; }
            public string gcname3 { get; set; }
            public string prtltrlnum { get; set; }
            /// <summary>
            /// Computed on every read from the two fields. For example, ltrlname "ABC" and refcd
            /// "X1" give "ABC(X1)".
            /// </summary>
            public string refNameYCd => $"{ltrlname}({refcd})";
        }

        // アラート設定情報
        public struct UserAlert
        {
            /// <summary>
            /// alertprc holds the price after RequestUserAlert multiplies the server value by the
            /// DispDecpList rate for the instrument's dispdecp. UpdateServerUserAlert divides by
            /// the same rate before sending, so the two conversions must stay inverse.
            /// </summary>
            public string userid { get; set; }
            public string ldate { get; set; }
            public string refcd { get; set; }
            public string dlvm { get; set; }
            public string setflg { get; set; }
            public string dispflg { get; set; }
            public double alertprc { get; set; }
        }
        // 照会データ区分情報
        public struct RefType
        {
            /// <summary>
            /// Filled by GetRefType from reply columns 1 and 2. Column 0 of each line is not kept.
            /// </summary>
            public string reftype { get; set; }
            public string reftypenm { get; set; }
        }

        // サーバー情報
        public struct ServerInfo
        {
            /// <summary>
            /// Every value comes from ReadServerInfo. String entries keep whatever the INI holds,
            /// and are empty when the key is missing. Int entries either require a number or fall
            /// back to the fixed defaults coded there.
            /// </summary>
            public string INIFILE { get; set; }
            public string UPGRSV { get; set; }
            public string HISTSV { get; set; }
            public string REALSV { get; set; }
            public string PGMDWLD { get; set; }
            public string HISTREQ {get;set;}
            public string UPGRREQ { get; set; }
            public string REALPORT { get; set; }
            public int RETRYCOUNT { get; set; }
            public int RETRYDELAY { get; set; }
            public string SMTPSERVER { get; set; }
            public string SENDTOADDR { get; set; }
            public int EVENTLOG {get;set;}
            public string SERVERGMT {get;set;}
            public string USDJPY {get;set;}
            public int INTERVAL {get;set;}
            public int IMPRESS {get;set;}
            public int NEWROW {get;set;}
            public int DATESPAN {get;set;}
            public int DAYS { get; set; }
            public int CHARTMAX { get; set; }
            public int WORKSPACEMAX { get; set; }
            public string INFO_REFCD { get; set; }
            public string QUOTES10 { get; set; }
            public string OPERATION { get; set; }
            public string WEBVIEW2 { get; set; }
            public int REVERSESEC { get; set; }
            public int HTTPRETRYCNT { get; set; }
            public int HTTPRETRYITVL { get; set; }
            public int HTTPRETRYTMOT { get; set; }
            public int HTTPRETRYCNT2 { get; set; }
            public int HTTPRETRYITVL2 { get; set; }
            public int HTTPRETRYTMOT2 { get; set; }
            public int LOGUPLOAD { get; set; }
            public int DLVMLIMIT { get; set; }
            public string VIEW_EXC_REF { get; set; }
        }

        // ティッカー ヘッダー情報
        public struct TickerHeader
        {
            /// <summary>
            /// Rows for "H" lines of the GTI ticker reply, grouped in dicTickerHeader by the line's
            /// second column.
            /// </summary>
            public string refcd { get; set; }
            public string refname { get; set; }
        }
        // ティッカー ブランド情報
        public struct TickerBrand
        {
            /// <summary>
            /// Rows for every non-"H" line of the GTI ticker reply. tbltyp is the first character
            /// of the seventh column.
            /// </summary>
            public string gccd { get; set; }
            public string gcname { get; set; }
            public string refcd { get; set; }
            public string refname { get; set; }
            public char tbltyp { get; set; }
        }
        // 印刷設定情報
        [DataContract]
        public struct UserLayout4P
        {
            /// <summary>
            /// Print layout exchanged with the server as one tab-separated line: userid,
            /// regist_name, target_date, print_defs as JSON, then dispid. getSendStr and
            /// initFromStr rely on that field order.
            /// </summary>
            [DataMember]
            public string userid { get; set; }
            [DataMember]
            public string regist_name { get; set; }
            [DataMember]
            public string target_date { get; set; }
            [DataMember]
            public IPrintItemSetting[] print_defs { get; set; }
            [DataMember]
            public int dispid { get; set; }
            /// <summary>
            /// print_defs is serialized through the JsonSerializer helper into a MemoryStream, and
            /// the bytes are decoded as UTF-8 so the JSON text sits in the fourth field. The other
            /// four values are written as plain text.
            /// </summary>
            public string getSendStr()
            {
                // print_defs以外は後でTskconでこの文字列から絞りこむにタブ区切りにしています
                var ms = new MemoryStream(256);
                JsonSerializer.Serializer<IPrintItemSetting[]>().WriteObject(ms, print_defs);
                var print_defs_str = Encoding.UTF8.GetString(ms.ToArray());

                var res = $"{userid}\t{regist_name}\t{target_date}\t{print_defs_str}\t{dispid}";
                ms.Dispose();
                return res;
            }

            /// <summary>
            /// Reverses getSendStr by field position. Index 3 is turned back into UTF-8 bytes and
            /// deserialized, and index 4 goes through int.Parse. Fewer than five fields, bad JSON
            /// or a non-numeric dispid throw instead of returning false. The method has no false
            /// path, so callers must catch.
            /// </summary>
            public bool initFromStr(string instr)
            {
                var broken = instr.Split('\t');
                userid = broken[0];
                regist_name = broken[1];
                target_date = broken[2];
                var ms = new MemoryStream(Encoding.UTF8.GetBytes(broken[3]));
                print_defs = (IPrintItemSetting[])JsonSerializer.Serializer<IPrintItemSetting[]>().ReadObject(ms);
                dispid = int.Parse(broken[4]);
                ms.Dispose();
                return true;
            }
        }
        // ティッカー設定情報
        [DataContract]
        public class TickerDef
        {
            /// <summary>
            /// Ticker entry serialized as JSON inside the fourth field of TickerDefStore's send
            /// string. Only properties marked DataMember take part.
            /// </summary>
            [DataMember]
            public string refCd { get; set; }
            [DataMember]
            public int dlvmNum { get; set; }
            [DataMember]
            public int alertValue { get; set; }
            [DataMember]
            public TickerAlertTypes alertType { get; set; }
            [DataMember]
            public TickerConfig.NewsTypes newsType { get; set; }
        }

        /// <summary>
        /// teffectmas用データ
        /// </summary>
        [DataContract]
        public class TickerDefStore
        {
            /// <summary>ユーザーID</summary>
            [DataMember]
            public string userId { get; set; }
            /// <summary>テーブル種別</summary>
            [DataMember]
            public TickerDefType defType { get; set; }
            /// <summary>ユーザーインデックス</summary>
            [DataMember]
            public int index { get; set; }
            /// <summary>データ内容</summary>
            [DataMember]
            public TickerDef def { get; set; }
            /// <summary>テーブル登録用文字列</summary>
            /// <returns>文字列</returns>
            public string getSendStr()
            {
                // Builds userId, the defType name, index and the JSON of def, separated by tabs.
                // initFromStr expects exactly these four fields in this order.
                var res = "";

                // The using block disposes the stream even when serialization throws, and the
                // exception then reaches the caller.
                using (var ms = new MemoryStream(256))
                {
                    JsonSerializer.Serializer<TickerDef>().WriteObject(ms, def);
                    var utf8 = Encoding.UTF8.GetString(ms.ToArray());

                    // defType.ToString() writes the enum name, such as "Brand", which initFromStr
                    // reads back with Enum.TryParse.
                    res = $"{userId}\t{defType.ToString()}\t{index.ToString()}\t{utf8}";
                }

                return res;
            }
            /// <summary>メンテ画面保存フォーマットから自身を作成する</summary>
            /// <param name="instr">保存フォーマット</param>
            /// <returns>結果</returns>
            public bool initFromStr(string instr)
            {
                // Returns false with a console message when the line lacks exactly four tab
                // fields, or when field two or three fails to parse. The messages number fields
                // from one. A JSON failure in the fourth field throws rather than returning false.
                bool res = true;

                var broke = instr.Split('\t');
                if(broke.Length != 4)
                {
                    Console.WriteLine("データが不正：{0}", instr);
                    return false;
                }
                else
                {
                    // userId is assigned before the later fields are checked, so a false return
                    // can leave this object partly overwritten.
                    userId = broke[0];

                    TickerDefType tickType;
                    // This Enum.TryParse overload is case-sensitive and also accepts numeric text,
                    // so both "News" and "1" give News, while "news" fails.
                    if(!Enum.TryParse(broke[1], out tickType))
                    {
                        Console.WriteLine("{0}番目のデータが不正：{1}", 2, instr);
                        return false;
                    }
                    else
                    {
                        defType = tickType;
                    }

                    int index;
                    if(!int.TryParse(broke[2], out index))
                    {
                        Console.WriteLine("{0}番目のデータが不正：{1}", 3, instr);
                        return false;
                    }
                    else
                    {
                        this.index = index;
                    }

                    using(var ms = new MemoryStream(Encoding.UTF8.GetBytes(broke[3])))
                    {
                        def = (TickerDef)JsonSerializer.Serializer<TickerDef>().ReadObject(ms);
                    }
                }

                return res;
            }
        }

        /// <summary>
        /// Written by name into the second field of TickerDefStore's send string, so renaming a
        /// member changes the stored text and breaks reading rows saved under the old name.
        /// </summary>
        public enum TickerDefType
        {
            Brand,
            News
        }

        /// <summary>pfmas用データ</summary>
        [DataContract]
        public class PfDefStore
        {
            /// <summary>ユーザーID</summary>
            [DataMember]
            public string userId { get; set; }
            /// <summary>印刷設定番号</summary>
            [DataMember]
            public int portfNo { get; set; }
            /// <summary>登録名</summary>
            [DataMember]
            public string snapName { get; set; }
            /// <summary>表示可否</summary>
            [DataMember]
            public string snapDisp { get; set; }
            /// <summary>登録銘柄数</summary>
            [DataMember]
            public int tblCount { get; set; }
            /// <summary>印刷銘柄コード</summary>
            string _refCd;
            /// <summary>
            /// Braced, comma-separated code list such as "{A,B,C}". The setter also rebuilds
            /// refCds, so the two properties always describe the same codes whichever one was set
            /// last.
            /// </summary>
            [DataMember]
            public string refCd
            {
                get { return _refCd; }
                set
                {
                    _refCd = value;
                    if(string.IsNullOrEmpty(_refCd))
                    {
                        _refCds = new string[0];
                        return;
                    }

                    // Braces are removed wherever they appear, not only at the ends, before
                    // splitting on commas. For example, "{A,B,C}" gives ["A","B","C"], and "{}"
                    // gives one empty element rather than none.
                    var trimmed = _refCd.Replace("{", "").Replace("}", "");
                    _refCds = trimmed.Split(',');
                }
            }

            /// <summary>
            /// Backing array for refCds. It has no DataMember attribute, so only the braced refCd
            /// text is part of the data contract.
            /// </summary>
            string[] _refCds;
            /// <summary>参照銘柄コード</summary>
            public string[] refCds{
                get { return _refCds; }
                set
                {
                    // Setting the array rewrites refCd with braces: ["A","B"] gives "{A,B}" and an
                    // empty array gives "{}".
                    _refCds = value;
                    _refCd = "{" + string.Join(",", _refCds) + "}";
                }
            }
            
            /// <summary>テーブル登録用文字列</summary>
            /// <returns>文字列</returns>
            public string getSendStr()
            {
                // Six tab-separated fields in the order initFromStr expects. refCd is sent in its
                // braced form, so commas inside it do not clash with the tab separators.
                return $"{userId}\t{portfNo}\t{snapName}\t{snapDisp}\t{tblCount}\t{refCd}";
            }
            /// <summary>メンテ画面保存フォーマットから自身を作成する</summary>
            /// <param name="instr">保存フォーマット</param>
            /// <returns>結果</returns>
            public bool initFromStr(string instr)
            {
                // Needs exactly six tab fields. portfNo and tblCount must parse as int, otherwise
                // it returns false and logs the one-based field number. tblCount is kept as sent
                // and is not checked against the number of codes in refCd.
                bool res = true;

                var broke = instr.Split('\t');
                if(broke.Length != 6)
                {
                    Console.WriteLine("データが不正：{0}", instr);
                    return false;
                }
                else
                {
                    userId = broke[0];

                    int index;
                    if(!int.TryParse(broke[1], out index))
                    {
                        Console.WriteLine("{0}番目のデータが不正：{1}", 2, instr);
                        return false;
                    }
                    else
                    {
                        portfNo = index;
                    }

                    snapName = broke[2];
                    snapDisp = broke[3];

                    if(!int.TryParse(broke[4], out index))
                    {
                        Console.WriteLine("{0}番目のデータが不正：{1}", 5, instr);
                        return false;
                    }
                    else
                    {
                        tblCount = index;
                    }

                    // Assigning through the property, not the backing field, also refreshes refCds
                    // from the braced text.
                    refCd = broke[5];
                }

                return res;
            }
        }

        public bool useFinishedWorkspace;

        // ユーザ情報
        public string userid = "";
        public string password = "";
        /// <summary>
        /// encrypt_userid and encrypt_password are what every request in this class sends as
        /// UserCode and Password. The plain userid and password are not sent by any method here.
        /// </summary>
        public string encrypt_userid = "";
        public string encrypt_password = "";
        public string userlevel = "";
        /// <summary>
        /// Set by the constructor when ReadServerInfo fails. No method in this class resets it.
        /// </summary>
        public bool initError;
        public bool firstLogin;

        /// <summary>
        /// Stamped at the start of each Initial call, before any fetch runs.
        /// </summary>
        public DateTime login_datetime;
        public string defaultWsFileName; // 通常枠 デフォルト登録用
        public MstUsrId mstUsrId;
        /// <summary>
        /// Appended by RequestMstExc. Initial clears it first, so signing in again does not
        /// duplicate rows.
        /// </summary>
        public List<MstExc> lstMstExc = new List<MstExc>();
        /// <summary>
        /// Keyed by refcd. ReadMstRefcd fills it with TryAdd in dispnum order, so for a duplicate
        /// refcd the row with the lower dispnum is kept. Entries hold struct copies, and changes
        /// must be written back.
        /// </summary>
        public ConcurrentDictionary<string, MstRefcd> dicMstRefcd = new ConcurrentDictionary<string, MstRefcd>();
        /// <summary>
        /// Per refcd, calendar months in year and month order as ReadMstBcal reads them.
        /// NextOpenDate steps between neighbouring list entries, so it relies on that order.
        /// </summary>
        public ConcurrentDictionary<string, List<MstBcal>> dicMstBcal = new ConcurrentDictionary<string, List<MstBcal>>();
        /// <summary>
        /// Per refcd, delivery months in dlvm order, as read by ReadMstDlvm.
        /// </summary>
        public ConcurrentDictionary<string, List<MstDlvm>> dicMstDlvm = new ConcurrentDictionary<string, List<MstDlvm>>();
        /// <summary>
        /// Appended by RequestMstGccd and searched linearly by GetGcname. Initial clears it before
        /// refilling.
        /// </summary>
        public List<MstGccd> lstMstGccd = new List<MstGccd>();
        /// <summary>
        /// Keyed by the colour id passed to RequestUserRgb. The GetUserRgb helpers fetch on demand
        /// when their key is missing or its list is empty.
        /// </summary>
        public ConcurrentDictionary<string, List<UserRgb>> colorCnfs = new ConcurrentDictionary<string, List<UserRgb>>();
        /// <summary>
        /// Keyed by refcd. RequestMstLtrl uses TryAdd, so the first row for a code wins.
        /// </summary>
        public ConcurrentDictionary<string, MstLtrl> dicMstLtrl = new ConcurrentDictionary<string, MstLtrl>();
        /// <summary>
        /// Alerts whose refcd had an instrument master when they were read. Initial clears it, and
        /// RequestUserAlert appends to it.
        /// </summary>
        public List<UserAlert> mstUsrAlt = new List<UserAlert>();
        /// <summary>
        /// Both ticker maps are cleared and refilled together by RequestTickerMst, keyed by the
        /// second column of each reply line.
        /// </summary>
        public ConcurrentDictionary<string, List<TickerBrand>> dicTickerBrand = new ConcurrentDictionary<string, List<TickerBrand>>();
        public ConcurrentDictionary<string, List<TickerHeader>> dicTickerHeader = new ConcurrentDictionary<string, List<TickerHeader>>();
        public ConcurrentDictionary<string, List<IPrintItemSetting>> usrPrntSets = new ConcurrentDictionary<string, List<IPrintItemSetting>>();
        public List<RefType> lstRefType = new List<RefType>();
        /// <summary>
        /// Replaced wholesale by RequestMyportfolioInfo, and set to null when GetPortfolioConfig
        /// hits an exception.
        /// </summary>
        public List<PfDefStore> lstMyportfolio = new List<PfDefStore>();
        /// <summary>
        /// Cleared and refilled by RequestMstMjDlvm once a reply header is accepted.
        /// </summary>
        public List<MstMjDlvm> lstMstMjDlvm = new List<MstMjDlvm>();
        /// <summary>
        /// Cleared and refilled by RequestMstActBmst once a reply header is accepted.
        /// </summary>
        public List<MstActBmst> lstMstActBmst = new List<MstActBmst>();
        /// <summary>
        /// Per refcd lists of delivery-month changes. A full RequestMstActDlvm clears it, and a
        /// single-code fetch replaces only that code's list.
        /// </summary>
        public ConcurrentDictionary<string, List<MstActDlvm>> dicMstActDlvm = new ConcurrentDictionary<string, List<MstActDlvm>>();

        /// <summary>
        /// A value-type field: ReadServerInfo sets its properties in place. That works because
        /// serverInfo is a field; if it were changed to a property, each setter would write to a
        /// temporary copy.
        /// </summary>
        public ServerInfo serverInfo;

        /// <summary>
        /// Win32 INI reader used by GetIniValue. It copies at most nSize-1 characters plus a
        /// terminator into the buffer and returns the default text when the section or key is
        /// absent.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(
             String lpApplicationName,
             String lpKeyName,
             String lpDefault,
             StringBuilder lpReturnedstring,
             int nSize,
             String lpFileName);

        /// <summary>
        /// LocalStorage instance that performs the SQLite writes, deletes and table maintenance.
        /// The ReadMst methods open their own connections instead.
        /// </summary>
        private LocalStorage localStorage = new LocalStorage();

        /// <summary>
        /// Size of every rgb array and the number of values UpdateServerUserRgb sends per row.
        /// Changing it changes the row layout sent to the server.
        /// </summary>
        const int RGB_COUNT_MAX = 20;

        // コンストラクタ
        public MasterStorage()
        {
            // ReadServerInfo must succeed first because DeleteLogFile reads serverInfo.DAYS. On
            // failure both cleanup steps are skipped, and initError tells the caller.
            if (!ReadServerInfo()) {
                initError = true;
                // 起動画面へ移行
                return;
            }
            // 保有日数を経過したログファイルを削除
            DeleteLogFile();
            // 不要なEdgeドライバーを削除
            DeleteEdgeDriver();
        }
        /// <summary>
        /// マスタ情報の取得
        /// </summary>
        /// <returns></returns>
        public bool Initial(bool sqliteClr)
        {
            // Steps run strictly in sequence, and the first failing fetch returns false at once.
            // Masters loaded before it are already replaced, and those after it keep their cleared
            // or previous state.
            login_datetime = DateTime.Now;

            // 再サインイン時は前回のマスタを残さない
            lstMstExc.Clear();
            // Lists filled by appending, and dictionaries filled with TryAdd, would otherwise keep
            // old rows. colorCnfs, dicMstActDlvm, the ticker maps and the MjDlvm and ActBmst lists
            // are reset inside their own request methods instead.
            lstMstGccd.Clear();
            lstRefType.Clear();
            mstUsrAlt.Clear();
            dicMstRefcd.Clear();
            dicMstLtrl.Clear();
            dicMstDlvm.Clear();
            dicMstBcal.Clear();

            // 取引所情報を取得
            Log4e.inf("起動", "取引所マスタの取得開始");
            // Each request shows its own progress text on Program.loginDlg, so the login dialog
            // must exist before Initial runs.
            if (!RequestMstExc())
            {
                return false;
            }
            Log4e.inf("起動", "取引所マスタの取得終了");

            // 課金取引所情報を取得
            Log4e.inf("起動", "課金ユーザマスタの取得開始");
            // Must run before ReadLocalMaster, because ReadMstRefcd filters mst_refcd by the
            // mstUsrId.inv list this request fills.
            if (!RequestMstUsrInv())
            {
                return false;
            }
            Log4e.inf("起動", "課金ユーザマスタの取得終了");

            // 文字情報を取得
            Log4e.inf("起動", "文字マスタの取得開始");
            if (!RequestMstLtrl())
            {
                return false;
            }
            Log4e.inf("起動", "文字マスタの取得終了");

            // ジャンル情報情報を取得
            Log4e.inf("起動", "ジャンル・カテゴリーマスタの取得開始");
            if (!RequestMstGccd())
            {
                return false;
            }
            Log4e.inf("起動", "ジャンル・カテゴリーマスタの取得終了");

            // ユーザRGB設定情報を取得
            Log4e.inf("起動", "色設定情報を取得開始");
            // Passes mstUsrId.colorid as it stands at this point, and the result is stored in
            // colorCnfs under that id.
            if (!RequestUserRgb(mstUsrId.colorid))
            {
                return false;
            }
            Log4e.inf("起動", "色設定情報を取得終了");

            // アカウント切替による書き換え問題対応としてSQLiteの値をクリアする
            if (sqliteClr)
            {
                Log4e.inf("起動", "SQLiteデータを削除開始");
                // Runs before UpdateMaster, so the delivery-month, calendar and holding-days
                // requests that follow work against local tables already emptied.
                localStorage.DeleteMstDlvmData();
                localStorage.DeleteMstBcalData();
                localStorage.DeleteMstStkData();
                Log4e.inf("起動", "SQLiteデータを削除終了");
            }

            // マスタ・ユーザ情報情報を取得
            if (!UpdateMaster())
            {
                return false;
            }

            // ローカルデーターベース上のマスタを読み込む
            ReadLocalMaster();

            // アラート設定情報情報を取得
            Log4e.inf("起動", "チャート・アラート設定情報を取得開始");
            // Runs after ReadLocalMaster because an alert row is kept only when its refcd is
            // already in dicMstRefcd, whose dispdecp selects the price conversion rate.
            if (!RequestUserAlert())
            {
                return false;
            }
            Log4e.inf("起動", "チャート・アラート設定情報を取得終了");


            // マイポートフォリオ情報情報を取得
            Log4e.inf("起動", "マイポートフォリオ設定情報を取得開始");
            // Its result is not checked, so a failed portfolio fetch does not stop the sign-in;
            // lstMyportfolio may then be empty or null.
            RequestMyportfolioInfo();
            Log4e.inf("起動", "マイポートフォリオ設定情報を取得終了");

            // USスタンダードチャートテーブル（mst_stkquote等）テーブルに新項目を追加する
            Log4e.inf("起動", "ローカルDBメンテナンス（テーブル構成確認）開始");
            // Local table maintenance runs after the masters are loaded and before old rows are
            // purged by DeleteStkData.
            localStorage.AlterChtTble();
            Log4e.inf("起動", "ローカルDBメンテナンス（テーブル構成確認）終了");

            // データ保有日数を超過しているデータをDBから削除する
            Log4e.inf("起動", "ローカルDBメンテナンス（保有日数超過データ削除）開始");
            DeleteStkData();
            Log4e.inf("起動", "ローカルDBメンテナンス（保有日数超過データ削除）終了");

            // 約定日付一覧情報を取得
            Log4e.inf("起動", "約定日付一覧の取得開始");
            // Must follow ReadLocalMaster. It only sets tdate on entries already in dicMstRefcd
            // and never adds new ones.
            if (!RequestTradeDate())
            {
                return false;
            }
            Log4e.inf("起動", "約定日付一覧の取得終了");

            // 照会コード区分データを取得
            Log4e.inf("起動", "照会コード区分情報の取得開始");
            // Appends to lstRefType, which was cleared at the top of Initial.
            if (!GetRefType())
            {
                return false;
            }
            Log4e.inf("起動", "照会コード区分情報の取得終了");

            // ティッカーマスタを取得
            Log4e.inf("起動", "ティッカーマスタの取得開始");
            // Last step. Its failure still returns false even though every other master is already
            // loaded.
            if (!RequestTickerMst())
            {
                return false;
            }
            Log4e.inf("起動", "ティッカーマスタの取得終了");

            return true;
        }

        /// <summary>
        /// ティッカーマスタ（銘柄 "CX"/"FX"、ヘッダー "CX-HEADER"/"FX-HEADER-R"/"FX-HEADER"）の取得
        /// 行は B,キー,gccd,gcname,refcd,refname,tbltyp または H,キー,refcd,refname
        /// </summary>
        /// <returns></returns>
        private bool RequestTickerMst()
        {
            // Both ticker maps are cleared only after the header check passes, so a rejected reply
            // leaves the previous contents in place.
            try
            {
                // 画面表示
                Program.loginDlg.ShowProgressMsg("マスタ取得中（ティッカー）...");

                // 送信データを作成
                ConcurrentDictionary<string, string> SendDatas = new ConcurrentDictionary<string, string>();
                // Each fetch posts a DataType code with the encrypted credentials. The reply's
                // first line is checked as a header for the matching reply code, here "RTI", and
                // data lines follow it.
                SendDatas.TryAdd("DataType", "GTI");
                SendDatas.TryAdd("UserCode", encrypt_userid);
                SendDatas.TryAdd("Password", encrypt_password);

                HttpRequest request = new HttpRequest();
                if (request.PostRequestTxt(HttpRequest.REQMODE.MASTER, SendDatas, "UTF-8"))
                {
                    List<string> responseLines = request.GetResult();
                    string[] retkeys = null;
                    // When the header is rejected, elements 3 and 4 of retkeys are logged, so
                    // CheckHeader must have filled at least five elements by then.
                    if (!request.CheckHeader(responseLines.First(), "RTI", ref retkeys))
                    {
                        Log4e.err("ティッカーマスタ", string.Format("取得エラー({0} : {1})", retkeys[3], retkeys[4]));
                        MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    dicTickerBrand.Clear();
                    dicTickerHeader.Clear();
                    // Lines starting with "H" go to headers. Any other first column is parsed as a
                    // brand row and needs at least seven columns with a non-empty seventh,
                    // otherwise the exception path reports the failure.
                    foreach (string responsLine in responseLines.Skip(1))
                    {
                        string[] broken = responsLine.Split(',');
                        if (broken[0] == "H")
                        {
                            // GetOrAdd creates the list the first time a key appears, so rows keep
                            // reply order within each key.
                            dicTickerHeader.GetOrAdd(broken[1], k => new List<TickerHeader>())
                                .Add(new TickerHeader { refcd = broken[2], refname = broken[3] });
                        }
                        else
                        {
                            dicTickerBrand.GetOrAdd(broken[1], k => new List<TickerBrand>())
                                .Add(new TickerBrand { gccd = broken[2], gcname = broken[3], refcd = broken[4], refname = broken[5], tbltyp = broken[6][0] });
                        }
                    }
                }
                else
                {
                    //マスタ情報の取得に失敗しました。
                    Log4e.err("ティッカーマスタ", string.Format("取得エラー({0})", request.GetException()));
                    MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any parse or transport exception is logged, shown to the user and passed to
                // Program.ShowError, and false stops Initial.
                Log4e.err("ティッカーマスタ", $"取得エラー({ex.Message})");
                MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // メール送信
                Program.ShowError(ex, "ティッカーマスタ取得エラー");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 課金取引所情報の取得
        /// </summary>
        /// <returns></returns>
        private bool RequestMstUsrInv()
        {
            try
            {
                // 画面表示
                Program.loginDlg.ShowProgressMsg("マスタ取得中（取引所管理）...");

                // 送信データを作成
                ConcurrentDictionary<string, string> SendDatas = new ConcurrentDictionary<string, string>();
                SendDatas.TryAdd("DataType", "GIV");
                SendDatas.TryAdd("UserCode", encrypt_userid);
                SendDatas.TryAdd("Password", encrypt_password);

                HttpRequest request = new HttpRequest();
                if (request.PostRequestTxt(HttpRequest.REQMODE.MASTER, SendDatas, "UTF-8"))
                {
                    List<string> responseLines = request.GetResult();

                    // 送受信データ件数が正しいかチェック
                    string[] retkeys = null;
                    if (!request.CheckHeader(responseLines.First(), "RIV", ref retkeys))
                    {
                        Log4e.err("課金取引所マスタ", string.Format("取得エラー({0} : {1})", retkeys[3], retkeys[4]));
                        MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    // A fresh list replaces the previous one. mstUsrId is a field, so this
                    // assignment changes the stored struct and not a copy.
                    mstUsrId.inv = new List<string>();
                    foreach (string responsLine in responseLines.Skip(1))
                    {
                        // Each data line is stored whole, with no splitting on commas.
                        mstUsrId.inv.Add(responsLine);
                    }
                }
                else
                {
                    //マスタ情報の取得に失敗しました。
                    Log4e.err("課金取引所マスタ", string.Format("取得エラー({0})", request.GetException()));
                    MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log4e.err("課金取引所マスタ", $"取得エラー({ex.Message})");
                //マスタ情報の取得に失敗しました。
                MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // メール送信
                Program.ShowError(ex, "課金取引所マスタ取得エラー");
                return false;
            }

            return true;
        }
        /// <summary>
        /// 取引所マスタ情報の取得
        /// </summary>
        /// <returns></returns>
        private bool RequestMstExc()
        {
            try
            {
                // 画面表示
                Program.loginDlg.ShowProgressMsg("マスタ取得中（取引所）...");

                // 送信データを作成
                ConcurrentDictionary<string, string> SendDatas = new ConcurrentDictionary<string, string>();
                SendDatas.TryAdd("DataType", "GEL");
                SendDatas.TryAdd("UserCode", encrypt_userid);
                SendDatas.TryAdd("Password", encrypt_password);
                // LastUpdate is fixed at "0" here rather than taken from the local database.
                SendDatas.TryAdd("LastUpdate", "0");

                HttpRequest request = new HttpRequest();
                if (request.PostRequestTxt(HttpRequest.REQMODE.MASTER, SendDatas, "UTF-8"))
                {
                    List<string> responseLines = request.GetResult();

                    // 送受信データ件数が正しいかチェック
                    string[] retkeys = null;
                    if (!request.CheckHeader(responseLines.First(), "EXL", ref retkeys))
                    {
                        Log4e.err("取引所マスタ", string.Format("取得エラー({0} : {1})", retkeys[3], retkeys[4]));
                        MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    // Rows are appended, relying on Initial's Clear to avoid duplicates. Each
                    // needs eight columns, with integer fourth and fifth columns.
                    foreach (string responsLine in responseLines.Skip(1))
                    {
                        MstExc mst;
                        string[] broken;

                        // インスタンス取得
                        mst = new MstExc();

                        broken = responsLine.Split(',');
                        mst.exccd = broken[0];
                        mst.citycd = broken[1];
                        mst.isomic = broken[2];
                        mst.excseq = int.Parse(broken[3]);
                        mst.excmainte = int.Parse(broken[4]);
                        mst.excshort = broken[5];
                        mst.excname = broken[6];
                        mst.ldate = broken[7];
                        lstMstExc.Add(mst);
                    }
                }
                else
                {
                    //マスタ情報の取得に失敗しました。
                    Log4e.err("取引所マスタ", string.Format("取得エラー({0})", request.GetException()));
                    MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log4e.err("取引所マスタ", $"取得エラー({ex.Message})");
                //マスタ情報の取得に失敗しました。
                MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // メール送信
                Program.ShowError(ex, "取引所マスタ取得エラー");
                return false;
            }

            return true;
        }
        /// <summary>
        /// 銘柄管理マスタ全件数取得
        /// </summary>
        /// <returns></returns>
        private bool RequestMstRefcd()
        {
            try
            {
                // 画面表示
                Program.loginDlg.ShowProgressMsg("マスタ取得中（銘柄管理）...");

                // 銘柄マスタのみはローカルアクセスは行わず。最初から全件受信。

                string filepath = LocalStorage.GetDbPath(LocalStorage.SelectDB.MASTER);
                // LastUpdate is fixed at "0", unlike the delivery-month, calendar and holding-days
                // requests, which take it from LocalStorage.GetLastUpdate.
                string lastUpdate = "0";

                // 送信データを作成
                ConcurrentDictionary<string, string> SendDatas = new ConcurrentDictionary<string, string>();
                SendDatas.TryAdd("DataType", "GRL");
                SendDatas.TryAdd("UserCode", encrypt_userid);
                SendDatas.TryAdd("Password", encrypt_password);
                SendDatas.TryAdd("ReferenceCode", "ALL");
                SendDatas.TryAdd("LastUpdate", lastUpdate);

                HttpRequest request = new HttpRequest();
                if (request.PostRequestTxt(HttpRequest.REQMODE.MASTER, SendDatas, "UTF-8"))
                {
                    List<string> responseLines = request.GetResult();
                    // 送受信データ件数が正しいかチェック
                    string[] retkeys = null;
                    if (!request.CheckHeader(responseLines.First(), "RCL", ref retkeys))
                    {
                        Log4e.err("銘柄管理マスタ", string.Format("取得エラー({0} : {1})", retkeys[3], retkeys[4]));
                        MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    // 取得データがあればローカルデータベースを更新する。
                    if (0 < int.Parse(retkeys[3]))
                    {
                        // LocalStorage receives the whole reply, header line included. It is
                        // called only when the count in retkeys[3] is above zero, so an empty
                        // reply leaves the local table as it was.
                        localStorage.UpdateMstRefcd(responseLines);
                    }
                }
                else
                {
                    //マスタ情報の取得に失敗しました。
                    Log4e.err("銘柄管理マスタ", string.Format("取得エラー({0})", request.GetException()));
                    MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log4e.err("銘柄管理マスタ", $"取得エラー({ex.Message})");
                MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // メール送信
                Program.ShowError(ex, "銘柄管理マスタ取得エラー");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 銘柄管理マスタ情報の取得
        /// </summary>
        /// <returns></returns>
        public bool ReadMstRefcd()
        {
            // Reads from SQLite only. dicMstRefcd is filled with TryAdd, so it must be cleared
            // before a reload, as Initial does, for changed rows to replace old ones.
            string filepath = LocalStorage.GetDbPath(LocalStorage.SelectDB.MASTER);
            var connectionStringsBuilder = new SQLite.SQLiteConnectionStringBuilder { DataSource = filepath, Version = 3 };
            using (var cnn = new SQLite.SQLiteConnection(connectionStringsBuilder.ToString()))
            {
                cnn.Open();
                using (var cmd = new SQLite.SQLiteCommand(cnn))
                {
                    StringBuilder sb = new StringBuilder();
                    if (mstUsrId.inv != null)
                    {
                        // Each inv value becomes its own parameter named @inv0, @inv1 and so on,
                        // so the IN list holds only placeholders. Two values give the text "@inv0,
                        // @inv1".
                        int invIndex = 0;
                        foreach (var invx in mstUsrId.inv)
                        {
                            if (0 < sb.Length)
                                sb.Append(", ");
                            string paramName = "@inv" + invIndex++;
                            sb.Append(paramName);
                            cmd.Parameters.AddWithValue(paramName, invx);
                        }
                    }
                    // 銘柄マスタの内容をDictionary型で保存
                    cmd.CommandText
                        = "SELECT * FROM mst_refcd WHERE invtyp IN (" + sb.ToString() + ")  OR refcd=@usdjpy ORDER BY dispnum";
                    // The INI's USDJPY code is always included whatever the inv list holds. It is
                    // read through Program.masterStorage rather than this instance.
                    cmd.Parameters.AddWithValue("@usdjpy", Program.masterStorage.serverInfo.USDJPY);

                    //mstUsrId.invが含まれている銘柄をセットして検索
                    using (SQLite.SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        MstRefcd mst;
                        while (reader.Read())
                        {
                            mst = new MstRefcd();
                            mst.refcd = reader["refcd"].ToString();
                            // Columns are read by name, so the SELECT * order does not matter, but
                            // each named column must exist or the reader throws.
                            mst.valid = (reader["valid"].ToString() == "t" ? true : false);
                            mst.calrefcd = reader["calrefcd"].ToString();
                            mst.mrgrefcd = reader["mrgrefcd"].ToString();
                            mst.chtltrl = reader["chtltrl"].ToString();
                            mst.tngrefcd = reader["tngrefcd"].ToString();
                            mst.djerefcd = reader["djerefcd"].ToString();
                            mst.viewtime = reader["viewtime"].ToString();
                            mst.exccd = reader["exccd"].ToString();
                            mst.invtyp = reader["invtyp"].ToString();
                            mst.country = reader["country"].ToString();
                            mst.currency = reader["currency"].ToString();
                            mst.gccd1 = reader["gccd1"].ToString();
                            mst.gccd3 = reader["gccd3"].ToString();
                            mst.disptyp = reader["disptyp"].ToString();
                            mst.comtyp = (0 < reader["comtyp"].ToString().Length ? reader["comtyp"].ToString()[0] : ' ');
                            mst.reftyp = (0 < reader["reftyp"].ToString().Length ? reader["reftyp"].ToString()[0] : ' ');
                            mst.tbltyp = (0 < reader["tbltyp"].ToString().Length ? reader["tbltyp"].ToString()[0] : ' ');
                            mst.datatyp = (0 < reader["datatyp"].ToString().Length ? reader["datatyp"].ToString()[0] : ' ');
                            mst.datadisp = (0 < reader["datadisp"].ToString().Length ? reader["datadisp"].ToString()[0] : ' ');
                            mst.endecp = (0 < reader["endecp"].ToString().Length ? reader["endecp"].ToString()[0] : ' ');
                            mst.dispdecp = (0 < reader["dispdecp"].ToString().Length ? reader["dispdecp"].ToString()[0] : ' ');
                            mst.voldecp = (0 < reader["voldecp"].ToString().Length ? reader["voldecp"].ToString()[0] : ' ');
                            mst.prevnext = (0 < reader["prevnext"].ToString().Length ? reader["prevnext"].ToString()[0] : ' ');
                            mst.tsunagi = (0 < reader["tsunagi"].ToString().Length ? reader["tsunagi"].ToString()[0] : ' ');
                            mst.volflg = (reader["volflg"].ToString() == "1" ? true : false);
                            mst.oiflg = (reader["oiflg"].ToString() == "1" ? true : false);
                            mst.sayaflg = (reader["sayaflg"].ToString() == "1" ? true : false);
                            mst.usjyflg = (reader["usjyflg"].ToString() == "1" ? true : false);
                            mst.tcmspot = (reader["tcmspot"].ToString() == "1" ? true : false);
                            mst.minusflg = (reader["minusflg"].ToString() == "1" ? true : false);
                            mst.chtview = (reader["chtview"].ToString() == "1" ? true : false);
                            mst.chttick = (reader["chttick"].ToString() == "1" ? true : false);
                            mst.chtmin = (reader["chtmin"].ToString() == "1" ? true : false);
                            mst.chtday = (reader["chtday"].ToString() == "1" ? true : false);
                            mst.chtweek = (reader["chtweek"].ToString() == "1" ? true : false);
                            mst.chtmon = (reader["chtmon"].ToString() == "1" ? true : false);
                            mst.actdlvm = (reader["actdlvm"].ToString() == "1" ? true : false);
                            mst.minmove = int.Parse(reader["minmove"].ToString());
                            mst.dlvmsmax = int.Parse(reader["dlvmsmax"].ToString());
                            mst.dispnum = int.Parse(reader["dispnum"].ToString());
                            mst.unitrate = double.Parse(reader["unitrate"].ToString());
                            mst.excprev = reader["excprev"].ToString();
                            mst.excnext = reader["excnext"].ToString();
                            mst.brdprev = reader["brdprev"].ToString();
                            mst.brdnext = reader["brdnext"].ToString();
                            mst.refshort = reader["refshort"].ToString();
                            mst.refname = reader["refname"].ToString();
                            mst.unitname = reader["unitname"].ToString();
                            mst.edate = reader["edate"].ToString();
                            mst.ldate = reader["ldate"].ToString();
                            mst.cls2valid = (0 < reader["cls2valid"].ToString().Length ? reader["cls2valid"].ToString()[0] : ' ');
                            mst.dispmax = int.Parse(reader["dispmax"].ToString());
                            mst.prtquote = (reader["prtquote"].ToString() == "1" ? true : false);
                            mst.prtchart = (reader["prtchart"].ToString() == "1" ? true : false);
                            mst.mpfquote = (reader["mpfquote"].ToString() == "1" ? true : false);
                            mst.flag1 = (reader["flag1"].ToString() == "1" ? true : false);
                            mst.flag2 = (reader["flag2"].ToString() == "1" ? true : false);
                            mst.flag3 = (reader["flag3"].ToString() == "1" ? true : false);
                            mst.flag4 = (reader["flag4"].ToString() == "1" ? true : false);
                            mst.intresv1 = int.Parse(reader["intresv1"].ToString());
                            mst.intresv2 = int.Parse(reader["intresv2"].ToString());
                            mst.intresv3 = int.Parse(reader["intresv3"].ToString());
                            mst.intresv4 = int.Parse(reader["intresv4"].ToString());
                            // TryAdd ignores a second row with the same refcd. The query's dispnum
                            // order decides which row is kept.
                            dicMstRefcd.TryAdd(mst.refcd, mst);
                        }
                    }
                }
            }

            // The logged count is the dictionary size, which can be smaller than the row count
            // when refcd values repeat.
            Log4e.inf("銘柄マスタ", $"{dicMstRefcd.Count()}件の銘柄マスタを採用");

            return true;
        }
        /// <summary>
        /// マスタ約定日一覧の取得
        /// </summary>
        /// <returns></returns>
        private bool RequestTradeDate()
        {
            // 送信データを作成
            ConcurrentDictionary<string, string> SendDatas = new ConcurrentDictionary<string, string>();

            try
            {
                // 画面表示
                Program.loginDlg.ShowProgressMsg("マスタ取得中（銘柄管理）...");

                string lastUpdate = LocalStorage.GetLastUpdate(LocalStorage.GetDbPath(LocalStorage.SelectDB.MASTER), "mst_refcd", "");

                // 送信データを作成
                SendDatas.TryAdd("DataType", "GCT");
                SendDatas.TryAdd("UserCode", encrypt_userid);
                SendDatas.TryAdd("Password", encrypt_password);

                HttpRequest request = new HttpRequest();

                if (request.PostRequestTxt(HttpRequest.REQMODE.MASTER, SendDatas, "UTF-8"))
                {
                    List<string> responseLines = request.GetResult();

                    // 送受信データ件数が正しいかチェック
                    string[] retkeys = null;
                    if (!request.CheckHeader(responseLines.First(), "RCT", ref retkeys))
                    {
                        Log4e.err("約定日一覧", string.Format("取得エラー({0} : {1})", retkeys[3], retkeys[4]));
                        MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    // 取得データがあればローカルデータベースを更新する。
                    if (0 < int.Parse(retkeys[3]))
                    {
                        // Each line is "refcd,tdate". Codes not in dicMstRefcd are ignored.
                        // Because MstRefcd is a struct, the entry is copied out, changed and
                        // written back; changing the copy alone would leave the dictionary
                        // unchanged.
                        foreach (string responsLine in responseLines.Skip(1))
                        {
                            string[] broken = responsLine.Split(',');
                            if (dicMstRefcd.ContainsKey(broken[0]))
                            {
                                var mst = dicMstRefcd[broken[0]];
                                mst.tdate = broken[1];
                                dicMstRefcd[broken[0]] = mst;
                            }
                        }
                    }
                }
                else
                {
                    //マスタ情報の取得に失敗しました。
                    Log4e.err("約定日一覧", string.Format("取得エラー({0})", request.GetException()));
                    MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log4e.err("約定日一覧", $"取得エラー({ex.Message})");
                //マスタ情報の取得に失敗しました。
                MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // メール送信
                Program.ShowError(ex, "約定日一覧取得エラー");
                return false;
            }

            return true;
        }
        /// <summary>
        /// 銘柄管理マスタ情報の取得
        /// </summary>
        /// <returns></returns>
        public List<MstRefcd> GetRefMst()
        {
            // Returns struct copies ordered by dispnum. The list is a snapshot, so later
            // dictionary changes do not appear in it.
            List<MstRefcd> list = new List<MstRefcd>();

            // 表示順に並び替えて取得
            foreach (var d in dicMstRefcd.OrderBy(x => x.Value.dispnum))
            {
                list.Add(d.Value);
            }
            return list;
        }
        /// <summary>
        /// 銘柄管理マスタ情報の取得
        /// </summary>
        /// <returns></returns>
        public MstRefcd GetRefMst(string refcd)
        {
            // A missing or null code yields a default MstRefcd with null strings and zero numbers.
            // Callers test refcd for emptiness instead of catching an exception.
            MstRefcd mst = new MstRefcd();

            if (refcd == null) return mst;

            if (dicMstRefcd.ContainsKey(refcd))
            {
                mst = dicMstRefcd[refcd];
            }
            return mst;
        }

        /// <summary>
        /// 課金ユーザーで参照できる銘柄のみの参照
        /// </summary>
        /// <param name="refcd"></param>
        /// <returns></returns>
        public MstRefcd GetQuoteRefMst(string refcd)
        {
            // Same lookup as GetRefMst(string). dicMstRefcd already holds only rows allowed by
            // mstUsrId.inv plus the USDJPY code, and no further filter is applied here.
            MstRefcd mst = new MstRefcd();

            if (refcd == null) return mst;

            if (dicMstRefcd.ContainsKey(refcd))
            {
                mst = dicMstRefcd[refcd];
            }
            return mst;
        }

        /// <summary>
        /// 約定日情報の更新
        /// </summary>
        /// <param name="refcd">照会コード</param>
        /// <param name="tdate">約定日(YYYYMMDD)</param>
        public void UpdateTradeDate(string refcd, string tdate)
        {
            // 日付フォーマットが約定日でなければなにもせず
            if (tdate.Length != 8)                               // 長さはあっているか
                return;
            DateTime date;
            // Slashes are inserted to turn YYYYMMDD into YYYY/MM/DD for DateTime.TryParse, so
            // eight-character text that is not a real date is ignored.
            if (!DateTime.TryParse(tdate.Insert(6, "/").Insert(4, "/"), out date))      // 日付としてフォーマットはあっているか
                return;
            // Both sides are compared as integers, so only a later date moves tdate forward, and
            // an equal or older date is ignored. refcd must already be in dicMstRefcd with numeric
            // tdate, or the indexer or int.Parse throws.
            if (int.Parse(dicMstRefcd[refcd].tdate) < int.Parse(tdate))
            {
                MstRefcd mst = GetRefMst(refcd);
                mst.tdate = tdate;
                dicMstRefcd[refcd] = mst;
            }
        }

        /// <summary>
        /// 約定日取得
        /// </summary>
        /// <param name="refcd">照会コード</param>
        /// <returns>約定日(YYYYMMDD)</returns>
        public string GetTradeDate(string refcd)
        {
            // Returns null for a code that is missing, because the default struct has no tdate.
            return GetRefMst(refcd).tdate;
        }

        /// <summary>
        /// 参照銘柄を検索
        /// </summary>
        /// <param name="tngrefcd"></param>
        /// <returns></returns>
        public MstRefcd GetRefTngRefMst(string tngrefcd)
        {
            MstRefcd mst = new MstRefcd();
            try
            {
                // Picks an instrument whose tngrefcd equals the argument and that has at least one
                // chart-interval flag set. Dictionary enumeration order decides which one when
                // several match.
                mst = dicMstRefcd.ToList().Where(x => {
                    if (x.Value.tngrefcd.Trim() != "")
                    {
                        if (x.Value.tngrefcd == tngrefcd)
                        {
                            if (x.Value.chtday || x.Value.chtweek || x.Value.chtmon || x.Value.chttick || x.Value.chtmin)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }).FirstOrDefault().Value;
            }
            catch (Exception e)
            {
                // An exception inside the search is only logged. mst keeps its default value, and
                // the fallback below still runs.
                Log4e.err("GetRefTngRefMst", $"取得エラー({e.Message})");
            }

            // With no match, FirstOrDefault returns a default pair whose struct has a null refcd.
            // That sends the search to a direct lookup using the same code as a refcd.
            if (string.IsNullOrEmpty(mst.refcd))
            {
                mst = GetRefMst(tngrefcd);
            }
            return mst;
        }

        /// <summary>
        /// 営業日カレンダー情報の取得
        /// </summary>
        /// <returns></returns>
        private bool RequestMstBcal()
        {
            try
            {
                // 画面表示
                Program.loginDlg.ShowProgressMsg("マスタ取得中（営業日カレンダー）...");

                // LastUpdate is taken from the local mst_bcal table through
                // LocalStorage.GetLastUpdate. It is sent along with ReferenceCode "ALL" and Year
                // "0000".
                string lastUpdate = LocalStorage.GetLastUpdate(LocalStorage.GetDbPath(LocalStorage.SelectDB.MASTER), "mst_bcal", "");

                // 送信データを作成
                ConcurrentDictionary<string, string> SendDatas = new ConcurrentDictionary<string, string>();
                SendDatas.TryAdd("DataType", "GCI");
                SendDatas.TryAdd("UserCode", encrypt_userid);
                SendDatas.TryAdd("Password", encrypt_password);
                SendDatas.TryAdd("ReferenceCode", "ALL");
                SendDatas.TryAdd("Year", "0000");
                SendDatas.TryAdd("LastUpdate", lastUpdate);

                HttpRequest request = new HttpRequest();
                if (request.PostRequestTxt(HttpRequest.REQMODE.MASTER, SendDatas, "UTF-8"))
                {
                    List<string> responseLines = request.GetResult();
                    // 送受信データ件数が正しいかチェック
                    string[] retkeys = null;
                    if (!request.CheckHeader(responseLines.First(), "CLI", ref retkeys))
                    {
                        Log4e.err("カレンダーマスタ", string.Format("取得エラー({0} : {1})", retkeys[3], retkeys[4]));
                        MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    // 取得データがあればローカルデータベースを更新する。
                    if (0 < int.Parse(retkeys[5]))
                    {
                        // The row count for this reply is read from retkeys[5], whereas most other
                        // requests here read it from retkeys[3].
                        localStorage.UpdateMstBcal(responseLines);
                    }
                }
                else
                {
                    //マスタ情報の取得に失敗しました。
                    Log4e.err("カレンダーマスタ", string.Format("取得エラー({0})", request.GetException()));
                    MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log4e.err("カレンダーマスタ", $"取得エラー({ex.Message})");
                MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // メール送信
                Program.ShowError(ex, "カレンダーマスタ取得エラー");
                return false;
            }

            return true;
        }
        /// <summary>
        /// 営業日カレンダー情報の取得
        /// </summary>
        /// <returns></returns>
        public bool ReadMstBcal()
        {
            string filepath = LocalStorage.GetDbPath(LocalStorage.SelectDB.MASTER);
            var connectionStringsBuilder = new SQLite.SQLiteConnectionStringBuilder { DataSource = filepath, Version = 3 };
            using (var cnn = new SQLite.SQLiteConnection(connectionStringsBuilder.ToString()))
            {
                cnn.Open();
                using (var cmd = new SQLite.SQLiteCommand(cnn))
                {
                    // カレンダーマスタの内容をDictionary型で保存
                    cmd.CommandText =
                      "SELECT * FROM mst_bcal ORDER BY refcd, clyear, clmonth";
                    // Rows arrive sorted by refcd, year and month, so each code's rows are
                    // contiguous. The loop collects a list until refcd changes, then stores it.
                    using (SQLite.SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        string refcd = "";
                        MstBcal mst;
                        List<MstBcal> listNext = new List<MstBcal>();
                        while (reader.Read())
                        {
                            if (refcd == "")
                            {
                                refcd = reader["refcd"].ToString();
                            }
                            // A change of code stores the finished list. TryAdd keeps an existing
                            // key, so this relies on dicMstBcal having been cleared before the
                            // read.
                            if (refcd != reader["refcd"].ToString())
                            {
                                dicMstBcal.TryAdd(refcd, listNext);
                                listNext = new List<MstBcal>();
                                refcd = reader["refcd"].ToString();
                            }
                            mst = new MstBcal();
                            mst.refcd = reader["refcd"].ToString();
                            mst.clyear = reader["clyear"].ToString();
                            mst.clmonth = reader["clmonth"].ToString();
                            mst.clday = reader["clday"].ToString();
                            mst.ldate = reader["ldate"].ToString();

                            listNext.Add(mst);
                        }
                        // The last code's list is stored after the loop ends. An empty table adds
                        // nothing.
                        if (0 < listNext.Count())
                        {
                            dicMstBcal.TryAdd(refcd, listNext);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 指定日が営業日かどうかを求める
        /// </summary>
        /// <param name="refcd">銘柄コード</param>
        /// <param name="date">日付</param>
        /// <returns>指定日が営業日か</returns>
        public bool IsOpenDate(string refcd, string date)
        {
            // 日付フォーマットが違えばなにもせず
            if (date.Length != 8)                                     // 長さはあっているか
                return false;
            // Only the length of date is checked. A non-numeric day part throws later from
            // int.Parse.
            if (!dicMstBcal.ContainsKey(refcd)) return false;     // 銘柄にデータが入っているか

            bool res = false;

            // Scans months in list order and stops at the first entry matching the date's year and
            // month. No matching month leaves res false.
            foreach (MstBcal cal in dicMstBcal[refcd])
            {
                if (cal.clyear == date.Substring(0, 4) && cal.clmonth == date.Substring(4, 2))
                {
                    // Day digits "15" select clday index 14. '0' gives true and '1' gives false;
                    // any other character also leaves false, because the loop breaks without
                    // setting res.
                    string nmb = cal.clday.Substring(int.Parse(date.Substring(6, 2)) - 1, 1);
                    if (nmb == "0")
                    {
                        res = true;
                        break;
                    }

                    if (nmb == "1")
                    {
                        res = false;
                        break;
                    }
                    break;
                }
            }

            return res;
        }

        /// <summary>
        /// 指定日から指定営業日後の日付（日付移動用）
        /// </summary>
        /// <param name="refcd">銘柄コード</param>
        /// <param name="date">開始日付</param>
        /// <param name="nDay">移動日数</param>
        /// <returns>指定日から指定営業日後</returns>
        public string NextOpenDate(string refcd, string date, int nDay)
        {
            // 日付フォーマットが違えばなにもせず
            if (date.Length != 8)                                     // 長さはあっているか
                return "";
            if (!dicMstBcal.ContainsKey(refcd)) return "";     // 銘柄にデータが入っているか

            // idx is the start month's position in the code's list. Later steps move it by one to
            // reach neighbouring entries, so the list must hold consecutive months.
            int idx = -1;
            // 検索開始位置を求める
            for (int i = 0; i < dicMstBcal[refcd].Count; i++)
            {
                MstBcal cal = dicMstBcal[refcd][i];
                if (cal.clyear == date.Substring(0, 4) && cal.clmonth == date.Substring(4, 2))
                {
                    idx = i;
                    break;
                }
            }

            if (idx == -1) return "";

            // curDay is zero-based, so day "10" gives 9. back counts the open days still to pass,
            // using the absolute value of nDay, and its sign is not used.
            int curDay = int.Parse(date.Substring(6, 2)) - 1;
            int back = nDay < 0 ? nDay * -1 : nDay;

            string ymd = "";
            // サーチ開始
            do
            {
                // Leaving the list bounds ends the search while ymd is still "", so the caller
                // receives an empty string.
                if (idx < 0 || idx >= dicMstBcal[refcd].Count)
                {
                    Console.WriteLine("カレンダー情報の範囲外が指定されています。");
                    break;
                }
                MstBcal cal = dicMstBcal[refcd][idx];
                bool monthChanged = false;
                // Each inner step moves one day in nDay's direction and counts it only when clday
                // has '0' there. Example: from day 10 with nDay 2 and clday[10..12] = '1','0','0',
                // the steps land on 10, 11 and 12, back goes 2, 1, 0, and the result day is 13.
                do
                {
                    // 積極的に移動
                    curDay += (0 <= nDay ? 1 : -1);
                    // Stepping before the first day moves to the previous month and sets curDay to
                    // 31, so the next decrement lands on index 30, the 31st.
                    if (0 > curDay)
                    {
                        curDay = 31;
                        idx--;
                        monthChanged = true;
                        break;
                    }

                    // Stepping past index 30 moves to the next month and sets curDay to -1, so the
                    // next increment lands on index 0, the 1st.
                    if (30 < curDay)
                    {
                        curDay = -1;
                        idx++;
                        monthChanged = true;
                        break;
                    }

                    back += (cal.clday[curDay] == '0' ? -1 : 0);
                }
                while (back != 0);

                // After a month change ymd stays empty, so the outer loop reloads cal for the new
                // idx and keeps the same back count. The day number is padded to two digits.
                if (!monthChanged)
                    ymd = string.Format("{0:D4}{1:D2}{2:D2}", cal.clyear, cal.clmonth, (curDay + 1));
            }
            while (ymd == "");

            return ymd;

        }

        /// <summary>
        /// 月初営業日
        /// </summary>
        /// <param name="refcd">銘柄コード</param>
        /// <param name="date">日付</param>
        /// <returns>月初営業日</returns>
        public string MonthInitOpenDate(string refcd, string date)
        {
            // 日付フォーマットが違えばなにもせず
            if (date.Length != 8)                                     // 長さはあっているか
                return "";
            if (!dicMstBcal.ContainsKey(refcd)) return "";     // 銘柄にデータが入っているか

            string ymd = "";

            // Finds the first '0' in the matching month's clday and builds YYYYMMDD from the
            // stored year and month with a two-digit day. A first '0' at index 2 gives day "03",
            // and a month with no '0' returns "".
            foreach (MstBcal cal in dicMstBcal[refcd])
            {
                if (cal.clyear == date.Substring(0, 4) && cal.clmonth == date.Substring(4, 2))
                {
                    for (int i = 0; i < cal.clday.Length; i++)
                    {
                        if (cal.clday[i] == '0')
                        {
                            ymd = cal.clyear + cal.clmonth + (i + 1).ToString("00");
                            break;
                        }
                    }
                }
            }


            return ymd;
        }

        /// <summary>
        /// 限月情報の取得
        /// </summary>
        /// <returns></returns>
        private bool RequestMstDlvm()
        {
            try
            {
                // 画面表示
                Program.loginDlg.ShowProgressMsg("マスタ取得中（限月管理）...");

                // LastUpdate comes from the local mst_dlvm table through
                // LocalStorage.GetLastUpdate.
                string lastUpdate = LocalStorage.GetLastUpdate(LocalStorage.GetDbPath(LocalStorage.SelectDB.MASTER), "mst_dlvm", "");

                // 送信データを作成
                ConcurrentDictionary<string, string> SendDatas = new ConcurrentDictionary<string, string>();
                SendDatas.TryAdd("DataType", "GDI");
                SendDatas.TryAdd("UserCode", encrypt_userid);
                SendDatas.TryAdd("Password", encrypt_password);
                SendDatas.TryAdd("ReferenceCode", "ALL");
                SendDatas.TryAdd("LastUpdate", lastUpdate);

                HttpRequest request = new HttpRequest();
                if (request.PostRequestTxt(HttpRequest.REQMODE.MASTER, SendDatas, "UTF-8"))
                {
                    List<string> responseLines = request.GetResult();
                    // 送受信データ件数が正しいかチェック
                    string[] retkeys = null;
                    if (!request.CheckHeader(responseLines.First(), "DMI", ref retkeys))
                    {
                        Log4e.err("限月マスタ", string.Format("取得エラー({0} : {1})", retkeys[3], retkeys[4]));
                        MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    // 取得データがあればローカルデータベースを更新する。
                    if (0 < int.Parse(retkeys[4]))
                    {
                        // The row count for this reply is read from retkeys[4].
                        localStorage.UpdateMstDlvm(responseLines);
                    }
                }
                else
                {
                    //マスタ情報の取得に失敗しました。
                    Log4e.err("限月マスタ", string.Format("取得エラー({0})", request.GetException()));
                    MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log4e.err("限月マスタ", $"取得エラー({ex.Message})");
                MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // メール送信
                Program.ShowError(ex, "限月マスタ取得エラー");
                return false;
            }

            return true;
        }
        /// <summary>
        /// 限月情報の取得
        /// </summary>
        /// <returns></returns>
        public bool ReadMstDlvm()
        {
            string filepath = LocalStorage.GetDbPath(LocalStorage.SelectDB.MASTER);
            var connectionStringsBuilder = new SQLite.SQLiteConnectionStringBuilder { DataSource = filepath, Version = 3 };
            using (var cnn = new SQLite.SQLiteConnection(connectionStringsBuilder.ToString()))
            {
                cnn.Open();
                using (var cmd = new SQLite.SQLiteCommand(cnn))
                {
                    // 限月マスタの内容をDictionary型で保存
                    cmd.CommandText =
                      "SELECT * FROM mst_dlvm ORDER BY refcd, dlvm";
                    // Same grouping as ReadMstBcal. Rows ordered by refcd and then dlvm are
                    // collected until the code changes, and TryAdd keeps earlier keys, so
                    // dicMstDlvm must be cleared before a reload.
                    using (SQLite.SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        string refcd = "";
                        List<MstDlvm> listNext = new List<MstDlvm>();
                        while (reader.Read())
                        {
                            if (refcd == "")
                            {
                                refcd = reader["refcd"].ToString();
                            }
                            if (refcd != reader["refcd"].ToString())
                            {
                                dicMstDlvm.TryAdd(refcd, listNext);
                                listNext = new List<MstDlvm>();
                                refcd = reader["refcd"].ToString();
                            }
                            MstDlvm mst;
                            mst = new MstDlvm();
                            mst.refcd = reader["refcd"].ToString();
                            mst.dlvm = reader["dlvm"].ToString();
                            mst.firsttrade = reader["firsttrade"].ToString();
                            mst.lasttrade = reader["lasttrade"].ToString();
                            mst.finalsett = reader["finalsett"].ToString();
                            mst.ldate = reader["ldate"].ToString();

                            listNext.Add(mst);
                        }
                        if (0 < listNext.Count())
                        {
                            dicMstDlvm.TryAdd(refcd, listNext);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 指定日に限月交代する返済限月情報の取得
        /// </summary>
        /// <param name="refcd"></param>
        /// <returns></returns>
        public List<MstDlvm> OpenDlvm(string refcd, string date, bool limit = true)
        {
            List<MstDlvm> res = new List<MstDlvm>();

            // 日付フォーマットが違えばなにもせず
            if (date.Length != 8)                                     // 長さはあっているか
                return res;
            // A null refcd returns an empty list rather than reaching ContainsKey, which does not
            // accept a null key.
            if (refcd == null || !dicMstDlvm.ContainsKey(refcd)) return res;     // 銘柄にデータが入っているか

            int usrDlvmCount = 0;
            // Walks delivery months in dlvm order and keeps those whose trading window contains
            // date, both ends inclusive. The string comparison follows date order because all
            // three values are eight digits.
            foreach (MstDlvm dlvm in dicMstDlvm[refcd])
            {
                if (dlvm.firsttrade.CompareTo(date) <= 0 && date.CompareTo(dlvm.lasttrade) <= 0)
                {
                    res.Add(dlvm);
                    if (limit)
                    {
                        // With limit set, collection stops once the count reaches dlvmumax. The
                        // check comes after the increment, so a dlvmumax of zero or less still
                        // returns one month.
                        if (++usrDlvmCount >= Program.masterStorage.mstUsrId.dlvmumax) break;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// 海外中心限月情報の取得
        /// </summary>
        /// <returns></returns>
        public bool RequestMstMjDlvm()
        {
            try
            {
                // 画面表示
                Program.loginDlg.ShowProgressMsg("マスタ取得中（海外中心限月）...");

                LocalStorage.GetDbPath(LocalStorage.SelectDB.MASTER);

                // 送信データを作成
                ConcurrentDictionary<string, string> SendDatas = new ConcurrentDictionary<string, string>();
                SendDatas.TryAdd("DataType", "GCD");
                SendDatas.TryAdd("UserCode", encrypt_userid);
                SendDatas.TryAdd("Password", encrypt_password);

                HttpRequest request = new HttpRequest();
                if (request.PostRequestTxt(HttpRequest.REQMODE.MASTER, SendDatas, "UTF-8"))
                {
                    List<string> responseLines = request.GetResult();
                    string[] retkeys = null;
                    if (!request.CheckHeader(responseLines.First(), "RCD", ref retkeys))
                    {
                        Log4e.err("海外中心限月情報", string.Format("取得エラー({0} : {1})", retkeys[3], retkeys[4]));
                        MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    // The list is cleared only after the header is accepted, so a rejected reply
                    // keeps the previous rows. An accepted reply with a zero count leaves it
                    // empty.
                    lstMstMjDlvm.Clear();
                    if (0 < int.Parse(retkeys[3]))
                    {
                        foreach (string responsLine in responseLines.Skip(1))
                        {
                            string[] broken;
                            MstMjDlvm mst;

                            broken = responsLine.Split(',');
                            mst = new MstMjDlvm();
                            mst.refcd = broken[0];
                            mst.dlvm = broken[1];
                            mst.ldate = broken[2];
                            lstMstMjDlvm.Add(mst);
                            Log4e.dbg("海外中心限月情報取得", $"{mst.refcd}, {mst.dlvm}");
                        }
                    }

                }
                else
                {
                    //マスタ情報の取得に失敗しました。
                    Log4e.err("海外中心限月情報", string.Format("取得エラー({0})", request.GetException()));
                    MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log4e.err("海外中心限月情報", $"取得エラー({ex.Message})");
                MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // メール送信
                Program.ShowError(ex, "海外中心限月マスタ取得エラー");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 中心限月銘柄マスタの取得
        /// </summary>
        /// <returns></returns>
        public bool RequestMstActBmst()
        {
            try
            {
                // 画面表示
                Program.loginDlg.ShowProgressMsg("マスタ取得中（中心限月銘柄マスタ）...");

                // 送信データを作成
                ConcurrentDictionary<string, string> SendDatas = new ConcurrentDictionary<string, string>();
                SendDatas.TryAdd("DataType", "GAB");
                SendDatas.TryAdd("UserCode", encrypt_userid);
                SendDatas.TryAdd("Password", encrypt_password);

                HttpRequest request = new HttpRequest();
                if (request.PostRequestTxt(HttpRequest.REQMODE.MASTER, SendDatas, "UTF-8"))
                {
                    List<string> responseLines = request.GetResult();
                    string[] retkeys = null;
                    if (!request.CheckHeader(responseLines.First(), "RAB", ref retkeys))
                    {
                        Log4e.err("中心限月銘柄マスタ情報", string.Format("取得エラー({0} : {1})", retkeys[3], retkeys[4]));
                        MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    // Cleared only after an accepted header, like lstMstMjDlvm. Each row then
                    // needs ten columns with numeric fifth, sixth and tenth columns.
                    lstMstActBmst.Clear();
                    if (0 < int.Parse(retkeys[3]))
                    {
                        foreach (string responsLine in responseLines.Skip(1))
                        {
                            string[] broken;
                            MstActBmst mst;

                            broken = responsLine.Split(',');
                            mst = new MstActBmst();
                            mst.refcd = broken[0];
                            mst.is_valid = (broken[1].ToString() == "t" ? true : false);
                            mst.is_takedlvm = (broken[2].ToString() == "t" ? true : false);
                            mst.is_ichidai = (broken[3].ToString() == "t" ? true : false);
                            mst.daysess_type = int.Parse(broken[4].ToString());
                            mst.act_cond = int.Parse(broken[5].ToString());
                            mst.takedlvm = broken[6];
                            mst.chg_start = broken[7];
                            mst.chg_end = broken[8];
                            mst.act_status = int.Parse(broken[9].ToString());
                            lstMstActBmst.Add(mst);
                            Log4e.inf("中心限月銘柄マスタ情報取得", $"{mst.refcd}");
                        }
                    }
                }
                else
                {
                    //マスタ情報の取得に失敗しました。
                    Log4e.err("中心限月銘柄マスタ情報", string.Format("取得エラー({0})", request.GetException()));
                    MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log4e.err("中心限月銘柄マスタ情報", $"取得エラー({ex.Message})");
                MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // メール送信
                Program.ShowError(ex, "中心限月銘柄マスタ取得エラー");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 中心限月交代マスタの取得
        /// </summary>
        /// <param name="refcd">null(Default)のときは全てを取得する。それ以外は照会コードを指定する</param>
        /// <returns></returns>
        public bool RequestMstActDlvm(string refcd = null)
        {
            try
            {
                // 画面表示
                if (refcd != null)
                {
                    Program.loginDlg.ShowProgressMsg($"マスタ取得中（中心限月交代マスタ）... {refcd}");
                }
                else
                {
                    Program.loginDlg.ShowProgressMsg($"マスタ取得中（中心限月交代マスタ）...");
                }

                // 送信データを作成
                ConcurrentDictionary<string, string> SendDatas = new ConcurrentDictionary<string, string>();
                SendDatas.TryAdd("DataType", "GAD");
                SendDatas.TryAdd("UserCode", encrypt_userid);
                SendDatas.TryAdd("Password", encrypt_password);
                // ReferenceCode starts empty for a full fetch and is replaced by refcd when one is
                // given.
                SendDatas.TryAdd("LastUpdate","");
                SendDatas.TryAdd("ReferenceCode", "");

                // 指定銘柄取得
                if (refcd != null) SendDatas["ReferenceCode"] = refcd;

                HttpRequest request = new HttpRequest();
                if (request.PostRequestTxt(HttpRequest.REQMODE.MASTER, SendDatas, "UTF-8"))
                {
                    List<string> responseLines = request.GetResult();
                    string[] retkeys = null;
                    if (!request.CheckHeader(responseLines.First(), "RAD", ref retkeys))
                    {
                        Log4e.err("中心限月交代マスタ情報", string.Format("取得エラー({0} : {1})", retkeys[3], retkeys[4]));
                        MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    // Only a full fetch clears every code. A single-code fetch replaces just the
                    // codes present in the reply and leaves all others.
                    if (refcd == null)
                    {
                        // クリア
                        dicMstActDlvm.Clear();
                    }
                    if (0 < int.Parse(retkeys[3]))
                    {
                        string bfRefcd = "";
                        List<MstActDlvm> mstList = new List<MstActDlvm>();
                        foreach (string responsLine in responseLines.Skip(1))
                        {
                            string[] broken;
                            MstActDlvm mst;

                            broken = responsLine.Split(',');
                            // Rows must be grouped by refcd. When the code changes, the finished
                            // list replaces any earlier list for that code through TryRemove and
                            // then TryAdd, so a code split across two runs keeps only its last
                            // run.
                            if (bfRefcd != "" && bfRefcd != broken[0])
                            {
                                List<MstActDlvm> temp;
                                dicMstActDlvm.TryRemove(bfRefcd, out temp);
                                dicMstActDlvm.TryAdd(bfRefcd, mstList);
                                mstList = new List<MstActDlvm>();
                            }

                            mst = new MstActDlvm();
                            mst.refcd = broken[0];
                            mst.dlvm = broken[1];
                            mst.starttrade = broken[2];
                            mst.startdate = broken[3];
                            mst.starttime = broken[4];
                            mst.endtrade = broken[5];
                            mst.enddate = broken[6];
                            mst.endtime = broken[7];
                            mstList.Add(mst);
                            bfRefcd = broken[0];
                            Log4e.inf("中心限月交代マスタ情報取得", $"{mst.refcd}, {mst.dlvm}");
                        }
                        // Stores the last group, which the loop itself never flushes.
                        if (0 < mstList.Count())
                        {
                            List<MstActDlvm> temp;
                            dicMstActDlvm.TryRemove(bfRefcd, out temp);
                            dicMstActDlvm.TryAdd(bfRefcd, mstList);
                        }
                    }
                }
                else
                {
                    //マスタ情報の取得に失敗しました。
                    Log4e.err("中心限月交代マスタ情報", string.Format("取得エラー({0})", request.GetException()));
                    MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log4e.err("中心限月交代マスタ情報", $"取得エラー({ex.Message})");
                MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // メール送信
                Program.ShowError(ex, "中心限月交代マスタ取得エラー");
                return false;
            }

            return true;
        }


        /// <summary>
        /// ジャンル情報の取得
        /// </summary>
        /// <returns></returns>
        private bool RequestMstGccd()
        {
            try
            {
                // 画面表示
                Program.loginDlg.ShowProgressMsg("マスタ取得中（ジャンル・カテゴリー）...");

                // 送信データを作成
                ConcurrentDictionary<string, string> SendDatas = new ConcurrentDictionary<string, string>();
                SendDatas.TryAdd("DataType", "GGC");
                SendDatas.TryAdd("UserCode", encrypt_userid);
                SendDatas.TryAdd("Password", encrypt_password);

                HttpRequest request = new HttpRequest();
                if (request.PostRequestTxt(HttpRequest.REQMODE.MASTER, SendDatas, "UTF-8"))
                {
                    List<string> responseLines = request.GetResult();
                    string[] retkeys = null;
                    if (!request.CheckHeader(responseLines.First(), "RGC", ref retkeys))
                    {
                        Log4e.err("ジャンル・カテゴリーマスタ", string.Format("取得エラー({0} : {1})", retkeys[3], retkeys[4]));
                        MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    // Rows are appended, relying on Initial's Clear to avoid duplicates.
                    foreach (string responsLine in responseLines.Skip(1))
                    {
                        string[] broken;
                        MstGccd mst;

                        broken = responsLine.Split(',');
                        mst = new MstGccd();
                        mst.gccd1 = broken[0];
                        mst.gccd3 = broken[1];
                        mst.gcname = broken[2];
                        mst.ldate = broken[3];
                        // Column 3 holds ldate and column 4 holds dispnum, the reverse of the
                        // struct's declaration order.
                        mst.dispnum = int.Parse(broken[4]);
                        // Any column text other than "1", including "t", becomes '0'.
                        mst.sprint = (broken[5] == "1" ? '1' : '0');
                        lstMstGccd.Add(mst);
                    }
                }
                else
                {
                    //マスタ情報の取得に失敗しました。
                    Log4e.err("ジャンル・カテゴリーマスタ", string.Format("取得エラー({0})", request.GetException()));
                    MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log4e.err("ジャンル・カテゴリーマスタ", $"取得エラー({ex.Message})");
                MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // メール送信
                Program.ShowError(ex, "ジャンル・カテゴリーマスタ取得エラー");
                return false;
            }

            return true;
        }

        /// <summary>
        /// ジャンル名称取得
        /// </summary>
        /// <param name="gccd1">分類</param>
        /// <param name="gccd3">属性</param>
        /// <returns></returns>
        public string GetGcname(string gccd1, string gccd3)
        {
            // Linear search returning the first name that matches both codes, or "" when none
            // does.
            foreach (MstGccd ws in lstMstGccd)
            {
                if (ws.gccd1 == gccd1 && ws.gccd3 == gccd3)
                {
                    return ws.gcname;
                }
            }

            return "";
        }

        /// <summary>
        /// 保有日数抹消
        /// </summary>
        /// <returns></returns>
        public bool DeleteStkData()
        {
            // Delegates both purges to LocalStorage and always reports true.
            localStorage.DeleteStkData();
            localStorage.DeleteLtrlhist();

            return true;
        }
        /// <summary>
        /// 保有日数
        /// </summary>
        /// <returns></returns>
        private bool RequestMstStkData()
        {
            try
            {
                // 画面表示
                Program.loginDlg.ShowProgressMsg("マスタ取得中（銘柄データ保有日数）...");
                // LastUpdate comes from the local mst_stkdata table.
                string lastUpdate = LocalStorage.GetLastUpdate(LocalStorage.GetDbPath(LocalStorage.SelectDB.MASTER), "mst_stkdata", "");

                // 送信データを作成
                ConcurrentDictionary<string, string> SendDatas = new ConcurrentDictionary<string, string>();
                SendDatas.TryAdd("DataType", "GSD");
                SendDatas.TryAdd("UserCode", encrypt_userid);
                SendDatas.TryAdd("Password", encrypt_password);
                SendDatas.TryAdd("LastUpdate", lastUpdate);

                HttpRequest request = new HttpRequest();
                if (request.PostRequestTxt(HttpRequest.REQMODE.MASTER, SendDatas, "UTF-8"))
                {
                    List<string> responseLines = request.GetResult();
                    string[] retkeys = null;
                    if (!request.CheckHeader(responseLines.First(), "RSD", ref retkeys))
                    {
                        Log4e.err("銘柄保有日数マスタ", string.Format("取得エラー({0} : {1})", retkeys[3], retkeys[4]));
                        MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    // LocalStorage is called with the whole reply only when the count in
                    // retkeys[3] is above zero.
                    if (0 < int.Parse(retkeys[3]))
                    {
                        localStorage.UpdateMstStkData(responseLines);
                    }
                }
                else
                {
                    //マスタ情報の取得に失敗しました。
                    Log4e.err("銘柄保有日数マスタ", string.Format("取得エラー({0})", request.GetException()));
                    MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log4e.err("銘柄保有日数マスタ", $"取得エラー({ex.Message})");
                //マスタ情報の取得に失敗しました。
                MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // メール送信
                Program.ShowError(ex, "銘柄保有日数マスタ取得エラー");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 最新のマスタ情報を取得
        /// </summary>
        /// <returns></returns>
        protected bool UpdateMaster()
        {
            // 銘柄管理
            Log4e.inf("起動", "銘柄管理マスタ取得開始");
            // The order of the seven fetches is fixed, and the first failure aborts. The first
            // four only write SQLite through LocalStorage, which is why Initial calls
            // ReadLocalMaster afterwards.
            if (!RequestMstRefcd())
            {
                return false;
            }
            Log4e.inf("起動", "銘柄管理マスタ取得終了");

            // 限月管理マスタ
            Log4e.inf("起動", "限月マスタ取得開始");
            if (!RequestMstDlvm())
            {
                return false;
            }
            Log4e.inf("起動", "限月マスタ取得終了");

            // 営業日カレンダー
            Log4e.inf("起動", "カレンダーマスタ取得開始");
            if (!RequestMstBcal())
            {
                return false;
            }
            Log4e.inf("起動", "カレンダーマスタ取得終了");

            // 銘柄データ保有日数
            Log4e.inf("起動", "銘柄データ保有日数取得開始");
            if (!RequestMstStkData())
            {
                return false;
            }
            Log4e.inf("起動", "銘柄データ保有日数取得終了");

            // 海外中心限月情報
            Log4e.inf("起動", "海外中心限月情報取得開始");
            if (!RequestMstMjDlvm())
            {
                return false;
            }
            Log4e.inf("起動", "海外中心限月情報取得終了");

            // 中心限月銘柄マスタ
            Log4e.inf("起動", "中心限月銘柄マスタ情報取得開始");
            if (!RequestMstActBmst())
            {
                return false;
            }
            Log4e.inf("起動", "中心限月銘柄マスタ情報取得終了");

            // 中心限月交代マスタ
            Log4e.inf("起動", "中心限月交代マスタ情報取得開始");
            if (!RequestMstActDlvm())
            {
                return false;
            }
            Log4e.inf("起動", "中心限月交代マスタ情報取得終了");

            return true;
        }

        /// <summary>
        /// ローカルマスタ読込
        /// </summary>
        /// <returns></returns>
        public bool ReadLocalMaster()
        {
            // The three read results are ignored, and the method always returns true. An SQLite or
            // parse exception inside them propagates to the caller.
            Log4e.inf("起動", "Sqliiteから銘柄マスタを取得開始");
            ReadMstRefcd();
            Log4e.inf("起動", "Sqliiteから銘柄マスタを取得終了");

            Log4e.inf("起動", "Sqliiteから限月マスタを取得開始");
            ReadMstDlvm();
            Log4e.inf("起動", "Sqliiteから限月マスタを取得終了");

            Log4e.inf("起動", "Sqliiteからカレンダーマスタを取得開始");
            ReadMstBcal();
            Log4e.inf("起動", "Sqliiteからカレンダーマスタを取得終了");

            return true;
        }

        /// <summary>
        /// ユーザRGB設定情報情報の取得
        /// </summary>
        /// <returns></returns>
        private bool RequestUserRgb(string colorid)
        {
            try
            {
                // 画面表示
                Program.loginDlg.ShowProgressMsg("マスタ取得中（色設定）...");

                // 送信データを作成
                ConcurrentDictionary<string, string> SendDatas = new ConcurrentDictionary<string, string>();
                SendDatas.TryAdd("DataType", "GUS");
                SendDatas.TryAdd("UserCode", encrypt_userid);
                SendDatas.TryAdd("Password", encrypt_password);
                SendDatas.TryAdd("ColorId", colorid);

                HttpRequest request = new HttpRequest();
                if (request.PostRequestTxt(HttpRequest.REQMODE.MASTER, SendDatas, "UTF-8"))
                {
                    List<string> responseLines = request.GetResult();
                    string[] retkeys = null;
                    if (!request.CheckHeader(responseLines.First(), "RUS", ref retkeys))
                    {
                        Log4e.err("色設定情報", string.Format("取得エラー({0} : {1})", retkeys[3], retkeys[4]));
                        MessageBox.Show("色設定情報情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    UserRgb mst;
                    // The new list is built in full before colorCnfs is touched, so a parse
                    // exception leaves the earlier list for this id intact.
                    List<UserRgb> list = new List<UserRgb>();
                    foreach (string responsLine in responseLines.Skip(1))
                    {
                        string[] broken;
                        broken = responsLine.Split(',');
                        mst = new UserRgb();
                        mst.userid = broken[0].ToString();
                        mst.datatype = broken[1].ToString();
                        // The third column is cast from int to Master.DetailTypeNo without
                        // checking that it names a defined member.
                        mst.detailtype = (Master.DetailTypeNo)(int.Parse(broken[2].ToString()));
                        mst.ldate = broken[3].ToString();
                        // rgb always has RGB_COUNT_MAX slots. Columns from index 4 fill them in
                        // order and unfilled slots stay 0, so a 14-column line fills rgb[0] to
                        // rgb[9]. More than 24 columns overflow the array, and the exception fails
                        // the fetch.
                        mst.rgb = new int[RGB_COUNT_MAX];

                        int wk = 0;
                        for (int i = 4; i < broken.Length; i++)
                        {
                            mst.rgb[wk] = int.Parse(broken[i].ToString());
                            wk++;
                        }

                        list.Add(mst);
                    }

                    // データ削除
                    if (colorCnfs.ContainsKey(colorid))
                    {
                        List<UserRgb> temp;
                        colorCnfs.TryRemove(colorid, out temp);
                    }
                    colorCnfs.TryAdd(colorid, list);
                }
                else
                {
                    //色設定情報情報の取得に失敗しました。
                    Log4e.err("色設定情報", string.Format("取得エラー({0})", request.GetException()));
                    MessageBox.Show("色設定情報情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log4e.err("色設定情報", $"取得エラー({ex.Message})");
                //色設定情報情報の取得に失敗しました。
                MessageBox.Show("色設定情報情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // メール送信
                Program.ShowError(ex, "色設定情報取得エラー");
                return false;
            }

            return true;
        }

        /// <summary>
        /// ユーザRGB設定情報の更新
        /// </summary>
        /// <returns></returns>
        public bool UpdateServerUserRgb(string colorid)
        {
            try
            {
                // 送信データを作成
                ConcurrentDictionary<string, string> SendDatas = new ConcurrentDictionary<string, string>();
                SendDatas.TryAdd("DataType", "UUS");
                SendDatas.TryAdd("UserCode", encrypt_userid);
                SendDatas.TryAdd("Password", encrypt_password);
                SendDatas.TryAdd("ColorId", colorid);

                // The request body is built from the cached list, which GetUserRgbTrgUser fetches
                // first if it is missing or empty.
                StringBuilder sb = new StringBuilder();

                // 送信データを作成
                foreach (UserRgb rgb in GetUserRgbTrgUser(colorid))
                {
                    // Each row holds datatype, the numeric detail type and all RGB_COUNT_MAX
                    // values, tab-separated and ending with a newline, so every row has 22 fields.
                    sb.Append(string.Format("{0}\t{1}", rgb.datatype, (int)rgb.detailtype));
                    for (int i = 0; i < RGB_COUNT_MAX; i++)
                    {
                        sb.Append("\t");
                        sb.Append(rgb.rgb[i].ToString());
                    }
                    sb.Append("\n");
                }

                HttpRequest request = new HttpRequest();
                if (request.PostRequestUpdate(HttpRequest.REQMODE.MASTER, SendDatas, sb.ToString()))
                {
                    var lines = request.GetResult();
                    string[] retkeys = null;
                    // The save reply is checked against the same "RUS" header code that the GUS
                    // fetch returns.
                    if (!request.CheckHeader(lines.First(), "RUS", ref retkeys))
                    {
                        Log4e.err("色設定情報", string.Format("保存エラー({0} : {1})", retkeys[3], retkeys[4]));
                        MessageBox.Show("色設定情報情報の保存に失敗しました。\n\n再度実行して下さい。", "保存失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
                else
                {
                    Log4e.err("色設定情報", string.Format("保存エラー({0})", request.GetException()));
                    MessageBox.Show("色設定情報情報の保存に失敗しました。\n\n再度実行して下さい。", "保存失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log4e.err("色設定情報", $"保存エラー({ex.Message})");
                MessageBox.Show("色設定情報情報の保存に失敗しました。\n\n再度実行して下さい。", "保存失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // メール送信
                Program.ShowError(ex, "色設定情報保存エラー");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 指定ユーザの色設定情報を取得
        /// </summary>
        /// <param name="userid"></param>
        /// <returns></returns>
        public List<UserRgb> GetUserRgbTrgUser(string userid)
        {
            // Fetches on demand when the id is missing or its list is empty. If that fetch fails
            // for a missing id, the indexer below throws KeyNotFoundException.
            if (!colorCnfs.ContainsKey(userid) || colorCnfs[userid].Count == 0)
            {
                RequestUserRgb(userid);
            }

            return colorCnfs[userid];
        }

        /// <summary>
        /// 指定ユーザ・データ種別を指定した色設定情報を取得
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="datatype"></param>
        /// <returns></returns>
        public List<UserRgb> GetUserRgbTrgData(string userid, string datatype)
        {
            if (!colorCnfs.ContainsKey(userid) || colorCnfs[userid].Count == 0)
            {
                RequestUserRgb(userid);
            }

            // The id serves both as the colorCnfs key and as a filter on each row's userid column,
            // so rows whose userid differs from the key are excluded.
            return colorCnfs[userid].FindAll(x => x.userid == userid && x.datatype == datatype);
        }

        /// <summary>
        /// 指定ユーザ・データ種別・対象色種別を指定した色設定情報を取得
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="datatype"></param>
        /// <param name="detailtype"></param>
        /// <returns></returns>
        public UserRgb GetUserRgbTrgDetail(string userid, string datatype, Master.DetailTypeNo detailtype)
        {
            if (!colorCnfs.ContainsKey(userid) || colorCnfs[userid].Count == 0)
            {
                RequestUserRgb(userid);
            }

            // Find returns a default UserRgb, with null rgb, when nothing matches.
            return colorCnfs[userid].Find(x => x.userid == userid && x.datatype == datatype && x.detailtype == detailtype);
        }

        /// <summary>
        /// 指定ユーザ・データ種別・対象色種別を指定した色設定値を取得
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="datatype"></param>
        /// <param name="detailtype"></param>
        /// <param name="rgbno"></param>
        /// <returns></returns>
        public int GetUserRgbTrgNo(string userid, string datatype, Master.DetailTypeNo detailtype, Master.RGBNo rgbno)
        {
            if (!colorCnfs.ContainsKey(userid) || colorCnfs[userid].Count == 0)
            {
                RequestUserRgb(userid);
            }

            // rgbno is cast to an int index into rgb, so its value must be below RGB_COUNT_MAX.
            return colorCnfs[userid].Find(x => x.userid == userid && x.datatype == datatype && x.detailtype == detailtype).rgb[(int)rgbno];
        }

        /// <summary>
        /// 指定ユーザ・データ種別・対象色種別を指定した色を取得
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="datatype"></param>
        /// <param name="detailtype"></param>
        /// <param name="rgbno"></param>
        /// <returns></returns>
        public Color GetUserRgbTrgColor(string userid, string datatype, Master.DetailTypeNo detailtype, Master.RGBNo rgbno)
        {
            // Color.FromArgb(int) reads the value as packed 0xAARRGGBB, so the top byte is alpha,
            // and 0xFF0000FF gives opaque blue.
            return Color.FromArgb(GetUserRgbTrgNo(userid, datatype, detailtype, rgbno));
        }

        /// <summary>
        /// 文字マスタ情報の取得
        /// </summary>
        /// <returns></returns>
        private bool RequestMstLtrl()
        {
            try
            {
                // 画面表示
                Program.loginDlg.ShowProgressMsg("マスタ取得中（文字）...");

                // 送信データを作成
                ConcurrentDictionary<string, string> SendDatas = new ConcurrentDictionary<string, string>();
                SendDatas.TryAdd("DataType", "GLI");
                SendDatas.TryAdd("UserCode", encrypt_userid);
                SendDatas.TryAdd("Password", encrypt_password);

                HttpRequest request = new HttpRequest();
                if (request.PostRequestTxt(HttpRequest.REQMODE.MASTER, SendDatas, "UTF-8"))
                {
                    List<string> responseLines = request.GetResult();
                    // 送受信データ件数が正しいかチェック
                    string[] retkeys = null;
                    if (!request.CheckHeader(responseLines.First(), "RLI", ref retkeys))
                    {
                        Log4e.err("文字マスタ", string.Format("取得エラー({0} : {1})", retkeys[3], retkeys[4]));
                        MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    // TryAdd keeps the first row for a refcd. Initial clears dicMstLtrl
                    // beforehand, so no stale rows remain.
                    foreach (string responsLine in responseLines.Skip(1))
                    {
                        MstLtrl mst;
                        string[] broken;

                        // インスタンス取得
                        mst = new MstLtrl();

                        // Needs at least 46 columns. hlitem01 to hlitem32 map to indexes 8 to 39
                        // in order, and the last four fields use indexes 42 to 45.
                        broken = responsLine.Split(',');
                        mst.refcd = broken[0];
                        mst.valid = (broken[1] == "t" ? true : false);
                        mst.cxfxflg = broken[2];
                        mst.gccd1 = broken[3];
                        mst.gccd2 = broken[4];
                        mst.gccd3 = broken[5];
                        mst.selectcd = broken[6];
                        mst.ltrlname = broken[7];
                        mst.hlitem01 = broken[8];
                        mst.hlitem02 = broken[9];
                        mst.hlitem03 = broken[10];
                        mst.hlitem04 = broken[11];
                        mst.hlitem05 = broken[12];
                        mst.hlitem06 = broken[13];
                        mst.hlitem07 = broken[14];
                        mst.hlitem08 = broken[15];
                        mst.hlitem09 = broken[16];
                        mst.hlitem10 = broken[17];
                        mst.hlitem11 = broken[18];
                        mst.hlitem12 = broken[19];
                        mst.hlitem13 = broken[20];
                        mst.hlitem14 = broken[21];
                        mst.hlitem15 = broken[22];
                        mst.hlitem16 = broken[23];
                        mst.hlitem17 = broken[24];
                        mst.hlitem18 = broken[25];
                        mst.hlitem19 = broken[26];
                        mst.hlitem20 = broken[27];
                        mst.hlitem21 = broken[28];
                        mst.hlitem22 = broken[29];
                        mst.hlitem23 = broken[30];
                        mst.hlitem24 = broken[31];
                        mst.hlitem25 = broken[32];
                        mst.hlitem26 = broken[33];
                        mst.hlitem27 = broken[34];
                        mst.hlitem28 = broken[35];
                        mst.hlitem29 = broken[36];
                        mst.hlitem30 = broken[37];
                        mst.hlitem31 = broken[38];
                        mst.hlitem32 = broken[39];
                        mst.enddate = broken[40];
                        mst.lastdate = broken[41];
                        mst.gcname = broken[42];
                        mst.ref3img = broken[43];
                        mst.gcname3 = broken[44];
                        mst.prtltrlnum = broken[45];

                        dicMstLtrl.TryAdd(mst.refcd, mst);
                    }
                }
                else
                {
                    //マスタ情報の取得に失敗しました。
                    Log4e.err("文字マスタ", string.Format("取得エラー({0})", request.GetException()));
                    MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log4e.err("文字マスタ", $"取得エラー({ex.Message})");
                MessageBox.Show("必要なマスタ情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // メール送信
                Program.ShowError(ex, "文字マスタ取得エラー");
                return false;
            }

            return true;
        }

        /// <summary>
        /// チャート・アラート設定情報情報の取得
        /// </summary>
        /// <returns></returns>
        private bool RequestUserAlert()
        {
            try
            {
                // 画面表示
                Program.loginDlg.ShowProgressMsg("マスタ取得中（チャート・アラート設定）...");

                // 送信データを作成
                ConcurrentDictionary<string, string> SendDatas = new ConcurrentDictionary<string, string>();
                SendDatas.TryAdd("DataType", "GUA");
                SendDatas.TryAdd("UserCode", encrypt_userid);
                SendDatas.TryAdd("Password", encrypt_password);

                HttpRequest request = new HttpRequest();
                if (request.PostRequestTxt(HttpRequest.REQMODE.MASTER, SendDatas, "UTF-8"))
                {
                    List<string> responseLines = request.GetResult();
                    // 送受信データ件数が正しいかチェック
                    string[] retkeys = null;
                    if (!request.CheckHeader(responseLines.First(), "RUA", ref retkeys))
                    {
                        Log4e.err("チャートアラート設定情報", string.Format("取得エラー({0} : {1})", retkeys[3], retkeys[4]));
                        MessageBox.Show("チャートアラート設定情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    foreach (string responsLine in responseLines.Skip(1))
                    {
                        string[] broken;
                        UserAlert mst;

                        broken = responsLine.Split(',');
                        // 表示単位の変換
                        if (Program.masterStorage.dicMstRefcd.ContainsKey(broken[2]))
                        {
                            // Rows whose refcd has no instrument master are dropped. If
                            // DispDecpList yields 0.01 for the instrument's dispdecp, a server
                            // value of 12345 becomes an alertprc of 123.45.
                            var unitrate = Commons.DispDecpList[Program.masterStorage.dicMstRefcd[broken[2]].dispdecp];
                            mst = new UserAlert();
                            mst.userid = broken[0];
                            mst.ldate = broken[1];
                            mst.refcd = broken[2];
                            mst.dlvm = broken[3];
                            mst.setflg = broken[4];
                            mst.dispflg = broken[5];
                            mst.alertprc = Decimal.ToDouble(Convert.ToDecimal(broken[6]) * unitrate);
                            // Appended, relying on Initial's Clear, so a second call without
                            // clearing would duplicate alerts.
                            mstUsrAlt.Add(mst);
                        }
                    }
                }
                else
                {
                    //ユーザ情報の取得に失敗しました。
                    Log4e.err("チャートアラート設定情報", string.Format("取得エラー({0})", request.GetException()));
                    MessageBox.Show("チャートアラート設定情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log4e.err("チャートアラート設定情報", $"取得エラー({ex.Message})");
                MessageBox.Show("チャートアラート設定情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // メール送信
                Program.ShowError(ex, "チャートアラート設定情報取得エラー");
                return false;
            }

            return true;
        }
        /// <summary>
        /// チャート・アラート設定情報の更新
        /// </summary>
        /// <returns></returns>
        public bool UpdateServerUserAlert()
        {
            // Returns true without contacting the server when the list is null. An empty list is
            // still sent, with TblCount 0.
            if (mstUsrAlt == null)
            {
                return true;
            }

            try
            {
                // 送信データを作成
                ConcurrentDictionary<string, string> SendDatas = new ConcurrentDictionary<string, string>();
                SendDatas.TryAdd("DataType", "UUA");
                SendDatas.TryAdd("UserCode", encrypt_userid);
                SendDatas.TryAdd("Password", encrypt_password);
                // TblCount is the full list size, counted before rows without an instrument master
                // are skipped below.
                SendDatas.TryAdd("TblCount", mstUsrAlt.Count.ToString());

                StringBuilder sb = new StringBuilder();

                // 送信データを作成
                foreach (UserAlert alt in mstUsrAlt)
                {
                    if (Program.masterStorage.dicMstRefcd.ContainsKey(alt.refcd))
                    {
                        var unitrate = Commons.DispDecpList[Program.masterStorage.dicMstRefcd[alt.refcd].dispdecp];
                        // Reverses the read conversion: with a rate of 0.01, alertprc 123.45
                        // becomes 12345. The cast to int drops any fraction, so 123.456 also gives
                        // 12345.
                        sb.Append(string.Format("{0}\t{1}\t{2}\t{3}\t{4}", alt.refcd, alt.dlvm, alt.setflg, alt.dispflg, (int)(Convert.ToDecimal(alt.alertprc) / unitrate)));
                        sb.Append("\n");
                    }
                }

                HttpRequest request = new HttpRequest();
                if (request.PostRequestUpdate(HttpRequest.REQMODE.MASTER, SendDatas, sb.ToString()))
                {
                    var lines = request.GetResult();
                    string[] retkeys = null;
                    if (!request.CheckHeader(lines.First(), "RUA", ref retkeys))
                    {
                        Log4e.err("チャートアラート設定情報", string.Format("保存エラー({0} : {1})", retkeys[3], retkeys[4]));
                        MessageBox.Show("チャートアラート設定情報の保存に失敗しました。\n\n再度実行して下さい。", "保存失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
                else
                {
                    Log4e.err("チャートアラート設定情報", string.Format("保存エラー({0})", request.GetException()));
                    MessageBox.Show("チャートアラート設定情報の保存に失敗しました。\n\n再度実行して下さい。", "保存失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log4e.err("チャートアラート設定情報", $"保存エラー({ex.Message})");
                MessageBox.Show("チャートアラート設定情報の保存に失敗しました。\n\n再度実行して下さい。", "保存失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // メール送信
                Program.ShowError(ex, "チャートアラート設定情報保存エラー");
                return false;
            }

            return true;
        }

        /// <summary>
        /// ポートフォリオ情報情報の取得
        /// </summary>
        /// <returns></returns>
        public void RequestMyportfolioInfo()
        {
            // Goes through the global Program.masterStorage instance rather than this one. A fetch
            // exception leaves null here.
            lstMyportfolio = Program.masterStorage.GetPortfolioConfig();
        }

        /// <summary>
        /// ユーザーID情報の更新
        /// </summary>
        /// <returns></returns>
        public bool UpdateServerUserIdInfo(bool autonet, bool wspace, int dlvmumax)
        {
            try
            {
                // 送信データを作成
                ConcurrentDictionary<string, string> SendDatas = new ConcurrentDictionary<string, string>();
                SendDatas.TryAdd("DataType", "UUI");
                SendDatas.TryAdd("UserCode", encrypt_userid);
                SendDatas.TryAdd("Password", encrypt_password);

                StringBuilder sb = new StringBuilder();

                // bool.ToString writes "True" or "False", so the row looks like "True\tFalse\t3".
                sb.Append(string.Format("{0}\t{1}\t{2}", autonet.ToString(), wspace.ToString(), dlvmumax));
                sb.Append("\n");

                HttpRequest request = new HttpRequest();
                if (request.PostRequestUpdate(HttpRequest.REQMODE.MASTER, SendDatas, sb.ToString()))
                {
                    var lines = request.GetResult();
                    string[] retkeys = null;
                    // This reply is checked on its last line instead of its first.
                    if (!request.CheckHeader(lines.Last(), "RUI", ref retkeys))
                    {
                        Log4e.err("ユーザ情報更新", string.Format("更新エラー({0} : {1})", retkeys[3], retkeys[4]));
                        MessageBox.Show("ユーザ情報の更新に失敗しました。\n\n再度実行して下さい。", "更新失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
                else
                {
                    Log4e.err("ユーザ情報更新", string.Format("更新エラー({0})", request.GetException()));
                    MessageBox.Show("ユーザ情報の更新に失敗しました。\n\n再度実行して下さい。", "更新失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log4e.err("ユーザ情報更新", $"更新エラー({ex.Message})");
                MessageBox.Show("ユーザ情報の更新に失敗しました。\n\n再度実行して下さい。", "更新失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // メール送信
                Program.ShowError(ex, "ユーザ情報更新エラー");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 照会データ区分の取得
        /// </summary>
        /// <returns></returns>
        private bool GetRefType()
        {
            // 送信データを作成
            ConcurrentDictionary<string, string> SendDatas = new ConcurrentDictionary<string, string>();

            try
            {
                // 画面表示
                Program.loginDlg.ShowProgressMsg("マスタ取得中（照会データ区分）...");

                // 送信データを作成
                SendDatas.TryAdd("DataType", "GRT");
                SendDatas.TryAdd("UserCode", encrypt_userid);
                SendDatas.TryAdd("Password", encrypt_password);

                HttpRequest request = new HttpRequest();

                if (request.PostRequestTxt(HttpRequest.REQMODE.MASTER, SendDatas, "UTF-8"))
                {
                    List<string> responseLines = request.GetResult();

                    // 送受信データ件数が正しいかチェック
                    string[] retkeys = null;
                    if (!request.CheckHeader(responseLines.First(), "RRT", ref retkeys))
                    {
                        Log4e.err("照会データ区分", string.Format("取得エラー({0} : {1})", retkeys[3], retkeys[4]));
                        MessageBox.Show("照会データ区分の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    if (0 < int.Parse(retkeys[3]))
                    {
                        foreach (string responsLine in responseLines.Skip(1))
                        {
                            RefType mst;
                            string[] broken;

                            // インスタンス取得
                            mst = new RefType();

                            // Column 0 of each line is skipped, and only columns 1 and 2 are kept.
                            broken = responsLine.Split(',');
                            // 照会区分
                            mst.reftype = broken[1];
                            // 照会区分名称
                            mst.reftypenm = broken[2];
                            lstRefType.Add(mst);
                        }
                    }
                }
                else
                {
                    //マスタ情報の取得に失敗しました。
                    Log4e.err("照会データ区分", string.Format("取得エラー({0}", request.GetException()));
                    MessageBox.Show("照会データ区分の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log4e.err("照会データ区分", $"取得エラー({ex.Message}");
                //マスタ情報の取得に失敗しました。
                MessageBox.Show("照会データ区分の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // メール送信
                Program.ShowError(ex, "照会データ区分取得エラー");
                return false;
            }

            return true;
        }

        /// <summary>
        /// ユーザー課金情報の取得
        /// </summary>
        /// <param name="invList"></param>
        /// <returns></returns>
        public bool GetUserInv(ref List<string[]> invList)
        {
            try
            {
                // 画面表示
                Program.loginDlg.ShowProgressMsg("マスタ取得中（課金情報）...");

                // 送信データを作成
                ConcurrentDictionary<string, string> SendDatas = new ConcurrentDictionary<string, string>();
                SendDatas.TryAdd("DataType", "GUI");
                SendDatas.TryAdd("UserCode", encrypt_userid);
                SendDatas.TryAdd("Password", encrypt_password);
                // Sends mstUsrId.userlevel. Results are appended to the caller's list, so entries
                // already in invList stay.
                SendDatas.TryAdd("UserLevel", mstUsrId.userlevel);

                HttpRequest request = new HttpRequest();
                if (request.PostRequestTxt(HttpRequest.REQMODE.MASTER, SendDatas, "UTF-8"))
                {
                    List<string> responseLines = request.GetResult();
                    string[] retkeys = null;
                    if (!request.CheckHeader(responseLines.First(), "RUI", ref retkeys))
                    {
                        Log4e.err("課金情報", string.Format("取得エラー({0} : {1})", retkeys[3], retkeys[4]));
                        MessageBox.Show("課金情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    if (0 < int.Parse(retkeys[3]))

                    {
                        foreach (string responsLine in responseLines.Skip(1))
                        {
                            string[] broken;
                            broken = responsLine.Split(',');
                            // Each element is the array of columns of one reply line, unconverted.
                            invList.Add(broken);
                        }
                    }
                }
                else
                {
                    //マスタ情報の取得に失敗しました。
                    Log4e.err("課金情報", string.Format("取得エラー({0})", request.GetException()));
                    MessageBox.Show("課金情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Unlike the other fetches, this exception path does not call Program.ShowError.
                Log4e.err("課金情報", $"取得エラー({ex.Message})");
                //マスタ情報の取得に失敗しました。
                MessageBox.Show("課金情報の取得に失敗しました。\n\n再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }
        /// <summary>
        /// 設定ファイル読み込み
        /// </summary>
        /// <param name="iniFile"></param>
        /// <param name="section"></param>
        /// <param name="entry"></param>
        /// <returns></returns>
        public string GetIniValue(string iniFile, string section, string entry)
        {
            // The 256-character buffer limits values to 255 characters. A missing key or section
            // returns "" because String.Empty is the default.
            StringBuilder StrBuil = new StringBuilder(256);
            GetPrivateProfileString(section, entry, String.Empty, StrBuil, StrBuil.Capacity, iniFile);
            return StrBuil.ToString();
        }
        /// <summary>
        /// サーバー接続情報の取得
        /// </summary>
        /// <returns></returns>
        public bool ReadServerInfo()
        {
            // サーバー接続情報設定ファイルが見つからない場合は以下メッセージを出力して終了する。
            string sIniPath = Environment.CurrentDirectory + "\\info\\ServerInfo.ini";
            if (!File.Exists(sIniPath))
            {
                Log4e.err("サーバー接続情報設定ファイルが存在しません。", sIniPath);
                MessageBox.Show("サーバー接続情報設定ファイルが存在しません。\n\n環境をご確認の上再度実行して下さい。", "接続情報ファイル無し", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // Keys read with bare int.Parse are required: an empty or non-numeric value throws,
            // and the catch reports the whole file as broken. Keys read through workK or workK2
            // fall back to a default only when empty; non-numeric text still throws.
            try
            {
                serverInfo.INIFILE = GetIniValue(sIniPath, "VERSION", "INIFILE");
                serverInfo.UPGRSV = GetIniValue(sIniPath, "FQDN", "UPGRSV");
                serverInfo.HISTSV = GetIniValue(sIniPath, "FQDN", "HISTSV");
                serverInfo.REALSV = GetIniValue(sIniPath, "FQDN", "REALSV");
                serverInfo.PGMDWLD = GetIniValue(sIniPath, "USDETAIL", "PGMDWLD");
                serverInfo.HISTREQ = GetIniValue(sIniPath, "HSDETAIL", "HISTREQ");
                serverInfo.UPGRREQ = GetIniValue(sIniPath, "HSDETAIL", "UPGRREQ");
                serverInfo.REALPORT = GetIniValue(sIniPath, "RSDETAIL", "REALPORT");
                serverInfo.RETRYCOUNT = int.Parse(GetIniValue(sIniPath, "CONRETRY", "RETRYCOUNT"));
                serverInfo.RETRYDELAY = int.Parse(GetIniValue(sIniPath, "CONRETRY", "RETRYDELAY"));
                serverInfo.SMTPSERVER = GetIniValue(sIniPath, "CRASHRPT", "SMTPSERVER");
                serverInfo.SENDTOADDR = GetIniValue(sIniPath, "CRASHRPT", "SENDTOADDR");
                serverInfo.EVENTLOG = int.Parse(GetIniValue(sIniPath, "EVENTLOG", "EVENTLOG"));
                serverInfo.SERVERGMT = GetIniValue(sIniPath, "SERVERGMT", "SERVERGMT");
                serverInfo.USDJPY = GetIniValue(sIniPath, "FIXED_REFCD", "USDJPY");
                serverInfo.INTERVAL = int.Parse(GetIniValue(sIniPath, "CHART_ALERT", "INTERVAL"));
                serverInfo.IMPRESS = int.Parse(GetIniValue(sIniPath, "CHART_ALERT", "IMPRESS"));
                serverInfo.NEWROW = int.Parse(GetIniValue(sIniPath, "HEADLINE", "NEWROW"));
                serverInfo.DATESPAN = int.Parse(GetIniValue(sIniPath, "HEADLINE", "DATESPAN"));
                string workK2 = GetIniValue(sIniPath, "CHART_MAX", "COUNT");
                // An empty CHART_MAX COUNT gives 32, and an empty WORKSPACE_MAX COUNT gives 20.
                serverInfo.CHARTMAX = (workK2 == "") ? 32 : int.Parse(workK2);
                workK2 = GetIniValue(sIniPath, "WORKSPACE_MAX", "COUNT");
                serverInfo.WORKSPACEMAX = (workK2 == "") ? 20 : int.Parse(workK2);
                string workK = GetIniValue(sIniPath, "LOG_DELETE", "DAYS");
                // An empty LOG_DELETE DAYS gives 60. DeleteLogFile relies on this value.
                serverInfo.DAYS = (workK != "") ? int.Parse(workK) : 60;
                serverInfo.INFO_REFCD = GetIniValue(sIniPath, "INFORMATION", "REFCD");
                // An empty INFORMATION REFCD is logged and replaced by a fixed code, so INFO_REFCD
                // is not empty after this step.
                if (serverInfo.INFO_REFCD == "")
                {
                    serverInfo.INFO_REFCD = "XXXXXX";
                    Log4e.err("INFO_REFCD", "取得エラー");
                }
                serverInfo.QUOTES10 = GetIniValue(sIniPath, "URL", "QUOTES10");
                serverInfo.OPERATION = GetIniValue(sIniPath, "URL", "OPERATION");
                serverInfo.WEBVIEW2 = GetIniValue(sIniPath, "URL", "WEBVIEW2");
                workK = GetIniValue(sIniPath, "REVERSE", "REVERSESEC");
                // Defaults when the key is empty: REVERSESEC 2000, HTTPRETRYCNT 0, HTTPRETRYITVL
                // 1000, HTTPRETRYTMOT 5000, the same three values for the second set, LOGUPLOAD 5
                // and DLVMLIMIT 25.
                serverInfo.REVERSESEC = (workK != "") ? int.Parse(workK) : 2000;
                workK = GetIniValue(sIniPath, "HTTPREQ", "HTTPRETRYCNT");
                serverInfo.HTTPRETRYCNT = (workK != "") ? int.Parse(workK) : 0;
                workK = GetIniValue(sIniPath, "HTTPREQ", "HTTPRETRYITVL");
                serverInfo.HTTPRETRYITVL = (workK != "") ? int.Parse(workK) : 1000;
                workK = GetIniValue(sIniPath, "HTTPREQ", "HTTPRETRYTMOT");
                serverInfo.HTTPRETRYTMOT = (workK != "") ? int.Parse(workK) : 5000;
                workK = GetIniValue(sIniPath, "HTTPREQ", "HTTPRETRYCNT2");
                serverInfo.HTTPRETRYCNT2 = (workK != "") ? int.Parse(workK) : 0;
                workK = GetIniValue(sIniPath, "HTTPREQ", "HTTPRETRYITVL2");
                serverInfo.HTTPRETRYITVL2 = (workK != "") ? int.Parse(workK) : 1000;
                workK = GetIniValue(sIniPath, "HTTPREQ", "HTTPRETRYTMOT2");
                serverInfo.HTTPRETRYTMOT2 = (workK != "") ? int.Parse(workK) : 5000;
                workK = GetIniValue(sIniPath, "LOGUPLOAD", "COOLTIME");
                serverInfo.LOGUPLOAD = (workK != "") ? int.Parse(workK) : 5;
                workK = GetIniValue(sIniPath, "SETTING", "DLVMLIMIT");
                serverInfo.DLVMLIMIT = (workK != "") ? int.Parse(workK) : 25;
                serverInfo.VIEW_EXC_REF = GetIniValue(sIniPath, "VIEWCHART", "VIEW_EXC_REF");
            }
            catch (Exception ex)
            {
                Log4e.err("サーバー接続情報設定ファイルが壊れています。", sIniPath);
                Log4e.err("", ex.Message);
                MessageBox.Show("サーバー接続情報設定ファイルが壊れています。\n\n環境をご確認の上再度実行して下さい。", "接続情報ファイル破損", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// サーバーから登録印刷情報の取得
        /// </summary>
        /// <returns></returns>
        public List<UserLayout4P> GetUserLayout4P()
        {
            // Credentials come from the global Program.masterStorage instance, not from this one.
            var sendData = new ConcurrentDictionary<string, string>();
            sendData.TryAdd("DataType", "GLP");
            sendData.TryAdd("UserCode", Program.masterStorage.encrypt_userid);
            sendData.TryAdd("Password", Program.masterStorage.encrypt_password);

            var res = new List<UserLayout4P>();
            try
            {
                var request = new HttpRequest();
                // A false return from the request yields an empty list with no message. Only an
                // exception yields null.
                if(request.PostRequestGetHttpClient(HttpRequest.REQMODE.MASTER, sendData))
                {
                    foreach(var resultLine in request.GetResult())
                    {
                        // Lines of two characters or fewer are skipped. initFromStr throws on a
                        // malformed line, so one bad line sends the whole read into the catch and
                        // returns null.
                        if (resultLine.Length <= 2) continue;
                        var layout = new UserLayout4P();
                        if(layout.initFromStr(resultLine))
                        {
                            res.Add(layout);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log4e.err("登録印刷設定情報", $"取得エラー({ex.Message})");
                MessageBox.Show("登録印刷設定情報の取得に失敗しました。再度実行して下さい。", "取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // メール送信
                Program.ShowError(ex, "登録印刷設定情報取得エラー");
                return null;
            }

            return res;
        }

        /// <summary>
        /// サーバーに登録印刷情報（DATASTORE）のUPDATE
        /// </summary>
        /// <returns></returns>
        public bool UpdateUserLayout4P(UserLayout4P[] layouts)
        {
            var sendData = new ConcurrentDictionary<string, string>();
            sendData.TryAdd("DataType", "ULP");
            sendData.TryAdd("UserCode", Program.masterStorage.encrypt_userid);
            sendData.TryAdd("Password", Program.masterStorage.encrypt_password);
            sendData.TryAdd("TblCount", layouts.Length.ToString());

            // Rows are joined with newlines. With an empty array, updateData stays null.
            string updateData = null;
            foreach(var layout in layouts)
            {
                updateData += layout.getSendStr() + "\n";
            }
            
            try
            {
                var request = new HttpRequest();
                if(request.PostRequestUpdateHttpClient(HttpRequest.REQMODE.MASTER, sendData, updateData))
                {
                    var results = request.GetResult();
                    if(results.Count > 0)
                    {
                        var line = results.First();
                        int updateCount;
                        // The first reply line is read as a count, and unparseable text gives 0.
                        // Saving counts as successful when the count is 1 or equals the number of
                        // layouts, so 3 layouts accept a reply of 1 or 3.
                        int.TryParse(line, out updateCount);
                        if (updateCount != 1 && updateCount != layouts.Length)
                        {
                            Log4e.err("登録印刷設定情報", $"保存エラー({sendData} : {updateData})");
                            MessageBox.Show("登録印刷設定情報の保存に失敗しました。再度実行して下さい。", "保存失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                        MessageBox.Show("登録印刷設定情報を保存しました。", "保存成功", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log4e.err("登録印刷設定情報", $"保存エラー({ex.Message})");
                MessageBox.Show("登録印刷設定情報の保存に失敗しました。再度実行して下さい。", "保存失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // メール送信
                Program.ShowError(ex, "登録印刷設定情報保存エラー");
                return false;
            }

            return true;
        }

        /// <summary>
        /// サーバーからティッカー設定情報を取得
        /// </summary>
        /// <returns></returns>
        public List<TickerDefStore> GetTickerConfig()
        {
            var sendData = new ConcurrentDictionary<string, string>();
            sendData.TryAdd("DataType", "GTK");
            sendData.TryAdd("UserCode", Program.masterStorage.encrypt_userid);
            sendData.TryAdd("Password", Program.masterStorage.encrypt_password);

            var res = new List<TickerDefStore>();
            try
            {
                var request = new HttpRequest();
                if(request.PostRequestGetHttpClient(HttpRequest.REQMODE.MASTER, sendData))
                {
                    // Every reply line is tried, empty ones included. Lines that initFromStr
                    // rejects are dropped without a message, while a bad JSON field throws and the
                    // method returns null.
                    foreach(var resultLine in request.GetResult())
                    {
                        var store = new TickerDefStore();
                        if(store.initFromStr(resultLine))
                        {
                            res.Add(store);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log4e.err("ティッカー設定情報", $"取得エラー({ex.Message})");
                MessageBox.Show("ティッカー設定情報の取得に失敗しました。再度実行して下さい。", "取得エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // メール送信
                Program.ShowError(ex, "ティッカー設定情報");
                return null;
            }

            return res;
        }
        /// <summary>
        /// サーバーに登録ティッカー情報（teffectmas）の更新
        /// </summary>
        /// <returns></returns>
        public bool UpdateTickerConfig(TickerDefStore[] stores)
        {
            var sendData = new ConcurrentDictionary<string, string>();
            sendData.TryAdd("DataType", "UTK");
            sendData.TryAdd("UserCode", Program.masterStorage.encrypt_userid);
            sendData.TryAdd("Password", Program.masterStorage.encrypt_password);
            sendData.TryAdd("TblCount", stores.Length.ToString());

            string updateData = null;
            foreach(var layout in stores)
            {
                updateData += layout.getSendStr() + "\n";
            }
            
            try
            {
                var request = new HttpRequest();
                if(request.PostRequestUpdateHttpClient(HttpRequest.REQMODE.MASTER, sendData, updateData))
                {
                    var results = request.GetResult();
                    if(results.Count > 0)
                    {
                        var line = results.First();
                        int updateCount;
                        // Success requires the first reply line to parse as exactly 1, whatever
                        // number of stores was sent.
                        if (!int.TryParse(line, out updateCount) || (updateCount != 1))
                        {
                            Log4e.err("ティッカー設定情報", $"更新エラー({sendData} : {updateData})");
                            MessageBox.Show("ティッカー設定情報の更新に失敗しました。再度実行して下さい。", "取得エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log4e.err("ティッカー設定情報", $"更新エラー({ex.Message})");
                MessageBox.Show("ティッカー設定情報の更新に失敗しました。再度実行して下さい。", "取得エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // メール送信
                Program.ShowError(ex, "ティッカー設定情報更新エラー");
                return false;
            }

            return true;
        }

        /// <summary>
        /// サーバーからポートフォリオ設定情報を取得
        /// </summary>
        /// <returns></returns>
        public List<PfDefStore> GetPortfolioConfig()
        {
            var sendData = new ConcurrentDictionary<string, string>();
            sendData.TryAdd("DataType", "GPF");
            sendData.TryAdd("UserCode", Program.masterStorage.encrypt_userid);
            sendData.TryAdd("Password", Program.masterStorage.encrypt_password);

            var res = new List<PfDefStore>();
            try
            {
                var request = new HttpRequest();
                if(request.PostRequestGetHttpClient(HttpRequest.REQMODE.MASTER, sendData))
                {
                    foreach(var resultLine in request.GetResult())
                    {
                        // Empty lines are skipped before parsing. Lines that initFromStr rejects
                        // are dropped without a message.
                        if (resultLine == "") continue;
                        var store = new PfDefStore();
                        if(store.initFromStr(resultLine))
                        {
                            res.Add(store);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log4e.err("ポートフォリオ設定情報", $"取得エラー({ex.Message})");
                MessageBox.Show("ポートフォリオ設定情報の取得に失敗しました。再度実行して下さい。", "取得エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // メール送信
                Program.ShowError(ex, "ポートフォリオ設定情報取得エラー");
                return null;
            }

            return res;
        }
        /// <summary>
        /// サーバーにポートフォリオ（pfmas）の更新
        /// </summary>
        /// <returns></returns>
        public bool UpdatePortfolioConfig(PfDefStore[] stores)
        {
            var sendData = new ConcurrentDictionary<string, string>();
            sendData.TryAdd("DataType", "UPF");
            sendData.TryAdd("UserCode", Program.masterStorage.encrypt_userid);
            sendData.TryAdd("Password", Program.masterStorage.encrypt_password);
            sendData.TryAdd("TblCount", stores.Length.ToString());

            string updateData = null;
            foreach(var layout in stores)
            {
                updateData += layout.getSendStr() + "\n";
            }
            
            try
            {
                var request = new HttpRequest();
                if(request.PostRequestUpdateHttpClient(HttpRequest.REQMODE.MASTER, sendData, updateData))
                {
                    var results = request.GetResult();
                    if(results.Count > 0)
                    {
                        var line = results.First();
                        int updateCount;
                        // As with the ticker update, the first reply line must parse as exactly 1
                        // regardless of how many stores were sent.
                        if (!int.TryParse(line, out updateCount) || (updateCount != 1))
                        {
                            Log4e.err("ポートフォリオ設定情報", $"更新エラー({sendData} : {updateData})");
                            MessageBox.Show("ポートフォリオ設定情報の更新に失敗しました。再度実行して下さい。", "更新エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log4e.err("ポートフォリオ設定情報", $"更新エラー({ex.Message})");
                MessageBox.Show("ポートフォリオ設定情報の更新に失敗しました。再度実行して下さい。", "更新エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // メール送信
                Program.ShowError(ex, "ポートフォリオ設定情報更新エラー");
                return false;
            }

            return true;
        }

        /// <summary>
        /// ローカルデータベース（マスタ・ヒストリカル）の最適化
        /// </summary>
        /// <returns></returns>
        public bool VacuumData()
        {
            // Optimizes the master database first, then the historical one, and always reports
            // true.
            localStorage.VacuumData(LocalStorage.SelectDB.MASTER);
            localStorage.VacuumData(LocalStorage.SelectDB.HISTORICAL);

            return true;
        }

        /// <summary>
        /// 保有日数を経過したログファイルを削除
        /// </summary>
        private void DeleteLogFile()
        {
            // The cutoff is today minus serverInfo.DAYS, formatted as yyyyMMdd. A log whose first
            // eight characters sort before it, an older date, is deleted; one from the cutoff day
            // itself is kept.
            var firstDate = DateTime.Now.AddDays(serverInfo.DAYS * -1);
            var sDate = firstDate.ToString("yyyyMMdd");
            // Only files ending in log.txt directly in the logs folder of the current directory
            // are considered.
            var logFiles = Directory.GetFiles(Environment.CurrentDirectory + "\\logs\\", "*log.txt");
            foreach(var file in logFiles)
            {
                // ファイル名の先頭8文字で日付を取得
                var fileName = Path.GetFileName(file);
                // Names shorter than the eight-character cutoff are skipped, so Substring cannot
                // run past their end.
                if (fileName.Length < sDate.Length) continue;
                if (sDate.CompareTo(fileName.Substring(0, sDate.Length)) > 0)
                {
                    File.Delete(file);
                    Log4e.inf("ログファイル削除", file);
                }
            }
        }

        /// <summary>
        /// 不要なEdgeドライバーを削除
        /// </summary>
        private void DeleteEdgeDriver()
        {
            // Returns without doing anything when the driver folder does not exist.
            var folder = Environment.CurrentDirectory + @"\Edge\";
            if(!Directory.Exists(folder)) return;

            // Each driver is expected under its own subfolder of Edge, named by its version; the
            // versions are compared as numbers and only the newest driver is kept.
            Func<string, Version> version = file =>
            {
                Version v;
                // A folder name that is not a valid version maps to an empty Version, which
                // compares lower than any parsed one, so such a driver is deleted whenever a
                // versioned one exists.
                return Version.TryParse(Path.GetFileName(Path.GetDirectoryName(file)), out v) ? v : new Version();
            };
            // AllDirectories finds msedgedriver.exe at any depth below the folder.
            var engines = Directory.GetFiles(folder, "msedgedriver.exe", SearchOption.AllDirectories);
            Version maxdriver = new Version();
            foreach(var file in engines)
            {
                var ver = version(file);
                // The first pass keeps the highest version seen, comparing component by component,
                // so 10 beats 9 in the first component even though "10" sorts before "9" as text.
                if(maxdriver.CompareTo(ver) < 0)
                {
                    maxdriver = ver;
                }
            }

            foreach(var file in engines)
            {
                var ver = version(file);
                // The second pass deletes each driver strictly older than the maximum. Drivers
                // tied with it are all kept.
                if(maxdriver.CompareTo(ver) > 0)
                {
                    File.Delete(file);
                    Log4e.inf("Edgeドライバー削除", file);
                }
            }
        }
    }
}
