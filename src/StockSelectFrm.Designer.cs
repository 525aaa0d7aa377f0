using System.Drawing;
using System.Windows.Forms;
namespace zenlezo
{
	partial class StockSelectFrm
	{
		/// <summary>
		/// 必要なデザイナー変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ListBox ListStock;
		private System.Windows.Forms.ComboBox StockType;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbDataTypeGen;
		private System.Windows.Forms.CheckBox cbDateSet;
		private System.Windows.Forms.DateTimePicker dateStart;
		private System.Windows.Forms.DateTimePicker dateEnd;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;


		/// <summary>
		/// Windows フォーム デザイナーで生成されたコード
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StockSelectFrm));
			this.ListStock = new System.Windows.Forms.ListBox();
			this.StockType = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cbDataTypeGen = new System.Windows.Forms.ComboBox();
			this.cbDateSet = new System.Windows.Forms.CheckBox();
			this.dateStart = new System.Windows.Forms.DateTimePicker();
			this.dateEnd = new System.Windows.Forms.DateTimePicker();
			this.label2 = new System.Windows.Forms.Label();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// ListStock
			// 
			this.ListStock.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.ListStock.FormattingEnabled = true;
			this.ListStock.ItemHeight = 18;
			this.ListStock.Location = new System.Drawing.Point(20, 57);
			this.ListStock.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
			this.ListStock.Name = "ListStock";
			this.ListStock.Size = new System.Drawing.Size(367, 310);
			this.ListStock.TabIndex = 2;
			this.ListStock.SelectedIndexChanged += new System.EventHandler(this.ListStock_SelectedIndexChanged);
			this.ListStock.MouseDoubleClick += new MouseEventHandler(this.ListStock_MouseDoubleClick);
			// 
			// StockType
			// 
			this.StockType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.StockType.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.StockType.FormattingEnabled = true;
			this.StockType.Location = new System.Drawing.Point(20, 18);
			this.StockType.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
			this.StockType.Name = "StockType";
			this.StockType.Size = new System.Drawing.Size(367, 26);
			this.StockType.TabIndex = 1;
			this.StockType.DropDown += new System.EventHandler(this.StockType_DropDown);
			this.StockType.SelectionChangeCommitted += new System.EventHandler(this.StockType_SelectionChangeCommitted);
			this.StockType.DropDownClosed += new System.EventHandler(this.StockType_DropDownClosed);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.cbDataTypeGen);
			this.groupBox1.Location = new System.Drawing.Point(20, 384);
			this.groupBox1.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Padding = new System.Windows.Forms.Padding(5, 4, 5, 4);
			this.groupBox1.Size = new System.Drawing.Size(368, 74);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(175, 33);
			this.label1.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(152, 18);
			this.label1.TabIndex = 4;
			this.label1.Text = "※納会限月入力可";
			// 
			// cbDataTypeGen
			// 
			this.cbDataTypeGen.Enabled = false;
			this.cbDataTypeGen.FormattingEnabled = true;
			this.cbDataTypeGen.Location = new System.Drawing.Point(10, 27);
			this.cbDataTypeGen.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
			this.cbDataTypeGen.Name = "cbDataTypeGen";
			this.cbDataTypeGen.Size = new System.Drawing.Size(152, 26);
			this.cbDataTypeGen.TabIndex = 3;
			this.cbDataTypeGen.SelectionChangeCommitted += new System.EventHandler(this.CbDataTypeGen_SelectionChangeCommitted);
			this.cbDataTypeGen.Leave += new System.EventHandler(this.CbDataTypeGen_Leave);
			// 
			// cbDateSet
			// 
			this.cbDateSet.AutoSize = true;
			this.cbDateSet.Location = new System.Drawing.Point(30, 466);
			this.cbDateSet.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
			this.cbDateSet.Name = "cbDateSet";
			this.cbDateSet.Size = new System.Drawing.Size(112, 22);
			this.cbDateSet.TabIndex = 4;
			this.cbDateSet.Text = "データ期間";
			this.cbDateSet.UseVisualStyleBackColor = true;
			this.cbDateSet.CheckedChanged += new System.EventHandler(this.CbDateSet_CheckedChanged);
			// 
			// dateStart
			// 
			this.dateStart.CustomFormat = "";
			this.dateStart.Enabled = false;
			this.dateStart.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dateStart.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.dateStart.Location = new System.Drawing.Point(20, 500);
			this.dateStart.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
			this.dateStart.MinDate = new System.DateTime(1950, 1, 1, 0, 0, 0, 0);
			this.dateStart.Name = "dateStart";
			this.dateStart.Size = new System.Drawing.Size(162, 25);
			this.dateStart.TabIndex = 5;
			this.dateStart.Value = new System.DateTime(2018, 11, 9, 0, 0, 0, 0);
			// 
			// dateEnd
			// 
			this.dateEnd.Enabled = false;
			this.dateEnd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dateEnd.Location = new System.Drawing.Point(220, 500);
			this.dateEnd.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
			this.dateEnd.MinDate = new System.DateTime(1950, 1, 1, 0, 0, 0, 0);
			this.dateEnd.Name = "dateEnd";
			this.dateEnd.Size = new System.Drawing.Size(167, 25);
			this.dateEnd.TabIndex = 6;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(187, 504);
			this.label2.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(26, 18);
			this.label2.TabIndex = 6;
			this.label2.Text = "～";
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(20, 550);
			this.btnOk.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(165, 36);
			this.btnOk.TabIndex = 7;
			this.btnOk.Text = "OK";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.BtnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(220, 552);
			this.btnCancel.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(170, 33);
			this.btnCancel.TabIndex = 8;
			this.btnCancel.Text = "キャンセル";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
			// 
			// StockSelectFrm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 18F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(410, 597);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.dateEnd);
			this.Controls.Add(this.dateStart);
			this.Controls.Add(this.cbDateSet);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.StockType);
			this.Controls.Add(this.ListStock);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StockSelectFrm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "銘柄選択";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
