/*
 * Shows the day's log file read-only and reloads it on the reload button. LogFilePath builds the
 * file name from today's date plus the signed-in user id once MasterStorage has one. LoadLog reads
 * the whole file into the text box and scrolls to its end, and closing the form clears
 * mdiParent.logFrm.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace zenlezo
{
    /// <summary>
    /// ログ表示画面（本日のログファイルを表示、Ctrl+Shift+L）
    /// </summary>
    public class LogViewForm : Form
    {
        private TextBox txtLog;
        private Button btnReload;
        private mdiParent parentForm;

        public LogViewForm(mdiParent parent)
        {
            InitializeComponent();
            this.parentForm = parent;
            // Making the parent the Owner keeps this window in front of it and minimizes it along
            // with it.
            this.Owner = parent;
        }

        /// <summary>Log4e の書込み先（ログイン後はユーザー別）</summary>
        private static string LogFilePath()
        {
            string name = DateTime.Now.ToString("yyyyMMdd");
            if (Program.masterStorage != null && Program.masterStorage.userid != null)
            {
                name += "_" + Program.masterStorage.userid;
            }
            // The path is relative to the current directory; for user id abc it is
            // logs\<yyyyMMdd>_abc_log.txt, and before sign-in the _abc part is absent.
            return Path.Combine("logs", name + "_log.txt");
        }

        private void LoadLog()
        {
            string path = LogFilePath();
            try
            {
                // 書込み中のファイルも読めるよう共有で開く
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var sr = new StreamReader(fs))
                {
                    // CRLF is folded to LF first so that lone LF line ends also become NewLine,
                    // because a multiline TextBox only breaks lines on CRLF.
                    txtLog.Text = sr.ReadToEnd().Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                // A missing or unreadable file is shown as its path and the error text instead.
                txtLog.Text = path + " : " + ex.Message;
            }
            this.Text = "ログ - " + path;
            txtLog.SelectionStart = txtLog.TextLength;
            txtLog.ScrollToCaret();
        }

        private void LogViewForm_Load(object sender, EventArgs e)
        {
            LoadLog();
        }

        private void btnReload_Click(object sender, EventArgs e)
        {
            LoadLog();
        }

        private void LogViewForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // 再度 Ctrl+Shift+L で開けるように
            mdiParent.logFrm = null;
        }

        private void InitializeComponent()
        {
            this.txtLog = new System.Windows.Forms.TextBox();
            this.btnReload = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtLog
            // 
            this.txtLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLog.BackColor = System.Drawing.SystemColors.Window;
            this.txtLog.Location = new System.Drawing.Point(0, 0);
            this.txtLog.MaxLength = 0;
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtLog.Size = new System.Drawing.Size(784, 424);
            this.txtLog.TabIndex = 0;
            this.txtLog.WordWrap = false;
            // 
            // btnReload
            // 
            this.btnReload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnReload.Location = new System.Drawing.Point(684, 430);
            this.btnReload.Name = "btnReload";
            this.btnReload.Size = new System.Drawing.Size(90, 26);
            this.btnReload.TabIndex = 1;
            this.btnReload.Text = "更新";
            this.btnReload.Click += new System.EventHandler(this.btnReload_Click);
            // 
            // LogViewForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 461);
            this.Controls.Add(this.btnReload);
            this.Controls.Add(this.txtLog);
            this.Name = "LogViewForm";
            this.ShowIcon = false;
            this.Text = "ログ";
            this.Load += new System.EventHandler(this.LogViewForm_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LogViewForm_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
