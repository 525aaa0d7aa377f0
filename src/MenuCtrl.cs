/*
 * Builds the main MDI window's menu bar from menu rows fetched from the server and carries out the
 * action of each menu click. The constructor only stores the parent form, and createMenu must run
 * before the lookup methods because they walk mspMainMenu. createMenu calls GetMenuData, which
 * posts a request, parses each reply row into a MenuItem in dicMenuItem keyed by menuseq, and
 * saves the user level. createMenu then builds nested ToolStripMenuItems in key order and stores
 * each item's menuseq in its Tag; menuClick uses that Tag to find the row and switches on menutyp
 * and then on filelink. Forms opened here get clientDisposed hooked, which removes their
 * Program.mctrl event handlers; the ticker form and browser drivers live in static fields shared
 * by every instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using OpenQA.Selenium;
using OpenQA.Selenium.Edge;
using Keys = System.Windows.Forms.Keys;

namespace zenlezo
{
    //*************************************************************************
    /// <summary>
    /// MenuCtrl NameSpace `zenlezo`
    /// </summary>
    public class MenuCtrl
    {
        /// <summary>主画面のメニューコントロール</summary>
        public MenuStrip mspMainMenu;
        /// <summary>ターゲットフォーム</summary>
        private mdiParent frmTarget;

        /// <summary>最大メニューレベル</summary>
        public const int cintMaxMenuLevel = 4;

        /// <summary>ティッカー画面</summary>
        public static TickerForm _tickerForm;

        /// <summary>OSE指標選択</summary>
        public static EdgeDriver oseIndicative;
        /// <summary>
        /// Shared by all MenuCtrl instances. Each is set from Commons.ShowEdge when its indicative
        /// entry is clicked, and a non-null value makes later clicks on that entry do nothing.
        /// </summary>
        public static EdgeDriver tceIndicative;
        public static EdgeDriver odeIndicative;

        /// <summary>
        /// Passed by ref to Commons.ShowEdge together with the matching driver field, so that call
        /// can write the value.
        /// </summary>
        public static int oseProcessId;
        public static int tceProcessId;
        public static int odeProcessId;

        public static Process p;

        /// <summary>
        /// Holds one parsed reply row; GetMenuData fills the properties in declaration order from
        /// CSV columns 0 to 13.
        /// </summary>
        public class MenuItem
        {
            /// <summary>
            /// Key in dicMenuItem, order in which createMenu builds the menu, and, as a string, the
            /// Tag that links a ToolStripMenuItem back to this row.
            /// </summary>
            public long menuseq { get; set; }
            public string usergroup { get; set; }
            /// <summary>
            /// Chooses behaviour: "Z" becomes a separator, "Q" is dropped when its refcd has no
            /// reference master record, "B" starts unchecked, "T" with filelink "window" becomes
            /// the MDI window list, and menuClick switches on it.
            /// </summary>
            public string menutyp { get; set; }
            /// <summary>
            /// 1 is a top-level menu; a row at level n is added under the item most recently placed
            /// at level n-1. Values outside 1 to 4 index outside tooMenu in createMenu and throw.
            /// </summary>
            public int menulevel { get; set; }
            /// <summary>
            /// Shown as the menu text, and passed as the title for "L" link windows.
            /// </summary>
            public string mlname { get; set; }
            /// <summary>
            /// Looked up in the reference master for "Q" rows and passed to QuoteForm as the code
            /// to show.
            /// </summary>
            public string refcd { get; set; }
            /// <summary>
            /// hlitemno, gccd1, gccd3 and selectcd are not read in this class; they only reach
            /// other forms inside the whole MenuItem handed to LiteralHeadFrm or WebForm.
            /// </summary>
            public string hlitemno { get; set; }
            public string gccd1 { get; set; }
            public string gccd3 { get; set; }
            public string selectcd { get; set; }
            /// <summary>
            /// Passed to SnapshotForm for "S" rows.
            /// </summary>
            public string snapshottype { get; set; }
            /// <summary>
            /// Becomes the ToolStripMenuItem Name; menuClick dispatches "B" and "C" rows on it, and
            /// GetMenuItem and SetServerWsStatus search rows by it.
            /// </summary>
            public string filelink { get; set; }
            /// <summary>
            /// Modifier names joined by '+', read by GetShortcutKey; sc2 supplies the key
            /// character, and both must be non-empty for any shortcut to be set.
            /// </summary>
            public string sc1 { get; set; }
            public string sc2 { get; set; }
        }

        // ﾒﾆｭｰ用データ
        public ConcurrentDictionary<long, MenuItem> dicMenuItem = new ConcurrentDictionary<long, MenuItem>();

        //*************************************************************************
        /// <summary>
        /// MenuCtrl 生成
        /// </summary>
        /// <param name="target">ターゲットフォーム</param>
        public MenuCtrl(mdiParent target)
        {
            // Nothing else happens here; until createMenu succeeds, mspMainMenu is null.
            frmTarget = target;
        }

        //*************************************************************************
        /// <summary>
        /// メニュー作成
        /// </summary>
        /// <returns>成功：TRUE/失敗：False</returns>
        public bool createMenu()
        {
            // GetMenuData has already logged and shown a message on failure, so this only returns
            // false and no strip is created or attached.
            if (!GetMenuData())
            {
                return false;
            }

            // A new strip is created on each call; any previous strip is not removed here.
            mspMainMenu = new MenuStrip();
            mspMainMenu.BackColor = System.Drawing.Color.White;

            // Layout stays suspended while every item is added and is resumed in the same nested
            // order at the end, so the form lays out once rather than once per item.
            frmTarget.SuspendLayout();
            mspMainMenu.SuspendLayout();

            // レベルずつのメニューを格納しておく配列
            ToolStripMenuItem[] tooMenu = new ToolStripMenuItem[cintMaxMenuLevel];

            // Sorting by menuseq makes each parent come before its children, because tooMenu holds
            // the item last placed at each level. For example, rows 100 (level 1), 110 (level 2)
            // and 120 (level 3) give 120 under 110 under 100; a later 130 at level 2 goes back
            // under 100 and replaces slot 1. A "Z" row adds "-" to its parent at level-1, which
            // ToolStrip turns into a separator, and does not change any slot.
            foreach (KeyValuePair<long, MenuItem> elm in dicMenuItem.OrderBy(x => x.Key))
            {
                MenuItem mi = elm.Value;
                // userlevel was stored from the reply header by GetMenuData. For these three
                // levels every row with menuseq from 65000 to 65999 inclusive is skipped, whatever
                // its level or type.
                if ((Program.masterStorage.userlevel == "CX" ||
                     Program.masterStorage.userlevel == "CM" ||
                     Program.masterStorage.userlevel == "AA") &&
              65000 <= mi.menuseq && mi.menuseq <= 65999
                  )
                {
                    continue; //コンプラ関連メニューはなしにする
                }

                // Top-level items get no Tag and no Click handler, so menuClick never runs for
                // them, and SearchDropDown, which matches on Tag, never returns them.
                if (mi.menulevel == 1)
                {
                    // トップメニューは MenuStrip に直接追加
                    ToolStripMenuItem tmi = new ToolStripMenuItem();
                    tmi.Text = mi.mlname;
                    // GetMenuItem matches a top-level item on this Name.
                    tmi.Name = mi.filelink;

                    // Making it MdiWindowListItem lets WinForms list the open MDI children under
                    // this menu; the parent form's handler runs each time its drop-down opens.
                    if (mi.menutyp == "T" && mi.filelink == "window")
                    {               // メニュー追加
                                    // Window メニューをＭＤＩのウィンドウリストを出すメニューとする
                        mspMainMenu.MdiWindowListItem = tmi;
                        mspMainMenu.MdiWindowListItem.DropDownOpening += frmTarget.WindowMenu_DropDownOpening;
                    }
                    // Slot 0 is replaced so the following level-2 rows attach to this menu; deeper
                    // slots still hold items from the previous branch until rows at those levels
                    // overwrite them.
                    mspMainMenu.Items.Add(tmi);
                    tooMenu[mi.menulevel - 1] = tmi;
                }
                else if (mi.menutyp == "Z")
                {
                    // ドロップダウンメニュー間に線を追加
                    tooMenu[mi.menulevel - 2].DropDownItems.Add("-");
                }
                else
                {
                    // 実データ
                    if (mi.menutyp == "Q")
                    {
                        // 銘柄情報マスタに存在しない銘柄の場合は、メニューに表示しない
                        if (Program.masterStorage.GetRefMst(mi.refcd).refcd == null)
                        {
                            // The row stays in dicMenuItem but gets no menu item, so neither
                            // menuClick nor GetMenuItem can reach it.
                            continue;
                        }
                    }

                    //デフォルトサブ ⁄ ドロップダウンメニューとして追加
                    ToolStripMenuItem tmi = new ToolStripMenuItem();
                    tmi.Text = mi.mlname;

                    // Only the starting state is set here; "font_auto_adjust" in menuClick flips
                    // Checked on click.
                    if (mi.menutyp == "B")
                    {
                        // ドロップダウンメニューにチェック項目の場合
                        tmi.Checked = false;
                    }
                    // Returns Keys.None unless both sc1 and sc2 are non-empty, in which case the
                    // item keeps no shortcut.
                    Keys kyShortcut = GetShortcutKey(mi);
                    if (kyShortcut != Keys.None)
                    {
                        tmi.ShortcutKeys = kyShortcut;
                    }

                    // menuClick parses this string back to the dictionary key, and SearchDropDown
                    // and SetServerWsStatus compare it with key.ToString().
                    tmi.Tag = mi.menuseq.ToString();
                    tmi.Name = mi.filelink;
                    // Every item below level 1 gets the handler, including items that later
                    // receive children of their own.
                    tmi.Click += new System.EventHandler(menuClick);
                    // Attaches to the parent recorded at the level above; a level-2 row with no
                    // earlier level-1 row finds a null slot and throws.
                    tooMenu[mi.menulevel - 2].DropDownItems.Add(tmi);
                    tooMenu[mi.menulevel - 1] = tmi;
                }
            }

            // Setting MainMenuStrip makes this strip the form's main menu, which WinForms uses
            // when merging MDI child menus.
            frmTarget.Controls.Add(mspMainMenu);
            frmTarget.MainMenuStrip = mspMainMenu;

            mspMainMenu.ResumeLayout(false);
            mspMainMenu.PerformLayout();
            frmTarget.ResumeLayout(false);
            frmTarget.PerformLayout();

            // Returns true even when the reply had no data rows and the strip is empty.
            return true;
        }

        //*************************************************************************
        /// <summary>
        /// メニューデータ取得
        /// </summary>
        /// <returns></returns>
        private bool GetMenuData()
        {
            // Any exception from the request or from parsing a row ends up in the catch below;
            // rows added before a bad row stay in dicMenuItem.
            try
            {
                // Form fields for the POST: the request type and the stored encrypted user id and
                // password.
                ConcurrentDictionary<string, string> c = new ConcurrentDictionary<string, string>();
                {
                    // HTTP通信をPOSTメソッドで行う
                    c.TryAdd("DataType", "GMI");
                    c.TryAdd("UserCode", Program.masterStorage.encrypt_userid);
                    c.TryAdd("Password", Program.masterStorage.encrypt_password);
                }
                HttpRequest req = new HttpRequest();
                // A false result means the request itself failed; the reason is read from
                // GetException for the log.
                if (req.PostRequestTxt(HttpRequest.REQMODE.MASTER, c, "UTF-8"))
                {
                    System.Collections.Generic.List<string> result = req.GetResult();
                    // The first reply line is a header; an empty reply makes First throw, which
                    // the catch handles.
                    string HeaderRow = result.First();
                    string[] hRow = null;
                    // CheckHeader checks the header against "RMI" and returns its fields in hRow;
                    // on failure fields 3 and 4 go into the log.
                    if (!req.CheckHeader(HeaderRow, "RMI", ref hRow))
                    {
                        Log4e.err("メニュー", string.Format("構成情報取得エラー({0} : {1})", hRow[3], hRow[4]));
                        MessageBox.Show(frmTarget
                           , string.Format("必要な情報の取得に失敗しました。\n\n再度実行して下さい。")
                           , "メニュー情報取得エラー"
                           , MessageBoxButtons.OK
                           , MessageBoxIcon.Stop);
                        return false;
                    }
                    // On success field 3 of the header is the user level that createMenu uses to
                    // drop the 65000 to 65999 rows.
                    Program.masterStorage.userlevel = hRow[3]; //ユーザーレベルを保存
                    // Each remaining line must have at least 14 comma-separated fields; the split
                    // does not handle quoting, so a comma inside a name shifts every later column.
                    foreach (string data in result.Skip(1))
                    {
                        // Only truly empty lines are skipped; a whitespace-only line fails
                        // long.Parse and goes to the catch.
                        if (data.Length == 0)
                        {
                            //空行は無視する
                            continue;
                        }
                        string[] columns = data.Split(',');
                        MenuItem mi = new MenuItem();
                        mi.menuseq = long.Parse(columns[0].Trim());
                        mi.usergroup = columns[1].Trim();
                        mi.menutyp = columns[2].Trim();
                        // Unlike the other columns this one is not trimmed, but int.Parse with its
                        // default style already accepts leading and trailing whitespace.
                        mi.menulevel = int.Parse(columns[3]);
                        mi.mlname = columns[4].Trim();
                        mi.refcd = columns[5].Trim();
                        mi.hlitemno = columns[6].Trim();
                        mi.gccd1 = columns[7].Trim();
                        mi.gccd3 = columns[8].Trim();
                        mi.selectcd = columns[9].Trim();
                        mi.snapshottype = columns[10].Trim();
                        mi.filelink = columns[11].Trim();
                        mi.sc1 = columns[12].Trim();
                        mi.sc2 = columns[13].Trim();
                        // TryAdd keeps the first row for a repeated menuseq and silently drops
                        // later ones.
                        dicMenuItem.TryAdd(mi.menuseq, mi);
                    }
                }
                else
                {
                    // The request failed before any reply lines could be read, so only the stored
                    // exception text is logged.
                    Log4e.err("メニュー", string.Format("構成情報取得エラー({0})", req.GetException()));
                    MessageBox.Show(frmTarget
                        , string.Format("必要な情報の取得に失敗しました。\n\n再度実行して下さい。")
                        , "メニュー情報取得エラー"
                        , MessageBoxButtons.OK
                        , MessageBoxIcon.Stop);
                    return false;
                }
            }
            catch (Exception e)
            {
                Log4e.err("メニュー", string.Format("構成情報取得エラー({0})", e.Message));
                MessageBox.Show(frmTarget
                , string.Format("必要な情報の取得に失敗しました。\n\n再度実行して下さい。")
                , "メニュー情報取得エラー"
                , MessageBoxButtons.OK
                , MessageBoxIcon.Stop);
                // The exception is also handed to Program.ShowError after the message box is
                // closed.
                Program.ShowError(e, "メニュー構成情報取得エラー");
                return false;
            }

            // Reached only when the header check passed and every data row parsed.
            return true;
        }

        //*************************************************************************
        /// <summary>
        /// ショートカットキーの取得
        /// </summary>
        /// <param name="menuItem"></param>
        /// <returns></returns>
        private Keys GetShortcutKey(MenuItem menuItem)
        {
            // Stays Keys.None, meaning no shortcut, when either setting is empty.
            Keys kys = Keys.None;

            // Both values come from trimmed CSV columns and so are never null here.
            if (menuItem.sc1 != "" && menuItem.sc2 != "")
            {
                // Tokens are trimmed and matched case-sensitively; any token other than Shift,
                // Ctrl or Alt adds nothing. For example "Ctrl + Alt" gives Keys.Control |
                // Keys.Alt.
                string[] sss = menuItem.sc1.Split('+');
                foreach (string ss in sss)
                {
                    switch (ss.Trim())
                    {
                        case "Shift":
                            kys |= Keys.Shift;
                            break;
                        case "Ctrl":
                            kys |= Keys.Control;
                            break;
                        case "Alt":
                            kys |= Keys.Alt;
                            break;
                        default:
                            break;
                    }
                }

                // The key code is the character code of the first character of sc2. For example,
                // sc2 "P" with sc1 "Ctrl+Shift" gives Keys.Control | Keys.Shift | Keys.P (0x50).
                kys |= (Keys)menuItem.sc2[0];
            }

            // createMenu only assigns the result to ShortcutKeys when it is not Keys.None.
            return kys;
        }

        //*************************************************************************
        /// <summary>
        /// メニュー選択時に呼び出される
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void menuClick(object sender, EventArgs e)
        {
            // Only createMenu attaches this handler, and only to ToolStripMenuItems, so the cast
            // holds.
            ToolStripMenuItem tsmi = (ToolStripMenuItem)sender;

            // The Tag always came from an entry in dicMenuItem, so the key is present.
            MenuItem menu = dicMenuItem[long.Parse((string)tsmi.Tag)];

            // Dispatch first on menutyp; "B" and "C" dispatch again on filelink, and any other
            // type does nothing.
            switch (menu.menutyp)
            {
                // Types "1" to "3" open a SnapshotForm whose identifier is "MPF" plus the type.
                // The window-opening branches share one sequence: connection check,
                // AddFirstWorkSpace, create, tag, hook clientDisposed, record workspace and
                // startup number, initialise, stop if disposed, align, show, log.
                case "1":
                case "2":  //呼値
                case "3":
                    {
                        // A failed connection check ends the whole handler, so nothing is opened
                        // or logged.
                        if (!frmTarget.ConnectCheck()) return;

                        // Runs before tabWorkSpace.SelectedIndex is read for nWorkSpace.
                        frmTarget.AddFirstWorkSpace();

                        SnapshotForm frm = new SnapshotForm(frmTarget, "MPF" + menu.menutyp, "", menu.menutyp);
                        frm.formIdent = mdiParent.FORM_IDENT.SNAPSHOT;
                        frm.Disposed += clientDisposed;
                        frm.nWorkSpace = frmTarget.tabWorkSpace.SelectedIndex;
                        // The form takes the current counter value and the counter moves on, e.g.
                        // 5 is stored and the counter becomes 6; this happens even when Initial
                        // later disposes the form.
                        frm.nStartupNo = frmTarget.currStartupNo++;
                        frm.Initial();
                        // Initial can dispose the form on error, and a disposed form must not be
                        // aligned or shown.
                        if (frm.IsDisposed)
                        {//生成エラー
                            return;
                        }
                        frmTarget.AutoAlign(frm);
                        frm.Show();
                        OpeLog.log(OpeLog.LV1["SNAPSHOT"], "0", "MPF" + menu.menutyp);
                    }
                    break;
                // Link windows get no Initial call, and here AutoAlign runs before the disposal
                // check.
                case "L": //OK
                    {
                        //リンク画面
                        if (!frmTarget.ConnectCheck()) return;

                        frmTarget.AddFirstWorkSpace();

                        WebForm frm = new WebForm(frmTarget, menu.filelink, menu.mlname);
                        frm.formIdent = mdiParent.FORM_IDENT.LINK;
                        frm.Disposed += clientDisposed;
                        frm.nWorkSpace = frmTarget.tabWorkSpace.SelectedIndex;
                        frm.nStartupNo = frmTarget.currStartupNo++;
                        // The whole row is handed to the WebForm as well as its filelink and name.
                        frm.menuitem = menu;
                        frmTarget.AutoAlign(frm);
                        if (frm.IsDisposed)
                        {//生成エラー
                            return;
                        }
                        frm.Show();
                        // Logged with the row's menuseq as the detail.
                        OpeLog.log(OpeLog.LV1["CONVWNI"], "0", menu.menuseq.ToString());
                    }
                    break;
                case "Q":   //OK
                    //時系列株価
                    if (!frmTarget.ConnectCheck()) return;

                    frmTarget.AddFirstWorkSpace();
                    // The reference code comes from the row, which createMenu only built when that
                    // code exists in the reference master.
                    QuoteForm framQ = new QuoteForm(frmTarget, menu.refcd, "99999999");
                    framQ.formIdent = mdiParent.FORM_IDENT.QUOTE;
                    framQ.Disposed += clientDisposed;
                    framQ.nWorkSpace = frmTarget.tabWorkSpace.SelectedIndex;
                    framQ.nStartupNo = frmTarget.currStartupNo++;
                    framQ.Initial();
                    if (framQ.IsDisposed)
                    {//生成エラー
                        return;
                    }
                    frmTarget.AutoAlign(framQ);
                    framQ.Show();
                    // Logged with the reference code as the detail.
                    OpeLog.log(OpeLog.LV1["QUOTE"], OpeLog.Q_LV2["QUOTE"], menu.refcd);
                    break;
                case "S":   //OK
                    //統計メニュー時系列株価・統計
                    if (!frmTarget.ConnectCheck()) return;

                    frmTarget.AddFirstWorkSpace();

                    // "S" rows use filelink as the form identifier and pass snapshottype, unlike
                    // the "MPF" identifiers of types "1" to "3".
                    SnapshotForm frm2 = new SnapshotForm(frmTarget, menu.filelink, menu.snapshottype, "");
                    frm2.formIdent = mdiParent.FORM_IDENT.SNAPSHOT;
                    frm2.Disposed += clientDisposed;
                    frm2.nWorkSpace = frmTarget.tabWorkSpace.SelectedIndex;
                    frm2.nStartupNo = frmTarget.currStartupNo++;
                    frm2.Initial();

                    if (frm2.IsDisposed)
                    {//生成エラー
                        return;
                    }

                    frmTarget.AutoAlign(frm2);
                    frm2.Show();
                    OpeLog.log(OpeLog.LV1["SNAPSHOT"], "0", menu.filelink);
                    break;
                case "H":   //OK
                    //見出しニュース
                    if (!frmTarget.ConnectCheck()) return;

                    // Only one market headline window is allowed per workspace; an existing one in
                    // the selected workspace is switched to this row instead of opening another.
                    frmTarget.AddFirstWorkSpace();
                    //見出しニュースは複数起動手動不可（銘柄、データ種別切替）
                    {
                        LiteralHeadFrm frm;
                        // Every MDI child is cast to EpForm, so every child must derive from it,
                        // or the cast throws.
                        for (int i = 0; i < frmTarget.MdiChildren.Length; i++)
                        {
                            if (((EpForm)frmTarget.MdiChildren[i]).formIdent == mdiParent.FORM_IDENT.MARKET_HEADLINE
                            && ((EpForm)frmTarget.MdiChildren[i]).nWorkSpace == frmTarget.tabWorkSpace.SelectedIndex)
                            {
                                ((LiteralHeadFrm)frmTarget.MdiChildren[i]).ChangeData(menu);
                                frmTarget.MdiChildren[i].Focus();
                                return;
                            }
                        }

                        // A new window subscribes to the headline and colour events of
                        // Program.mctrl; clientDisposed removes those subscriptions when it is
                        // disposed.
                        frm = new LiteralHeadFrm(frmTarget, menu);
                        frm.formIdent = mdiParent.FORM_IDENT.MARKET_HEADLINE;
                        frm.Disposed += clientDisposed;
                        // This path has no Initial call and no disposal check before Show.
                        Program.mctrl.msgEventLthdHandler += frm.OnMsgEventLthd; ;
                        Program.mctrl.setColorHandler += frm.SetEventColor; ;
                        frm.nWorkSpace = frmTarget.tabWorkSpace.SelectedIndex;
                        frm.nStartupNo = frmTarget.currStartupNo++;
                        frmTarget.AutoAlign(frm);
                        frm.Show();
                    }
                    break;
                // Same as "H" but for the news headline identifier, so one window of each kind can
                // exist per workspace.
                case "N":   //OK
                    //英文ニュース
                    if (!frmTarget.ConnectCheck()) return;

                    frmTarget.AddFirstWorkSpace();
                    //見出しニュースは複数起動手動不可（新規民法、キーワード検索解除）
                    {
                        LiteralHeadFrm frm;
                        for (int i = 0; i < frmTarget.MdiChildren.Length; i++)
                        {
                            if (((EpForm)frmTarget.MdiChildren[i]).formIdent == mdiParent.FORM_IDENT.NEWS_HEADLINE
                            && ((EpForm)frmTarget.MdiChildren[i]).nWorkSpace == frmTarget.tabWorkSpace.SelectedIndex)
                            {
                                ((LiteralHeadFrm)frmTarget.MdiChildren[i]).ChangeData(menu);
                                frmTarget.MdiChildren[i].Focus();
                                return;
                            }
                        }

                        frm = new LiteralHeadFrm(frmTarget, menu);
                        frm.formIdent = mdiParent.FORM_IDENT.NEWS_HEADLINE;
                        frm.Disposed += clientDisposed;
                        Program.mctrl.msgEventLthdHandler += frm.OnMsgEventLthd;
                        Program.mctrl.setColorHandler += frm.SetEventColor; ;
                        frm.nWorkSpace = frmTarget.tabWorkSpace.SelectedIndex;
                        frm.nStartupNo = frmTarget.currStartupNo++;
                        frmTarget.AutoAlign(frm);
                        frm.Show();
                    }
                    break;
                case "U": //OK
                    {
                        //パフォーマンス設定

                        if (!frmTarget.ConnectCheck()) return;

                        // The using block disposes the modal dialog once it closes.
                        using (PfSettingForm frm = new PfSettingForm())
                        {
                            frm.ShowDialog();
                        }
                    }
                    break;
                // "B" and "C" rows open tools and change settings by filelink.
                case "B":   //OK
                case "C":   //OK
                    {
                        //各画面オープン
                        switch (menu.filelink)
                        {
                            case "color":
                                {
                                    //色彩設定
                                    if (!frmTarget.ConnectCheck()) return;

                                    // Modal, owned by the main form; nothing here acts on its
                                    // result.
                                    ColorCnfFrm frm3 = new ColorCnfFrm(frmTarget);
                                    frm3.ShowDialog();
                                }
                                break;
                            case "setting":
                                {
                                    //運用設定
                                    if (!frmTarget.ConnectCheck()) return;

                                    // The value is read before the dialog so a reconnect runs only
                                    // when the user pressed OK and this setting changed.
                                    int curDetailsDisplayMinuteUnit = Program.masterStorage.mstUsrId.dlvmumax;
                                    VariousSettingForm frm4 = new VariousSettingForm();
                                    frm4.formIdent = mdiParent.FORM_IDENT.OTHER;
                                    frm4.Disposed += clientDisposed;
                                    if (frm4.ShowDialog() == DialogResult.OK
                                        && (curDetailsDisplayMinuteUnit != Program.masterStorage.mstUsrId.dlvmumax))
                                    {
                                        frmTarget.ReconnectProc("設定を反映しています...", "設定反映が完了しました", "Blue");
                                    }
                                }
                                break;
                            // DisconnectProc runs on a thread-pool task while the UI thread blocks
                            // on Wait until it finishes; any exception from it surfaces from Wait
                            // as an AggregateException. m_connectFlag is checked only after the
                            // disconnect has completed.
                            case "reconnect":
                                {
                                    //再接続
                                    Task.Run(async () =>
                                    {
                                        // 時計停止、通信停止、データ表示停止、継続処理停止
                                        await frmTarget.DisconnectProc(1, true);
                                    }).Wait();

                                    //通信処理がすでに動作しているかどうか確認
                                    if (Program.commManage.m_connectFlag)
                                    {
                                        // 時計再起動、通信再起動、データ再表示再起動
                                        frmTarget.ReconnectProc();
                                    }
                                }
                                break;
                            case "ws_new":
                                {
                                    //ワークスペース - 新規
                                    if (!frmTarget.CheckOpenWorkSpace()) return;

                                    // The counter is pre-incremented, so with currWsNo at 3 the
                                    // new tab is named with 4, and then the last tab is selected.
                                    frmTarget.AddWorkSpace(string.Format("ワークスペース : {0}", ++frmTarget.currWsNo));
                                    frmTarget.tabWorkSpace.SelectedIndex = frmTarget.tabWorkSpace.TabCount - 1;
                                }
                                break;
                            case "ws_exit_open":
                                {
                                    //ワークスペース - 前回情報オープン
                                    string savePath = Commons.GetWorkspacePath();
                                    // Without the save file nothing is restored and a warning is
                                    // shown.
                                    if (!System.IO.File.Exists(savePath + Commons.WINDOW_SAVE_FILE))
                                    {
                                        MessageBox.Show(frmTarget,
                                            "前回終了時のワークスペース保存ファイルが見つかりません。",
                                            "ワークスペース",
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Warning);
                                        return;
                                    }

                                    frmTarget.RestoreWindow(true);
                                }
                                break;
                            case "ws_open":
                                {
                                    //ワークスペース - ファイルオープン
                                    if (!frmTarget.CheckOpenWorkSpace()) return;

                                    // The workspace check comes before the connection check, so a
                                    // refused workspace never tests the connection.
                                    if (!frmTarget.ConnectCheck()) return;

                                    frmTarget.OpenWorkSpace();
                                }
                                break;
                            case "ws_close":
                                {
                                    //ワークスペース - 閉じる
                                    frmTarget.CloseWorkSpace();
                                }
                                break;
                            case "ws_update":
                                {
                                    //ワークスペース - 保存 
                                    frmTarget.UpdateWorkSpace();
                                }
                                break;
                            case "ws_saveas":
                                {
                                    //ワークスペース - 名前をつけて保存 
                                    frmTarget.SaveAsWorkSpace();
                                }
                                break;
                            case "ws_all_update":
                                {
                                    //ワークスペース - 全てのワークスペース保存
                                    frmTarget.UpdateAllWorkSpace();
                                }
                                break;
                            case "ws_all_close":
                                {
                                    //ワークスペース - 全てのワークスペース終了
                                    frmTarget.CloseAllWorkSpace();
                                }
                                break;
                            case "ws_server_open":
                                {
                                    //ワークスペース - サーバーワークスペース
                                    if (!frmTarget.CheckOpenWorkSpace()) return;

                                    // Opens the list in selection mode; SelectIndex then indexes
                                    // Program.dataStorage.serverWorkspace.
                                    WsSelectFrm frmWsListFrm = new WsSelectFrm(true);

                                    if (DialogResult.OK != frmWsListFrm.ShowDialog())
                                    {
                                        return;
                                    }

                                    bool blnOverride = false;
                                    int intOverrideIdx = -1;

                                    DataStorage.SERVER_WS workSpaceInfo
                                        = Program.dataStorage.serverWorkspace[frmWsListFrm.SelectIndex];
                                    string workspace = workSpaceInfo.wsname.Trim();
                                    // Compares the trimmed server name with each open workspace.
                                    // On No the name is cleared and the loop stops; on Yes the
                                    // loop goes on, so with several matches the last matching
                                    // index is kept.
                                    for (int i = 0; i < frmTarget.lstWorkSpaceInfo.Count(); i++)
                                    {
                                        if (frmTarget.lstWorkSpaceInfo[i].wsname == workspace)
                                        {
                                            intOverrideIdx = i;
                                            blnOverride = true;
                                            string strMsg = string.Format(
                                                "指定されたワークスペース【{0}】は既に開かれています。\n\n"
                                                + "強制的に開き直しますか？", workspace);

                                            if (DialogResult.No ==
                                                 MessageBox.Show(frmTarget, strMsg, "ワークスペースを開く",
                                                     MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                                            {
                                                workspace = "";
                                                break;
                                            }
                                        }
                                    }

                                    // An empty name means the user refused reopening, or the
                                    // server name was blank after trimming, in which case no
                                    // prompt was shown.
                                    if (workspace == "")
                                    {
                                        return;
                                    }

                                    //リストア中フラグ更新（抑止を行うためのフラグ
                                    frmTarget.obfrm.Block();

                                    // Set after the block call and cleared after the try/catch;
                                    // the catch does not rethrow, so both are undone even when
                                    // decoding fails.
                                    frmTarget.FormRestoreFlg = true;
                                    try
                                    {
                                        //選択されたサーバワークスペースデコード
                                        System.Text.Encoding enc = System.Text.Encoding.UTF8;
                                        // Reads the same list entry again by the same index.
                                        workSpaceInfo =
                                            Program.dataStorage.serverWorkspace[frmWsListFrm.SelectIndex];
                                        // The stored data string is UTF-8 encoded and deserialised
                                        // as JSON into WORK_SPACE_INFO; malformed data throws and
                                        // reaches the catch.
                                        byte[] bytes = enc.GetBytes(workSpaceInfo.data);

                                        System.Runtime.Serialization.Json.DataContractJsonSerializer ser =
                                            new System.Runtime.Serialization.Json.DataContractJsonSerializer(
                                                typeof(mdiParent.WORK_SPACE_INFO));
                                        System.IO.MemoryStream memStream = new System.IO.MemoryStream(bytes);
                                        mdiParent.WORK_SPACE_INFO restoreInfo
                                            = (mdiParent.WORK_SPACE_INFO)ser.ReadObject(memStream);

                                        // An already open workspace is replaced in place at its
                                        // index; otherwise the data opens as a new one.
                                        if (blnOverride)
                                        {
                                            //同一WS起動
                                            frmTarget.OpenSameWorkspaceData(intOverrideIdx, restoreInfo);
                                        }
                                        else
                                        {
                                            //新規で開く場合
                                            frmTarget.OpenWorkspaceData(restoreInfo);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // The failure is shown to the user and both the message
                                        // and stack trace are logged.
                                        string strMsg = string.Format(
                                            "指定されたワークスペース【{0}】は正しいワークスペース情報ではありません。"
                                            + "\n\nワークスペースの展開を中止します。", workspace);

                                        MessageBox.Show(frmTarget, strMsg, "ワークスペースオープン失敗",
                                            MessageBoxButtons.OK, MessageBoxIcon.Warning);

                                        Log4e.err("WS読み込み失敗", ex.Message);
                                        Log4e.err("WS読み込み失敗", ex.StackTrace);
                                    }

                                    //リストア中フラグ更新（抑止解除
                                    frmTarget.FormRestoreFlg = false;

                                    //更新抑止解除
                                    frmTarget.obfrm.Unblock();
                                }
                                break;
                            case "ws_server_save":
                                {
                                    //ワークスペース - サーバーワークスペース保存
                                    mdiParent.WORK_SPACE_INFO wsInfo = frmTarget.CollectWorkSpaceInfo(frmTarget.tabWorkSpace.SelectedIndex);
                                    // Tab text without spaces and colons becomes the default name,
                                    // e.g. "ワークスペース : 2" gives "ワークスペース2".
                                    string defaultFileName = frmTarget.tabWorkSpace.TabPages[frmTarget.tabWorkSpace.SelectedIndex].Text.Trim().Replace(" ", "").Replace(":", "");

                                    WsSelectFrm frmWsListFrm = new WsSelectFrm(false, defaultFileName, wsInfo);

                                    if (DialogResult.OK != frmWsListFrm.ShowDialog())
                                    {
                                        return;
                                    }

                                    // Only after OK are the list entry and tab text of the
                                    // selected index renamed, so the two must share indexes.
                                    frmTarget.lstWorkSpaceInfo[frmTarget.tabWorkSpace.SelectedIndex].wsname = frmWsListFrm.wsname;   // ﾜｰｸｽﾍﾟｰｽ名
                                    frmTarget.tabWorkSpace.TabPages[frmTarget.tabWorkSpace.SelectedIndex].Text = frmWsListFrm.wsname;        // TAB表示
                                }
                                break;
                            // The page setup, print, preview, reservation and copy entries hand
                            // the click's sender and arguments to the PrintCtrl singleton.
                            case "page_setting":
                                {
                                    //ページ設定
                                    PrintCtrl.Instance.PrintSetting(sender, e);
                                }
                                break;
                            case "print":
                                {
                                    // 印刷
                                    PrintCtrl.Instance.Print(sender, e);
                                }
                                break;
                            case "print_preview":
                                {
                                    //印刷プレビュー
                                    PrintCtrl.Instance.PrintPreview(sender, e);
                                }
                                break;
                            case "regist_print":
                                {
                                    //ウインドウレポート予約
                                    if (!frmTarget.ConnectCheck()) return;

                                    PrintCtrl.Instance.RegistPrinting(sender, e);
                                }
                                break;
                            case "ticker":
                                {
                                    //ティッカー
                                    if (!frmTarget.ConnectCheck()) return;

                                    // Only one ticker is kept; while it exists and is not
                                    // disposed, another click does nothing and logs nothing.
                                    if (_tickerForm != null)
                                        if (_tickerForm.IsDisposed != true)
                                        {
                                            break;
                                        }

                                    // tickerDisposed clears this static field, so a closed ticker
                                    // can be opened again.
                                    _tickerForm = new TickerForm();
                                    _tickerForm.Owner = frmTarget;
                                    _tickerForm.Disposed += tickerDisposed;
                                    _tickerForm.Show();

                                    //最大最小ボタン表示非表示切り替え
                                    frmTarget.AdjustWindowSize();

                                    OpeLog.log(OpeLog.LV1["TICKER"], "0", "", "");
                                }
                                break;
                            // blnExitFlag is set before Close so clientDisposed skips re-tiling
                            // while the child windows close.
                            case "exit":
                                {
                                    //アプリケーション終了（エピメニュー(&x)）
                                    frmTarget.blnExitFlag = true;

                                    try
                                    {
                                        // A failure while closing is written to the console only.
                                        frmTarget.Close();
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine(ex.Message);
                                        Console.WriteLine(ex.StackTrace);
                                    }
                                }
                                break;
                            case "copy":
                                {
                                    //コピー
                                    PrintCtrl.Instance.PrintCopy(sender, e);
                                }
                                break;
                            // Each toolbar icon option stores its mode (2, 1 or 0 in these
                            // branches) and re-tiles only when automatic alignment is on.
                            case "tb_icon_big":
                                {
                                    //ツールバーアイコン表示 - 大アイコンで表示
                                    frmTarget.intTbDisp = 2;

                                    //ウィンドウ自動整列
                                    if (frmTarget.blnWindowAutoAlignment)
                                    {
                                        frmTarget.LayoutMdiForm(MdiLayout.TileHorizontal);
                                    }
                                }
                                break;
                            case "tb_icon_small":
                                {
                                    //ツールバーアイコン表示 - 小アイコンで表示 
                                    frmTarget.intTbDisp = 1;

                                    //ウィンドウ自動整列
                                    if (frmTarget.blnWindowAutoAlignment)
                                    {
                                        frmTarget.LayoutMdiForm(MdiLayout.TileHorizontal);
                                    }
                                }
                                break;
                            case "tb_icon_none":
                                {
                                    //ツールバーアイコン表示 -アイコンを表示しない
                                    frmTarget.intTbDisp = 0;

                                    //ウィンドウ自動整列
                                    if (frmTarget.blnWindowAutoAlignment)
                                    {
                                        frmTarget.LayoutMdiForm(MdiLayout.TileHorizontal);
                                    }
                                }
                                break;
                            // Flips the check mark on the clicked item and copies the new state to
                            // blnAutoFont before refreshing the children.
                            case "font_auto_adjust":
                                {
                                    //フォント - AutoFix
                                    tsmi.Checked = !tsmi.Checked;

                                    frmTarget.blnAutoFont = tsmi.Checked;
                                    frmTarget.ChildrenRefresh();
                                }
                                break;
                            case "font_setting":
                                {
                                    //フォント設定
                                    if (frmTarget.ActiveMdiChild == null) break;
                                    ((EpForm)frmTarget.ActiveMdiChild).FontSetting();
                                }
                                break;
                            // The first chart type passes the "rbSMA" and "rbRSIUp" entries, which
                            // must exist in those master dictionaries. Here Show comes before
                            // Initial(true), unlike the snapshot path.
                            case "new_chart":
                                {
                                    //新規チャート
                                    if (!frmTarget.ConnectCheck()) return;

                                    if (!frmTarget.IsOpenChart()) return;

                                    frmTarget.AddFirstWorkSpace();

                                    StockSelectFrm frmDlg = new StockSelectFrm(frmTarget);
                                    frmDlg.ShowDialog();
                                    if (frmDlg.DialogResult == DialogResult.OK)
                                    {
                                        //返された設定を持ってチャート画面開く
                                        ChartFrm frmChart = new ChartFrm(frmTarget, frmDlg.infoList
                                          , Master.ChartPluslist["rbSMA"], Master.Indicatorlist["rbRSIUp"], null
                                          , new string[] { "cbDatePriceDisp", "cbExplan", "cbDispTips" });
                                        frmChart.formIdent = mdiParent.FORM_IDENT.CHART;
                                        frmChart.Disposed += clientDisposed;

                                        // This chart type subscribes to both chart and alert
                                        // events; the non-time-series chart subscribes to neither
                                        // and the "saya" chart only to chart events.
                                        Program.mctrl.msgEventChartHandler += frmChart.OnMsgEventChart;
                                        Program.mctrl.setChartAlertHandler += frmChart.SetEventChartAlert;
                                        frmChart.nWorkSpace = frmTarget.tabWorkSpace.SelectedIndex;
                                        frmChart.nStartupNo = frmTarget.currStartupNo++;
                                        frmTarget.AutoAlign(frmChart);
                                        frmChart.Show();
                                        frmChart.Initial(true);
                                        frmChart.Focus();
                                    }
                                }
                                break;
                            case "not_time_series":
                                {//新規チャート(非時系列)
                                    if (!frmTarget.ConnectCheck()) return;

                                    if (!frmTarget.IsOpenChart()) return;

                                    frmTarget.AddFirstWorkSpace();

                                    StockSelectNonTimeFrm frmDlg = new StockSelectNonTimeFrm(frmTarget);
                                    frmDlg.ShowDialog();
                                    if (frmDlg.DialogResult == DialogResult.OK)
                                    {
                                        //返された設定を持ってチャート画面開く
                                        ChartFrm frmChart = new ChartFrm(frmTarget, frmDlg.infoList
                                        , null, null, null, null);
                                        frmChart.formIdent = mdiParent.FORM_IDENT.CHART_NONTIME;
                                        frmChart.Disposed += clientDisposed;

                                        frmChart.nWorkSpace = frmTarget.tabWorkSpace.SelectedIndex;
                                        frmChart.nStartupNo = frmTarget.currStartupNo++;
                                        frmTarget.AutoAlign(frmChart);
                                        frmChart.Show();
                                        frmChart.Initial(true);
                                        frmChart.Focus();
                                    }
                                }
                                break;
                            case "saya_chart":
                                {
                                    //新規チャート(ＳＡＹＡ)
                                    if (!frmTarget.ConnectCheck()) return;

                                    if (!frmTarget.IsOpenChart()) return;

                                    frmTarget.AddFirstWorkSpace();

                                    StockSelectSayaFrm stockSelectSayaFrm = new StockSelectSayaFrm(frmTarget);
                                    stockSelectSayaFrm.ShowDialog();
                                    if (stockSelectSayaFrm.DialogResult == DialogResult.OK)
                                    {
                                        // Reads the first element of infoList, which must not be
                                        // empty; the "rbSMA" entry is passed only for the
                                        // "rbStyleSayaCandle" style and null otherwise.
                                        Master.ChartPlusParamMst chartPlusParamMst =
                                            stockSelectSayaFrm.infoList[0].DispStyle == "rbStyleSayaCandle" ?
                                            Master.ChartPluslist["rbSMA"] : null;

                                        //返された設定を持ってチャート画面開く
                                        ChartFrm frmChart = new ChartFrm(frmTarget, stockSelectSayaFrm.infoList
                                            , chartPlusParamMst, null, null, null);
                                        frmChart.formIdent = mdiParent.FORM_IDENT.CHART_SAYA;
                                        frmChart.Disposed += clientDisposed;

                                        Program.mctrl.msgEventChartHandler += frmChart.OnMsgEventChart;
                                        frmChart.nWorkSpace = frmTarget.tabWorkSpace.SelectedIndex;
                                        frmChart.nStartupNo = frmTarget.currStartupNo++;
                                        frmTarget.AutoAlign(frmChart);
                                        frmChart.Show();
                                        frmChart.Initial(true);
                                        frmChart.Focus();
                                    }
                                }
                                break;
                            case "alert_setting":
                                {
                                    //アラート設定
                                    if (!frmTarget.ConnectCheck()) return;

                                    // Modal, owned by the main form, with clientDisposed hooked
                                    // like the other windows.
                                    ChartAlertSettingForm frm = new ChartAlertSettingForm();
                                    frm.Owner = frmTarget;
                                    frm.Disposed += clientDisposed;
                                    frm.ShowDialog();
                                }
                                break;
                            // The three indicative entries differ only in the query string, driver
                            // field, process id and log code; a null result from Commons.ShowEdge
                            // leaves the field null, so the next click tries again, and skips the
                            // log.
                            case "ose_indicative":
                                {
                                    if (oseIndicative != null) break;

                                    oseIndicative = Commons.ShowEdge("?exchange=ose",
                                     new Point(0, 0), new Size(0, 0), ref oseProcessId, frmTarget);

                                    if (oseIndicative == null) break;
                                    OpeLog.log(OpeLog.LV1["INDICATIVE"], OpeLog.I_LV2["OSE"], "", "");
                                }
                                break;
                            case "tocom_indicative":
                                {
                                    if (tceIndicative != null) break;

                                    tceIndicative = Commons.ShowEdge("?exchange=tce", new Point(0, 0),
                                    new Size(0, 0), ref tceProcessId, frmTarget);

                                    if (tceIndicative == null) break;
                                    OpeLog.log(OpeLog.LV1["INDICATIVE"], OpeLog.I_LV2["TCE"], "", "");
                                }
                                break;
                            case "doujima_indicative":
                                {
                                    if (odeIndicative != null) break;

                                    odeIndicative = Commons.ShowEdge("?exchange=ODE", new Point(0, 0),
                                     new Size(0, 0), ref odeProcessId, frmTarget);

                                    if (odeIndicative == null) break;
                                    OpeLog.log(OpeLog.LV1["INDICATIVE"], OpeLog.I_LV2["ODE"], "", "");
                                }
                                break;
                            // "tile" and "cascade" use LayoutMdiForm, while "tile_horizontal" and
                            // "tile_vertical" use LayoutWindow; all four switch off both automatic
                            // layout flags.
                            case "tile":
                                {
                                    //ウインドウ - 並列表示
                                    frmTarget.LayoutMdiForm(MdiLayout.TileHorizontal);

                                    //フラグ設定変更 
                                    frmTarget.blnWindowAutoAlignment = false;
                                    frmTarget.blnWindowAutoAdjust = false;
                                }
                                break;
                            case "cascade":
                                {
                                    //ウインドウ - 重ねて表示
                                    frmTarget.LayoutMdiForm(MdiLayout.Cascade);

                                    //フラグ設定変更 
                                    frmTarget.blnWindowAutoAlignment = false;
                                    frmTarget.blnWindowAutoAdjust = false;
                                }
                                break;
                            case "tile_horizontal":
                                {
                                    //ウインドウ - 横に並べて表示
                                    frmTarget.LayoutWindow(MdiLayout.TileHorizontal);

                                    //フラグ設定変更 
                                    frmTarget.blnWindowAutoAlignment = false;
                                    frmTarget.blnWindowAutoAdjust = false;
                                }
                                break;
                            case "tile_vertical":
                                {
                                    //ウインドウ - 縦に並べて表示
                                    frmTarget.LayoutWindow(MdiLayout.TileVertical);

                                    //フラグ設定変更 
                                    frmTarget.blnWindowAutoAlignment = false;
                                    frmTarget.blnWindowAutoAdjust = false;
                                }
                                break;
                            // The flag becomes the inverse of the item's current check mark, which
                            // this branch does not change; GetMenuItem returns null when no row
                            // has this filelink, and then this throws.
                            case "win_auto_alignment":
                                {
                                    //ウインドウ自動整列
                                    frmTarget.blnWindowAutoAlignment = !GetMenuItem("win_auto_alignment").Checked;

                                    //並列表示を行う
                                    if (frmTarget.blnWindowAutoAlignment)
                                    {
                                        frmTarget.LayoutMdiForm(MdiLayout.TileHorizontal);
                                    }

                                    //フラグ設定変更 
                                    frmTarget.blnWindowAutoAdjust = false;
                                }
                                break;
                            case "win_auto_adjust":
                                {
                                    //ウインドウ自動調整
                                    frmTarget.blnWindowAutoAlignment = false;
                                    // Same as automatic alignment but for automatic adjustment,
                                    // and alignment is always switched off first.
                                    frmTarget.blnWindowAutoAdjust = !GetMenuItem("win_auto_adjust").Checked;
                                }
                                break;
                            // Any answer other than Yes leaves every window open.
                            case "win_all_close":
                                {
                                    //エピの全ウィンドウを閉じる
                                    if (System.Windows.Forms.DialogResult.Yes != System.Windows.Forms.MessageBox.Show(frmTarget,
                                            "開いている全てのウインドウを閉じます。\n\nよろしいですか？",
                                            "全てのウインドウを閉じる",
                                            System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question))
                                    {
                                        return;
                                    }

                                    frmTarget.CloseAllWindow();
                                }
                                break;
                            case "operation":
                                {
                                    //運用情報
                                    ProcessStartInfo startInfo = new ProcessStartInfo();
                                    // The program starts the concatenation of the two server-info
                                    // values.
                                    startInfo.FileName = Program.masterStorage.serverInfo.UPGRSV
                                                    + Program.masterStorage.serverInfo.OPERATION;
                                    Process.Start(startInfo);
                                }
                                break;
                            case "usage_situation":
                                {
                                    // ログイン情報
                                    if (!frmTarget.ConnectCheck()) return;

                                    // Modal; clientDisposed is hooked like the other windows.
                                    UsageInfoFrm frm = new UsageInfoFrm();
                                    frm.formIdent = mdiParent.FORM_IDENT.OTHER;
                                    frm.Disposed += clientDisposed;
                                    frm.ShowDialog();
                                }
                                break;
                            // An unknown filelink on a "B" or "C" row is ignored.
                            default:
                                break;
                        }
                    }
                    break;
                // Rows of any other menutyp have no click action.
                default:
                    break;
            }
        }

        /// <summary>
        /// GetMenuItem
        /// </summary>
        /// <param name="name"></param>
        /// <param name="portfolio"></param>
        /// <returns></returns>
        public ToolStripMenuItem GetMenuItem(string name, string portfolio = "")
        {
            // Returns null when no row matches or no menu item carries the matching key.
            ToolStripMenuItem menu = null;

            // The first pass picks one row: by menutyp when portfolio is given, otherwise by
            // filelink. ConcurrentDictionary does not guarantee enumeration order, so with several
            // matching rows any one can be chosen.
            long key = -1;
            foreach (KeyValuePair<long, MenuItem> elm in dicMenuItem)
            {
                MenuItem mi = elm.Value;
                if (portfolio != "")
                {
                    if (mi.menutyp == portfolio)
                    {
                        key = elm.Key;
                        break;
                    }
                }
                else
                {
                    if (mi.filelink == name)
                    {
                        key = elm.Key;
                        break;
                    }
                }
            }
            if (key == -1)
            {
                return menu;
            }

            // The second pass visits only top-level menus that have drop-down items. A top-level
            // menu is returned when its Name equals name, even in portfolio mode; otherwise its
            // children are searched by Tag.
            foreach (ToolStripMenuItem tmpMenu in mspMainMenu.Items)
            {
                if (tmpMenu.DropDownItems.Count > 0)
                {
                    if (tmpMenu.Name != "" && tmpMenu.Name == name)
                    {
                        return tmpMenu;
                    }
                    else
                    {
                        menu = SearchDropDown(tmpMenu.DropDownItems, key);

                        if (menu != null)
                        {
                            return menu;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 検索
        /// </summary>
        /// <param name="c">ToolStripItemCollection</param>
        /// <param name="key"></param>
        /// <returns></returns>
        private ToolStripMenuItem SearchDropDown(ToolStripItemCollection c, long key)
        {
            // Depth-first search for the first item whose Tag equals key; only exact
            // ToolStripMenuItems are examined, so separators are skipped, and their children are
            // searched only when their own Tag does not match.
            ToolStripMenuItem tmpItem = null;
            foreach (Object o in c)
            {
                if (o.GetType() == typeof(ToolStripMenuItem))
                {
                    // Items from createMenu always carry a string Tag, so this cast is valid for
                    // them.
                    if (key.ToString() == (string)((ToolStripMenuItem)o).Tag)
                    {
                        tmpItem = (ToolStripMenuItem)o;
                        break;
                    }
                    else
                    {
                        if (((ToolStripMenuItem)o).DropDownItems.Count > 0)
                        {
                            tmpItem = SearchDropDown(((ToolStripMenuItem)o).DropDownItems, key);
                            if (tmpItem != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return tmpItem;
        }

        /// <summary>
        /// SetServerWsStatus
        /// </summary>
        /// <param name="visible"></param>
        public void SetServerWsStatus(bool visible)
        {
            // Finds the row whose filelink is "ws_server"; without one nothing is changed.
            long key = -1;
            foreach (KeyValuePair<long, MenuItem> elm in dicMenuItem)
            {
                MenuItem mi = elm.Value;
                if (mi.filelink == "ws_server")
                {
                    key = elm.Key;
                    break;
                }
            }
            if (key == -1)
            {
                return;
            }

            ToolStripSeparator parentItem = null;
            // Looks only one level below each top menu and remembers the last non-menu entry seen,
            // which for rows built by createMenu is a separator. The target item and that
            // separator get the same visibility.
            foreach (ToolStripMenuItem tmpMenu in mspMainMenu.Items)
            {
                foreach (object item in tmpMenu.DropDownItems)
                {
                    //サーバーワークスペース
                    if (item.GetType() != typeof(ToolStripMenuItem))
                    {
                        parentItem = (ToolStripSeparator)item;
                    }
                    else if (key.ToString() == (string)((ToolStripMenuItem)item).Tag)
                    {
                        if (parentItem != null)
                        {
                            parentItem.Visible = visible;
                        }
                        ((ToolStripMenuItem)item).Visible = visible;
                        return;
                    }
                }
            }
            return;
        }

        /// <summary>
        /// クライアント破棄
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void clientDisposed(object sender, System.EventArgs e)
        {
            // Every EpForm handler is removed, whether or not this form added it; removing a
            // handler that was never added leaves the delegate unchanged.
            EpForm frm = (EpForm)sender;
            Program.mctrl.msgEventRealTickHandler -= frm.OnMsgEventRealTick;
            Program.mctrl.msgEventChartHandler -= frm.OnMsgEventChart;
            Program.mctrl.msgEventPastTickHandler -= frm.OnMsgEventPastTick;
            Program.mctrl.msgEventSnapshotHandler -= frm.OnMsgEventSnapshot;
            Program.mctrl.msgEventMyPortfolioHandler -= frm.OnMsgEventMyPortfolio;

            Program.mctrl.msgEventLthdHandler -= frm.OnMsgEventLthd;
            Program.mctrl.setColorHandler -= frm.SetEventColor;
            Program.mctrl.setChartAlertHandler -= frm.SetEventChartAlert;


            // Re-tiling is skipped while the application is exiting, when automatic alignment is
            // off, or during a forced close. Only the listed window kinds trigger it.
            if (!frmTarget.blnExitFlag && frmTarget.blnWindowAutoAlignment && !frmTarget.ForceCloseFlg)
            {
                switch (frm.formIdent)
                {
                    // 以下は並列化
                    case mdiParent.FORM_IDENT.QUOTE:
                    case mdiParent.FORM_IDENT.QUOTE_OTHER:
                    case mdiParent.FORM_IDENT.SNAPSHOT:
                    case mdiParent.FORM_IDENT.CHART:
                    case mdiParent.FORM_IDENT.CHART_NONTIME:
                    case mdiParent.FORM_IDENT.CHART_SAYA:
                    case mdiParent.FORM_IDENT.MARKET_HEADLINE:
                    case mdiParent.FORM_IDENT.NEWS_HEADLINE:
                    case mdiParent.FORM_IDENT.LINK:
                        frmTarget.LayoutMdiForm(MdiLayout.TileHorizontal);
                        break;
                    // 以下は何もしない
                    case mdiParent.FORM_IDENT.MARKET_BODY:
                    case mdiParent.FORM_IDENT.NEWS_BODY:
                    case mdiParent.FORM_IDENT.CHART_BODY:
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Removes its own subscription and clears the shared field so the "ticker" entry creates a
        /// new window next time, then updates the main window buttons.
        /// </summary>
        public void tickerDisposed(object sender, System.EventArgs e)
        {
            _tickerForm.Disposed -= tickerDisposed;
            _tickerForm = null;

            //最大最小ボタン表示非表示切り替え
            frmTarget.AdjustWindowSize();
        }
    }
}
