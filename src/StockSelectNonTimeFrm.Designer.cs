namespace zenlezo {
    partial class StockSelectNonTimeFrm {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose( bool disposing ) {
            if( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( StockSelectNonTimeFrm ) );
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
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnInit = new System.Windows.Forms.Button();
            this.txtPAFAmt = new System.Windows.Forms.TextBox();
            this.txtKagiAmt = new System.Windows.Forms.TextBox();
            this.txtRenkoAmt = new System.Windows.Forms.TextBox();
            this.txtShinCount = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtPAFAmtFrame = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.rbNonTimeKagi = new System.Windows.Forms.RadioButton();
            this.rbNonTimeRenko = new System.Windows.Forms.RadioButton();
            this.rbNonTimeShin = new System.Windows.Forms.RadioButton();
            this.rbNonTimePAFAmt = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // ListStock
            // 
            this.ListStock.Font = new System.Drawing.Font( "ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 128 ) ) );
            this.ListStock.FormattingEnabled = true;
            this.ListStock.ItemHeight = 12;
            this.ListStock.Location = new System.Drawing.Point( 12, 38 );
            this.ListStock.Name = "ListStock";
            this.ListStock.Size = new System.Drawing.Size( 222, 208 );
            this.ListStock.TabIndex = 2;
            this.ListStock.SelectedIndexChanged += new System.EventHandler( this.ListStock_SelectedIndexChanged );
            // 
            // StockType
            // 
            this.StockType.BackColor = System.Drawing.Color.White;
            this.StockType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.StockType.Font = new System.Drawing.Font( "ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 128 ) ) );
            this.StockType.FormattingEnabled = true;
            this.StockType.Location = new System.Drawing.Point( 12, 12 );
            this.StockType.Name = "StockType";
            this.StockType.Size = new System.Drawing.Size( 222, 20 );
            this.StockType.TabIndex = 1;
            this.StockType.SelectionChangeCommitted += new System.EventHandler( this.StockType_SelectionChangeCommitted );
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add( this.label1 );
            this.groupBox1.Controls.Add( this.cbDataTypeGen );
            this.groupBox1.Location = new System.Drawing.Point( 12, 256 );
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size( 221, 48 );
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point( 105, 21 );
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size( 101, 12 );
            this.label1.TabIndex = 4;
            this.label1.Text = "※納会限月入力可";
            // 
            // cbDataTypeGen
            // 
            this.cbDataTypeGen.DropDownWidth = 93;
            this.cbDataTypeGen.Enabled = false;
            this.cbDataTypeGen.FormattingEnabled = true;
            this.cbDataTypeGen.Location = new System.Drawing.Point( 6, 17 );
            this.cbDataTypeGen.Name = "cbDataTypeGen";
            this.cbDataTypeGen.Size = new System.Drawing.Size( 93, 20 );
            this.cbDataTypeGen.TabIndex = 3;
            this.cbDataTypeGen.SelectionChangeCommitted += new System.EventHandler( this.cbDataTypeGen_SelectionChangeCommitted );
            this.cbDataTypeGen.Leave += new System.EventHandler( this.cbDataTypeGen_Leave );
            // 
            // cbDateSet
            // 
            this.cbDateSet.AutoSize = true;
            this.cbDateSet.Location = new System.Drawing.Point( 17, 205 );
            this.cbDateSet.Name = "cbDateSet";
            this.cbDateSet.Size = new System.Drawing.Size( 76, 16 );
            this.cbDateSet.TabIndex = 40;
            this.cbDateSet.Text = "データ期間";
            this.cbDateSet.UseVisualStyleBackColor = true;
            this.cbDateSet.CheckedChanged += new System.EventHandler( this.cbDateSet_CheckedChanged );
            // 
            // dateStart
            // 
            this.dateStart.Enabled = false;
            this.dateStart.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateStart.Location = new System.Drawing.Point( 17, 227 );
            this.dateStart.MinDate = new System.DateTime( 1950, 1, 1, 0, 0, 0, 0 );
            this.dateStart.Name = "dateStart";
            this.dateStart.Size = new System.Drawing.Size( 99, 19 );
            this.dateStart.TabIndex = 41;
            this.dateStart.Value = new System.DateTime( 2018, 11, 9, 0, 0, 0, 0 );
            // 
            // dateEnd
            // 
            this.dateEnd.Enabled = false;
            this.dateEnd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateEnd.Location = new System.Drawing.Point( 137, 227 );
            this.dateEnd.MinDate = new System.DateTime( 1950, 1, 1, 0, 0, 0, 0 );
            this.dateEnd.Name = "dateEnd";
            this.dateEnd.Size = new System.Drawing.Size( 102, 19 );
            this.dateEnd.TabIndex = 42;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point( 117, 230 );
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size( 17, 12 );
            this.label2.TabIndex = 6;
            this.label2.Text = "～";
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point( 296, 281 );
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size( 99, 24 );
            this.btnOk.TabIndex = 50;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler( this.btnOk_Click );
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point( 416, 282 );
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size( 102, 22 );
            this.btnCancel.TabIndex = 51;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler( this.btnCancel_Click );
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add( this.btnInit );
            this.groupBox2.Controls.Add( this.txtPAFAmt );
            this.groupBox2.Controls.Add( this.txtKagiAmt );
            this.groupBox2.Controls.Add( this.txtRenkoAmt );
            this.groupBox2.Controls.Add( this.txtShinCount );
            this.groupBox2.Controls.Add( this.label7 );
            this.groupBox2.Controls.Add( this.label6 );
            this.groupBox2.Controls.Add( this.label3 );
            this.groupBox2.Controls.Add( this.txtPAFAmtFrame );
            this.groupBox2.Controls.Add( this.label5 );
            this.groupBox2.Controls.Add( this.label4 );
            this.groupBox2.Controls.Add( this.label2 );
            this.groupBox2.Controls.Add( this.rbNonTimeKagi );
            this.groupBox2.Controls.Add( this.rbNonTimeRenko );
            this.groupBox2.Controls.Add( this.rbNonTimeShin );
            this.groupBox2.Controls.Add( this.dateEnd );
            this.groupBox2.Controls.Add( this.dateStart );
            this.groupBox2.Controls.Add( this.rbNonTimePAFAmt );
            this.groupBox2.Controls.Add( this.cbDateSet );
            this.groupBox2.Location = new System.Drawing.Point( 240, 12 );
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size( 278, 263 );
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "非時系列チャートの表示形式";
            // 
            // btnInit
            // 
            this.btnInit.Location = new System.Drawing.Point( 145, 197 );
            this.btnInit.Name = "btnInit";
            this.btnInit.Size = new System.Drawing.Size( 120, 24 );
            this.btnInit.TabIndex = 31;
            this.btnInit.Text = "初期設定に戻す";
            this.btnInit.UseVisualStyleBackColor = true;
            this.btnInit.Click += new System.EventHandler( this.btnInit_Click );
            // 
            // txtPAFAmt
            // 
            this.txtPAFAmt.Font = new System.Drawing.Font( "ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 128 ) ) );
            this.txtPAFAmt.Location = new System.Drawing.Point( 181, 42 );
            this.txtPAFAmt.MaxLength = 7;
            this.txtPAFAmt.Name = "txtPAFAmt";
            this.txtPAFAmt.Size = new System.Drawing.Size( 84, 19 );
            this.txtPAFAmt.TabIndex = 12;
            this.txtPAFAmt.Text = "10.00";
            // 
            // txtKagiAmt
            // 
            this.txtKagiAmt.Enabled = false;
            this.txtKagiAmt.Font = new System.Drawing.Font( "ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 128 ) ) );
            this.txtKagiAmt.Location = new System.Drawing.Point( 181, 132 );
            this.txtKagiAmt.MaxLength = 7;
            this.txtKagiAmt.Name = "txtKagiAmt";
            this.txtKagiAmt.Size = new System.Drawing.Size( 84, 19 );
            this.txtKagiAmt.TabIndex = 21;
            this.txtKagiAmt.Text = "3";
            // 
            // txtRenkoAmt
            // 
            this.txtRenkoAmt.Enabled = false;
            this.txtRenkoAmt.Font = new System.Drawing.Font( "ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 128 ) ) );
            this.txtRenkoAmt.Location = new System.Drawing.Point( 181, 102 );
            this.txtRenkoAmt.MaxLength = 7;
            this.txtRenkoAmt.Name = "txtRenkoAmt";
            this.txtRenkoAmt.Size = new System.Drawing.Size( 84, 19 );
            this.txtRenkoAmt.TabIndex = 21;
            this.txtRenkoAmt.Text = "3";
            // 
            // txtShinCount
            // 
            this.txtShinCount.Enabled = false;
            this.txtShinCount.Font = new System.Drawing.Font( "ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 128 ) ) );
            this.txtShinCount.Location = new System.Drawing.Point( 181, 72 );
            this.txtShinCount.MaxLength = 3;
            this.txtShinCount.Name = "txtShinCount";
            this.txtShinCount.Size = new System.Drawing.Size( 84, 19 );
            this.txtShinCount.TabIndex = 21;
            this.txtShinCount.Text = "3";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point( 134, 135 );
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size( 41, 12 );
            this.label7.TabIndex = 4;
            this.label7.Text = "転換幅";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point( 134, 105 );
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size( 41, 12 );
            this.label6.TabIndex = 4;
            this.label6.Text = "転換幅";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point( 143, 75 );
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size( 29, 12 );
            this.label3.TabIndex = 4;
            this.label3.Text = "本数";
            // 
            // txtPAFAmtFrame
            // 
            this.txtPAFAmtFrame.Font = new System.Drawing.Font( "ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 128 ) ) );
            this.txtPAFAmtFrame.Location = new System.Drawing.Point( 181, 17 );
            this.txtPAFAmtFrame.MaxLength = 3;
            this.txtPAFAmtFrame.Name = "txtPAFAmtFrame";
            this.txtPAFAmtFrame.Size = new System.Drawing.Size( 84, 19 );
            this.txtPAFAmtFrame.TabIndex = 11;
            this.txtPAFAmtFrame.Text = "3";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point( 134, 45 );
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size( 41, 12 );
            this.label5.TabIndex = 4;
            this.label5.Text = "転換額";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point( 134, 20 );
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size( 41, 12 );
            this.label4.TabIndex = 4;
            this.label4.Text = "転換枠";
            // 
            // rbNonTimeKagi
            // 
            this.rbNonTimeKagi.AutoSize = true;
            this.rbNonTimeKagi.Location = new System.Drawing.Point( 17, 133 );
            this.rbNonTimeKagi.Name = "rbNonTimeKagi";
            this.rbNonTimeKagi.Size = new System.Drawing.Size( 54, 16 );
            this.rbNonTimeKagi.TabIndex = 20;
            this.rbNonTimeKagi.Text = "カギ足";
            this.rbNonTimeKagi.UseVisualStyleBackColor = true;
            this.rbNonTimeKagi.CheckedChanged += new System.EventHandler( this.rbNonTime_CheckedChanged );
            // 
            // rbNonTimeRenko
            // 
            this.rbNonTimeRenko.AutoSize = true;
            this.rbNonTimeRenko.Location = new System.Drawing.Point( 17, 103 );
            this.rbNonTimeRenko.Name = "rbNonTimeRenko";
            this.rbNonTimeRenko.Size = new System.Drawing.Size( 59, 16 );
            this.rbNonTimeRenko.TabIndex = 20;
            this.rbNonTimeRenko.Text = "練行足";
            this.rbNonTimeRenko.UseVisualStyleBackColor = true;
            this.rbNonTimeRenko.CheckedChanged += new System.EventHandler( this.rbNonTime_CheckedChanged );
            // 
            // rbNonTimeShin
            // 
            this.rbNonTimeShin.AutoSize = true;
            this.rbNonTimeShin.Location = new System.Drawing.Point( 17, 73 );
            this.rbNonTimeShin.Name = "rbNonTimeShin";
            this.rbNonTimeShin.Size = new System.Drawing.Size( 59, 16 );
            this.rbNonTimeShin.TabIndex = 20;
            this.rbNonTimeShin.Text = "新値足";
            this.rbNonTimeShin.UseVisualStyleBackColor = true;
            this.rbNonTimeShin.CheckedChanged += new System.EventHandler( this.rbNonTime_CheckedChanged );
            // 
            // rbNonTimePAFAmt
            // 
            this.rbNonTimePAFAmt.AutoSize = true;
            this.rbNonTimePAFAmt.Checked = true;
            this.rbNonTimePAFAmt.Location = new System.Drawing.Point( 17, 18 );
            this.rbNonTimePAFAmt.Name = "rbNonTimePAFAmt";
            this.rbNonTimePAFAmt.Size = new System.Drawing.Size( 76, 16 );
            this.rbNonTimePAFAmt.TabIndex = 10;
            this.rbNonTimePAFAmt.TabStop = true;
            this.rbNonTimePAFAmt.Text = "Ｐ＆Ｆ（額）";
            this.rbNonTimePAFAmt.UseVisualStyleBackColor = true;
            this.rbNonTimePAFAmt.CheckedChanged += new System.EventHandler( this.rbNonTime_CheckedChanged );
            // 
            // StockSelectNonTimeFrm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 12F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size( 532, 313 );
            this.Controls.Add( this.btnCancel );
            this.Controls.Add( this.btnOk );
            this.Controls.Add( this.groupBox2 );
            this.Controls.Add( this.groupBox1 );
            this.Controls.Add( this.StockType );
            this.Controls.Add( this.ListStock );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StockSelectNonTimeFrm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "銘柄選択";
            this.groupBox1.ResumeLayout( false );
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout( false );
            this.groupBox2.PerformLayout();
            this.ResumeLayout( false );
        }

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
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rbNonTimeShin;
        private System.Windows.Forms.RadioButton rbNonTimePAFAmt;
        private System.Windows.Forms.TextBox txtPAFAmtFrame;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtPAFAmt;
        private System.Windows.Forms.TextBox txtShinCount;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button btnInit;
        private System.Windows.Forms.TextBox txtRenkoAmt;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.RadioButton rbNonTimeRenko;
        private System.Windows.Forms.TextBox txtKagiAmt;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.RadioButton rbNonTimeKagi;
    }
}
