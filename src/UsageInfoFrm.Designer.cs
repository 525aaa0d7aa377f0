namespace zenlezo
{
    partial class UsageInfoFrm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UsageInfoFrm));
            this.btnOk = new System.Windows.Forms.Button();
            this.dgvDataService = new System.Windows.Forms.DataGridView();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvMaster = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.gbMachineInfo = new System.Windows.Forms.GroupBox();
            this.label26 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.lblMacOSVer = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.lblMacCPU = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.lblMacHDD = new System.Windows.Forms.Label();
            this.lblMacIEVer = new System.Windows.Forms.Label();
            this.lblMacMEM = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.lblMacOSVer2 = new System.Windows.Forms.Label();
            this.lblMacIP = new System.Windows.Forms.Label();
            this.gbServiceInfo = new System.Windows.Forms.GroupBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.lblSrvUserID = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblSrvDBSize = new System.Windows.Forms.Label();
            this.lblSrvDuration = new System.Windows.Forms.Label();
            this.lblSrvLoginDT = new System.Windows.Forms.Label();
            this.lblSrvLoginTo = new System.Windows.Forms.Label();
            this.lblSrvVersion = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.btnLogSend = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDataService)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMaster)).BeginInit();
            this.gbMachineInfo.SuspendLayout();
            this.gbServiceInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(567, 368);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(99, 24);
            this.btnOk.TabIndex = 7;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.BtnOk_Click);
            // 
            // dgvDataService
            // 
            this.dgvDataService.AllowUserToAddRows = false;
            this.dgvDataService.AllowUserToDeleteRows = false;
            this.dgvDataService.AllowUserToResizeColumns = false;
            this.dgvDataService.AllowUserToResizeRows = false;
            this.dgvDataService.BackgroundColor = System.Drawing.Color.White;
            this.dgvDataService.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDataService.ColumnHeadersVisible = false;
            this.dgvDataService.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2});
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvDataService.DefaultCellStyle = dataGridViewCellStyle1;
            this.dgvDataService.Location = new System.Drawing.Point(365, 190);
            this.dgvDataService.MultiSelect = false;
            this.dgvDataService.Name = "dgvDataService";
            this.dgvDataService.ReadOnly = true;
            this.dgvDataService.RowHeadersVisible = false;
            this.dgvDataService.RowTemplate.Height = 21;
            this.dgvDataService.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dgvDataService.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvDataService.Size = new System.Drawing.Size(301, 171);
            this.dgvDataService.TabIndex = 12;
            this.dgvDataService.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.DgvDataService_CellEnter);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn1.HeaderText = "Column1";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.HeaderText = "Column2";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.Width = 90;
            // 
            // dgvMaster
            // 
            this.dgvMaster.AllowUserToAddRows = false;
            this.dgvMaster.AllowUserToDeleteRows = false;
            this.dgvMaster.AllowUserToResizeColumns = false;
            this.dgvMaster.AllowUserToResizeRows = false;
            this.dgvMaster.BackgroundColor = System.Drawing.Color.White;
            this.dgvMaster.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvMaster.ColumnHeadersVisible = false;
            this.dgvMaster.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvMaster.DefaultCellStyle = dataGridViewCellStyle2;
            this.dgvMaster.Location = new System.Drawing.Point(365, 27);
            this.dgvMaster.MultiSelect = false;
            this.dgvMaster.Name = "dgvMaster";
            this.dgvMaster.ReadOnly = true;
            this.dgvMaster.RowHeadersVisible = false;
            this.dgvMaster.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvMaster.RowTemplate.Height = 21;
            this.dgvMaster.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dgvMaster.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvMaster.Size = new System.Drawing.Size(301, 129);
            this.dgvMaster.TabIndex = 12;
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column1.HeaderText = "Column1";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle3.Format = "yyyy/MM/dd HH:mm:ss";
            dataGridViewCellStyle3.NullValue = null;
            this.Column2.DefaultCellStyle = dataGridViewCellStyle3;
            this.Column2.HeaderText = "Column2";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(363, 175);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(94, 12);
            this.label2.TabIndex = 11;
            this.label2.Text = "データサービス情報";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(363, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(79, 12);
            this.label1.TabIndex = 11;
            this.label1.Text = "マスタ更新情報";
            // 
            // gbMachineInfo
            // 
            this.gbMachineInfo.Controls.Add(this.label26);
            this.gbMachineInfo.Controls.Add(this.label15);
            this.gbMachineInfo.Controls.Add(this.label25);
            this.gbMachineInfo.Controls.Add(this.lblMacOSVer);
            this.gbMachineInfo.Controls.Add(this.label24);
            this.gbMachineInfo.Controls.Add(this.lblMacCPU);
            this.gbMachineInfo.Controls.Add(this.label23);
            this.gbMachineInfo.Controls.Add(this.lblMacHDD);
            this.gbMachineInfo.Controls.Add(this.lblMacIEVer);
            this.gbMachineInfo.Controls.Add(this.lblMacMEM);
            this.gbMachineInfo.Controls.Add(this.label21);
            this.gbMachineInfo.Controls.Add(this.lblMacOSVer2);
            this.gbMachineInfo.Controls.Add(this.lblMacIP);
            this.gbMachineInfo.Location = new System.Drawing.Point(12, 175);
            this.gbMachineInfo.Name = "gbMachineInfo";
            this.gbMachineInfo.Size = new System.Drawing.Size(345, 187);
            this.gbMachineInfo.TabIndex = 9;
            this.gbMachineInfo.TabStop = false;
            this.gbMachineInfo.Text = "マシン情報";
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(7, 157);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(53, 12);
            this.label26.TabIndex = 0;
            this.label26.Text = "ローカルIP";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(7, 19);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(65, 12);
            this.label15.TabIndex = 0;
            this.label15.Text = "OSバージョン";
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(7, 134);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(53, 12);
            this.label25.TabIndex = 0;
            this.label25.Text = "メモリ情報";
            // 
            // lblMacOSVer
            // 
            this.lblMacOSVer.AutoSize = true;
            this.lblMacOSVer.Location = new System.Drawing.Point(89, 19);
            this.lblMacOSVer.Name = "lblMacOSVer";
            this.lblMacOSVer.Size = new System.Drawing.Size(0, 12);
            this.lblMacOSVer.TabIndex = 0;
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(7, 111);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(66, 12);
            this.label24.TabIndex = 0;
            this.label24.Text = "HD空き情報";
            // 
            // lblMacCPU
            // 
            this.lblMacCPU.AutoSize = true;
            this.lblMacCPU.Location = new System.Drawing.Point(89, 88);
            this.lblMacCPU.Name = "lblMacCPU";
            this.lblMacCPU.Size = new System.Drawing.Size(0, 12);
            this.lblMacCPU.TabIndex = 0;
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(7, 88);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(52, 12);
            this.label23.TabIndex = 0;
            this.label23.Text = "CPU情報";
            // 
            // lblMacHDD
            // 
            this.lblMacHDD.AutoSize = true;
            this.lblMacHDD.Location = new System.Drawing.Point(89, 111);
            this.lblMacHDD.Name = "lblMacHDD";
            this.lblMacHDD.Size = new System.Drawing.Size(0, 12);
            this.lblMacHDD.TabIndex = 0;
            // 
            // lblMacIEVer
            // 
            this.lblMacIEVer.AutoSize = true;
            this.lblMacIEVer.Location = new System.Drawing.Point(89, 65);
            this.lblMacIEVer.Name = "lblMacIEVer";
            this.lblMacIEVer.Size = new System.Drawing.Size(0, 12);
            this.lblMacIEVer.TabIndex = 0;
            // 
            // lblMacMEM
            // 
            this.lblMacMEM.AutoSize = true;
            this.lblMacMEM.Location = new System.Drawing.Point(89, 134);
            this.lblMacMEM.Name = "lblMacMEM";
            this.lblMacMEM.Size = new System.Drawing.Size(0, 12);
            this.lblMacMEM.TabIndex = 0;
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(7, 65);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(60, 12);
            this.label21.TabIndex = 0;
            this.label21.Text = "IEバージョン";
            // 
            // lblMacOSVer2
            // 
            this.lblMacOSVer2.AutoSize = true;
            this.lblMacOSVer2.Location = new System.Drawing.Point(89, 42);
            this.lblMacOSVer2.Name = "lblMacOSVer2";
            this.lblMacOSVer2.Size = new System.Drawing.Size(0, 12);
            this.lblMacOSVer2.TabIndex = 0;
            // 
            // lblMacIP
            // 
            this.lblMacIP.AutoSize = true;
            this.lblMacIP.Location = new System.Drawing.Point(89, 157);
            this.lblMacIP.Name = "lblMacIP";
            this.lblMacIP.Size = new System.Drawing.Size(0, 12);
            this.lblMacIP.TabIndex = 0;
            // 
            // gbServiceInfo
            // 
            this.gbServiceInfo.Controls.Add(this.label8);
            this.gbServiceInfo.Controls.Add(this.label7);
            this.gbServiceInfo.Controls.Add(this.label6);
            this.gbServiceInfo.Controls.Add(this.label5);
            this.gbServiceInfo.Controls.Add(this.lblSrvUserID);
            this.gbServiceInfo.Controls.Add(this.label4);
            this.gbServiceInfo.Controls.Add(this.lblSrvDBSize);
            this.gbServiceInfo.Controls.Add(this.lblSrvDuration);
            this.gbServiceInfo.Controls.Add(this.lblSrvLoginDT);
            this.gbServiceInfo.Controls.Add(this.lblSrvLoginTo);
            this.gbServiceInfo.Controls.Add(this.lblSrvVersion);
            this.gbServiceInfo.Controls.Add(this.label3);
            this.gbServiceInfo.Location = new System.Drawing.Point(12, 12);
            this.gbServiceInfo.Name = "gbServiceInfo";
            this.gbServiceInfo.Size = new System.Drawing.Size(345, 157);
            this.gbServiceInfo.TabIndex = 9;
            this.gbServiceInfo.TabStop = false;
            this.gbServiceInfo.Text = "サービス情報";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(7, 134);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(50, 12);
            this.label8.TabIndex = 0;
            this.label8.Text = "DBサイズ";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(7, 111);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(53, 12);
            this.label7.TabIndex = 0;
            this.label7.Text = "継続時間";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(7, 88);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(65, 12);
            this.label6.TabIndex = 0;
            this.label6.Text = "ログイン日時";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(7, 65);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 12);
            this.label5.TabIndex = 0;
            this.label5.Text = "ログイン先";
            // 
            // lblSrvUserID
            // 
            this.lblSrvUserID.AutoSize = true;
            this.lblSrvUserID.Location = new System.Drawing.Point(89, 42);
            this.lblSrvUserID.Name = "lblSrvUserID";
            this.lblSrvUserID.Size = new System.Drawing.Size(0, 12);
            this.lblSrvUserID.TabIndex = 0;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(7, 42);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 12);
            this.label4.TabIndex = 0;
            this.label4.Text = "ユーザーID";
            // 
            // lblSrvDBSize
            // 
            this.lblSrvDBSize.AutoSize = true;
            this.lblSrvDBSize.Location = new System.Drawing.Point(89, 134);
            this.lblSrvDBSize.Name = "lblSrvDBSize";
            this.lblSrvDBSize.Size = new System.Drawing.Size(0, 12);
            this.lblSrvDBSize.TabIndex = 0;
            // 
            // lblSrvDuration
            // 
            this.lblSrvDuration.AutoSize = true;
            this.lblSrvDuration.Location = new System.Drawing.Point(89, 111);
            this.lblSrvDuration.Name = "lblSrvDuration";
            this.lblSrvDuration.Size = new System.Drawing.Size(0, 12);
            this.lblSrvDuration.TabIndex = 0;
            // 
            // lblSrvLoginDT
            // 
            this.lblSrvLoginDT.AutoSize = true;
            this.lblSrvLoginDT.Location = new System.Drawing.Point(89, 88);
            this.lblSrvLoginDT.Name = "lblSrvLoginDT";
            this.lblSrvLoginDT.Size = new System.Drawing.Size(0, 12);
            this.lblSrvLoginDT.TabIndex = 0;
            // 
            // lblSrvLoginTo
            // 
            this.lblSrvLoginTo.AutoSize = true;
            this.lblSrvLoginTo.Location = new System.Drawing.Point(89, 65);
            this.lblSrvLoginTo.Name = "lblSrvLoginTo";
            this.lblSrvLoginTo.Size = new System.Drawing.Size(0, 12);
            this.lblSrvLoginTo.TabIndex = 0;
            // 
            // lblSrvVersion
            // 
            this.lblSrvVersion.AutoSize = true;
            this.lblSrvVersion.Location = new System.Drawing.Point(89, 19);
            this.lblSrvVersion.Name = "lblSrvVersion";
            this.lblSrvVersion.Size = new System.Drawing.Size(0, 12);
            this.lblSrvVersion.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(7, 19);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(50, 12);
            this.label3.TabIndex = 0;
            this.label3.Text = "バージョン";
            // 
            // btnLogSend
            // 
            this.btnLogSend.Location = new System.Drawing.Point(12, 368);
            this.btnLogSend.Name = "btnLogSend";
            this.btnLogSend.Size = new System.Drawing.Size(152, 24);
            this.btnLogSend.TabIndex = 13;
            this.btnLogSend.Text = "LOGをアップロード";
            this.btnLogSend.UseVisualStyleBackColor = true;
            this.btnLogSend.Click += new System.EventHandler(this.btnLogSend_Click);
            // 
            // UsageInfoFrm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(678, 399);
            this.Controls.Add(this.btnLogSend);
            this.Controls.Add(this.dgvDataService);
            this.Controls.Add(this.dgvMaster);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.gbMachineInfo);
            this.Controls.Add(this.gbServiceInfo);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.formIdent = zenlezo.mdiParent.FORM_IDENT.OTHER;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UsageInfoFrm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "利用情報";
            ((System.ComponentModel.ISupportInitialize)(this.dgvDataService)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMaster)).EndInit();
            this.gbMachineInfo.ResumeLayout(false);
            this.gbMachineInfo.PerformLayout();
            this.gbServiceInfo.ResumeLayout(false);
            this.gbServiceInfo.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.GroupBox gbServiceInfo;
        private System.Windows.Forms.GroupBox gbMachineInfo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DataGridView dgvMaster;
        private System.Windows.Forms.DataGridView dgvDataService;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label lblSrvUserID;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblSrvDBSize;
        private System.Windows.Forms.Label lblSrvDuration;
        private System.Windows.Forms.Label lblSrvLoginDT;
        private System.Windows.Forms.Label lblSrvLoginTo;
        private System.Windows.Forms.Label lblSrvVersion;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label lblMacOSVer;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Label lblMacCPU;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label lblMacHDD;
        private System.Windows.Forms.Label lblMacIEVer;
        private System.Windows.Forms.Label lblMacMEM;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label lblMacIP;
        private System.Windows.Forms.Label lblMacOSVer2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.Button btnLogSend;
    }
}
