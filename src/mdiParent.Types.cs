/*
 * Nested types of the MDI parent form. The core is a tree of DataContract classes holding saved
 * layout: WINDOW_INFO is the root, holding the main window's bounds and flags, a ticker, three
 * indicator panels and a list of WORK_SPACE_INFO. Each WORK_SPACE_INFO lists CHILD_SAVE_INFO
 * entries for child windows, and chart windows add a CHART_SAVE_INFO to their entry. Alongside sit
 * enums that number window kinds, toolbar functions and workspace menu entries, several private
 * delegate types, and Win32 constants with a placement struct whose field order follows the native
 * layout.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Http;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;
using Microsoft.Web.WebView2.Core;

//管理機能連携 2025/02/18
using System.Windows.Markup;
using System.Windows.Controls;
using System.Media;
using System.Net.Sockets;
using OpenQA.Selenium;
using System.Linq.Expressions;
using System.Numerics;

namespace zenlezo
{
    /// <summary>
    /// MDIの親ウィンドウ
    /// </summary>
    public partial class mdiParent : Form
    {
        /// <summary>ログ表示画面</summary>
        static public LogViewForm logFrm = null;

        // add 20240819
        public static String ApplicationTitle = "zenlezo+";

        #region チャート保存情報クラス

        /// <summary>
        /// Only members marked DataMember are written and read. A DataContract serializer creates
        /// instances without running constructors or field initializers, so a member absent from
        /// the stored data comes back as null, false, 0 or DateTime.MinValue rather than the value
        /// set in code.
        /// </summary>
        [DataContract]
        public class CHART_SAVE_INFO
        {
            /// <summary>
            /// Members are grouped by prefix into parallel sets: rm_ and rs_ each have the same
            /// eleven members, sm_ and ss_ the same six, and iu_ and id_ the same five. A change to
            /// one set of a pair leaves the pair asymmetric unless repeated in the other.
            /// </summary>
            [DataMember] public String di_cbChartDist { get; set; }
            [DataMember] public int di_cbChartType { get; set; }
            [DataMember] public String di_cbDispCount { get; set; }
            [DataMember] public bool di_cbDatePriceDisp { get; set; }

            // 2014/11/10 クロスを追加
            [DataMember] public bool di_cbDispTips { get; set; }
            [DataMember] public bool di_cbLine { get; set; }

            // 2013/12/15 説明表示イベント
            [DataMember] public bool di_cbExplan { get; set; }
            [DataMember] public bool di_cbComment { get; set; }

            // 2013/12/15 記事表示イベントを追加
            [DataMember] public bool di_cbArticle { get; set; }
            [DataMember] public String cp_rbName { get; set; }
            /// <summary>
            /// The cp_, iu_ and id_ text members are plain strings, so any number typed into them
            /// is saved as text, and nothing at this level checks its format or range.
            /// </summary>
            [DataMember] public String cp_txt1 { get; set; }
            [DataMember] public String cp_txt2 { get; set; }
            [DataMember] public String cp_txt3 { get; set; }
            [DataMember] public String cp_txt4 { get; set; }
            [DataMember] public String cp_txt5 { get; set; }
            /// <summary>
            /// Each of iu_ and id_ has one bool display flag, an rbName string and three text
            /// strings.
            /// </summary>
            [DataMember] public bool iu_dispChk { get; set; }
            [DataMember] public String iu_rbName { get; set; }
            [DataMember] public String iu_txt1 { get; set; }
            [DataMember] public String iu_txt2 { get; set; }
            [DataMember] public String iu_txt3 { get; set; }
            [DataMember] public bool id_dispChk { get; set; }
            [DataMember] public String id_rbName { get; set; }
            [DataMember] public String id_txt1 { get; set; }
            [DataMember] public String id_txt2 { get; set; }
            [DataMember] public String id_txt3 { get; set; }
            [DataMember] public String rm_RefType { get; set; }
            [DataMember] public String rm_Refcd { get; set; }
            [DataMember] public String rm_Caption { get; set; }
            [DataMember] public String rm_DeliveryMonth { get; set; }
            [DataMember] public bool rm_Span { get; set; }
            /// <summary>
            /// Start and End are separate DateTime members with no rule here that Start precedes
            /// End; whatever pair was saved is restored as is.
            /// </summary>
            [DataMember] public DateTime rm_Start { get; set; }
            [DataMember] public DateTime rm_End { get; set; }
            [DataMember] public String rm_DispStyle { get; set; }
            [DataMember] public String rm_Option1 { get; set; }
            [DataMember] public String rm_Option2 { get; set; }
            [DataMember] public String rm_Option3 { get; set; }
            [DataMember] public String rs_RefType { get; set; }
            [DataMember] public String rs_Refcd { get; set; }
            [DataMember] public String rs_Caption { get; set; }
            [DataMember] public String rs_DeliveryMonth { get; set; }
            [DataMember] public bool rs_Span { get; set; }
            [DataMember] public DateTime rs_Start { get; set; }
            [DataMember] public DateTime rs_End { get; set; }
            [DataMember] public String rs_DispStyle { get; set; }
            [DataMember] public String rs_Option1 { get; set; }
            [DataMember] public String rs_Option2 { get; set; }
            [DataMember] public String rs_Option3 { get; set; }
            [DataMember] public String sm_scaleCnf { get; set; }
            [DataMember] public String sm_txtMax { get; set; }
            [DataMember] public String sm_txtMin { get; set; }
            [DataMember] public bool sm_scale { get; set; }
            [DataMember] public String sm_txtScale { get; set; }
            [DataMember] public String sm_tabName { get; set; }
            [DataMember] public String ss_scaleCnf { get; set; }
            [DataMember] public String ss_txtMax { get; set; }
            [DataMember] public String ss_txtMin { get; set; }
            [DataMember] public bool ss_scale { get; set; }
            [DataMember] public String ss_txtScale { get; set; }
            [DataMember] public String ss_tabName { get; set; }
            /// <summary>
            /// Both the rm_ and rs_ ranges start and end at the current local time, so an object
            /// built in code has a near-empty range (for example, both at 10:30:00) instead of
            /// DateTime.MinValue. This runs only for objects built in code, not for deserialized
            /// ones.
            /// </summary>
            public CHART_SAVE_INFO()
            {
                rm_Start = DateTime.Now;
                rm_End = DateTime.Now;
                rs_Start = DateTime.Now;
                rs_End = DateTime.Now;
            }
        }
        #endregion

        #region ワークスペース保存情報クラス

        /// <summary>
        /// One entry per child window. It holds the window's state, position and size, which kind
        /// of window it is, its font, and the item and options it was showing.
        /// </summary>
        [DataContract]
        public class CHILD_SAVE_INFO
        {
            #region チャート画面固有の情報
            /// <summary>
            /// A public field rather than a property, with no initializer. It is null unless code
            /// sets it, and null again after reading data that lacks it.
            /// </summary>
            [DataMember] public CHART_SAVE_INFO chartSaveInfo;
            #endregion

            #region アプリケーション情報

            /// <summary>ウィンドウ状態</summary>
            [DataMember] public FormWindowState stat { get; set; }

            /// <summary>前回ウィンドウ状態</summary>
            [DataMember] public FormWindowState prevstat { get; set; }

            /// <summary>アクティブフラグ</summary>
            [DataMember] public bool active { get; set; }

            /// <summary>ウィンドウ上位置</summary>
            [DataMember] public int top { get; set; }

            /// <summary>ウィンドウ左位置</summary>
            [DataMember] public int left { get; set; }

            /// <summary>ウィンドウ幅</summary>
            [DataMember] public int width { get; set; }

            /// <summary>ウィンドウ高さ</summary>
            [DataMember] public int height { get; set; }

            /// <summary>ウィンドウID</summary>
            [DataMember] public FORM_IDENT ident { get; set; }
            /// <summary>
            /// ident, just above, is a FORM_IDENT whose members take implicit values from 0 (QUOTE)
            /// to 14 (OTHER), so renaming, inserting or reordering them can change how saved
            /// entries are read back. subident is an enum and so never null; an entry that does not
            /// set it carries that enum's zero value.
            /// </summary>
            [DataMember] public QuoteOtherForm.DT_OTHER subident { get; set; }
            [DataMember] public int suno { get; set; }
            /// <summary>
            /// font_sz is a float, matching the type of System.Drawing.Font.Size, so a size can be
            /// stored and restored without rounding.
            /// </summary>
            [DataMember] public String font_nm { get; set; }
            [DataMember] public float font_sz { get; set; }
            [DataMember] public int font_st { get; set; }
            [DataMember] public int font_idx { get; set; }

            /// <summary>
            /// refcd, dlvm and tdate are strings, so tdate keeps whatever date text was written
            /// rather than a parsed DateTime.
            /// </summary>
            [DataMember] public String refcd { get; set; }
            [DataMember] public String dlvm { get; set; }
            [DataMember] public String tdate { get; set; }

            //その他前銘柄為替情報用
            [DataMember] public Boolean currexc { get; set; }

            // ジオグラフ情報用
            [DataMember] public String snapcd { get; set; }
            [DataMember] public String snaptype { get; set; }

            // 注文対象銘柄の違いによって異なるフレームの注文画面を開けるように対応
            [DataMember] public int combo { get; set; }

            // API情報用
            [DataMember] public MenuCtrl.MenuItem menuitem { get; set; }
            /// <summary>
            /// menuitem, just above, puts a MenuCtrl.MenuItem inside this contract. That type must
            /// itself be serializable by the same serializer, or writing a workspace that holds it
            /// fails.
            /// </summary>
            [DataMember] public String linkurl { get; set; }
            [DataMember] public String title { get; set; }
            [DataMember] public String quote_view_key { get; set; }

            #endregion
        }

        /// <summary>
        /// child is created empty for objects built in code. Stored data without a child member
        /// yields null instead, since initializers are skipped on read.
        /// </summary>
        [DataContract]
        public class WORK_SPACE_INFO
        {
            /// <summary>ワークスペース名</summary>
            [DataMember] public String filename { get; set; }

            /// <summary>ワークスペース番号</summary>
            [DataMember] public int wsno { get; set; }

            /// <summary>ワークスペース表示名</summary>
            [DataMember] public String wsname { get; set; }

            [DataMember] public int openform { get; set; }

            // 市況系画面初期表示時の自動位置合わせ用
            [DataMember] public bool initalign { get; set; }

            /// <summary>子ウィンドウのリスト</summary>
            [DataMember] public List<CHILD_SAVE_INFO> child = new List<CHILD_SAVE_INFO>();
        }

        /// <summary>
        /// ティッカ情報
        /// </summary>
        [DataContract]
        public class TICKER_INFO
        {
            /// <summary>ティッカ表示フラグ</summary>
            [DataMember] public bool visible { get; set; }

            /// <summary>ティッカの位置</summary>
            [DataMember] public Point location { get; set; }

            /// <summary>ティッカの大きさ</summary>
            [DataMember] public Size size { get; set; }
        }

        /// <summary>
        /// 指標情報(OSE)
        /// </summary>
        [DataContract]
        public class INDICATIVE_INFO
        {
            /// <summary>指標表示フラグ</summary>
            [DataMember] public bool visible { get; set; }

            /// <summary>ウィンドウ状態</summary>
            [DataMember] public FormWindowState stat { get; set; }

            /// <summary>指標の位置</summary>
            [DataMember] public Point location { get; set; }

            /// <summary>指標の大きさ</summary>
            [DataMember] public Size size { get; set; }
        }

        /// <summary>
        /// ウィンドウ情報
        /// </summary>
        [DataContract]
        public class WINDOW_INFO
        {
            /// <summary>ウィンドウ状態</summary>
            [DataMember] public FormWindowState stat { get; set; }

            /// <summary>ウィンドウ高さ位置</summary>
            [DataMember] public int top { get; set; }

            /// <summary>ウィンドウ左位置</summary>
            [DataMember] public int left { get; set; }

            /// <summary>ウィンドウ幅</summary>
            [DataMember] public int width { get; set; }

            /// <summary>ウィンドウ高さ</summary>
            [DataMember] public int height { get; set; }

            [DataMember] public int toolbar { get; set; }

            /// <summary>最適フォント合わせフラグ</summary>
            [DataMember] public bool autofont { get; set; }

            [DataMember] public bool winalign { get; set; }

            /// <summary>ウィンドウ自動調整フラグ</summary>
            [DataMember] public bool winadjust { get; set; }

            [DataMember] public int seltab { get; set; }

            /// <summary>
            /// level is a string, so its saved text is restored unchanged. Below it, wsi, ticker
            /// and the three ind_ members are non-null on a new WINDOW_INFO. ind_ose, ind_tce and
            /// ind_ode are three separate INDICATIVE_INFO objects with the same shape.
            /// </summary>
            [DataMember] public String level { get; set; }

            /// <summary>ワークスペース情報のリスト</summary>
            [DataMember] public List<WORK_SPACE_INFO> wsi = new List<WORK_SPACE_INFO>();

            /// <summary>ティッカの情報</summary>
            [DataMember] public TICKER_INFO ticker = new TICKER_INFO();

            /// <summary>指標情報(OSE)</summary>
            [DataMember] public INDICATIVE_INFO ind_ose = new INDICATIVE_INFO();

            /// <summary>指標情報(TOCOM)</summary>
            [DataMember] public INDICATIVE_INFO ind_tce = new INDICATIVE_INFO();

            /// <summary>指標情報(Eurex)</summary>
            [DataMember] public INDICATIVE_INFO ind_ode = new INDICATIVE_INFO();
        }
        #endregion

        #region ウィンドウ識別ID

        /// <summary>
        /// ウィンドウ識別ID
        /// </summary>
        public enum FORM_IDENT
        {
            /// <summary>現在値ウィンドウ</summary>
            QUOTE,
            /// <summary>他市場から現在値ウィンドウ</summary>
            QUOTE_OTHER,
            /// <summary>ジオグラフウィンドウ</summary>
            SNAPSHOT,
            /// <summary>チャートウィンドウ</summary>
            CHART,
            /// <summary>非時系列チャートウィンドウ</summary>
            CHART_NONTIME,
            /// <summary>差玉チャートウィンドウ</summary>
            CHART_SAYA,
            /// <summary>ヘッドラインニュースウィンドウ</summary>
            MARKET_HEADLINE,
            /// <summary>本文市況ニュースウィンドウ</summary>
            MARKET_BODY,
            /// <summary>ヘッドラインニュースウィンドウ</summary>
            NEWS_HEADLINE,
            /// <summary>本文経済ニュースウィンドウ</summary>
            NEWS_BODY,
            /// <summary>チャート本文ウィンドウ</summary>
            CHART_BODY,
            /// <summary>発注照会ウィンドウ</summary>
            LINK,
            /// <summary>発注照会ウィンドウ</summary>
            DATA_LIST,
            /// <summary>照会ウィンドウ</summary>
            VIEW_CHART,
            /// <summary>その他ウィンドウ</summary>
            OTHER
        }
        #endregion

        #region ウィンドウクローズ用のデリゲート

        /// <summary>
        /// A parameterless delegate type. Any method with no arguments and a void return converts
        /// to it.
        /// </summary>
        private delegate void CloseActiveFormDelegate();
        #endregion

        #region その他デリゲート

        /// <summary>
        /// 経済指標情報を取得し、ティッカのプリティッカに表示する処理を実行するデリゲートメソッド
        /// </summary>
        private delegate void InformationDelegate(String refcd, String ddate);

        /// <summary>
        /// お知らせ情報を取得し、ティッカのお知らせティッカに表示する処理を実行するデリゲートメソッド
        /// </summary>
        private delegate void NotificationDelegate(String nc, String nm);

        /// <summary>
        /// 再接続処理を実行するデリゲートメソッド
        /// </summary>
        private delegate void ReconnectProcDelegate(String smsg, String emsg, String cn = null, bool mbdisp = false);
        #endregion

        #region ティッカ可動デリゲート

        /// <summary>
        /// FormDelegate and FormCloseDelegate share the parameterless void signature of
        /// CloseActiveFormDelegate but are distinct types. A method group converts to any of them,
        /// yet an instance of one cannot be assigned to a variable of another.
        /// </summary>
        private delegate void FormDelegate();
        private delegate void FormCloseDelegate();

        #endregion

        #region WINDOWPLACEMENT構造体

        /// <summary>
        /// ウィンドウの状態格納構造体
        /// </summary>
        private struct WINDOWPLACEMENT
        {
            /// <summary>
            /// Under the native WINDOWPLACEMENT rule, length must hold the struct's byte size
            /// before the call. Here that is 3 ints (12) plus 2 Points (16) plus a Rectangle (16),
            /// which is 44 bytes.
            /// </summary>
            public int length;
            public int flags;
            public int showCmd;
            /// <summary>
            /// System.Drawing.Point is two ints in x, y order, matching a native POINT byte for
            /// byte.
            /// </summary>
            public Point ptMinPosition;
            public Point ptMaxPosition;
            /// <summary>
            /// Rectangle is four ints in X, Y, Width, Height order, while the native rectangle is
            /// left, top, right, bottom. When marshaled, Width and Height therefore carry the right
            /// and bottom edges, not sizes.
            /// </summary>
            public Rectangle rcNormalPosition;
        }
        #endregion

        #region GetWindow - WCmd定数

        /// <summary>
        /// Values equal the native GW_ constants for GetWindow. The uint base type matches the
        /// native parameter.
        /// </summary>
        private enum GetWindowCmd : uint
        {
            GW_HWNDFIRST = 0,
            GW_HWNDLAST = 1,
            GW_HWNDNEXT = 2,
            GW_HWNDPREV = 3,
            GW_OWNER = 4,
            GW_CHILD = 5,
            GW_ENABLEDPOPUP = 6
        }
        #endregion

        #region ShowWindow - nShowCmd定数

        /// <summary>
        /// Values equal the native SW_ show commands, the same numbers that appear in
        /// WINDOWPLACEMENT.showCmd.
        /// </summary>
        private enum SW : int
        {
            HIDE = 0,
            SHOWNORMAL = 1,
            SHOWMINIMIZED = 2,
            SHOWMAXIMIZED = 3,
            SHOWNOACTIVATE = 4,
            SHOW = 5,
            MINIMIZE = 6,
            SHOWMINNOACTIVE = 7,
            SHOWNA = 8,
            RESTORE = 9,
            SHOWDEFAULT = 10
        }
        #endregion        

        #region GetSystemMetrics - nIndex定数
        public enum SystemMetric
        {
            SM_CXFRAME = 32,
            SM_CYFRAME = 33,

            /// <summary>
            /// SM_CXSIZEFRAME and SM_CYSIZEFRAME reuse 32 and 33 from SM_CXFRAME and SM_CYFRAME, so
            /// either name gives the same metric, and turning 32 back into a name may yield either
            /// one.
            /// </summary>
            SM_CXSIZEFRAME = 32,
            SM_CYSIZEFRAME = 33,
        }
        #endregion

        #region ファンクション番号（登録印刷・印刷・印刷プレビュー・内容コピー）

        /// <summary>
        /// Numbers run from 0 to 22 with no gaps. TB_INDEX repeats four of them, so renumbering a
        /// member here without the same change there makes the two enums disagree.
        /// </summary>
        public enum TB
        {
            PRINT = 0,                               // 印刷
            PRINT_PREVIEW = 1,                       // 印刷プレビュー
            REGIST_PRINT = 2,                        // 登録済み印刷

            COPY = 3,                                // 内容コピー

            FONT_SETTING = 4,                        // フォント設定
            FONT_BIG = 5,                            // フォント拡大
            FONT_SMALL = 6,                          // フォント縮小

            CALENDAR = 7,                            // カレンダー表示

            PREV_DAY = 8,                            // 前取引日

            NEXT_DAY = 9,                            // 次取引日

            NEWEST = 10,                             // 最新データ

            // 銘柄切替（同一取引所他銘柄・他取引所同一銘柄）
            UP = 11,                                 // 上
            DOWN = 12,                               // 下
            LEFT = 13,                               // 左
            RIGHT = 14,                              // 右

            FOUR_PRICE = 15,                         // ４本値

            SAYA = 16,                               // 差玉

            VOL = 17,                                // 出来高
            OI = 18,                                 // 建玉

            CHART = 19,                              // 折線表示
            NON_TIME = 20,                           // 非時系列表示
            SAYA_CHART = 21,                         // 差玉表示

            SETTING = 22,                            // 設定ボタン
        }
        #endregion

        #region ツールバーボタン（登録印刷・チャート表示・非時系列チャート表示・差玉チャート表示）

        /// <summary>
        /// REGIST_PRINT 2, CHART 19, NOTIME 20 and SAYA 21 equal TB.REGIST_PRINT, TB.CHART,
        /// TB.NON_TIME and TB.SAYA_CHART, so casting between the enums keeps the same number.
        /// TB_INDEX.SAYA is 21, the value of TB.SAYA_CHART, not TB.SAYA, which is 16.
        /// </summary>
        private enum TB_INDEX
        {
            REGIST_PRINT = 2,

            CHART = 19,
            NOTIME = 20,
            SAYA = 21
        }
        #endregion

        /// <summary>
        /// Values are implicit, from WS_NEW at 0 to WS_SERVER_SAVE at 5, with WS_SEPARATER counting
        /// as a member at 4. Inserting or moving a member shifts every later value.
        /// </summary>
        private enum WS_CONTEXT
        {
            WS_NEW,
            WS_CLOSE,
            WS_SAVE,
            WS_SAVE_AS,
            WS_SEPARATER,
            WS_SERVER_SAVE
        }
    }
}
