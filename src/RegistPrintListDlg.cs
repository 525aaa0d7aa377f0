/*
 * Shows the stored print registrations, lets the user create, edit, delete, print or preview them
 * for a chosen date, and writes the edited set back to master storage. The constructor loads every
 * stored layout and keeps only the settings whose referenced codes are still present and valid.
 * printDefDic maps each registration name to its settings, and registListBox holds the same names
 * in display order; every method that changes one changes the other. New and Edit set
 * m_orgPItemSetName before showing the settings dialog, because updateRegistList reads it to tell
 * an add from a rename. Changes stay in memory and set m_changeFlg until Apply or OK calls
 * SendRegistPrintData.
 */
using zenlezo.Properties;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Forms;

namespace zenlezo
{
    public partial class RegistPrintListDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// Key is the registration name and value is its validated settings. Save reads values by
        /// the names in registListBox, so every listed name must be a key here.
        /// </summary>
        public ConcurrentDictionary<string, List<IPrintItemSetting>> printDefDic = new ConcurrentDictionary<string, List<IPrintItemSetting>>();
        private PrintCtrl printCtrl;
        /// <summary>
        /// An empty string means the next updateRegistList call adds a new registration. Otherwise
        /// it holds the name being edited, which that call removes or replaces.
        /// </summary>
        private string m_orgPItemSetName = "";
        /// <summary>
        /// Set by delete and updateRegistList and cleared only after a save. Cancel asks for
        /// confirmation while it is true.
        /// </summary>
        private bool m_changeFlg = false;

        public RegistPrintListDlg(PrintCtrl printCtrl)
        {
            // Must run before any control below is touched, since the controls are created here.
            InitializeComponent();
            // 欧文フォント（Mono のカレンダーは CJK フォントでは日付を描かない）
            targetDate.CalendarFont = new System.Drawing.Font("Tahoma", 8F);
            // PrintCtrl保持
            this.printCtrl = printCtrl;

            // ボタンをリセット
            ok_btn.Enabled = false;
            // The dialog opens with nothing to save, so Apply and OK stay disabled until a delete
            // or an edit.
            apply_btn.Enabled = false;

            // 登録印刷リスト
            List<MasterStorage.UserLayout4P> userlayout4pList = Program.masterStorage.GetUserLayout4P();
            // When storage returns null, the list stays empty and Edit and Delete are not
            // disabled.
            if (userlayout4pList != null)
            {
                foreach (var userlayout4p in userlayout4pList)
                {
                    // Collects only settings that pass the checks below. A layout whose settings
                    // all fail is dropped entirely and not listed.
                    List<IPrintItemSetting> validIPrintItemSettings = new List<IPrintItemSetting>();

                    //　すべての設定を検証
                    foreach (var printItemSetting in userlayout4p.print_defs)
                    {
                        // Print types other than the three handled keep an empty code and go
                        // through the ordinary GetRefMst lookup.
                        var refCd = "";
                        var isLiteral = false;

                        switch (printItemSetting.printType)
                        {
                            // Each case casts to the concrete setting class to read refcd, so
                            // printType must match the object's real class or the cast throws.
                            case PRINT_TYPE.SOUBA:
                                refCd = ((SoubaSetting)printItemSetting).refcd;
                                break;
                            case PRINT_TYPE.CHART:
                                refCd = ((ChartSetting)printItemSetting).refcd;
                                break;
                            case PRINT_TYPE.LITERAL:
                                refCd = ((LiteralSetting)printItemSetting).refcd;
                                isLiteral = true;
                                break;
                            default:
                                break;
                        }

                        // Built once before the branch so both kinds of lookup log the same text.
                        var errMsg = string.Format("指定した銘柄[{0}({1})]は無効になりました。このため、登録印刷設定から削除しています", printItemSetting.printLabel, refCd);
                        if (isLiteral)
                        {
                            // リテラル
                            Program.masterStorage.dicMstLtrl.TryGetValue(refCd, out var mstLtrl);
                            // A literal entry with an empty refcd or a cleared valid flag is
                            // treated as missing.
                            if (string.IsNullOrEmpty(mstLtrl.refcd) || (!mstLtrl.valid))
                            {
                                // リテラル銘柄が存在しない場合
                                Log4e.err(errMsg);
                                // The setting is skipped rather than kept. Because saving writes
                                // only what is in printDefDic, it is removed from storage at the
                                // next Apply or OK.
                                continue;
                            }
                        }
                        else
                        {
                            // 銘柄
                            var mstRefcd = Program.masterStorage.GetRefMst(refCd);
                            if (string.IsNullOrEmpty(mstRefcd.refcd) || (!mstRefcd.valid))
                            {
                                // 銘柄なし、板異動銘柄
                                Log4e.err(errMsg);
                                continue;
                            }
                        }
                        // Only reached when the lookup found a valid code.
                        validIPrintItemSettings.Add(printItemSetting);
                    }

                    if (validIPrintItemSettings.Count > 0)
                    {
                        // The list box order set here becomes dispid order when the set is saved.
                        printDefDic.TryAdd(userlayout4p.regist_name, validIPrintItemSettings);
                        registListBox.Items.Add(userlayout4p.regist_name);
                    }
                }

                // Selecting the first name lets updatePrintDefList below fill the right-hand list.
                if (registListBox.Items.Count > 0)
                {
                    // 0番目を選択
                    registListBox.SetSelected(0, true);
                }
                else
                {
                    // ボタンをリセット
                    edit_btn.Enabled = false;
                    del_btn.Enabled = false;
                }
            }
            // Returns at once when nothing is selected, so the empty case leaves the view as
            // designed.
            updatePrintDefList();
        }

