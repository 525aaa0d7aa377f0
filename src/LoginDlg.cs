/*
 * Sign-in dialog whose OK button runs SignIn synchronously on the UI thread while the inputs are
 * disabled. SignIn posts an LGN request carrying the Encrypt-ed user id and password, checks the
 * RLG reply, and copies the user line into MasterStorage. It then lets MasterStorage.Initial load
 * the masters, which report progress through ShowProgressMsg. Only a full success sets
 * DialogResult.OK and closes the dialog; any failure leaves it open for another try.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace zenlezo
{
    /// <summary>
    /// サインインダイアログ
    /// OKでサーバーにサインインし、マスタを取得（MasterStorage.Initial）してから閉じる。
    /// Program はサーバー接続に失敗すると同じダイアログを再表示する。
    /// </summary>
    public class LoginDlg : Form
    {
        // 前回サインインしたユーザーID（LocalStorage のユーザー設定）
        private const string LAST_USER_KEY = "LAST_USERID";

        private Label lblUserId;
        private Label lblPassword;
        private TextBox txtUserId;
        private TextBox txtPassword;
        private Button btnOk;
        private Button btnCancel;
        private Label lblProgress;

        public LoginDlg()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblUserId = new Label();
            this.lblPassword = new Label();
            this.txtUserId = new TextBox();
            this.txtPassword = new TextBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.lblProgress = new Label();
            this.SuspendLayout();

            this.lblUserId.Location = new Point(20, 24);
            this.lblUserId.Size = new Size(90, 20);
            this.lblUserId.Text = "ユーザーID";
            this.txtUserId.Location = new Point(115, 21);
            this.txtUserId.Size = new Size(200, 23);
            this.txtUserId.Name = "txtUserId";
            this.lblPassword.Location = new Point(20, 58);
            this.lblPassword.Size = new Size(90, 20);
            this.lblPassword.Text = "パスワード";
            this.txtPassword.Location = new Point(115, 55);
            this.txtPassword.Size = new Size(200, 23);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.UseSystemPasswordChar = true;
            this.lblProgress.Location = new Point(20, 92);
            this.lblProgress.Size = new Size(300, 20);
            this.lblProgress.Name = "lblProgress";
            this.btnOk.Location = new Point(134, 122);
            this.btnOk.Size = new Size(88, 28);
            this.btnOk.Name = "btnOk";
            this.btnOk.Text = "OK";
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            this.btnCancel.Location = new Point(228, 122);
            this.btnCancel.Size = new Size(88, 28);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.DialogResult = DialogResult.Cancel;

            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(340, 166);
            this.Controls.AddRange(new Control[] { this.lblUserId, this.txtUserId, this.lblPassword, this.txtPassword, this.lblProgress, this.btnOk, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "LoginDlg";
            this.Text = Commons.GetAppTitle() + " サインイン";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 進捗表示（MasterStorage の各マスタ取得から呼ばれる）
        /// </summary>
        public void ShowProgressMsg(string msg)
        {
            lblProgress.Text = msg;
            // Refresh paints at once: the UI thread stays inside btnOk_Click until sign-in ends,
            // so a normally queued repaint would not show the progress.
            lblProgress.Refresh();
        }

        /// <summary>
        /// サーバーへ送るユーザーID・パスワードの変換（UTF-8 の Base64。スタンドインサーバーも同じ変換で照合する）
        /// </summary>
        public static string Encrypt(string text)
        {
            // For example "abc" becomes "YWJj".
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// サインイン（DataType=LGN、応答ヘッダー RLG）してユーザー情報を MasterStorage に入れ、マスタを取得する。
        /// 拒否された時はサーバーのメッセージを message に返す。マスタ取得の失敗は Initial がメッセージを出す。
        /// </summary>
        public bool SignIn(string id, string pw, out string message)
        {
            message = "";
            MasterStorage ms = Program.masterStorage;

            ConcurrentDictionary<string, string> prms = new ConcurrentDictionary<string, string>();
            prms.TryAdd("DataType", "LGN");
            prms.TryAdd("UserCode", Encrypt(id));
            prms.TryAdd("Password", Encrypt(pw));

            HttpRequest req = new HttpRequest();
            if (!req.PostRequestTxt(HttpRequest.REQMODE.AUTH, prms, "UTF-8"))
            {
                Log4e.err("サインイン", req.GetException());
                message = "サーバーに接続出来ませんでした。\n\n" + req.GetException();
                return false;
            }
            List<string> lines = req.GetResult();
            string[] f = null;
            // Success needs the RLG header and at least one line after it. On failure, f[3] and
            // f[4] as filled by CheckHeader are logged, and f[4] is shown when non-empty.
            if (!req.CheckHeader(lines.FirstOrDefault(), "RLG", ref f) || lines.Count < 2)
            {
                Log4e.err("サインイン", string.Format("認証エラー({0} : {1})", f[3], f[4]));
                message = f[4] != "" ? f[4] : "サインイン出来ませんでした。";
                return false;
            }

            // ユーザー情報: usergroup,userlevel,realumax,dlvmumax,initdisp,wspace,autonet,expired,username,colorid,noverup
            string[] u = lines[1].Split(',');
            // From here on, LogViewForm's file name gains the user id. The user line must hold at
            // least 11 fields; int.Parse and bool.Parse throw on other text, and nothing here
            // catches it.
            ms.userid = id;
            ms.password = pw;
            ms.encrypt_userid = Encrypt(id);
            ms.encrypt_password = Encrypt(pw);
            ms.mstUsrId = new MasterStorage.MstUsrId
            {
                usergroup = u[0],
                userlevel = u[1],
                realumax = int.Parse(u[2]),
                dlvmumax = int.Parse(u[3]),
                initdisp = int.Parse(u[4]),
                wspace = bool.Parse(u[5]),
                autonet = bool.Parse(u[6]),
                expired = u[7],
                username = u[8],
                colorid = u[9],
                noverup = bool.Parse(u[10]),
                inv = new List<string>(),
            };
            Log4e.inf("サインイン", id + " でサインインしました。");

            // 前回と別のアカウントならローカルのマスタを消してから取得する
            bool sqliteClr = LocalStorage.GetUserCfg("", LAST_USER_KEY) != id;
            if (!ms.Initial(sqliteClr))
            {
                // message stays empty here, so btnOk_Click shows no second box.
                return false;
            }
            // Written only after Initial succeeds, so a failed load for a new account still clears
            // again on the next try.
            LocalStorage.UpdateUserCfg("", LAST_USER_KEY, id);

            //--- ログインログ
            OpeLog.log(OpeLog.LV1["OPERATION"], OpeLog.U_LV2["LOGIN"]);
            return true;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Inputs are disabled while the call runs and re-enabled before any result is shown.
            txtUserId.Enabled = txtPassword.Enabled = btnOk.Enabled = btnCancel.Enabled = false;
            Cursor = Cursors.WaitCursor;
            string message;
            // The id is trimmed, but the password is passed exactly as typed.
            bool ok = SignIn(txtUserId.Text.Trim(), txtPassword.Text, out message);
            Cursor = Cursors.Default;
            txtUserId.Enabled = txtPassword.Enabled = btnOk.Enabled = btnCancel.Enabled = true;
            lblProgress.Text = "";

            if (ok)
            {
                // Setting DialogResult on a modal dialog closes it with that result.
                this.DialogResult = DialogResult.OK;
                return;
            }
            if (message != "")
            {
                MessageBox.Show(this, message, "サインイン", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
