/*
 * A modal dialog for choosing one reference-master entry: a combo box lists the types from
 * Master.RefType and a list box shows the entries of the chosen type. The constructor and the
 * combo's commit event both rebuild the list through cmbBrandTypeChange and enable OK only when
 * the list has items. OK or a double-click stores the selected entry's refcd in selectRefcd and
 * closes with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace zenlezo
{
    public class QuoteBrandSelect : Form
    {
        /// <summary>
        /// Stays null unless the dialog closes through OK.
        /// </summary>
        public string selectRefcd;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListBox lstBrand;
        private System.Windows.Forms.ComboBox cmbBrandType;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;

        public QuoteBrandSelect(string refcd = null)
        {
            this.InitializeComponent();

            // The combo must be bound first, because cmbBrandTypeChange reads its selected item
            // when refcd is null.
            init(ref cmbBrandType, refcd);

            // Passing a refcd preselects that entry's type and the entry itself; the same ListBox
            // instance is returned.
            lstBrand = cmbBrandTypeChange(cmbBrandType, lstBrand, refcd);
            // An empty list disables OK, including the early-return cases that leave DataSource
            // null.
            btnOk.Enabled = (lstBrand.Items.Count == 0 ? false : true);
        }

        /// <summary>
        /// 情報種別選択
        /// </summary>

        private void cmbBrandType_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // A user pick always passes null, so the type comes from the combo and the first entry
            // is selected.
            lstBrand = cmbBrandTypeChange(cmbBrandType, lstBrand, null);
            btnOk.Enabled = (lstBrand.Items.Count == 0 ? false : true);
        }

        /// <summary>
        /// ＯＫボタン
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            // ReturnStockInfo ignores the type key and returns only the entry's refcd.
            selectRefcd = ReturnStockInfo(((zenlezo.Master.KeyValue<string, string>)cmbBrandType.SelectedItem).Key,
                                          ((MasterStorage.MstRefcd)lstBrand.SelectedItem)
                                         );
            Close();
        }

        /// <summary>
        /// キャンセルボタン
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public static void init(ref System.Windows.Forms.ComboBox cmbBrandType, string refcd)
        {
            // Items are bound by Key and Value, so SelectedValue is matched against a type key.
            cmbBrandType.ValueMember = "Key";
            cmbBrandType.DisplayMember = "Value";
            cmbBrandType.DataSource = zenlezo.Master.RefType;

            if (refcd != null)
            {
                MasterStorage.MstRefcd brandMst = new MasterStorage.MstRefcd();
                brandMst = Program.masterStorage.GetRefMst(refcd);
                // With a refcd, the combo moves to that entry's type; otherwise the first type is
                // selected.
                cmbBrandType.SelectedValue = brandMst.reftyp;
            }
            else
            {
                cmbBrandType.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 情報種別変更
        /// </summary>
        public static System.Windows.Forms.ListBox cmbBrandTypeChange(System.Windows.Forms.ComboBox cmbBrandType, System.Windows.Forms.ListBox lstBrand, string refcd)
        {
            string reftype = null;
            MasterStorage.MstRefcd brandMst = new MasterStorage.MstRefcd();

            if (refcd != null)
            {
                brandMst = Program.masterStorage.GetRefMst(refcd);
                reftype = brandMst.reftyp.ToString(); 
                cmbBrandType.SelectedValue = reftype;
            }
            else
            {
                Master.KeyValue<string, string> sBox = (Master.KeyValue<string, string>)cmbBrandType.SelectedItem;
                reftype = sBox.Key.ToString();
            }

            // Unbinding first clears the old items, so an early return below leaves the list
            // empty.
            lstBrand.DataSource = null;
            lstBrand.ValueMember = "refcd";
            lstBrand.DisplayMember = "refshort";

            // Types are compared as text, so the entry's reftyp and the combo Key must give the
            // same string.
            List<MasterStorage.MstRefcd> mstRefcd = Program.masterStorage.GetRefMst().FindAll(x => x.reftyp.ToString() == reftype);

            if (mstRefcd == null || mstRefcd.Count == 0) return lstBrand;

            // Entries whose refcd starts with "2DJX0" are left out of the list.
            List<MasterStorage.MstRefcd> mstRefcd_2 = mstRefcd.FindAll(x => x.refcd.StartsWith("2DJX0"));
            if ( 0 < mstRefcd_2.Count()) {
                foreach (MasterStorage.MstRefcd iRefcd in mstRefcd_2) {
                    mstRefcd.Remove(iRefcd);
                }
            }
            if (mstRefcd.Count == 0) return lstBrand;
            lstBrand.DataSource = mstRefcd;
            if (refcd != null)
            {
                // Selects the entry whose refcd equals the one passed in.
                lstBrand.SelectedValue = refcd;
            }
            else
            {
                lstBrand.SelectedIndex = 0;
            }

            return lstBrand;
        }

        /// <summary>
        /// 返却値用文字列
        /// </summary>
        public static string ReturnStockInfo(string cmbBrandType, MasterStorage.MstRefcd lstBrand)
        {
            return lstBrand.refcd;
        }

        private void lstBrand_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A double-click with nothing selected is ignored; otherwise it acts like OK.
            if (lstBrand.SelectedItem == null) return;
            btnOk_Click(this, null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: btnOk is the AcceptButton and btnCancel the CancelButton, so Enter and
        /// Esc map to the two buttons.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuoteBrandSelect));
            this.lstBrand = new System.Windows.Forms.ListBox();
            this.cmbBrandType = new System.Windows.Forms.ComboBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lstBrand
            // 
            this.lstBrand.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lstBrand.FormattingEnabled = true;
            this.lstBrand.ItemHeight = 18;
            this.lstBrand.Location = new System.Drawing.Point(20, 57);
            this.lstBrand.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.lstBrand.Name = "lstBrand";
            this.lstBrand.Size = new System.Drawing.Size(367, 526);
            this.lstBrand.TabIndex = 0;
            this.lstBrand.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lstBrand_MouseDoubleClick);
            // 
            // cmbBrandType
            // 
            this.cmbBrandType.BackColor = System.Drawing.Color.White;
            this.cmbBrandType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBrandType.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.cmbBrandType.FormattingEnabled = true;
            this.cmbBrandType.Location = new System.Drawing.Point(20, 18);
            this.cmbBrandType.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.cmbBrandType.Name = "cmbBrandType";
            this.cmbBrandType.Size = new System.Drawing.Size(367, 26);
            this.cmbBrandType.TabIndex = 1;
            this.cmbBrandType.SelectionChangeCommitted += new System.EventHandler(this.cmbBrandType_SelectionChangeCommitted);
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(20, 608);
            this.btnOk.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(165, 36);
            this.btnOk.TabIndex = 7;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(220, 609);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(170, 33);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // QuoteBrandSelect
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(410, 663);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.cmbBrandType);
            this.Controls.Add(this.lstBrand);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QuoteBrandSelect";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "銘柄選択";
            this.ResumeLayout(false);
        }
    }
}
