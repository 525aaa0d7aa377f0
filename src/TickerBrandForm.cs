/*
 * Modal dialog that lets the user pick a category, then a brand within it, then a 限月 entry of that
 * brand. The choice is exposed through SelectedCategory, SelectedBrand and SelectedDlvmNum. The
 * lists cascade through ParentCode: changing the category refills the brand list, and changing the
 * brand refills the 限月 list, both through ListSelectionChange and SetListData. Initial selections
 * given to the constructor are applied on Load in the same top-down order, so each child list is
 * filled before its value is set. Any exception is logged through TickerForm.LogAndMessage and
 * closes the dialog with Cancel.
 */
namespace zenlezo
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public class TickerBrandForm : Form
    {
        /// <summary>
        /// 分類一覧です
        /// </summary>
        private List<TickerMstBase> CategoryMst;

        /// <summary>
        /// 銘柄一覧です
        /// </summary>
        private List<TickerMstBase> BrandMst;

        /// <summary>
        /// 限月一覧です
        /// </summary>
        private List<TickerDlvmMst> DlvmMst;

        private IContainer components;
        private Label label1;
        private ComboBox cmbCategory;
        private Label label2;
        private Label lblDlvm;
        private ListBox lstBrand;
        private ListBox lstDlvm;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>
        /// 選択された分類です
        /// </summary>
        public string SelectedCategory { get; private set; }

        /// <summary>
        /// 選択された銘柄です
        /// </summary>
        public string SelectedBrand { get; private set; }

        /// <summary>
        /// 選択された限月です
        /// </summary>
        public int SelectedDlvmNum { get; private set; }

        /// <summary>
        /// コンストラクタです
        /// </summary>
        public TickerBrandForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// コンストラクタです
        /// </summary>
        /// <param name="categoryMst">分類一覧</param>
        /// <param name="brandMst">銘柄一覧</param>
        /// <param name="dlvmMst">限月一覧</param>
        public TickerBrandForm(List<TickerMstBase> categoryMst, List<TickerBrandMst> brandMst, List<TickerDlvmMst> dlvmMst)
            : this()
        {
            // Only categories with at least one brand are offered. Brands are copied into
            // TickerMstBase so that both child lists can go through ListSelectionChange's
            // TickerMstBase array.
            this.CategoryMst = categoryMst.Where(r => brandMst.Any(s => s.ParentCode == r.Code)).ToList();
            this.BrandMst = brandMst.Select(r => new TickerMstBase { Code = r.Code, Name = r.Name, ParentCode = r.ParentCode }).ToList();
            this.DlvmMst = dlvmMst;
        }

        /// <summary>
        /// コンストラクタです
        /// </summary>
        /// <param name="categoryMst">分類一覧</param>
        /// <param name="brandMst">銘柄一覧</param>
        /// <param name="dlvmMst">限月一覧</param>
        /// <param name="refCode">銘柄の初期選択値</param>
        /// <param name="dlvmNum">限月の初期選択値</param>
        public TickerBrandForm(List<TickerMstBase> categoryMst, List<TickerBrandMst> brandMst, List<TickerDlvmMst> dlvmMst, string refCode, int dlvmNum)
            : this(categoryMst, brandMst, dlvmMst)
        {
            if (string.IsNullOrEmpty(refCode) == false)
            {
                this.SelectedBrand = refCode;
                // The category is taken from the brand's ParentCode; First throws when refCode is
                // not in brandMst. dlvmNum is 1-based, and 0 selects nothing on Load.
                this.SelectedCategory = brandMst.First(r => r.Code == refCode).ParentCode;
                this.SelectedDlvmNum = dlvmNum;
            }
        }

        /// <summary>
        /// 画面の初期表示処理です
        /// </summary>
        /// <param name="sender">発行元</param>
        /// <param name="e">イベントデータです</param>
        private void TickerBrandForm_Load(object sender, EventArgs e)
        {
            try
            {
                //分類を設定する
                this.SetListData(this.cmbCategory, this.CategoryMst);

                //すでに選択された分類がある場合
                if (this.SelectedCategory != null)
                {
                    // Selecting the category refills lstBrand through its SelectedIndexChanged
                    // handler before the brand is set below.
                    this.cmbCategory.SelectedValue = this.SelectedCategory;
                }

                //すでに選択された銘柄がある場合
                if (this.SelectedBrand != null)
                {
                    this.lstBrand.SelectedValue = this.SelectedBrand;
                }

                //すでに選択された限月がある場合
                if ((this.SelectedDlvmNum != 0) && (this.DlvmMst.Count(r => r.ParentCode == this.SelectedBrand) >= this.SelectedDlvmNum))
                {
                    // SelectedDlvmNum is 1-based and is applied only when the brand has at least
                    // that many 限月 rows. Example: with 3 rows, a value of 3 selects index 2 and a
                    // value of 4 is ignored.
                    this.lstDlvm.SelectedIndex = this.SelectedDlvmNum - 1;
                }
            }
            catch (Exception ex)
            {
                this.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// 分類選択での処理です
        /// </summary>
        /// <param name="sender">発行元</param>
        /// <param name="e">イベントデータです</param>
        private void cmbCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                this.ListSelectionChange(this.cmbCategory, this.lstBrand, this.BrandMst.ToArray());
            }
            catch (Exception ex)
            {
                this.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// 銘柄選択での処理です
        /// </summary>
        /// <param name="sender">発行元</param>
        /// <param name="e">イベントデータです</param>
        private void lstBrand_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                this.ListSelectionChange(this.lstBrand, this.lstDlvm, this.DlvmMst.ToArray());
                // The label and the 限月 list are shown only when the selected brand has at least
                // one 限月 row.
                this.lblDlvm.Visible = this.lstDlvm.Visible = this.lstDlvm.Items.Count > 0;
            }
            catch (Exception ex)
            {
                this.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// OKボタン押下での処理です
        /// </summary>
        /// <param name="sender">発行元</param>
        /// <param name="e">イベントデータです</param>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                this.SelectedCategory = this.GetSelectedValue(this.cmbCategory);
                this.SelectedBrand = this.GetSelectedValue(this.lstBrand);
                // SelectedIndex is -1 when nothing is selected, so SelectedDlvmNum becomes 0;
                // otherwise it is the 1-based position. btnOk's DialogResult then closes the form
                // with OK.
                this.SelectedDlvmNum = this.lstDlvm.SelectedIndex + 1;
            }
            catch (Exception ex)
            {
                this.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// リストの表示内容、値を設定します
        /// </summary>
        /// <param name="control">リストのオブジェクト</param>
        /// <param name="dataList">リストにセットするデータ一覧</param>
        private void SetListData(ListControl control, List<TickerMstBase> dataList)
        {
            // Items display Name and return Code as SelectedValue. Selecting index 0 in a
            // non-empty list keeps a current item, so the next list in the cascade gets filled.
            control.DisplayMember = "Name";
            control.ValueMember = "Code";
            control.DataSource = new BindingSource(dataList, null);

            if (dataList.Count > 0)
            {
                control.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 選択されているリストボックスの値を取得します
        /// </summary>
        /// <param name="control">リストのオブジェクト</param>
        /// <returns>リストボックスから選択された値</returns>
        private string GetSelectedValue(ListControl control)
        {
            // No selection yields null, which ListSelectionChange treats as a reason to clear the
            // child list.
            if (control.SelectedIndex < 0)
            {
                return null;
            }

            return (string)control.SelectedValue;
        }

        /// <summary>
        /// リストの選択変更時の親リストのコード変更に伴う子リストの表示設定処理です
        /// </summary>
        /// <param name="parentControl">親リストのオブジェクト</param>
        /// <param name="subControl">子リストのオブジェクト</param>
        /// <param name="subList">子リストの表示一覧</param>
        private void ListSelectionChange(ListControl parentControl, ListControl subControl, TickerMstBase[] subList)
        {
            string code = this.GetSelectedValue(parentControl);

            if (code == null)
            {
                // Without a parent code, the child list is unbound and left empty.
                subControl.DataSource = null;
                return;
            }

            // The child rows are those whose ParentCode equals the Code of the selected parent.
            List<TickerMstBase> tmp = subList.Where(r => r.ParentCode == code).ToList();

            this.SetListData(subControl, tmp);
        }

        /// <summary>
        /// 【異常系共通処理】
        /// エラーが発生したときの処理です
        /// </summary>
        /// <param name="ex">発生した例外</param>
        private void ErrorHandler(Exception ex)
        {
            TickerForm.LogAndMessage(ex, "銘柄選択画面", "");
            // Closing with Cancel makes an error inside Load or a handler end the dialog as if the
            // user had cancelled.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. btnOk and btnCancel carry DialogResult OK and Cancel and are the form's
        /// Accept and Cancel buttons, so Enter and Esc close the dialog with those results. The
        /// Load handler and both selection-change handlers are wired here; lstDlvm has no handler.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TickerBrandForm));
            this.label1 = new Label();
            this.cmbCategory = new ComboBox();
            this.label2 = new Label();
            this.lblDlvm = new Label();
            this.lstBrand = new ListBox();
            this.lstDlvm = new ListBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new Point(20, 14);
            this.label1.Margin = new Padding(5, 0, 5, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(67, 30);
            this.label1.TabIndex = 0;
            this.label1.Text = "分類";
            this.label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // cmbCategory
            // 
            this.cmbCategory.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbCategory.Font = new Font("ＭＳ ゴシック", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.cmbCategory.FormattingEnabled = true;
            this.cmbCategory.Location = new Point(82, 14);
            this.cmbCategory.Margin = new Padding(5, 4, 5, 4);
            this.cmbCategory.Name = "cmbCategory";
            this.cmbCategory.Size = new Size(397, 26);
            this.cmbCategory.TabIndex = 1;
            this.cmbCategory.SelectedIndexChanged += new EventHandler(this.cmbCategory_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.Location = new Point(20, 62);
            this.label2.Margin = new Padding(5, 0, 5, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(67, 30);
            this.label2.TabIndex = 2;
            this.label2.Text = "銘柄";
            this.label2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblDlvm
            // 
            this.lblDlvm.Location = new Point(437, 62);
            this.lblDlvm.Margin = new Padding(5, 0, 5, 0);
            this.lblDlvm.Name = "lblDlvm";
            this.lblDlvm.Size = new Size(67, 30);
            this.lblDlvm.TabIndex = 3;
            this.lblDlvm.Text = "限月";
            this.lblDlvm.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lstBrand
            // 
            this.lstBrand.Font = new Font("ＭＳ ゴシック", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.lstBrand.FormattingEnabled = true;
            this.lstBrand.ItemHeight = 18;
            this.lstBrand.Location = new Point(23, 96);
            this.lstBrand.Margin = new Padding(5, 4, 5, 4);
            this.lstBrand.Name = "lstBrand";
            this.lstBrand.Size = new Size(384, 364);
            this.lstBrand.TabIndex = 4;
            this.lstBrand.SelectedIndexChanged += new EventHandler(this.lstBrand_SelectedIndexChanged);
            // 
            // lstDlvm
            // 
            this.lstDlvm.FormattingEnabled = true;
            this.lstDlvm.ItemHeight = 18;
            this.lstDlvm.Location = new Point(440, 96);
            this.lstDlvm.Margin = new Padding(5, 4, 5, 4);
            this.lstDlvm.Name = "lstDlvm";
            this.lstDlvm.Size = new Size(191, 256);
            this.lstDlvm.TabIndex = 5;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new Point(440, 363);
            this.btnOk.Margin = new Padding(5, 4, 5, 4);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(193, 45);
            this.btnOk.TabIndex = 6;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(440, 417);
            this.btnCancel.Margin = new Padding(5, 4, 5, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(193, 45);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // TickerBrandForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(10F, 18F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(655, 483);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lstDlvm);
            this.Controls.Add(this.lstBrand);
            this.Controls.Add(this.lblDlvm);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cmbCategory);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new Padding(5, 4, 5, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TickerBrandForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "銘柄選択";
            this.Load += new EventHandler(this.TickerBrandForm_Load);
            this.ResumeLayout(false);
        }
    }
}
