/*
 * Formats log lines with a timestamp, a level tag and tab-separated arguments, prints them to the
 * console, then appends them to a daily file in a logs folder. inf and err pass their tag to msg;
 * dbg discards its input.
 */
using System;
using System.IO;
using System.Threading;

namespace zenlezo
{
    /// <summary>
    /// ログ記録クラス.
    /// </summary>
    class Log4e
    {
    /// <summary>
    /// 情報ログ記録メソッド.
    /// </summary>
    /// <param name="message"></param>
        public static void inf(string message, params object[] obj)
        {
            msg("[INF]", message, obj);
        }

        public static void err(string message, params object[] obj)
        {
            msg("[ERR]", message, obj);
        }

        public static void dbg(string message, params object[] obj)
        {
        }

        private static void msg(string typstr, string message, params object[] objs)
        {
            // The format string ends in a tab, so time, tag, message and arguments all come out
            // tab-separated.
            string logstr = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss\t") + typstr + "\t" + message;
            if (objs != null)
            {

                foreach (Object obj in objs)
                {
                    // A null argument still adds a tab, leaving an empty field.
                    logstr += "\t" + obj?.ToString();
                }
            }

            Console.WriteLine(logstr);
            // The newline is added only after the console write, which ends the line itself.
            logstr += "\n";

            string username = "";
            string logfilepath = ".\\logs\\"+DateTime.Now.ToString("yyyyMMdd")+ "_log.txt";

            // Once a user id is known, it goes into the file name, giving one file per user per
            // day.
            if (Program.masterStorage != null && Program.masterStorage.userid != null)
            {
                username = Program.masterStorage.userid;
                logfilepath = ".\\logs\\" + DateTime.Now.ToString("yyyyMMdd") + "_" + username + "_log.txt";
            }

            bool b = true;
            // A failed append is tried once more after five seconds (a file another process holds
            // for a moment); if that fails too, the line is only on the console.
            int tries = 0;
            while (b)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(logfilepath));
                    //ファイルへの書き込み処理
                    File.AppendAllText(logfilepath, logstr);
                    b = false;
                }
                catch (Exception ex)
                {
                    //メッセージを表示する
                    Console.WriteLine("ログ書込みエラー {0}", ex.StackTrace);
                    // The first failure sets tries to 1 and retries; the second sets it to 2 and
                    // stops.
                    b = ++tries < 2;
                    if (b) Thread.Sleep(5000);
                }
            }
        }
    }
}