        // 新規
        private void New_btn_Click(object sender, EventArgs e)
        {
            // 新しい名前は「レイアウト」+ 連番 から設定する。
            var searchStr = "レイアウト";
            // Tracks the highest numeric suffix among names starting with the prefix. For example,
            // names "レイアウト2", "レイアウト10" and "レイアウトA" give 10, because "A" does not parse and is
            // ignored.
            var num = 0;
            foreach (var key in printDefDic.Keys)
            {
                // IndexOf == 0 means the prefix is at the very start, so a name that only contains
                // it elsewhere is not counted.
                if (key.IndexOf(searchStr) == 0)
                {
                    var currentNum = 0;
                    if (int.TryParse(key.Substring(searchStr.Length), out currentNum))
                    {
                        num = (num < currentNum) ? currentNum : num;
                    }
                }
            }

            // With no matching names num stays 0 and the result is "レイアウト1". The example above
            // gives "レイアウト11".
            var newRegistName = string.Format("{0}{1}", searchStr, ++num);

            // A null set is passed for a new registration.
            var dlg = new RegistPrintSetDlg(this, newRegistName, null);
            // Cleared so updateRegistList treats the result as an add, not a rename.
            m_orgPItemSetName = "";
            dlg.ShowDialog(this);
        }

        // 変更
        private void Edit_btn_Click(object sender, EventArgs e)
        {
            // The cast yields null when nothing is selected, which the check below catches.
            var key = (string)registListBox.SelectedItem;
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            var currentSet = new List<IPrintItemSetting>();
            // The initial list is discarded. On a miss TryGetValue leaves null.
            printDefDic.TryGetValue(key, out currentSet);

            var dlg = new RegistPrintSetDlg(this, key, currentSet);
            // Remembered so a rename can remove the old entry and row.
            m_orgPItemSetName = key;
            dlg.ShowDialog(this);
        }

