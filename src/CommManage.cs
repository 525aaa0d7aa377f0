using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace zenlezo
{
    /// <summary>
    /// データ配信サーバーとの通信（Program.commManage）
    /// REALSV:REALPORT に TCP で接続してサインインし、受信スレッドで相場・ヘッドライン・通知を受ける。
    /// 電文は UTF-8 の1行1電文、項目はカンマ区切り（形式は stubs/server/market.py の先頭に記載）。
    /// 受信データは受信スレッドで DataStorage に入れ、イベントは別スレッドで MainCtrl から発行する
    /// （画面が Invoke で待っても応答の受信は止まらない）。
    /// </summary>
    public class CommManage
    {
        /// <summary>
        /// 要求シンボル（dlvm が空白6文字の時は全限月）
        /// </summary>
        public struct SYMBOLS
        {
            public string refcd;
            public string dlvm;
        }

        /// <summary>接続状態</summary>
        public bool m_connectFlag = false;
        /// <summary>終了指示（受信を止める）</summary>
        public bool m_exitFlag = false;
        /// <summary>接続結果（"OK", "E3":他PCで接続中, "E2":バージョンエラー, ...）</summary>
        public string ConnCode = "";
        /// <summary>バージョンエラー時のサーバーのメッセージ</summary>
        public string ConnError = "";
        /// <summary>リアル登録中のシンボル</summary>
        public List<SYMBOLS> listNeedRequest = new List<SYMBOLS>();

        // 応答待ちの時間(ms)
        private const int REPLY_TIMEOUT = 5000;

        private Dictionary<SYMBOLS, int> dicRequestCount = new Dictionary<SYMBOLS, int>();
        private TcpClient client = null;
        private StreamReader reader = null;
        private StreamWriter writer = null;
        private readonly object lockSend = new object();
        private bool destructed = false;
        private int reqno = 0;
        // 応答待ちの要求（要求番号 → 応答 "ACK" か拒否の通知コード）
        private ConcurrentDictionary<int, string> dicReply = new ConcurrentDictionary<int, string>();
        private BlockingCollection<Action> events = new BlockingCollection<Action>();

        // 受信中のスナップショット
        private SYMBOLS snapSymbol;
        private int snapCount = 0;
        private List<DataStorage.QUOTE_DATA> snapList = null;

        /// <summary>
        /// 接続してサインインする（"CON":通常, "CNF":他PCの接続を切って強制接続）
        /// </summary>
        public CommManage(string mode)
        {
            MasterStorage ms = Program.masterStorage;
            try
            {
                client = new TcpClient();
                if (!client.ConnectAsync(ms.serverInfo.REALSV, int.Parse(ms.serverInfo.REALPORT)).Wait(REPLY_TIMEOUT))
                {
                    throw new IOException("接続タイムアウト");
                }
                NetworkStream stream = client.GetStream();
                reader = new StreamReader(stream, new UTF8Encoding(false));
                writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };

                string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                Send(string.Join(",", mode, ms.encrypt_userid, ms.encrypt_password, version));

                // サインイン応答 "CON,<code>,<message>"
                stream.ReadTimeout = REPLY_TIMEOUT;
                string line = reader.ReadLine();
                stream.ReadTimeout = Timeout.Infinite;
                string[] f = (line ?? "").Split(new[] { ',' }, 3);
                ConnCode = 1 < f.Length ? f[1] : "";
                if (ConnCode == "E2")
                {
                    ConnError = 2 < f.Length ? f[2] : "";
                }
                if (ConnCode != "OK")
                {
                    Log4e.err("サーバー接続", line);
                    Close();
                    return;
                }

                m_connectFlag = true;
                new Thread(ReceiveProc) { IsBackground = true, Name = "CommManage.Receive" }.Start();
                new Thread(EventProc) { IsBackground = true, Name = "CommManage.Event" }.Start();
                Log4e.inf("サーバー接続", string.Format("{0}:{1} {2}", ms.serverInfo.REALSV, ms.serverInfo.REALPORT, mode));
            }
            catch (Exception ex)
            {
                Log4e.err("サーバー接続", ex.Message);
                Close();
            }
        }

        /// <summary>
        /// 要求送信 "ADS":リアル開始, "DLS":リアル停止, "GPS":スナップショット
        /// サーバーが拒否した時（E114:要求シンボル数オーバー）・未接続の時は false。
        /// </summary>
        public bool SendText(string cmd, List<SYMBOLS> symbols)
        {
            List<SYMBOLS> targets = symbols;
            if (cmd == "ADS" || cmd == "DLS")
            {
                int count = 0;
                targets = NeedForRequest(cmd, symbols, ref count);
            }
            if (targets.Count == 0)
            {
                return true;
            }
            if (!m_connectFlag)
            {
                return false;
            }

            int no = Interlocked.Increment(ref reqno);
            dicReply[no] = null;
            try
            {
                Send(cmd + "," + no + "," + string.Join(",", targets.Select(s => s.refcd + "," + s.dlvm)));
            }
            catch (Exception ex)
            {
                Log4e.err("要求送信", cmd, ex.Message);
                dicReply.TryRemove(no, out _);
                return false;
            }

            // 応答待ち（待ち切れなかった拒否は通知 E114 として届く）
            string reply = null;
            var limit = DateTime.Now.AddMilliseconds(REPLY_TIMEOUT);
            while ((reply = dicReply[no]) == null)
            {
                if (limit < DateTime.Now || !m_connectFlag)
                {
                    break;
                }
                Thread.Sleep(10);
            }
            dicReply.TryRemove(no, out reply);
            if (reply != "ACK")
            {
                Log4e.err("要求拒否", cmd, reply);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 要求数の管理（画面ごとの登録を数える）。"ADS" で加算、"DLS" で減算し、
        /// サーバーに送る必要のあるシンボル（初めて登録・最後に解除）を返す。count は登録中のシンボル数。
        /// </summary>
        public List<SYMBOLS> NeedForRequest(string cmd, List<SYMBOLS> symbols, ref int count)
        {
            List<SYMBOLS> need = new List<SYMBOLS>();
            lock (dicRequestCount)
            {
                foreach (SYMBOLS s in symbols)
                {
                    int n;
                    dicRequestCount.TryGetValue(s, out n);
                    if (cmd == "ADS")
                    {
                        dicRequestCount[s] = n + 1;
                        if (n == 0) { need.Add(s); }
                    }
                    else if (cmd == "DLS" && 0 < n)
                    {
                        if (n == 1)
                        {
                            dicRequestCount.Remove(s);
                            need.Add(s);
                        }
                        else
                        {
                            dicRequestCount[s] = n - 1;
                        }
                    }
                }
                listNeedRequest = dicRequestCount.Keys.ToList();
                count = listNeedRequest.Count;
            }
            return need;
        }

        /// <summary>
        /// 切断（受信スレッドを止める。切断イベントは発行しない）
        /// </summary>
        public void Destruction()
        {
            destructed = true;
            m_connectFlag = false;
            Close();
        }

        private void Send(string text)
        {
            lock (lockSend)
            {
                writer.WriteLine(text);
            }
        }

        private void Close()
        {
            try { client?.Close(); } catch (Exception) { }
            events.CompleteAdding();
        }

        /// <summary>
        /// 受信スレッド
        /// </summary>
        private void ReceiveProc()
        {
            try
            {
                string line;
                while (!m_exitFlag && (line = reader.ReadLine()) != null)
                {
                    try
                    {
                        Receive(line);
                    }
                    catch (Exception ex)
                    {
                        Log4e.err("受信データエラー", line, ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                if (!destructed) { Log4e.err("受信エラー", ex.Message); }
            }
            m_connectFlag = false;
            if (!destructed && !m_exitFlag)
            {
                Log4e.err("受信終了", "サーバーとの接続が切れました。");
                events.Add(() => Program.mctrl.RaiseMsgEventDisconnect());
            }
            Close();
        }

        /// <summary>
        /// イベント発行スレッド（受信順に発行する）
        /// </summary>
        private void EventProc()
        {
            foreach (Action a in events.GetConsumingEnumerable())
            {
                a();
            }
        }

        /// <summary>
        /// 受信電文の処理
        /// </summary>
        private void Receive(string line)
        {
            string[] f = line.Split(',');
            DataStorage ds = Program.dataStorage;
            MainCtrl mc = Program.mctrl;
            switch (f[0])
            {
                case "ACK":
                case "NAK":
                    // 応答 "ACK,<要求番号>" / 拒否 "NAK,<要求番号>,<通知コード>,<メッセージ>"
                    int no = int.Parse(f[1]);
                    if (dicReply.TryUpdate(no, f[0] == "ACK" ? "ACK" : f[2], null) || f[0] == "ACK")
                    {
                        break;
                    }
                    var refused = new MainCtrl.MsgEventNotificationArgs(f[2], string.Join(",", f.Skip(3)));
                    events.Add(() => mc.RaiseMsgEventNotification(this, refused));
                    break;
                case "NTC":
                    // 通知 "NTC,<通知コード>,<メッセージ>"
                    var notice = new MainCtrl.MsgEventNotificationArgs(f[1], string.Join(",", f.Skip(2)));
                    events.Add(() => mc.RaiseMsgEventNotification(this, notice));
                    break;
                case "SNP":
                    // スナップショット "SNP,<refcd>,<dlvm>,<件数>" の後に件数分の "QTE"
                    snapSymbol = new SYMBOLS { refcd = f[1], dlvm = f[2] };
                    snapCount = int.Parse(f[3]);
                    snapList = new List<DataStorage.QUOTE_DATA>();
                    break;
                case "QTE":
                    snapList.Add(DataStorage.ParseQuote(f.Skip(1)));
                    if (snapList.Count == snapCount)
                    {
                        List<DataStorage.QUOTE_DATA> snap = snapList;
                        ds.SetSnapshot(snap, snapSymbol.dlvm.Trim() == "");
                        if (0 < snap.Count)
                        {
                            var args = new MainCtrl.MsgEventSnapshotArgs(snap);
                            events.Add(() => mc.RaiseMsgEventSnapshot(this, args));
                        }
                    }
                    break;
                case "TCK":
                    DataStorage.QUOTE_DATA tick = DataStorage.ParseQuote(f.Skip(1));
                    ds.SetRealTick(tick);
                    var tickArgs = new MainCtrl.MsgEventRealTickArgs(tick);
                    events.Add(() =>
                    {
                        mc.RaiseMsgEventRealTick(this, tickArgs);
                        mc.RaiseMsgEventChart(this, tickArgs);
                    });
                    break;
                case "PTK":
                    DataStorage.QUOTE_DATA past = DataStorage.ParseQuote(f.Skip(1));
                    ds.SetPastTick(past);
                    var pastArgs = new MainCtrl.MsgEventPastTickArgs(past);
                    events.Add(() => mc.RaiseMsgEventPastTick(this, pastArgs));
                    break;
                case "LTH":
                    // ヘッドライン "LTH,<refcd>,<ftype>,<ddate>,<ldate>,<見出し>"（見出しにはカンマを含みうる）
                    var head = new DataStorage.LTHD_DATA
                    {
                        refcd = f[1],
                        ftype = f[2],
                        ddate = f[3],
                        ldate = f[4],
                        lthead = string.Join(",", f.Skip(5)),
                    };
                    var headArgs = new MainCtrl.MsgEventLthdArgs(head);
                    events.Add(() => mc.RaiseMsgEventLthd(this, headArgs));
                    break;
                case "INF":
                    // お知らせ "INF,<refcd>,<ddate>"（受け側は本文を取ってダイアログを出すまで戻らないので、
                    // 相場のイベントを止めないよう別スレッドで発行する）
                    var info = new MainCtrl.MsgEventInformationArgs(f[1], f[2]);
                    new Thread(() => mc.RaiseMsgEventInformation(this, info)) { IsBackground = true }.Start();
                    break;
            }
        }
    }
}
