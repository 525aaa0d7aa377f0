/*
 * Edits the portfolio definitions that master storage returns and saves them back to the server.
 * On load, each PfDefStore is copied into a PfConfig whose brand list has empty PfBrand rows
 * appended until it has BRAND_MAX rows, and each one gets a combo entry at the same index. Add,
 * delete and move keep filled rows ahead of the empty ones and keep the row count unchanged, so
 * Filled is also the index of the first empty row. The name and display flag exist only in the
 * controls until StoreCurrent copies them, so StoreCurrent runs before every switch and before
 * saving. OK writes each PfConfig into the store at the same index, saves, reloads and notifies
 * open portfolio windows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace zenlezo
{
    /// <summary>
    /// ポートフォリオ設定画面（名称・表示と銘柄の追加・変更・削除・並べ替え、サーバーに保存）。
    /// 銘柄一覧は常に BRAND_MAX 行（登録分が先、空きが後）。
    /// </summary>
    public class PfSettingForm : Form
    {
        /// <summary>1ポートフォリオの銘柄数上限</summary>
        private const int BRAND_MAX = 20;

        /// <summary>
        /// The list from GetPortfolioConfig; OK edits these same objects by index and sends the
        /// whole array.
        /// </summary>
        private List<MasterStorage.PfDefStore> stores;
        /// <summary>編集中の内容（stores と同じ順。OK で stores に戻す）</summary>
        private List<PfConfig> configs = new List<PfConfig>();
        /// <summary>
        /// The PfConfig shown now; it is null until the combo has a selection.
        /// </summary>
        private PfConfig current;

        private Label lblPf;
        private ComboBox cmbPf;
        private Label lblName;
        private TextBox txtName;
        private CheckBox chkDisp;
        private ListBox lstBrand;
        private Button btnAdd;
        private Button btnChange;
        private Button btnDelete;
        private Button btnUp;
        private Button btnDown;
        private Button btnOk;
        private Button btnCancel;

        public PfSettingForm()
        {
            InitializeComponent();
        }

        /// <summary>例外をログに書いてメッセージを出す（ティッカーと共通）</summary>
        public static void LogAndMessage(Exception ex, string formName, string comment)
        {
            TickerForm.LogAndMessage(ex, formName, comment);
        }

        private void PfSettingForm_Load(object sender, EventArgs e)
        {
            // A null result closes the dialog before any control is filled.
            stores = Program.masterStorage.GetPortfolioConfig();
            if (stores == null)
            {
                this.Close();
                return;
            }
            foreach (MasterStorage.PfDefStore pf in stores)
            {
                PfConfig cfg = new PfConfig { Name = pf.snapName, DispType = pf.snapDisp };
                // Empty codes are skipped. The display name is the master's refshort, or the code
                // itself when the code is not in dicMstRefcd.
                foreach (string refcd in pf.refCds.Where(r => r != ""))
                {
                    MasterStorage.MstRefcd mst;
                    cfg.BrandList.Add(new PfBrand(refcd, Program.masterStorage.dicMstRefcd.TryGetValue(refcd, out mst) ? mst.refshort : refcd));
                }
                while (cfg.BrandList.Count < BRAND_MAX) cfg.BrandList.Add(new PfBrand());
                configs.Add(cfg);
                // Combo entries are added in the same order as configs, so SelectedIndex indexes
                // configs directly.
                cmbPf.Items.Add(pf.portfNo + " : " + pf.snapName);
            }
            // Setting the index raises SelectedIndexChanged, which loads the first portfolio into
            // the controls.
            if (0 < cmbPf.Items.Count) cmbPf.SelectedIndex = 0;
        }

        /// <summary>選択したポートフォリオの表示</summary>
        private void cmbPf_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This saves the previous portfolio's edits before current is replaced; on the first
            // selection current is null and nothing is saved.
            StoreCurrent();
            current = cmbPf.SelectedIndex < 0 ? null : configs[cmbPf.SelectedIndex];
            if (current == null) return;
            txtName.Text = current.Name;
            chkDisp.Checked = current.DispType == "1";
            lstBrand.DataSource = current.BrandList;
            SetButtons();
        }

        /// <summary>名称と表示を編集中の内容へ</summary>
        private void StoreCurrent()
        {
            if (current == null) return;
            // The name is trimmed, so a name of only spaces becomes "" and OK rejects it.
            current.Name = txtName.Text.Trim();
            current.DispType = chkDisp.Checked ? "1" : "0";
        }

        /// <summary>銘柄の行番号付き表示（空きは番号のみ）</summary>
        private void lstBrand_Format(object sender, ListControlConvertEventArgs e)
        {
            PfBrand b = (PfBrand)e.ListItem;
            // The number is the row's position plus 1, padded to two characters; the third row
            // shows " 3  " followed by its name.
            e.Value = string.Format("{0,2}  {1}", current.BrandList.IndexOf(b) + 1, b.Name);
        }

        private int Filled { get { return current.BrandList.Count(r => !string.IsNullOrEmpty(r.RefCode)); } }

        private void SetButtons()
        {
            int idx = lstBrand.SelectedIndex;
            // Change, delete and move need a filled row. With Filled 3, row 2 can move up but not
            // down, and rows 3 to 19 enable none of them.
            bool filled = current != null && 0 <= idx && idx < Filled;
            btnAdd.Enabled = current != null && Filled < BRAND_MAX;
            btnChange.Enabled = filled;
            btnDelete.Enabled = filled;
            btnUp.Enabled = filled && 0 < idx;
            btnDown.Enabled = filled && idx < Filled - 1;
        }

        private void lstBrand_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (current != null) SetButtons();
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            try
            {
                using (PfBrandForm f = new PfBrandForm(current.BrandList))
                {
                    if (f.ShowDialog(this) != DialogResult.OK) return;
                    // 空きの先頭から入れ、末尾の空きを消す
                    foreach (PfBrand b in f.SelectedBrands)
                    {
                        // Each chosen brand is inserted at the first empty row, then the last row
                        // (an empty one) is removed so the list stays at BRAND_MAX. With Filled 5,
                        // the brand goes in at index 5, the list briefly has 21 rows, and index 20
                        // is removed.
                        int idx = Filled;
                        current.BrandList.Insert(idx, b);
                        current.BrandList.RemoveAt(current.BrandList.Count - 1);
                        lstBrand.SelectedIndex = idx;
                    }
                }
                SetButtons();
            }
            catch (Exception ex)
            {
                ErrorHandler(ex);
            }
        }

        private void btnChange_Click(object sender, EventArgs e)
        {
            try
            {
                int idx = lstBrand.SelectedIndex;
                // The selected row's code goes to the picker along with the whole list.
                using (PfBrandForm f = new PfBrandForm(current.BrandList, current.BrandList[idx].RefCode))
                {
                    if (f.ShowDialog(this) != DialogResult.OK) return;
                    current.BrandList[idx] = f.SelectedBrand;
                    // Mono の ListBox は行の置換え（ItemChanged）で表示を更新しないので全体を再表示
                    current.BrandList.ResetBindings();
                    // ResetBindings redraws the list, so the changed row is selected again.
                    lstBrand.SelectedIndex = idx;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler(ex);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // The default button is No, so pressing Enter does not delete.
            if (MessageBox.Show(this, "ポートフォリオ設定:\r\n削除してよろしいですか？",
                                Commons.GetAppTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)
                != DialogResult.Yes) { return; }
            int idx = lstBrand.SelectedIndex;
            //削除対象を空きに入替える
            current.BrandList.Add(new PfBrand());
            current.BrandList.RemoveAt(idx);
            // Selection stays at the same index, limited to the last filled row. Deleting index 2
            // of 3 leaves Filled 2, so row 1 is selected; when nothing is left, Math.Max gives row
            // 0.
            lstBrand.SelectedIndex = Math.Max(0, Math.Min(idx, Filled - 1));
            SetButtons();
        }

        private void btnUp_Click(object sender, EventArgs e) { MoveBrand(-1); }

        private void btnDown_Click(object sender, EventArgs e) { MoveBrand(1); }

        /// <summary>選択行を隣と入替える</summary>
        private void MoveBrand(int step)
        {
            // Up and Down are enabled only inside the filled rows, so idx + step stays between 0
            // and Filled − 1.
            int idx = lstBrand.SelectedIndex;
            PfBrand b = current.BrandList[idx];
            current.BrandList.RemoveAt(idx);
            current.BrandList.Insert(idx + step, b);
            lstBrand.SelectedIndex = idx + step;
            SetButtons();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // The portfolio on screen still has its name only in the text box, so it is stored
            // before the check.
            StoreCurrent();
            for (int i = 0; i < configs.Count; i++)
            {
                if (configs[i].Name == "")
                {
                    MessageBox.Show(this, "ポートフォリオ設定:\r\nポートフォリオ名を入力してください。", Commons.GetAppTitle(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    // Selecting the portfolio with the blank name shows it so the user can type a
                    // name; the save stops here.
                    cmbPf.SelectedIndex = i;
                    txtName.Focus();
                    return;
                }
            }
            for (int i = 0; i < configs.Count; i++)
            {
                // configs and stores share the same order, so index i pairs each edit with its
                // store.
                stores[i].snapName = configs[i].Name;
                stores[i].snapDisp = configs[i].DispType;
                // Only filled rows are saved, and tblCount is set to the number of codes kept.
                stores[i].refCds = configs[i].BrandList.Where(r => !string.IsNullOrEmpty(r.RefCode)).Select(r => r.RefCode).ToArray();
                stores[i].tblCount = stores[i].refCds.Length;
            }
            // If the update fails, the dialog stays open with the edits still in place.
            if (!Program.masterStorage.UpdatePortfolioConfig(stores.ToArray()))
            {
                return;
            }
            // 保存した設定を読み直し、開いているポートフォリオ画面に通知
            Program.masterStorage.RequestMyportfolioInfo();
            Program.mctrl.RaiseMsgEventMyPortfolio(this);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void ErrorHandler(Exception ex)
        {
            LogAndMessage(ex, "ポートフォリオ設定画面", "");
        }

        /// <summary>
        /// Lays out the controls and wires their events. The Format handler adds the row numbers.
        /// Because the Cancel button has DialogResult.Cancel and is the CancelButton, it closes the
        /// dialog without saving.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblPf = new System.Windows.Forms.Label();
            this.cmbPf = new System.Windows.Forms.ComboBox();
            this.lblName = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.chkDisp = new System.Windows.Forms.CheckBox();
            this.lstBrand = new System.Windows.Forms.ListBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnChange = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnUp = new System.Windows.Forms.Button();
            this.btnDown = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblPf
            // 
            this.lblPf.AutoSize = true;
            this.lblPf.Location = new System.Drawing.Point(12, 16);
            this.lblPf.Name = "lblPf";
            this.lblPf.Text = "ポートフォリオ";
            // 
            // cmbPf
            // 
            this.cmbPf.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPf.Location = new System.Drawing.Point(100, 12);
            this.cmbPf.Name = "cmbPf";
            this.cmbPf.Size = new System.Drawing.Size(240, 20);
            this.cmbPf.TabIndex = 0;
            this.cmbPf.SelectedIndexChanged += new System.EventHandler(this.cmbPf_SelectedIndexChanged);
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(12, 46);
            this.lblName.Name = "lblName";
            this.lblName.Text = "名称";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(100, 42);
            this.txtName.MaxLength = 32;
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(240, 19);
            this.txtName.TabIndex = 1;
            // 
            // chkDisp
            // 
            this.chkDisp.AutoSize = true;
            this.chkDisp.Location = new System.Drawing.Point(352, 44);
            this.chkDisp.Name = "chkDisp";
            this.chkDisp.TabIndex = 2;
            this.chkDisp.Text = "表示する";
            // 
            // lstBrand
            // 
            this.lstBrand.DisplayMember = "Name";
            this.lstBrand.FormattingEnabled = true;
            this.lstBrand.Location = new System.Drawing.Point(12, 72);
            this.lstBrand.Name = "lstBrand";
            this.lstBrand.Size = new System.Drawing.Size(328, 304);
            this.lstBrand.TabIndex = 3;
            this.lstBrand.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.lstBrand_Format);
            this.lstBrand.SelectedIndexChanged += new System.EventHandler(this.lstBrand_SelectedIndexChanged);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(352, 72);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(90, 26);
            this.btnAdd.TabIndex = 4;
            this.btnAdd.Text = "銘柄追加";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnChange
            // 
            this.btnChange.Location = new System.Drawing.Point(352, 104);
            this.btnChange.Name = "btnChange";
            this.btnChange.Size = new System.Drawing.Size(90, 26);
            this.btnChange.TabIndex = 5;
            this.btnChange.Text = "銘柄変更";
            this.btnChange.Click += new System.EventHandler(this.btnChange_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new System.Drawing.Point(352, 136);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(90, 26);
            this.btnDelete.TabIndex = 6;
            this.btnDelete.Text = "銘柄削除";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnUp
            // 
            this.btnUp.Location = new System.Drawing.Point(352, 180);
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(90, 26);
            this.btnUp.TabIndex = 7;
            this.btnUp.Text = "▲";
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // btnDown
            // 
            this.btnDown.Location = new System.Drawing.Point(352, 212);
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(90, 26);
            this.btnDown.TabIndex = 8;
            this.btnDown.Text = "▼";
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(256, 388);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(90, 26);
            this.btnOk.TabIndex = 9;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(352, 388);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(90, 26);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "キャンセル";
            // 
            // PfSettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(454, 426);
            this.Controls.Add(this.lblPf);
            this.Controls.Add(this.cmbPf);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.chkDisp);
            this.Controls.Add(this.lstBrand);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnChange);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnUp);
            this.Controls.Add(this.btnDown);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PfSettingForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ポートフォリオ設定";
            this.Load += new System.EventHandler(this.PfSettingForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
