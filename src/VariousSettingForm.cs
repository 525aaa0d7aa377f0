/*
 * Edits three per-user operating options: automatic reconnection, server workspace use and the
 * maximum number of contract months shown. The form starts from the values in
 * Program.masterStorage.mstUsrId. OK validates the count and saves all three to the server. Only
 * after that succeeds does it copy them into the in-memory user record and update the main
 * window's server-workspace status. Cancel closes through the dialog's CancelButton without saving
 * anything.
 */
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
        /// <summary>表示する限月数の範囲</summary>
        private const int DLVMUMAX_MIN = 1;
        private const int DLVMUMAX_MAX = 99;

        private CheckBox chkAutonet;
        private CheckBox chkWspace;
        private Label lblDlvmumax;
        private TextBox txtDlvmumax;
        private Button btnOk;
        private Button btnCancel;

        public VariousSettingForm()
        {
            InitializeComponent();
            MasterStorage.MstUsrId usr = Program.masterStorage.mstUsrId;
            chkAutonet.Checked = usr.autonet;
            chkWspace.Checked = usr.wspace;
            txtDlvmumax.Text = usr.dlvmumax.ToString();
        }

        /// <summary>限月数は数字のみ</summary>
        private void txtDlvmumax_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits and backspace (character code 8) get through here. Pasted text is not
            // filtered by this handler, so btnOk_Click checks the value again.
            if (!char.IsDigit(e.KeyChar) && e.KeyChar != 8 /* backspace */) e.Handled = true;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            bool autonet = chkAutonet.Checked;
            bool wspace = chkWspace.Checked;
            int dlvmumax;
            // Blank, non-numeric or out-of-range text is refused; for example "0" fails the lower
            // bound. With MaxLength 2, typing alone cannot exceed the upper bound of 99.
            if (!int.TryParse(txtDlvmumax.Text.Trim(), out dlvmumax) || dlvmumax < DLVMUMAX_MIN || DLVMUMAX_MAX < dlvmumax)
            {
                MessageBox.Show(this, string.Format("運用設定:\r\n表示する限月数は {0}～{1} の数値で入力してください。", DLVMUMAX_MIN, DLVMUMAX_MAX),
                    Commons.GetAppTitle(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                txtDlvmumax.Focus();
                return;
            }
            // サーバー保存に失敗したら閉じない（メッセージは MasterStorage が出す）
            if (!Program.masterStorage.UpdateServerUserIdInfo(autonet, wspace, dlvmumax))
            {
                return;
            }
            // The in-memory record changes only after the server call succeeds, so a failed save
            // leaves both sides on the old values.
            Program.masterStorage.mstUsrId.autonet = autonet;
            Program.masterStorage.mstUsrId.wspace = wspace;
            Program.masterStorage.mstUsrId.dlvmumax = dlvmumax;
            mdiParent parent = Application.OpenForms.OfType<mdiParent>().FirstOrDefault();
            // When no main window is open, the menu status update is skipped.
            if (parent != null) parent.menuCtrl.SetServerWsStatus(wspace);

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.chkAutonet = new System.Windows.Forms.CheckBox();
            this.chkWspace = new System.Windows.Forms.CheckBox();
            this.lblDlvmumax = new System.Windows.Forms.Label();
            this.txtDlvmumax = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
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
            // txtDlvmumax
            // 
            this.txtDlvmumax.Location = new System.Drawing.Point(180, 80);
            this.txtDlvmumax.MaxLength = 2;
            this.txtDlvmumax.Name = "txtDlvmumax";
            this.txtDlvmumax.Size = new System.Drawing.Size(70, 19);
            this.txtDlvmumax.TabIndex = 2;
            this.txtDlvmumax.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtDlvmumax.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtDlvmumax_KeyPress);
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
            this.Controls.Add(this.txtDlvmumax);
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
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
