/*
 * Lets the user build a named list of print items (quote tables, charts and market-text entries)
 * by picking from three tabs, and hands the list to the parent dialog on save. The constructor
 * loads an existing list, Load fills each tab's pickers from master storage, and Add_btn_Click
 * builds a setting from whichever tab is active. The pageItems list and the rows of
 * pageItemListView are kept in the same order; every add, delete and move edits both, and rows are
 * tied to settings only by their type-name and label text. change_flg holds back the stock list
 * handler while the category combo refills that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace zenlezo
{
    public partial class RegistPrintSetDlg : Form
    {
        public static Dictionary<PRINT_TYPE, string> PrintTypeList = new Dictionary<PRINT_TYPE, string>
        {
            {PRINT_TYPE.SOUBA, "相場表" },
            { PRINT_TYPE.CHART, "チャート" },
            { PRINT_TYPE.LITERAL, "市況" }
        };

        /// <summary>
        /// True only while the chart category is refilling stockListBox, so
        /// StockListBox_SelectedIndexChanged skips its Dlvminfo call and the refilling code makes
        /// that call once itself.
        /// </summary>
        private bool change_flg;
        private RegistPrintListDlg parent;
        /// <summary>
        /// Settings in the same order as the rows of pageItemListView; starts empty when the dialog
        /// opens for a new registration.
        /// </summary>
        private List<IPrintItemSetting> pageItems = new List<IPrintItemSetting>();
        /// <summary>
        /// Passed unchanged to every StockSelectFrm.Dlvminfo call.
        /// </summary>
        private int dlvmLabelType = 2;

        /// <summary>
        /// A null pageItems means a new registration; otherwise each given setting becomes a row
        /// showing its type name and label.
        /// </summary>
        public RegistPrintSetDlg(RegistPrintListDlg parent, string selname, List<IPrintItemSetting> pageItems = null)
        {
            InitializeComponent();

            this.parent = parent;
            this.registName.Text = selname;
            if (pageItems != null)
            {
                // 編集はコピーに行い、保存したときだけ呼び出し元の登録を置き換える
                this.pageItems = new List<IPrintItemSetting>(pageItems);
                // Updates are batched so the list view repaints once; updatePageItemCount also
                // resizes the columns inside this batch.
                pageItemListView.BeginUpdate();
                foreach (IPrintItemSetting pageItem in pageItems)
                {
                    ListViewItem lvitem = new ListViewItem(new string[] { pageItem.printTypeName(), pageItem.printLabel });
                    pageItemListView.Items.Add(lvitem);
                }
                pageItemListView.Select();
                updatePageItemCount();
                pageItemListView.EndUpdate();
            }
        }

        /// <summary>
        /// Each tab's pickers are filled here rather than in the constructor; the quote handler is
        /// called directly because SelectionChangeCommitted fires only on a user's choice, not when
        /// SelectedIndex is set in code.
        /// </summary>
        private void RegistPrintSetDlg_Load(object sender, EventArgs e)
        {
            // 相場カテゴリ
            StockSelectFrm.Init(ref this.soubaCombo, null);
            this.soubaCombo.SelectedIndex = 0;
            SoubaCombo_SelectionChangeCommitted(sender, e);

            // チャートカテゴリ
            StockSelectFrm.Init(ref this.stockTypeCombo, null);
            change_flg = true;
            // StockTypeChange returns the list box to use, and the field is reassigned to it.
            this.stockListBox = StockSelectFrm.StockTypeChange(this.stockTypeCombo, this.stockListBox, ref this.dlvmTypeCombo, null, true);
            StockSelectFrm.Dlvminfo(this.stockTypeCombo, this.stockListBox, ref this.dlvmTypeCombo, null, this.dlvmLabelType);

            change_flg = false;
            // チャート足
            Dictionary<string, string> list = new Dictionary<string, string>();

            // The chart-span choices come from the flags of the selected stock; for example, with
            // chtday and chtmon true the combo offers 日足 and 月足 with values D and M.
            MasterStorage.MstRefcd mst = (MasterStorage.MstRefcd)this.stockListBox.SelectedItem;
            if (mst.chtday)
            {
                list.Add("D", "日足");
            }
            if (mst.chtweek)
            {
                list.Add("W", "週足");
            }
            if (mst.chtmon)
            {
                list.Add("M", "月足");
            }
            // Binding a dictionary makes each item a KeyValuePair<string, string>, which is the
            // type Add_btn_Click casts SelectedItem to.
            ashiTypeCombo.DataSource = new BindingSource(list, null);
            ashiTypeCombo.DisplayMember = "Value";
            ashiTypeCombo.ValueMember = "Key";
            ashiTypeCombo.SelectedIndex = 0;

            string userlevel = Program.masterStorage.mstUsrId.userlevel;
            // For these user levels the market-text tab is removed and its setup skipped, so only
            // tab indexes 0 and 1 remain.
            if (userlevel == "FX" || userlevel == "SX")
            {
                tabControl1.TabPages.Remove(textPanel);
                return;
            }

            // 市況カテゴリ
            Program.masterStorage.lstMstGccd.Sort();
            foreach (var mstGd in Program.masterStorage.lstMstGccd)
            {
                if (mstGd.sprint == '1')
                {
                    this.textCombo.Items.Add(mstGd);
                }
            }
            this.textCombo.DisplayMember = "gcname";
            this.textCombo.ValueMember = "gccd1";
            this.textCombo.SelectedIndex = 0;
            // Assigning the sorter re-sorts the rows by the count in sub-item 2, then by code.
            literalListView.ListViewItemSorter = new LiteralListComparer(2, 0);
        }

        private void Add_btn_Click(object sender, EventArgs e)
        {
            // The limit counts rows, so a list loaded with 20 items cannot take more.
            if (pageItemListView.Items.Count >= 20)
            {
                MessageBox.Show("20件まで登録可能です", "リストの保存", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            IPrintItemSetting pageItem = null;
            // The active tab decides the setting type: 0 quote table, 1 chart, 2 market text.
            switch (tabControl1.SelectedIndex)
            {
                case 0:
                    {
                        // 相場表
                        pageItem = new SoubaSetting((MasterStorage.MstRefcd)soubaListBox.SelectedItem);
                        break;
                    }
                case 1:
                    {
                        // チャート
                        MasterStorage.MstRefcd refcd = (MasterStorage.MstRefcd)stockListBox.SelectedItem;
                        Master.KeyValue<string, string> dlvmInfo = (Master.KeyValue<string, string>)dlvmTypeCombo.SelectedItem;

                        // No selected item means the user typed a contract text; it is checked
                        // against master data for this stock and used as both key and value, and
                        // the chart span is then fixed to its first entry.
                        if (dlvmInfo == null)
                        {
                            if (!Commons.ChkDlvmMst(this.dlvmTypeCombo, refcd.refcd))
                            {
                                return;
                            }
                            String text = this.dlvmTypeCombo.Text;
                            dlvmInfo = new Master.KeyValue<string, string>(text, text);
                            ashiTypeCombo.SelectedIndex = 0;
                            ashiTypeCombo.Enabled = false;
                        }
                        KeyValuePair<string, string> chartSpanKv = (KeyValuePair<string, string>)ashiTypeCombo.SelectedItem;

                        pageItem = new ChartSetting(refcd, dlvmInfo, chartSpanKv);
                        break;
                    }
                case 2:
                    {
                        // 市況
                        pageItem = literalListView.SelectedItems.Count > 0 ? new LiteralSetting((MasterStorage.MstLtrl)literalListView.SelectedItems[0].Tag) : null;
                        break;
                    }
            }

            if (pageItem != null)
            {
                ListViewItem lvitem = new ListViewItem(new string[] { pageItem.printTypeName(), pageItem.printLabel });
                // 重複チェック
                foreach (ListViewItem item in pageItemListView.Items)
                {
                    // A duplicate is a row with the same type name and label, the same test
                    // IsRowOf uses to tie rows to settings later.
                    if (lvitem.SubItems[0].Text == item.SubItems[0].Text && lvitem.SubItems[1].Text == item.SubItems[1].Text)
                    {
                        MessageBox.Show("「" + pageItem.printTypeName() + ":" + pageItem.printLabel + "」は既に登録されています", "設定確認", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                // Both the row and the setting go to the end, keeping their positions equal.
                pageItemListView.Items.Add(lvitem);
                updatePageItemCount();
                pageItems.Add(pageItem);
            }
        }

        /// <summary>A setting belongs to a row when its type name and label are the row's two columns.</summary>
        private static bool IsRowOf(IPrintItemSetting pageItem, ListViewItem lvitem)
        {
            return pageItem.printTypeName() == lvitem.SubItems[0].Text && pageItem.printLabel == lvitem.SubItems[1].Text;
        }

        private void Del_btn_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem lvitem in pageItemListView.SelectedItems)
            {
                foreach (IPrintItemSetting pageItem in pageItems)
                {
                    // Settings are matched to rows by type name and label text, and only the first
                    // matching setting is removed.
                    if (IsRowOf(pageItem, lvitem))
                    {
                        pageItems.Remove(pageItem);
                        pageItemListView.Items.Remove(lvitem);
                        // Leaving the inner loop straight after Remove is required, since the
                        // enumeration of pageItems cannot continue once that list changes.
                        break;
                    }
                }
            }
            updatePageItemCount();
        }

        private void Up_btn_Click(object sender, EventArgs e)
        {
            // refcd: list の順番と listview の順番が一致していない場合に備えて リストを作成し直す
            var newItems = new List<IPrintItemSetting>(pageItems);
            foreach (ListViewItem lvitem in pageItemListView.SelectedItems)
            {
                // Scans from the end, so when several settings share a type and label, the last
                // one is moved.
                for (int i = pageItems.Count - 1; i >= 0; i--)
                {
                    var pageItem = pageItems[i];
                    if (IsRowOf(pageItem, lvitem))
                    {
                        pageItemListView.Items.Remove(lvitem);
                        newItems.Remove(pageItem);
                        // The setting's position in pageItems is used as the new position for both
                        // lists; for rows A, B, C with C selected, i is 2, so C goes to 1, giving
                        // A, C, B, and a top row stays where it is.
                        int index = (i > 0) ? i - 1 : i;
                        pageItemListView.Items.Insert(index, lvitem);
                        newItems.Insert(index, pageItem);
                        break;
                    }
                }
            }
            // Gives focus back to the list so the moved row stays shown as selected.
            pageItemListView.Select();
            pageItems = newItems;
        }

        private void Btm_btn_Click(object sender, EventArgs e)
        {
            // refcd: list の順番と listview の順番が一致していない場合に備えて リストを作成し直す
            var newItems = new List<IPrintItemSetting>(pageItems);
            foreach (ListViewItem lvitem in pageItemListView.SelectedItems)
            {
                // Counts the position of the matching setting in pageItems.
                int index = 0;
                foreach (IPrintItemSetting pageItem in pageItems)
                {
                    if (IsRowOf(pageItem, lvitem))
                    {
                        pageItemListView.Items.Remove(lvitem);
                        newItems.Remove(pageItem);
                        // For rows A, B, C with A selected, index is 0 and next is 1, giving B, A,
                        // C; the last row keeps its place.
                        int next = (index + 1 < pageItems.Count) ? index + 1 : index;
                        pageItemListView.Items.Insert(next, lvitem);
                        newItems.Insert(next, pageItem);
                        break;
                    }
                    index++;
                }
            }
            pageItems = newItems;
        }

        private void Alldel_btn_Click(object sender, EventArgs e)
        {
            // Rows and settings are cleared together so they stay aligned.
            pageItemListView.Items.Clear();
            pageItems.Clear();
        }

        private void Save_btn_Click(object sender, EventArgs e)
        {
            // A name of only spaces counts as blank, but the untrimmed text is what gets passed to
            // the parent.
            if (registName.Text.Trim() == "")
            {
                MessageBox.Show("リスト名称を設定してください", "リストの保存", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (pageItems.Count == 0)
            {
                MessageBox.Show("登録内容を1件以上指定してください", "リストの保存", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // 上書きを断られたときは画面を閉じない
            if (!parent.updateRegistList(registName.Text, pageItems))
            {
                return;
            }
            Close();
        }

        private void Cancel_btn_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void updatePageItemCount()
        {
            // With three rows the title reads 登録内容（登録件数3件）.
            string groupText = string.Format("登録内容（登録件数{0}件）", pageItemListView.Items.Count);
            groupBox1.Text = groupText;
            pageItemListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }


        private void StockTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Set before the refill so list-box selection events raised by it are ignored.
            change_flg = true;
            StockSelectFrm.StockTypeChange(this.stockTypeCombo, this.stockListBox, ref this.dlvmTypeCombo, null, true);
            StockSelectFrm.Dlvminfo(this.stockTypeCombo, this.stockListBox, ref this.dlvmTypeCombo, null, this.dlvmLabelType);
            change_flg = false;
        }

        private void StockListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (change_flg == false)
            {
                StockSelectFrm.Dlvminfo(this.stockTypeCombo, this.stockListBox, ref this.dlvmTypeCombo, null, this.dlvmLabelType);

            }
        }

        private void SoubaCombo_SelectionChangeCommitted(object sender, EventArgs e)
        {
            Master.KeyValue<string, string> sel = (Master.KeyValue<string, string>)soubaCombo.SelectedItem;
            // The data source is cleared before the member names are set, and stays null when no
            // stock matches.
            soubaListBox.DataSource = null;
            soubaListBox.ValueMember = "refcd";
            soubaListBox.DisplayMember = "refname";
            // Keeps stocks whose reftyp text equals the selected key and whose chtday and prtquote
            // flags are both set.
            List<MasterStorage.MstRefcd> slmst = Program.masterStorage.GetRefMst().FindAll(
                x => x.reftyp.ToString() == sel.Key && x.chtday && x.prtquote);

            if (sel == null || sel.Key == null || slmst == null || slmst.Count == 0)
            {
                return;
            }
            soubaListBox.DataSource = slmst;
            soubaListBox.SelectedIndex = 0;
        }

        private void TextCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            MasterStorage.MstGccd sel = (MasterStorage.MstGccd)textCombo.SelectedItem;
            textCombo.DataSource = null;
            literalListView.BeginUpdate();
            literalListView.Items.Clear();
            foreach (var mst in Program.masterStorage.dicMstLtrl.OrderBy(x => x.Key).Select(x => x.Value))
            {
                // prtltrlnum must parse as an integer, and entries with zero or less are left out.
                int num = int.Parse(mst.prtltrlnum);
                // Entries must have hlitem01 "1", the selected category's gccd1, a refcd whose
                // fourth character is not '8', and hlitem15 other than "1".
                if (mst.hlitem01 == "1" && mst.gccd1 == sel.gccd1
                    && mst.refcd[3] != '8' && mst.hlitem15 != "1" && num > 0)
                {
                    // The count is kept as a third sub-item with no column of its own so the
                    // comparer can sort on it; Tag holds the master record that Add_btn_Click
                    // reads.
                    var li = new ListViewItem(new string[] { mst.refcd, mst.ltrlname, num.ToString() });
                    li.Tag = mst;
                    literalListView.Items.Add(li);
                }
            }
            literalListView.Select();
            // A width of -1 fits the code column to its longest entry, and -2 sizes the summary
            // column to its header, letting this last column fill the remaining width.
            literalListView.Columns[0].Width = -1;
            literalListView.Columns[1].Width = -2;
            literalListView.EndUpdate();
        }

        /// <summary>
        /// Orders rows by the integer in column _col1, then by the text in column _col2.
        /// </summary>
        class LiteralListComparer : IComparer
        {
            private int _col1;
            private int _col2;

            public LiteralListComparer(int col1, int col2)
            {
                this._col1 = col1;
                this._col2 = col2;
            }

            public int Compare(object xcol, object ycol)
            {
                ListViewItem x = (ListViewItem)xcol;
                ListViewItem y = (ListViewItem)ycol;

                // Counts compare as numbers, so 3 sorts before 10, where text order would put "10"
                // first; equal counts fall back to comparing the codes.
                if (int.Parse(x.SubItems[_col1].Text) != int.Parse(y.SubItems[_col1].Text))
                {
                    return int.Parse(x.SubItems[_col1].Text) - int.Parse(y.SubItems[_col1].Text);
                }
                return String.Compare(x.SubItems[_col2].Text, y.SubItems[_col2].Text);
            }
        }

        /// <summary>
        /// Index 0 allows any chart span; any other index, including -1 when nothing is selected,
        /// fixes the span to its first entry and disables the combo.
        /// </summary>
        private void DlvmTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.dlvmTypeCombo.SelectedIndex == 0)
            {
                this.ashiTypeCombo.Enabled = true;
                return;
            }
            this.ashiTypeCombo.SelectedIndex = 0;
            this.ashiTypeCombo.Enabled = false;
        }
    }
}
