namespace zenlezo
{
    partial class ScaleSubFrm
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScaleSubFrm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbMinBase = new System.Windows.Forms.CheckBox();
            this.cbScaleCnf = new System.Windows.Forms.CheckBox();
            this.txtSmplMin = new System.Windows.Forms.TextBox();
            this.txtSmplMax = new System.Windows.Forms.TextBox();
            this.txtMin = new System.Windows.Forms.TextBox();
            this.txtMax = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cbScale = new System.Windows.Forms.CheckBox();
            this.txtScale = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.rbScreenDisp = new System.Windows.Forms.RadioButton();
            this.rbAllData = new System.Windows.Forms.RadioButton();
            this.rbUserCnf = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbMinBase);
            this.groupBox1.Controls.Add(this.cbScaleCnf);
            this.groupBox1.Controls.Add(this.txtSmplMin);
            this.groupBox1.Controls.Add(this.txtSmplMax);
            this.groupBox1.Controls.Add(this.txtMin);
            this.groupBox1.Controls.Add(this.txtMax);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(28, 78);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(334, 73);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            // 
            // cbMinBase
            // 
            this.cbMinBase.AutoSize = true;
            this.cbMinBase.Location = new System.Drawing.Point(120, 64);
            this.cbMinBase.Name = "cbMinBase";
            this.cbMinBase.Size = new System.Drawing.Size(121, 16);
            this.cbMinBase.TabIndex = 7;
            this.cbMinBase.TabStop = false;
            this.cbMinBase.Text = "下限値を基準にする";
            this.cbMinBase.UseVisualStyleBackColor = true;
            this.cbMinBase.Visible = false;
            // 
            // cbScaleCnf
            // 
            this.cbScaleCnf.AutoSize = true;
            this.cbScaleCnf.Location = new System.Drawing.Point(8, 64);
            this.cbScaleCnf.Name = "cbScaleCnf";
            this.cbScaleCnf.Size = new System.Drawing.Size(102, 16);
            this.cbScaleCnf.TabIndex = 6;
            this.cbScaleCnf.TabStop = false;
            this.cbScaleCnf.Text = "上限・下限設定";
            this.cbScaleCnf.UseVisualStyleBackColor = true;
            this.cbScaleCnf.Visible = false;
            this.cbScaleCnf.Click += new System.EventHandler(this.CbScaleCnf_Click);
            // 
            // txtSmplMin
            // 
            this.txtSmplMin.Enabled = false;
            this.txtSmplMin.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtSmplMin.Location = new System.Drawing.Point(240, 39);
            this.txtSmplMin.MaxLength = 10;
            this.txtSmplMin.Name = "txtSmplMin";
            this.txtSmplMin.Size = new System.Drawing.Size(80, 19);
            this.txtSmplMin.TabIndex = 0;
            this.txtSmplMin.TabStop = false;
            this.txtSmplMin.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtSmplMax
            // 
            this.txtSmplMax.Enabled = false;
            this.txtSmplMax.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtSmplMax.Location = new System.Drawing.Point(240, 10);
            this.txtSmplMax.MaxLength = 10;
            this.txtSmplMax.Name = "txtSmplMax";
            this.txtSmplMax.Size = new System.Drawing.Size(80, 19);
            this.txtSmplMax.TabIndex = 0;
            this.txtSmplMax.TabStop = false;
            this.txtSmplMax.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtMin
            // 
            this.txtMin.Enabled = false;
            this.txtMin.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtMin.Location = new System.Drawing.Point(55, 39);
            this.txtMin.MaxLength = 10;
            this.txtMin.Name = "txtMin";
            this.txtMin.Size = new System.Drawing.Size(80, 19);
            this.txtMin.TabIndex = 5;
            this.txtMin.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtMax
            // 
            this.txtMax.Enabled = false;
            this.txtMax.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtMax.Location = new System.Drawing.Point(55, 10);
            this.txtMax.MaxLength = 10;
            this.txtMax.Name = "txtMax";
            this.txtMax.Size = new System.Drawing.Size(80, 19);
            this.txtMax.TabIndex = 4;
            this.txtMax.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(169, 42);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(65, 12);
            this.label9.TabIndex = 4;
            this.label9.Text = "参考最安値";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(169, 15);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 12);
            this.label3.TabIndex = 4;
            this.label3.Text = "参考最高値";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(6, 42);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(41, 12);
            this.label8.TabIndex = 4;
            this.label8.Text = "下限値";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 15);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 12);
            this.label2.TabIndex = 4;
            this.label2.Text = "上限値";
            // 
            // cbScale
            // 
            this.cbScale.AutoSize = true;
            this.cbScale.Location = new System.Drawing.Point(12, 164);
            this.cbScale.Name = "cbScale";
            this.cbScale.Size = new System.Drawing.Size(72, 16);
            this.cbScale.TabIndex = 8;
            this.cbScale.Text = "目盛間隔";
            this.cbScale.UseVisualStyleBackColor = true;
            this.cbScale.Click += new System.EventHandler(this.CbScale_Click);
            // 
            // txtScale
            // 
            this.txtScale.Enabled = false;
            this.txtScale.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtScale.Location = new System.Drawing.Point(92, 161);
            this.txtScale.MaxLength = 10;
            this.txtScale.Name = "txtScale";
            this.txtScale.Size = new System.Drawing.Size(80, 19);
            this.txtScale.TabIndex = 9;
            this.txtScale.Text = "200";
            this.txtScale.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(138, 193);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(99, 24);
            this.btnOk.TabIndex = 10;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.BtnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(260, 194);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(102, 22);
            this.btnCancel.TabIndex = 11;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // rbScreenDisp
            // 
            this.rbScreenDisp.AutoSize = true;
            this.rbScreenDisp.Checked = true;
            this.rbScreenDisp.Location = new System.Drawing.Point(12, 12);
            this.rbScreenDisp.Name = "rbScreenDisp";
            this.rbScreenDisp.Size = new System.Drawing.Size(97, 16);
            this.rbScreenDisp.TabIndex = 1;
            this.rbScreenDisp.TabStop = true;
            this.rbScreenDisp.Text = "画面に合わせる";
            this.rbScreenDisp.UseVisualStyleBackColor = true;
            this.rbScreenDisp.Click += new System.EventHandler(this.CbScaleCnf_Click);
            // 
            // rbAllData
            // 
            this.rbAllData.AutoSize = true;
            this.rbAllData.Location = new System.Drawing.Point(12, 34);
            this.rbAllData.Name = "rbAllData";
            this.rbAllData.Size = new System.Drawing.Size(125, 16);
            this.rbAllData.TabIndex = 2;
            this.rbAllData.TabStop = true;
            this.rbAllData.Text = "データ全体に合わせる";
            this.rbAllData.UseVisualStyleBackColor = true;
            this.rbAllData.Click += new System.EventHandler(this.CbScaleCnf_Click);
            // 
            // rbUserCnf
            // 
            this.rbUserCnf.AutoSize = true;
            this.rbUserCnf.Location = new System.Drawing.Point(12, 56);
            this.rbUserCnf.Name = "rbUserCnf";
            this.rbUserCnf.Size = new System.Drawing.Size(87, 16);
            this.rbUserCnf.TabIndex = 3;
            this.rbUserCnf.TabStop = true;
            this.rbUserCnf.Text = "ユーザー定義";
            this.rbUserCnf.UseVisualStyleBackColor = true;
            this.rbUserCnf.Click += new System.EventHandler(this.CbScaleCnf_Click);
            // 
            // ScaleSubFrm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(377, 234);
            this.Controls.Add(this.rbUserCnf);
            this.Controls.Add(this.cbScale);
            this.Controls.Add(this.rbAllData);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.rbScreenDisp);
            this.Controls.Add(this.txtScale);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScaleSubFrm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "スケール設定";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtMax;
        private System.Windows.Forms.TextBox txtSmplMax;
        private System.Windows.Forms.TextBox txtSmplMin;
        private System.Windows.Forms.TextBox txtMin;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.CheckBox cbScaleCnf;
        private System.Windows.Forms.CheckBox cbMinBase;
        private System.Windows.Forms.CheckBox cbScale;
        private System.Windows.Forms.TextBox txtScale;
        private System.Windows.Forms.RadioButton rbScreenDisp;
        private System.Windows.Forms.RadioButton rbAllData;
        private System.Windows.Forms.RadioButton rbUserCnf;
    }
}
