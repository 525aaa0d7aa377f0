using System;
using System.Linq;
using System.Windows.Forms;

namespace zenlezo
{
    /// <summary>
    /// 運用設定画面（自動再接続、サーバーワークスペース、表示する限月数）
    /// </summary>
    public class VariousSettingForm : EpForm
    {
        private CheckBox chkAutonet;
        private CheckBox chkWspace;
        private Label lblDlvmumax;
        private NumericUpDown numDlvmumax;
        private Button btnOk;
        private Button btnCancel;

        public VariousSettingForm()
        {
            InitializeComponent();
            MasterStorage.MstUsrId usr = Program.masterStorage.mstUsrId;
            chkAutonet.Checked = usr.autonet;
            chkWspace.Checked = usr.wspace;
            numDlvmumax.Value = Math.Max(numDlvmumax.Minimum, Math.Min(numDlvmumax.Maximum, usr.dlvmumax));
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            bool autonet = chkAutonet.Checked;
            bool wspace = chkWspace.Checked;
            int dlvmumax = (int)numDlvmumax.Value;
            // サーバー保存に失敗したら閉じない（メッセージは MasterStorage が出す）
            if (!Program.masterStorage.UpdateServerUserIdInfo(autonet, wspace, dlvmumax))
            {
                return;
            }
            Program.masterStorage.mstUsrId.autonet = autonet;
            Program.masterStorage.mstUsrId.wspace = wspace;
            Program.masterStorage.mstUsrId.dlvmumax = dlvmumax;
            mdiParent parent = Application.OpenForms.OfType<mdiParent>().FirstOrDefault();
            if (parent != null) parent.menuCtrl.SetServerWsStatus(wspace);

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.chkAutonet = new System.Windows.Forms.CheckBox();
            this.chkWspace = new System.Windows.Forms.CheckBox();
            this.lblDlvmumax = new System.Windows.Forms.Label();
            this.numDlvmumax = new System.Windows.Forms.NumericUpDown();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numDlvmumax)).BeginInit();
            this.SuspendLayout();
            // 
            // chkAutonet
            // 
            this.chkAutonet.AutoSize = true;
            this.chkAutonet.Location = new System.Drawing.Point(20, 20);
            this.chkAutonet.Name = "chkAutonet";
            this.chkAutonet.TabIndex = 0;
            this.chkAutonet.Text = "切断時に自動で再接続する";
            // 
            // chkWspace
            // 
            this.chkWspace.AutoSize = true;
            this.chkWspace.Location = new System.Drawing.Point(20, 50);
            this.chkWspace.Name = "chkWspace";
            this.chkWspace.TabIndex = 1;
            this.chkWspace.Text = "サーバーワークスペースを使用する";
            // 
            // lblDlvmumax
            // 
            this.lblDlvmumax.AutoSize = true;
            this.lblDlvmumax.Location = new System.Drawing.Point(20, 84);
            this.lblDlvmumax.Name = "lblDlvmumax";
            this.lblDlvmumax.Text = "表示する限月数（最大）";
            // 
            // numDlvmumax
            // 
            this.numDlvmumax.Location = new System.Drawing.Point(180, 80);
            this.numDlvmumax.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
            this.numDlvmumax.Name = "numDlvmumax";
            this.numDlvmumax.Size = new System.Drawing.Size(70, 19);
            this.numDlvmumax.TabIndex = 2;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(90, 124);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(80, 26);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(180, 124);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 26);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "キャンセル";
            // 
            // VariousSettingForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(280, 166);
            this.Controls.Add(this.chkAutonet);
            this.Controls.Add(this.chkWspace);
            this.Controls.Add(this.lblDlvmumax);
            this.Controls.Add(this.numDlvmumax);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VariousSettingForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "運用設定";
            ((System.ComponentModel.ISupportInitialize)(this.numDlvmumax)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
