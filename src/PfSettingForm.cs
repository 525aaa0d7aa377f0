using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace zenlezo
{
    /// <summary>
    /// ポートフォリオ設定画面（ポートフォリオ名と銘柄の編集、サーバーに保存）
    /// </summary>
    public class PfSettingForm : Form
    {
        /// <summary>1ポートフォリオの銘柄数上限</summary>
        private const int BRAND_MAX = 20;

        private List<MasterStorage.PfDefStore> stores;
        private BindingList<PfBrand> brands = new BindingList<PfBrand>();

        private ListBox lstPf;
        private TextBox txtName;
        private ListBox lstBrand;
        private Button btnAdd;
        private Button btnDelete;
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
            stores = Program.masterStorage.GetPortforioConfig();
            if (stores == null)
            {
                this.Close();
                return;
            }
            lstPf.DisplayMember = "snapName";
            lstPf.DataSource = stores;
            lstBrand.DisplayMember = "Name";
            lstBrand.DataSource = brands;
        }

        /// <summary>選択したポートフォリオの表示</summary>
        private void lstPf_SelectedIndexChanged(object sender, EventArgs e)
        {
            MasterStorage.PfDefStore pf = lstPf.SelectedItem as MasterStorage.PfDefStore;
            brands.Clear();
            if (pf == null) return;
            txtName.Text = pf.snapName;
            foreach (string refcd in pf.refCds.Where(r => r != ""))
            {
                MasterStorage.MstRefcd mst;
                brands.Add(new PfBrand(refcd, Program.masterStorage.dicMstRefcd.TryGetValue(refcd, out mst) ? mst.refshort : refcd));
            }
        }

        /// <summary>編集内容を選択中のポートフォリオへ</summary>
        private void StoreSelected()
        {
            MasterStorage.PfDefStore pf = lstPf.SelectedItem as MasterStorage.PfDefStore;
            if (pf == null) return;
            pf.snapName = txtName.Text.Trim();
            pf.refCds = brands.Select(b => b.RefCode).ToArray();
            pf.tblCount = pf.refCds.Length;
        }

        private void txtName_Leave(object sender, EventArgs e)
        {
            StoreSelected();
            ((CurrencyManager)BindingContext[stores]).Refresh();
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            if (lstPf.SelectedItem == null) return;
            try
            {
                // 空き枠を含めた一覧を渡す
                List<PfBrand> slots = brands.ToList();
                while (slots.Count < BRAND_MAX) slots.Add(new PfBrand());
                using (PfBrandForm dlg = new PfBrandForm(slots))
                {
                    if (dlg.ShowDialog(this) != DialogResult.OK || dlg.SelectedBrands == null) return;
                    foreach (PfBrand b in dlg.SelectedBrands) brands.Add(b);
                }
                StoreSelected();
            }
            catch (Exception ex)
            {
                LogAndMessage(ex, "ポートフォリオ設定画面", "");
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (lstBrand.SelectedIndex < 0) return;
            brands.RemoveAt(lstBrand.SelectedIndex);
            StoreSelected();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            StoreSelected();
            if (!Program.masterStorage.UpdatePortforioConfig(stores.ToArray()))
            {
                return;
            }
            Program.masterStorage.RequestMyportfolioInfo();
            Program.mctrl.RaiseMsgEventMyPortfolio(this);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.lstPf = new System.Windows.Forms.ListBox();
            this.txtName = new System.Windows.Forms.TextBox();
            this.lstBrand = new System.Windows.Forms.ListBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lstPf
            // 
            this.lstPf.Location = new System.Drawing.Point(12, 12);
            this.lstPf.Name = "lstPf";
            this.lstPf.Size = new System.Drawing.Size(160, 316);
            this.lstPf.TabIndex = 0;
            this.lstPf.SelectedIndexChanged += new System.EventHandler(this.lstPf_SelectedIndexChanged);
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(184, 12);
            this.txtName.MaxLength = 32;
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(220, 19);
            this.txtName.TabIndex = 1;
            this.txtName.Leave += new System.EventHandler(this.txtName_Leave);
            // 
            // lstBrand
            // 
            this.lstBrand.Location = new System.Drawing.Point(184, 40);
            this.lstBrand.Name = "lstBrand";
            this.lstBrand.Size = new System.Drawing.Size(220, 256);
            this.lstBrand.TabIndex = 2;
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(184, 302);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(80, 26);
            this.btnAdd.TabIndex = 3;
            this.btnAdd.Text = "追加";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new System.Drawing.Point(270, 302);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(80, 26);
            this.btnDelete.TabIndex = 4;
            this.btnDelete.Text = "削除";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(238, 340);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(80, 26);
            this.btnOk.TabIndex = 5;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(324, 340);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 26);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "キャンセル";
            // 
            // PfSettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(416, 378);
            this.Controls.Add(this.lstPf);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.lstBrand);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnDelete);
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
