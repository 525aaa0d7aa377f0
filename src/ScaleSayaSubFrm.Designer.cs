namespace zenlezo
{
    partial class ScaleSayaSubFrm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScaleSayaSubFrm));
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
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.btnCnfCopy = new System.Windows.Forms.Button();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.btnCnfCopySub = new System.Windows.Forms.Button();
            this.rbScreenDispSub = new System.Windows.Forms.RadioButton();
            this.rbUserCnfSub = new System.Windows.Forms.RadioButton();
            this.cbScaleSub = new System.Windows.Forms.CheckBox();
            this.rbAllDataSub = new System.Windows.Forms.RadioButton();
            this.txtScaleSub = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cbMinBaseSub = new System.Windows.Forms.CheckBox();
            this.cbScaleCnfSub = new System.Windows.Forms.CheckBox();
            this.txtSmplMinSub = new System.Windows.Forms.TextBox();
            this.txtSmplMaxSub = new System.Windows.Forms.TextBox();
            this.txtMinSub = new System.Windows.Forms.TextBox();
            this.txtMaxSub = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBox2.SuspendLayout();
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
            this.groupBox1.Location = new System.Drawing.Point(22, 72);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(334, 73);
            this.groupBox1.TabIndex = 13;
            this.groupBox1.TabStop = false;
            // 
            // cbMinBase
            // 
            this.cbMinBase.AutoSize = true;
            this.cbMinBase.Location = new System.Drawing.Point(120, 64);
            this.cbMinBase.Name = "cbMinBase";
            this.cbMinBase.Size = new System.Drawing.Size(121, 16);
            this.cbMinBase.TabIndex = 4;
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
            this.cbScaleCnf.TabIndex = 1;
            this.cbScaleCnf.TabStop = false;
            this.cbScaleCnf.Text = "上限・下限設定";
            this.cbScaleCnf.UseVisualStyleBackColor = true;
            this.cbScaleCnf.Visible = false;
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
            this.txtMin.TabIndex = 14;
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
            this.txtMax.TabIndex = 13;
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
            this.cbScale.Location = new System.Drawing.Point(6, 158);
            this.cbScale.Name = "cbScale";
            this.cbScale.Size = new System.Drawing.Size(72, 16);
            this.cbScale.TabIndex = 15;
            this.cbScale.Text = "目盛間隔";
            this.cbScale.UseVisualStyleBackColor = true;
            this.cbScale.CheckedChanged += new System.EventHandler(this.CbScale_CheckedChanged);
            // 
            // txtScale
            // 
            this.txtScale.Enabled = false;
            this.txtScale.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtScale.Location = new System.Drawing.Point(86, 155);
            this.txtScale.MaxLength = 10;
            this.txtScale.Name = "txtScale";
            this.txtScale.Size = new System.Drawing.Size(80, 19);
            this.txtScale.TabIndex = 16;
            this.txtScale.Text = "200";
            this.txtScale.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(189, 261);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(99, 24);
            this.btnOk.TabIndex = 21;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.BtnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(311, 262);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(102, 22);
            this.btnCancel.TabIndex = 22;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // rbScreenDisp
            // 
            this.rbScreenDisp.AutoSize = true;
            this.rbScreenDisp.Checked = true;
            this.rbScreenDisp.Location = new System.Drawing.Point(6, 6);
            this.rbScreenDisp.Name = "rbScreenDisp";
            this.rbScreenDisp.Size = new System.Drawing.Size(97, 16);
            this.rbScreenDisp.TabIndex = 10;
            this.rbScreenDisp.TabStop = true;
            this.rbScreenDisp.Text = "画面に合わせる";
            this.rbScreenDisp.UseVisualStyleBackColor = true;
            // 
            // rbAllData
            // 
            this.rbAllData.AutoSize = true;
            this.rbAllData.Location = new System.Drawing.Point(6, 28);
            this.rbAllData.Name = "rbAllData";
            this.rbAllData.Size = new System.Drawing.Size(125, 16);
            this.rbAllData.TabIndex = 11;
            this.rbAllData.TabStop = true;
            this.rbAllData.Text = "データ全体に合わせる";
            this.rbAllData.UseVisualStyleBackColor = true;
            // 
            // rbUserCnf
            // 
            this.rbUserCnf.AutoSize = true;
            this.rbUserCnf.Location = new System.Drawing.Point(6, 50);
            this.rbUserCnf.Name = "rbUserCnf";
            this.rbUserCnf.Size = new System.Drawing.Size(87, 16);
            this.rbUserCnf.TabIndex = 12;
            this.rbUserCnf.TabStop = true;
            this.rbUserCnf.Text = "ユーザー定義";
            this.rbUserCnf.UseVisualStyleBackColor = true;
            this.rbUserCnf.CheckedChanged += new System.EventHandler(this.RbUserCnf_CheckedChanged);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.ItemSize = new System.Drawing.Size(60, 18);
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(405, 244);
            this.tabControl1.TabIndex = 2;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.rbScreenDisp);
            this.tabPage1.Controls.Add(this.btnCnfCopy);
            this.tabPage1.Controls.Add(this.rbUserCnf);
            this.tabPage1.Controls.Add(this.cbScale);
            this.tabPage1.Controls.Add(this.rbAllData);
            this.tabPage1.Controls.Add(this.txtScale);
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(397, 218);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "主銘柄名";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // btnCnfCopy
            // 
            this.btnCnfCopy.Location = new System.Drawing.Point(6, 190);
            this.btnCnfCopy.Name = "btnCnfCopy";
            this.btnCnfCopy.Size = new System.Drawing.Size(160, 22);
            this.btnCnfCopy.TabIndex = 17;
            this.btnCnfCopy.Text = "他銘柄も同じ設定にする";
            this.btnCnfCopy.UseVisualStyleBackColor = true;
            this.btnCnfCopy.Click += new System.EventHandler(this.BtnCnfCopy_Click);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.btnCnfCopySub);
            this.tabPage2.Controls.Add(this.rbScreenDispSub);
            this.tabPage2.Controls.Add(this.rbUserCnfSub);
            this.tabPage2.Controls.Add(this.cbScaleSub);
            this.tabPage2.Controls.Add(this.rbAllDataSub);
            this.tabPage2.Controls.Add(this.txtScaleSub);
            this.tabPage2.Controls.Add(this.groupBox2);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(397, 218);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "副銘柄名";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // btnCnfCopySub
            // 
            this.btnCnfCopySub.Location = new System.Drawing.Point(6, 190);
            this.btnCnfCopySub.Name = "btnCnfCopySub";
            this.btnCnfCopySub.Size = new System.Drawing.Size(160, 22);
            this.btnCnfCopySub.TabIndex = 17;
            this.btnCnfCopySub.Text = "他銘柄も同じ設定にする";
            this.btnCnfCopySub.UseVisualStyleBackColor = true;
            this.btnCnfCopySub.Click += new System.EventHandler(this.BtnCnfCopySub_Click);
            // 
            // rbScreenDispSub
            // 
            this.rbScreenDispSub.AutoSize = true;
            this.rbScreenDispSub.Checked = true;
            this.rbScreenDispSub.Location = new System.Drawing.Point(6, 6);
            this.rbScreenDispSub.Name = "rbScreenDispSub";
            this.rbScreenDispSub.Size = new System.Drawing.Size(97, 16);
            this.rbScreenDispSub.TabIndex = 10;
            this.rbScreenDispSub.TabStop = true;
            this.rbScreenDispSub.Text = "画面に合わせる";
            this.rbScreenDispSub.UseVisualStyleBackColor = true;
            // 
            // rbUserCnfSub
            // 
            this.rbUserCnfSub.AutoSize = true;
            this.rbUserCnfSub.Location = new System.Drawing.Point(6, 50);
            this.rbUserCnfSub.Name = "rbUserCnfSub";
            this.rbUserCnfSub.Size = new System.Drawing.Size(87, 16);
            this.rbUserCnfSub.TabIndex = 12;
            this.rbUserCnfSub.TabStop = true;
            this.rbUserCnfSub.Text = "ユーザー定義";
            this.rbUserCnfSub.UseVisualStyleBackColor = true;
            this.rbUserCnfSub.CheckedChanged += new System.EventHandler(this.RbUserCnfSub_CheckedChanged);
            // 
            // cbScaleSub
            // 
            this.cbScaleSub.AutoSize = true;
            this.cbScaleSub.Location = new System.Drawing.Point(6, 158);
            this.cbScaleSub.Name = "cbScaleSub";
            this.cbScaleSub.Size = new System.Drawing.Size(72, 16);
            this.cbScaleSub.TabIndex = 15;
            this.cbScaleSub.Text = "目盛間隔";
            this.cbScaleSub.UseVisualStyleBackColor = true;
            this.cbScaleSub.CheckedChanged += new System.EventHandler(this.CbScaleSub_CheckedChanged);
            // 
            // rbAllDataSub
            // 
            this.rbAllDataSub.AutoSize = true;
            this.rbAllDataSub.Location = new System.Drawing.Point(6, 28);
            this.rbAllDataSub.Name = "rbAllDataSub";
            this.rbAllDataSub.Size = new System.Drawing.Size(125, 16);
            this.rbAllDataSub.TabIndex = 11;
            this.rbAllDataSub.TabStop = true;
            this.rbAllDataSub.Text = "データ全体に合わせる";
            this.rbAllDataSub.UseVisualStyleBackColor = true;
            // 
            // txtScaleSub
            // 
            this.txtScaleSub.Enabled = false;
            this.txtScaleSub.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtScaleSub.Location = new System.Drawing.Point(86, 155);
            this.txtScaleSub.MaxLength = 10;
            this.txtScaleSub.Name = "txtScaleSub";
            this.txtScaleSub.Size = new System.Drawing.Size(80, 19);
            this.txtScaleSub.TabIndex = 16;
            this.txtScaleSub.Text = "200";
            this.txtScaleSub.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbMinBaseSub);
            this.groupBox2.Controls.Add(this.cbScaleCnfSub);
            this.groupBox2.Controls.Add(this.txtSmplMinSub);
            this.groupBox2.Controls.Add(this.txtSmplMaxSub);
            this.groupBox2.Controls.Add(this.txtMinSub);
            this.groupBox2.Controls.Add(this.txtMaxSub);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Location = new System.Drawing.Point(22, 72);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(334, 73);
            this.groupBox2.TabIndex = 13;
            this.groupBox2.TabStop = false;
            // 
            // cbMinBaseSub
            // 
            this.cbMinBaseSub.AutoSize = true;
            this.cbMinBaseSub.Location = new System.Drawing.Point(120, 64);
            this.cbMinBaseSub.Name = "cbMinBaseSub";
            this.cbMinBaseSub.Size = new System.Drawing.Size(121, 16);
            this.cbMinBaseSub.TabIndex = 4;
            this.cbMinBaseSub.TabStop = false;
            this.cbMinBaseSub.Text = "下限値を基準にする";
            this.cbMinBaseSub.UseVisualStyleBackColor = true;
            this.cbMinBaseSub.Visible = false;
            // 
            // cbScaleCnfSub
            // 
            this.cbScaleCnfSub.AutoSize = true;
            this.cbScaleCnfSub.Location = new System.Drawing.Point(8, 64);
            this.cbScaleCnfSub.Name = "cbScaleCnfSub";
            this.cbScaleCnfSub.Size = new System.Drawing.Size(102, 16);
            this.cbScaleCnfSub.TabIndex = 1;
            this.cbScaleCnfSub.TabStop = false;
            this.cbScaleCnfSub.Text = "上限・下限設定";
            this.cbScaleCnfSub.UseVisualStyleBackColor = true;
            this.cbScaleCnfSub.Visible = false;
            // 
            // txtSmplMinSub
            // 
            this.txtSmplMinSub.Enabled = false;
            this.txtSmplMinSub.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtSmplMinSub.Location = new System.Drawing.Point(240, 39);
            this.txtSmplMinSub.MaxLength = 10;
            this.txtSmplMinSub.Name = "txtSmplMinSub";
            this.txtSmplMinSub.Size = new System.Drawing.Size(80, 19);
            this.txtSmplMinSub.TabIndex = 0;
            this.txtSmplMinSub.TabStop = false;
            this.txtSmplMinSub.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtSmplMaxSub
            // 
            this.txtSmplMaxSub.Enabled = false;
            this.txtSmplMaxSub.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtSmplMaxSub.Location = new System.Drawing.Point(240, 10);
            this.txtSmplMaxSub.MaxLength = 10;
            this.txtSmplMaxSub.Name = "txtSmplMaxSub";
            this.txtSmplMaxSub.Size = new System.Drawing.Size(80, 19);
            this.txtSmplMaxSub.TabIndex = 0;
            this.txtSmplMaxSub.TabStop = false;
            this.txtSmplMaxSub.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtMinSub
            // 
            this.txtMinSub.Enabled = false;
            this.txtMinSub.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtMinSub.Location = new System.Drawing.Point(55, 39);
            this.txtMinSub.MaxLength = 10;
            this.txtMinSub.Name = "txtMinSub";
            this.txtMinSub.Size = new System.Drawing.Size(80, 19);
            this.txtMinSub.TabIndex = 14;
            this.txtMinSub.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtMaxSub
            // 
            this.txtMaxSub.Enabled = false;
            this.txtMaxSub.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtMaxSub.Location = new System.Drawing.Point(55, 10);
            this.txtMaxSub.MaxLength = 10;
            this.txtMaxSub.Name = "txtMaxSub";
            this.txtMaxSub.Size = new System.Drawing.Size(80, 19);
            this.txtMaxSub.TabIndex = 13;
            this.txtMaxSub.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(169, 42);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 12);
            this.label1.TabIndex = 4;
            this.label1.Text = "参考最安値";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(169, 15);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 12);
            this.label4.TabIndex = 4;
            this.label4.Text = "参考最高値";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 42);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(41, 12);
            this.label5.TabIndex = 4;
            this.label5.Text = "下限値";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 15);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(41, 12);
            this.label6.TabIndex = 4;
            this.label6.Text = "上限値";
            // 
            // ScaleSayaSubFrm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(424, 292);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScaleSayaSubFrm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "スケール設定";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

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
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.RadioButton rbScreenDispSub;
        private System.Windows.Forms.RadioButton rbUserCnfSub;
        private System.Windows.Forms.CheckBox cbScaleSub;
        private System.Windows.Forms.Button btnCnfCopy;
        private System.Windows.Forms.RadioButton rbAllDataSub;
        private System.Windows.Forms.TextBox txtScaleSub;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox cbMinBaseSub;
        private System.Windows.Forms.CheckBox cbScaleCnfSub;
        private System.Windows.Forms.TextBox txtSmplMinSub;
        private System.Windows.Forms.TextBox txtSmplMaxSub;
        private System.Windows.Forms.TextBox txtMinSub;
        private System.Windows.Forms.TextBox txtMaxSub;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button btnCnfCopySub;
    }
}