        // 削除
        private void Del_btn_Click(object sender, EventArgs e)
        {
            var key = (string)registListBox.SelectedItem;
            // Nothing is selected but the button is enabled when the sets could not be fetched.
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            var delSet = new List<IPrintItemSetting>();
            // delSet is null when the name is not a key. Then nothing is removed and only the
            // selection logic below runs.
            printDefDic.TryGetValue(key, out delSet);
            if (delSet != null)
            {
                if (MessageBox.Show(string.Format("「{0}」の設定を削除してもよろしいですか？", key), "リストの削除", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    //削除
                    printDefDic.TryRemove(key, out delSet); //ConcurrentDictionaryなので他スレッドから参照の可能性
                    registListBox.Items.Remove(key);

                    // ポップアップをクリア
                    printDefListView.Items.Clear();
                }
                else
                {
                    // Declining returns before any flag changes or reselection.
                    return;
                }
                // 何かの弾みでoditemが抜けないようにボタンをenableにしておく
                m_changeFlg = true;
                ok_btn.Enabled = true;
                apply_btn.Enabled = true;
            }

            // 選択移動
            if (registListBox.Items.Count > 0)
            {
                // Setting SelectedIndex in code does not raise the Click handler, so
                // updatePrintDefList is called explicitly below.
                registListBox.SelectedIndex = 0;
            }
            else
            {
                // ボタンをリセット
                edit_btn.Enabled = false;
                del_btn.Enabled = false;
            }

            // Refills the right-hand list for the newly selected name. It does nothing when the
            // list box is empty.
            updatePrintDefList();
        }

        // 印刷
        private void Print_btn_Click(object sender, EventArgs e)
        {
            var key = (string)registListBox.SelectedItem;
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            var printDefList = new List<IPrintItemSetting>();
            printDefDic.TryGetValue(key, out printDefList);
            if (printDefList != null)
            {
                var printDate = targetDate.Value;
                // Passes the target date as eight digits: year, month, day.
                var printDateString = printDate.ToString("yyyyMMdd");
                // Prints only the selected registration. Preview below follows the same path but
                // calls the preview method.
                printCtrl.Print4RegistSet(key, printDateString, printDefList);
            }
        }

        // プレビュー
        private void Preview_btn_Click(object sender, EventArgs e)
        {
            var key = (string)registListBox.SelectedItem;
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            var printDefList = new List<IPrintItemSetting>();
            printDefDic.TryGetValue(key, out printDefList);
            if (printDefList != null)
            {
                var printDate = targetDate.Value;
                var printDateString = printDate.ToString("yyyyMMdd");
                printCtrl.PrintPreview4RegistSet(key, printDateString, printDefList);
            }
        }

        // 適用ボタンクリック
        private void Apply_btn_Click(object sender, EventArgs e)
        {
            // 保存
            SendRegistPrintData();
        }

        // OKクリック
        private void Ok_btn_Click(object sender, EventArgs e)
        {
            // 保存
            SendRegistPrintData();

            // ダイアログをクローズ
            this.Close();
        }

        // キャンセルクリック
        private void Cancel_btn_Click(object sender, EventArgs e)
        {
            // Without changes the dialog closes without asking. With changes, answering No keeps
            // it open.
            if (m_changeFlg)
            {
                if (MessageBox.Show("登録内容が保存されてませんがよろしいですか？", "登録印刷のクローズ", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // ダイアログをクローズ
                    this.Close();
                }
            }
            else
            {
                // ダイアログをクローズ
                this.Close();
            }
        }

        // DBに保存
        private void SendRegistPrintData()
        {
            // 更新データ作成
            var sendUserlayout4ps = new MasterStorage.UserLayout4P[printDefDic.Count];
            // dispId is both the array index and the stored display order. The array is sized from
            // the dictionary but filled from the list box, so the two must hold the same names.
            var dispId = 0;
            var printDefList = new List<IPrintItemSetting>();
            foreach (var key in registListBox.Items)
            {
                printDefDic.TryGetValue((string)key, out printDefList);
                var userlayout4p = new MasterStorage.UserLayout4P();
                userlayout4p.userid = Program.masterStorage.userid;
                userlayout4p.regist_name = (string)key;
                // Only the date part is kept, and it is formatted with the current culture's
                // default DateTime format.
                userlayout4p.target_date = (targetDate.Value.Date).ToString();
                // Throws if a listed name has no entry, because printDefList would then be null.
                userlayout4p.print_defs = printDefList.ToArray();
                userlayout4p.dispid = dispId;
                sendUserlayout4ps[dispId++] = userlayout4p;
            }
            // The flags below are cleared only after this call returns, so a throw leaves Apply
            // and OK enabled.
            Program.masterStorage.UpdateUserLayout4P(sendUserlayout4ps);

            // 変更フラグをクリアしてボタン無効化
            m_changeFlg = false;
            ok_btn.Enabled = false;
            apply_btn.Enabled = false;
        }

        // 登録リストをクリック
        private void RegistList_Click(object sender, EventArgs e)
        {
            // 印刷登録内容を書き換えます。
            updatePrintDefList();
        }

        /// <summary>
        /// Returns false with nothing changed when the user refuses to overwrite an existing name.
        /// Otherwise it stores the set, updates the list box and returns true.
        /// </summary>
        public bool updateRegistList(string name, List<IPrintItemSetting> view)
        {
            // 登録印刷の設定に変更を行ったときに呼ばれます。

            // 設定済みの印刷名かどうかをチェック
            var orgSet = new List<IPrintItemSetting>();
            // A non-null orgSet means the name is already registered.
            printDefDic.TryGetValue(name, out orgSet);
            // 変更の場合は変更前の印刷名でリストあること 新規で同じ名前のリストはあってはならない
            if ((orgSet != null) && (name != m_orgPItemSetName))
            {
                // 重複している場合は確認メッセージを出して、OKなら上書きにします。
                if (MessageBox.Show(string.Format("「{0}」は既に登録されていますが、上書きしますか？", name), "リストの保存", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                { return false; }
                // 名前変更で別の登録を上書きする場合は、その行を消す
                if (m_orgPItemSetName != "")
                {
                    // Renaming onto an existing name removes that other row here. The edited row
                    // is renamed below. For example, renaming "A" to an existing "B" leaves one
                    // "B" row at A's old position.
                    registListBox.Items.Remove(name);
                }
            }

            // 古い登録情報を削除
            if (m_orgPItemSetName != "")
            {
                List<IPrintItemSetting> out_obj;
                // Removed before storing so that a rename leaves no stale key. When the name is
                // unchanged, the same key is removed and then stored again.
                printDefDic.TryRemove(m_orgPItemSetName, out out_obj); //ConcurrentDictionaryなので他スレッドから参照の可能性
            }
            // 登録情報を保持
            printDefDic[name] = view;

            // リストコントロールに設定を行う
            // 変更の場合はもともとあった印刷名を削除しています。
            var itemColName = name;
            if (m_orgPItemSetName != "")
            {
                itemColName = m_orgPItemSetName;
            }
            // -1 occurs only for a new name that is not already listed. A new entry that reuses an
            // existing name replaces that row in place.
            var itemCol = registListBox.Items.IndexOf(itemColName);
            if (itemCol != -1)
            {
                // ひとつ消してひとつ足している
                registListBox.Items.RemoveAt(itemCol);
                registListBox.Items.Insert(itemCol, name);
                // Selecting the row lets updatePrintDefList show the set just stored.
                registListBox.SetSelected(itemCol, true);
            }
            else
            {
                // 存在しない場合add
                registListBox.Items.Add(name);
                registListBox.SetSelected(registListBox.Items.Count - 1, true);
            }
            // ポップアップを更新
            updatePrintDefList();

            // Edit and Delete are re-enabled because they may have been disabled when the list
            // became empty.
            m_changeFlg = true;
            ok_btn.Enabled = true;
            edit_btn.Enabled = true;
            del_btn.Enabled = true;
            apply_btn.Enabled = true;

            return true;
        }

        // ポップアップを更新する。
        private void updatePrintDefList()
        {
            // With nothing selected the right-hand list keeps its current contents.
            var clickedName = (string)registListBox.SelectedItem;
            if (clickedName == null)
            {
                return;
            }
            var view = new List<IPrintItemSetting>();
            // An unknown name leaves the list and the group title unchanged.
            if (printDefDic.TryGetValue(clickedName, out view))
            {
                printDefListView.Items.Clear();
                foreach (var row in view)
                {
                    // Only two cells are filled, so the third column stays blank.
                    System.Windows.Forms.ListViewItem listViewItem = new System.Windows.Forms.ListViewItem(
                        new string[] {
                            row.printTypeName(),
                            row.printLabel
                    });
                    printDefListView.Items.Add(listViewItem);
                }
                var title = string.Format("登録内容（登録件数{0}件）", view.Count);
                groupBox2.Text = title;
                // Widths are fitted to the new contents after every refill.
                printDefListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            }
            
        }

        // ページ設定
        private void Page_btn_Click(object sender, EventArgs e)
        {
            // PrintSettingを実行する。
            PrintCtrl.Instance.PrintSetting(sender, e);
        }
        /// <summary>
        /// Deselects each item as soon as it is selected, so the list can only be viewed, not
        /// selected.
        /// </summary>
        private void printDefListView_ItemSelectionChanged(object sender, System.Windows.Forms.ListViewItemSelectionChangedEventArgs e)
        {
            if (e.IsSelected)
            {
                e.Item.Selected = false;
            }
        }
    }
}
