/*
 * Starts the desktop application: it refuses a second copy unless -multiuser is given, installs
 * handlers that log unhandled exceptions and loads master data. It then loops on the sign-in
 * dialog until a connection to the data server succeeds or the user gives up. Only after
 * connecting does it request the forex data and run the main MDI window. When that window closes,
 * it releases the single-instance mutex and writes the logout and exit logs. The static fields
 * hold the shared objects created here in that order, so each one is still null until Main reaches
 * its step.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace zenlezo
{
    static class Program
    {
        // MainCtrlステータスコントロールクラス
        // LoginDlgログインダイアログクラス
        public static MainCtrl mctrl = null;
        public static LoginDlg loginDlg = null;
        public static MasterStorage masterStorage = null;
        public static DataStorage dataStorage = null;
        public static CommManage commManage = null;
        public static object lockProc = new object();
        public static bool blnMultiUser = false;
        /// <summary>
        /// Named mutex owned by this process in single-instance mode. It stays null with -multiuser
        /// or when another copy already holds it, and that null is what lets the release block
        /// after Application.Run skip.
        /// </summary>
        public static System.Threading.Mutex mutex = null;

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            //--- ログ開始
            Log4e.inf("起動", Commons.GetAppTitle() + "を起動しました。");

            //--- 複数起動利用
            if (!MultiStartCheck(args))
            {
                // Another copy is already running and its window has been brought forward, so this
                // process ends before any handler or data is set up.
                return;
            }
            //--- 未処理の例外処理設定
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
            System.Threading.Thread.GetDomain().UnhandledException += new UnhandledExceptionEventHandler(Program_UnhandledException);

            mctrl = new MainCtrl();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            //--- マスター情報取得
            masterStorage = new MasterStorage();
            // Master data failed to load, so Main ends here before any window is shown.
            if (masterStorage.initError)
            {
                Application.Exit();
                return;
            }

            dataStorage = new DataStorage();

            loginDlg = new LoginDlg();
            // Each pass shows the sign-in dialog and opens a new connection. A connected
            // CommManage leaves the loop, and a cancel or the "OK" case ends Main. Every other
            // failure branch falls through to the next pass, so the dialog reappears.
            do
            {
                //--- サインインダイアログ表示
                if (loginDlg.ShowDialog() == DialogResult.Cancel)
                {
                    Application.Exit();
                    return;
                }

                //--- データ配信サーバー接続。
                commManage = new CommManage("CON");
                if (commManage.m_connectFlag)
                {
                    // ---- コネクト成功
                    break;
                }
                // A ConnCode of "OK" without a connection is treated as fatal: after the message,
                // Main returns without showing the main window.
                if (commManage.ConnCode == "OK")
                {
                    MessageBox.Show("サーバーとの接続時にエラーが発生しました。" + "\n\n" +
                                     Commons.GetAppTitle() + "を" + "終了します。", "サーバー接続エラー",
                                     MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                else if (commManage.ConnCode == "E3")
                {
                    if ( DialogResult.Yes != System.Windows.Forms.MessageBox.Show("既に他のＰＣでログインされています。" + "\n\n" + "強制的に接続しますか？","サーバー接続エラー",
                                                                                                                MessageBoxButtons.YesNo,MessageBoxIcon.Question) )
                    {
                        // Declining the forced connection goes back to the sign-in dialog; in a
                        // do-while, continue re-tests the always-true condition.
                        continue;
                    }

                    // On "Yes" a forced connection is made with "CNF" and the loop ends here once it connects.
                    commManage = new CommManage("CNF");
                    if (commManage.m_connectFlag)
                    {
                        break;
                    }
                    MessageBox.Show("データ配信サーバーに接続出来ませんでした。",
                                     "サーバー接続エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (commManage.ConnError != "")
                {
                    // ----  バージョンエラー
                    MessageBox.Show(commManage.ConnError, "サーバー接続エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    //--- サーバー接続
                    ConcurrentDictionary<string, string> prms = new ConcurrentDictionary<string, string>();
                    
                    // With neither a known code nor error text, an authentication request with the
                    // encrypted credentials is sent, and its reply is used only to build the error
                    // text.
                    prms.TryAdd("DataType", "MNT");
                    prms.TryAdd("UserCode", masterStorage.encrypt_userid);
                    prms.TryAdd("Password", masterStorage.encrypt_password);
                    
                    HttpRequest api = new HttpRequest();
                    string err = "";
                    if (api.PostRequestTxt(HttpRequest.REQMODE.AUTH, prms, "UTF-8", 0))
                    {
                        List<string> retCode = api.GetResult();
                        // When the reply's first line is not "OK", every line is appended with a
                        // newline, e.g. ["NG","bad user"] gives "NG\nbad user\n". A failed
                        // request, an empty reply or a leading "OK" leaves err empty.
                        if (0 < retCode.Count() && retCode[0] != "OK")
                        {
                            foreach (string data in retCode)
                            {
                                err = err + data + "\n";
                            }
                        }
                    }

                    MessageBox.Show("データ配信サーバーに接続出来ませんでした。" + err,
                                     "サーバー接続エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            } while (true);

            //--- データ配信サーバーに接続されたら始める

            // For15分足
            dataStorage.requestForexInfo();

            // Blocks until the main window closes; the mutex release and the logout log run only
            // on this path.
            Application.Run(new mdiParent());

            //--- 複数起動解除
            if (mutex != null)
            {
                mutex.ReleaseMutex();
                mutex.Close();
            }

            //--- ログアウトログ
            OpeLog.log(OpeLog.LV1["OPERATION"], OpeLog.U_LV2["LOGOUT"], "", "", "0", "0");

            //--- ログ終了
            Log4e.inf("終了", Commons.GetAppTitle() + "を終了しました。");
        }

        /// <summary>
        /// 複数起動チェック。-multiuser なら常に起動する。それ以外は名前付きミューテックスで
        /// 起動中のコピーを探し、あればその主画面を前面に出して（最小化中は元に戻して）false。
        /// </summary>
        internal static bool MultiStartCheck(string[] args)
        {
            foreach (string arg in args)
            {
                if (arg == "-multiuser")
                {
                    blnMultiUser = true;
                }
            }
            // With the flag set, no mutex is created, so any number of copies may run.
            if (blnMultiUser) return true;

            bool createdNew;
            // initiallyOwned is true, but ownership is granted only when createdNew is true. An
            // existing mutex with this title means another copy is running.
            mutex = new System.Threading.Mutex(true, Commons.GetAppTitle(), out createdNew);
            if (createdNew) return true;
            // The handle is closed and cleared so Main never tries to release a mutex it does not
            // own.
            mutex.Close();
            mutex = null;

            //--- 起動中のコピーの主画面を前面へ
            System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();
            // Each other process with the same executable name has its main window restored if
            // minimized and then brought to the front.
            foreach (System.Diagnostics.Process prc in System.Diagnostics.Process.GetProcessesByName(current.ProcessName))
            {
                if (prc.Id == current.Id) continue;
                if (WinAPI.IsIconic(prc.MainWindowHandle))
                {
                    WinAPI.ShowWindowAsync(prc.MainWindowHandle, WinAPI.ShowWindowEnum.SW_RESTORE);
                }
                WinAPI.SetForegroundWindow(prc.MainWindowHandle);
            }
            return false;
        }

        /// <summary>
        /// Windows Formsのスレッド例外処理
        /// </summary>
        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            ShowError(e.Exception, "ThreadException");
        }

        /// <summary>
        /// 未処理例外処理
        /// </summary>
        private static void Program_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object, so a value that is not an Exception is not
            // logged.
            System.Exception ex = e.ExceptionObject as System.Exception;

            if (ex != null)
                ShowError(ex, "UnhandledException");
        }

        /// <summary>
        /// エラーメッセージをログに出力
        /// </summary>
        public static void ShowError(Exception ex, string title)
        {
            // Only logs the message, source and stack trace. Because a ThreadException handler is
            // attached, Windows Forms shows no default error dialog for UI-thread exceptions and
            // the application keeps running.
            Log4e.err(title,ex.Message);
            Log4e.err(title, ex.Source);
            Log4e.err(title, ex.StackTrace);
        }
    }
}
