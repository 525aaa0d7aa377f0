/*
 * Shows one notice body read-only in a fixed dialog; OK, Enter and Esc all close it with
 * DialogResult.OK.
 */
using System;
using System.Windows.Forms;

namespace zenlezo
{
    /// <summary>
    /// お知らせ表示画面（受信したお知らせの本文）
    /// </summary>
    public class Information : Form
    {
        private TextBox txtBody;
        private Button btnOk;

        /// <param name="body">お知らせ本文（DataStorage.dicLtrlBody の値）</param>
        public Information(string body)
        {
            InitializeComponent();
            // 本文の改行は \n のみのことがある
            txtBody.Text = (body ?? "").Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            // Leaves the caret at the start of the text with nothing selected.
            txtBody.Select(0, 0);
        }

        private void InitializeComponent()
        {
            this.txtBody = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtBody
            // 
            this.txtBody.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBody.BackColor = System.Drawing.SystemColors.Window;
            this.txtBody.Location = new System.Drawing.Point(12, 12);
            this.txtBody.Multiline = true;
            this.txtBody.Name = "txtBody";
            this.txtBody.ReadOnly = true;
            this.txtBody.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtBody.Size = new System.Drawing.Size(460, 300);
            this.txtBody.TabIndex = 1;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(372, 322);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(100, 28);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "OK";
            // 
            // Information
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnOk;
            this.ClientSize = new System.Drawing.Size(484, 361);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.txtBody);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Information";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "お知らせ";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
