/*
 * A modal dialog for picking a stock type, a stock from a list and a cbDataTypeGen value, returned
 * to the caller through the public info field with DialogResult.OK. The constructors fill the
 * controls through StockSelectFrm helpers. ListStockFlg is cleared while code repopulates the
 * controls, so the selection handlers return early instead of re-entering. Changing a selection
 * re-runs the same helpers. OK validates the selections, builds info from them and closes the
 * form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace zenlezo
{
    /// <summary>
    /// 銘柄選択Frm
    /// </summary>
    public class StockSelectAlertFrm : EpForm
    {
        #region 変数 
        private IContainer components;
        private ListBox ListStock;
        private ComboBox StockType;
        private GroupBox groupBox1;
        private Label label1;
        private ComboBox cbDataTypeGen;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>情報</summary>
        public Master.StockSelectInfo info = new Master.StockSelectInfo();
        /// <summary>リスト銘柄チェック制御</summary>
        private bool ListStockFlg = true;
        /// <summary>チャート区分</summary>
        private string Chttyp = "D";

        #endregion

        #region メソッド
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StockSelectAlertFrm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="form">自画面呼出し元画面Form</param>
        public StockSelectAlertFrm(Form form) : this()
        {
            this.Owner = form;
            // Cleared before repopulating so that selection events raised by the helpers are
            // ignored. It is restored once setup finishes.
            this.ListStockFlg = false;

            StockSelectFrm.Init(ref StockType, null);  // 銘柄
            // StockTypeChange returns the list instance, and it is stored back into the field.
            // Every later reference to ListStock uses this returned control.
            ListStock = StockSelectFrm.StockTypeChange(StockType, ListStock, ref cbDataTypeGen, null, false);

            // An empty list leaves nothing to select, so OK is disabled. This constructor never
            // re-enables the button, so it otherwise keeps the designer default of enabled.
            if (ListStock.Items.Count == 0)
            {
                btnOk.Enabled = false;
            }

            // cbDataTypeGen is passed by ref, so the helper may replace the field's control
            // reference.
            StockSelectFrm.Dlvminfo(StockType, ListStock, ref cbDataTypeGen, (Master.StockSelectInfo)null, false);

            this.ListStockFlg = true;
        }


        /// <summary>
        /// 重要イベントアラート入力画面から呼ばれた時のコンストラクタ
        /// </summary>
        /// <param name="form">自画面呼出し元画面Form</param>
        /// <param name="info">選択した銘柄情報</param>
        /// <param name="chttyp">チャート区分</param>
        public StockSelectAlertFrm(Form form, Master.StockSelectInfo info, string chttyp) : this()
        {
            this.Owner = form;
            this.ListStockFlg = false;
            this.Chttyp = chttyp;

            // This constructor differs from the one-argument version by passing the caller's info
            // to Init, StockTypeChange and Dlvminfo where that version passes null.
            StockSelectFrm.Init(ref StockType, info);  // 銘柄
            ListStock = StockSelectFrm.StockTypeChange(StockType, ListStock, ref cbDataTypeGen, info, false);

            if (ListStock.Items.Count == 0)
            {
                btnOk.Enabled = false;
            }
            else
            {
                btnOk.Enabled = true;
            }

            StockSelectFrm.Dlvminfo(StockType, ListStock, ref cbDataTypeGen, info, false);

            this.ListStockFlg = true;
        }

        /// <summary>
        /// 銘柄コンボボックス変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StockType_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Re-entry guard. The flag is false while this or another method is rebuilding the
            // list.
            if (!this.ListStockFlg) return; // 銘柄選択リスト制御中
            this.ListStockFlg = false;

            // A null info means the rebuild carries no caller-supplied selection, even if the form
            // was opened with one.
            ListStock = StockSelectFrm.StockTypeChange(StockType, ListStock, ref cbDataTypeGen, null, false);

            // 銘柄リストアイテム数０チェック
            if (ListStock.Items.Count == 0)
            {
                // OK is enabled only while the rebuilt list has at least one item.
                btnOk.Enabled = false;
            }
            else
            {
                btnOk.Enabled = true;
            }

            StockSelectFrm.Dlvminfo(StockType, ListStock, ref cbDataTypeGen, (Master.StockSelectInfo)null, false);

            this.ListStockFlg = true;
        }

        /// <summary>
        /// 銘柄リスト
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListStock_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.ListStockFlg) return; // 銘柄選択リスト制御中
            this.ListStockFlg = false;

            // Only Dlvminfo is refreshed here, because the stock type is unchanged and the list
            // does not need rebuilding.
            StockSelectFrm.Dlvminfo(StockType, ListStock, ref cbDataTypeGen, (Master.StockSelectInfo)null, false);

            this.ListStockFlg = true;
        }

        #endregion

        #region イベント
        /// <summary>
        /// 相場データ/納会データ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbDataTypeGen_CheckedChanged(object sender, EventArgs e)
        {
            // The cast assumes the sender is a RadioButton and throws for any other control.
            RadioButton rb = (RadioButton)sender;
            this.cbDataTypeGen.Enabled = rb.Checked;
        }

        private void cbDateSet_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
        }

        /// <summary>
        /// ＯＫボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, EventArgs e)
        {
            // A failed check returns without closing, so the dialog stays open for correction.
            if (!ValidateCheck())
            {
                return;
            }

            info = new Master.StockSelectInfo();

            // Both date arguments are DateTime.Now. The casts assume StockType items are
            // KeyValue<string,string> and ListStock items are MstRefcd, and a different item type
            // throws InvalidCastException.
            info = StockSelectFrm.ReturnStockInfo(((Master.KeyValue<string, string>)StockType.SelectedItem).Key,
                (MasterStorage.MstRefcd)ListStock.SelectedItem, cbDataTypeGen, DateTime.Now, DateTime.Now, false);
            info.DispStyle = "";

            // Setting DialogResult ends ShowDialog. The caller should read info only when the
            // result is OK.
            this.DialogResult = DialogResult.OK;
            this.Close();

        }

        /// <summary>
        /// キャンセルボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // On cancel, info keeps its previous value.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        #endregion

        #region 入力チェック
        /// <summary>
        /// 入力チェック
        /// </summary>
        /// <returns></returns>
        private bool ValidateCheck()
        {
            // The checks stop at the first failure. ChkDlvmMst runs last and calls
            // ListStock.SelectedValue.ToString(), which throws if SelectedValue is null.
            if (!Commons.ChkReq(this.ListStock, "照会データ区分")) return false;
            if (!Commons.ChkReq(this.StockType, "銘柄")) return false;

            if (!Commons.ChkReq(cbDataTypeGen, "限月")) return false;

            if (!Commons.ChkDlvmMst(cbDataTypeGen, ListStock.SelectedValue.ToString())) return false;

            return true;
        }
        #endregion

        #region デザイナ
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// cbDataTypeGen starts disabled. AcceptButton and CancelButton map Enter to OK and Esc to
        /// Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(StockSelectAlertFrm));
            this.ListStock = new ListBox();
            this.StockType = new ComboBox();
            this.groupBox1 = new GroupBox();
            this.label1 = new Label();
            this.cbDataTypeGen = new ComboBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ListStock
            // 
            this.ListStock.Font = new Font("ＭＳ ゴシック", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.ListStock.FormattingEnabled = true;
            this.ListStock.ItemHeight = 18;
            this.ListStock.Location = new Point(20, 57);
            this.ListStock.Margin = new Padding(5, 4, 5, 4);
            this.ListStock.Name = "ListStock";
            this.ListStock.Size = new Size(367, 310);
            this.ListStock.TabIndex = 2;
            this.ListStock.SelectedIndexChanged += new EventHandler(this.ListStock_SelectedIndexChanged);
            // 
            // StockType
            // 
            this.StockType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.StockType.Font = new Font("ＭＳ ゴシック", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.StockType.FormattingEnabled = true;
            this.StockType.Location = new Point(20, 18);
            this.StockType.Margin = new Padding(5, 4, 5, 4);
            this.StockType.Name = "StockType";
            this.StockType.Size = new Size(367, 26);
            this.StockType.TabIndex = 1;
            this.StockType.SelectionChangeCommitted += new EventHandler(this.StockType_SelectionChangeCommitted);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.cbDataTypeGen);
            this.groupBox1.Location = new Point(20, 384);
            this.groupBox1.Margin = new Padding(5, 4, 5, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new Padding(5, 4, 5, 4);
            this.groupBox1.Size = new Size(368, 74);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(175, 33);
            this.label1.Margin = new Padding(5, 0, 5, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(152, 18);
            this.label1.TabIndex = 4;
            this.label1.Text = "※納会限月入力可";
            // 
            // cbDataTypeGen
            // 
            this.cbDataTypeGen.Enabled = false;
            this.cbDataTypeGen.FormattingEnabled = true;
            this.cbDataTypeGen.Location = new Point(10, 27);
            this.cbDataTypeGen.Margin = new Padding(5, 4, 5, 4);
            this.cbDataTypeGen.Name = "cbDataTypeGen";
            this.cbDataTypeGen.Size = new Size(152, 26);
            this.cbDataTypeGen.TabIndex = 3;
            // 
            // btnOk
            // 
            this.btnOk.Location = new Point(18, 474);
            this.btnOk.Margin = new Padding(5, 4, 5, 4);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(165, 36);
            this.btnOk.TabIndex = 4;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(218, 476);
            this.btnCancel.Margin = new Padding(5, 4, 5, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(170, 33);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // StockSelectAlertFrm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(10F, 18F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(410, 524);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.StockType);
            this.Controls.Add(this.ListStock);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new Padding(5, 4, 5, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StockSelectAlertFrm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "銘柄選択";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
