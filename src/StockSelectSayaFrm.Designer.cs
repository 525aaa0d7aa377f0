namespace zenlezo
{
    partial class StockSelectSayaFrm
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StockSelectSayaFrm));
            this.ListStock = new System.Windows.Forms.ListBox();
            this.StockType = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtMag = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cbDataTypeGen = new System.Windows.Forms.ComboBox();
            this.cbDateSet = new System.Windows.Forms.CheckBox();
            this.dateStart = new System.Windows.Forms.DateTimePicker();
            this.dateEnd = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.ListStockSub = new System.Windows.Forms.ListBox();
            this.StockTypeSub = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.txtMagSub = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.cbDataTypeGenSub = new System.Windows.Forms.ComboBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.rbStyleCombo = new System.Windows.Forms.RadioButton();
            this.rbStyleComboSaya = new System.Windows.Forms.RadioButton();
            this.rbStyleUpDn = new System.Windows.Forms.RadioButton();
            this.rbStyleSayaCandle = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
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
            // 
            // StockType
            // 
            this.StockType.BackColor = System.Drawing.Color.White;
            this.StockType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.StockType.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.StockType.FormattingEnabled = true;
            this.StockType.Location = new System.Drawing.Point(20, 18);
            this.StockType.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.StockType.Name = "StockType";
            this.StockType.Size = new System.Drawing.Size(367, 26);
            this.StockType.TabIndex = 1;
            this.StockType.SelectionChangeCommitted += new System.EventHandler(this.StockType_SelectionChangeCommitted);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtMag);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.cbDataTypeGen);
            this.groupBox1.Location = new System.Drawing.Point(20, 384);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.groupBox1.Size = new System.Drawing.Size(368, 120);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            // 
            // txtMag
            // 
            this.txtMag.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.txtMag.Location = new System.Drawing.Point(73, 75);
            this.txtMag.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.txtMag.Name = "txtMag";
            this.txtMag.Size = new System.Drawing.Size(102, 25);
            this.txtMag.TabIndex = 4;
            this.txtMag.Text = "1.00";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(10, 80);
            this.label3.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(44, 18);
            this.label3.TabIndex = 4;
            this.label3.Text = "倍率";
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
            this.cbDataTypeGen.SelectionChangeCommitted += new System.EventHandler(this.cbDataTypeGen_SelectionChangeCommitted);
            this.cbDataTypeGen.Leave += new System.EventHandler(this.cbDataTypeGen_Leave);
            // 
            // cbDateSet
            // 
            this.cbDateSet.AutoSize = true;
            this.cbDateSet.Location = new System.Drawing.Point(10, 192);
            this.cbDateSet.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.cbDateSet.Name = "cbDateSet";
            this.cbDateSet.Size = new System.Drawing.Size(112, 22);
            this.cbDateSet.TabIndex = 21;
            this.cbDateSet.Text = "データ期間";
            this.cbDateSet.UseVisualStyleBackColor = true;
            this.cbDateSet.CheckedChanged += new System.EventHandler(this.cbDateSet_CheckedChanged);
            // 
            // dateStart
            // 
            this.dateStart.Enabled = false;
            this.dateStart.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateStart.Location = new System.Drawing.Point(10, 225);
            this.dateStart.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.dateStart.MinDate = new System.DateTime(1950, 1, 1, 0, 0, 0, 0);
            this.dateStart.Name = "dateStart";
            this.dateStart.Size = new System.Drawing.Size(162, 25);
            this.dateStart.TabIndex = 22;
            this.dateStart.Value = new System.DateTime(2018, 11, 9, 0, 0, 0, 0);
            // 
            // dateEnd
            // 
            this.dateEnd.Enabled = false;
            this.dateEnd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateEnd.Location = new System.Drawing.Point(210, 225);
            this.dateEnd.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.dateEnd.MinDate = new System.DateTime(1950, 1, 1, 0, 0, 0, 0);
            this.dateEnd.Name = "dateEnd";
            this.dateEnd.Size = new System.Drawing.Size(167, 25);
            this.dateEnd.TabIndex = 23;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(177, 230);
            this.label2.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(26, 18);
            this.label2.TabIndex = 6;
            this.label2.Text = "～";
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(848, 470);
            this.btnOk.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(165, 36);
            this.btnOk.TabIndex = 31;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(1048, 471);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(170, 33);
            this.btnCancel.TabIndex = 32;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // ListStockSub
            // 
            this.ListStockSub.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ListStockSub.FormattingEnabled = true;
            this.ListStockSub.ItemHeight = 18;
            this.ListStockSub.Location = new System.Drawing.Point(415, 57);
            this.ListStockSub.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.ListStockSub.Name = "ListStockSub";
            this.ListStockSub.Size = new System.Drawing.Size(367, 310);
            this.ListStockSub.TabIndex = 12;
            this.ListStockSub.SelectedIndexChanged += new System.EventHandler(this.ListStockSub_SelectedIndexChanged);
            // 
            // StockTypeSub
            // 
            this.StockTypeSub.BackColor = System.Drawing.Color.White;
            this.StockTypeSub.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.StockTypeSub.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.StockTypeSub.FormattingEnabled = true;
            this.StockTypeSub.Location = new System.Drawing.Point(415, 18);
            this.StockTypeSub.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.StockTypeSub.Name = "StockTypeSub";
            this.StockTypeSub.Size = new System.Drawing.Size(367, 26);
            this.StockTypeSub.TabIndex = 11;
            this.StockTypeSub.SelectionChangeCommitted += new System.EventHandler(this.StockTypeSub_SelectionChangeCommitted);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.txtMagSub);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.cbDataTypeGenSub);
            this.groupBox2.Location = new System.Drawing.Point(415, 384);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.groupBox2.Size = new System.Drawing.Size(368, 120);
            this.groupBox2.TabIndex = 13;
            this.groupBox2.TabStop = false;
            // 
            // txtMagSub
            // 
            this.txtMagSub.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.txtMagSub.Location = new System.Drawing.Point(73, 75);
            this.txtMagSub.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.txtMagSub.Name = "txtMagSub";
            this.txtMagSub.Size = new System.Drawing.Size(102, 25);
            this.txtMagSub.TabIndex = 14;
            this.txtMagSub.Text = "1.00";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(10, 80);
            this.label4.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(44, 18);
            this.label4.TabIndex = 4;
            this.label4.Text = "倍率";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(175, 33);
            this.label5.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(152, 18);
            this.label5.TabIndex = 4;
            this.label5.Text = "※納会限月入力可";
            // 
            // cbDataTypeGenSub
            // 
            this.cbDataTypeGenSub.Enabled = false;
            this.cbDataTypeGenSub.FormattingEnabled = true;
            this.cbDataTypeGenSub.Location = new System.Drawing.Point(10, 27);
            this.cbDataTypeGenSub.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.cbDataTypeGenSub.Name = "cbDataTypeGenSub";
            this.cbDataTypeGenSub.Size = new System.Drawing.Size(152, 26);
            this.cbDataTypeGenSub.TabIndex = 13;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.rbStyleCombo);
            this.groupBox3.Controls.Add(this.rbStyleComboSaya);
            this.groupBox3.Controls.Add(this.rbStyleUpDn);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.rbStyleSayaCandle);
            this.groupBox3.Controls.Add(this.dateEnd);
            this.groupBox3.Controls.Add(this.cbDateSet);
            this.groupBox3.Controls.Add(this.dateStart);
            this.groupBox3.Location = new System.Drawing.Point(810, 18);
            this.groupBox3.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Padding = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.groupBox3.Size = new System.Drawing.Size(408, 272);
            this.groupBox3.TabIndex = 20;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "サヤチャートの表示形式";
            // 
            // rbStyleCombo
            // 
            this.rbStyleCombo.AutoSize = true;
            this.rbStyleCombo.Location = new System.Drawing.Point(10, 63);
            this.rbStyleCombo.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.rbStyleCombo.Name = "rbStyleCombo";
            this.rbStyleCombo.Size = new System.Drawing.Size(150, 22);
            this.rbStyleCombo.TabIndex = 20;
            this.rbStyleCombo.Text = "2銘柄同時表示";
            this.rbStyleCombo.UseVisualStyleBackColor = true;
            // 
            // rbStyleComboSaya
            // 
            this.rbStyleComboSaya.AutoSize = true;
            this.rbStyleComboSaya.Location = new System.Drawing.Point(10, 129);
            this.rbStyleComboSaya.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.rbStyleComboSaya.Name = "rbStyleComboSaya";
            this.rbStyleComboSaya.Size = new System.Drawing.Size(254, 22);
            this.rbStyleComboSaya.TabIndex = 20;
            this.rbStyleComboSaya.Text = "2銘柄同時表示＋サヤ棒グラフ";
            this.rbStyleComboSaya.UseVisualStyleBackColor = true;
            // 
            // rbStyleUpDn
            // 
            this.rbStyleUpDn.AutoSize = true;
            this.rbStyleUpDn.Location = new System.Drawing.Point(10, 96);
            this.rbStyleUpDn.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.rbStyleUpDn.Name = "rbStyleUpDn";
            this.rbStyleUpDn.Size = new System.Drawing.Size(150, 22);
            this.rbStyleUpDn.TabIndex = 20;
            this.rbStyleUpDn.Text = "2銘柄上下表示";
            this.rbStyleUpDn.UseVisualStyleBackColor = true;
            // 
            // rbStyleSayaCandle
            // 
            this.rbStyleSayaCandle.AutoSize = true;
            this.rbStyleSayaCandle.Checked = true;
            this.rbStyleSayaCandle.Location = new System.Drawing.Point(10, 27);
            this.rbStyleSayaCandle.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.rbStyleSayaCandle.Name = "rbStyleSayaCandle";
            this.rbStyleSayaCandle.Size = new System.Drawing.Size(233, 22);
            this.rbStyleSayaCandle.TabIndex = 20;
            this.rbStyleSayaCandle.TabStop = true;
            this.rbStyleSayaCandle.Text = "サヤの値でローソク足を描画";
            this.rbStyleSayaCandle.UseVisualStyleBackColor = true;
            // 
            // StockSelectSayaFrm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(1238, 518);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.StockTypeSub);
            this.Controls.Add(this.ListStockSub);
            this.Controls.Add(this.StockType);
            this.Controls.Add(this.ListStock);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StockSelectSayaFrm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "サヤチャート銘柄選択";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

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
        private System.Windows.Forms.TextBox txtMag;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ListBox ListStockSub;
        private System.Windows.Forms.ComboBox StockTypeSub;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox txtMagSub;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cbDataTypeGenSub;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.RadioButton rbStyleCombo;
        private System.Windows.Forms.RadioButton rbStyleComboSaya;
        private System.Windows.Forms.RadioButton rbStyleUpDn;
        private System.Windows.Forms.RadioButton rbStyleSayaCandle;
    }
}
