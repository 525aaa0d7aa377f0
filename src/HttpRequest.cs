using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace zenlezo
{
    /// <summary>
    /// サーバーへのHTTP POST（マスタ・認証・操作ログ・ヒストリカル）
    /// 送信はフォーム形式（application/x-www-form-urlencoded）、更新データは項目「Data」で送る。
    /// </summary>
    public class HttpRequest
    {
        public enum REQMODE
        {
            MASTER,
            AUTH,
            OPERATION,
            HISTORICAL,
        }

        private List<string> result = new List<string>();
        private string exception = "";

        /// <summary>
        /// 送信先URL（HISTORICALはHISTSV+HISTREQ、それ以外はUPGRSV+UPGRREQ）
        /// </summary>
        private static string GetUrl(REQMODE mode)
        {
            var si = Program.masterStorage.serverInfo;
            return mode == REQMODE.HISTORICAL ? si.HISTSV + si.HISTREQ : si.UPGRSV + si.UPGRREQ;
        }

        private static string ToForm(ConcurrentDictionary<string, string> prms, string body)
        {
            var fields = prms.Select(p => WebUtility.UrlEncode(p.Key) + "=" + WebUtility.UrlEncode(p.Value ?? ""));
            if (body != null)
            {
                fields = fields.Concat(new[] { "Data=" + WebUtility.UrlEncode(body) });
            }
            return string.Join("&", fields);
        }

        /// <summary>
        /// 応答テキストを行に分ける（末尾の空行は除く）
        /// </summary>
        private void SetResult(string text)
        {
            result = text.Replace("\r\n", "\n").Split('\n').ToList();
            while (0 < result.Count && result[result.Count - 1] == "")
            {
                result.RemoveAt(result.Count - 1);
            }
        }

        /// <summary>
        /// POST送信（HttpWebRequest）。n はこれまでの再試行回数（初回は0）。
        /// 失敗時は[HTTPREQ] HTTPRETRYITVL(ms)待って HTTPRETRYCNT 回まで再試行する。
        /// </summary>
        public bool PostRequestTxt(REQMODE mode, ConcurrentDictionary<string, string> prms, string encoding, int n = 0)
        {
            return Post(mode, ToForm(prms, null), encoding, n);
        }

        /// <summary>
        /// 更新データ付きPOST送信
        /// </summary>
        public bool PostRequestUpdate(REQMODE mode, ConcurrentDictionary<string, string> prms, string body)
        {
            return Post(mode, ToForm(prms, body), "UTF-8", 0);
        }

        private bool Post(REQMODE mode, string form, string encoding, int n)
        {
            var si = Program.masterStorage.serverInfo;
            try
            {
                var req = (HttpWebRequest)WebRequest.Create(GetUrl(mode));
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                req.Timeout = si.HTTPRETRYTMOT;
                req.ReadWriteTimeout = si.HTTPRETRYTMOT;
                byte[] data = Encoding.UTF8.GetBytes(form);
                req.ContentLength = data.Length;
                using (var st = req.GetRequestStream())
                {
                    st.Write(data, 0, data.Length);
                }
                using (var res = (HttpWebResponse)req.GetResponse())
                using (var sr = new StreamReader(res.GetResponseStream(), Encoding.GetEncoding(encoding)))
                {
                    SetResult(sr.ReadToEnd());
                }
                return true;
            }
            catch (Exception ex)
            {
                exception = ex.Message;
                Log4e.err("HTTP送信", $"{GetUrl(mode)} ({n + 1}回目) {ex.Message}");
                if (n < si.HTTPRETRYCNT)
                {
                    Thread.Sleep(si.HTTPRETRYITVL);
                    return Post(mode, form, encoding, n + 1);
                }
                return false;
            }
        }

        /// <summary>
        /// POST送信（HttpClient）。[HTTPREQ] の *2 の設定で再試行する。
        /// </summary>
        public bool PostRequestGetHttpClient(REQMODE mode, ConcurrentDictionary<string, string> prms)
        {
            return PostHttpClient(mode, ToForm(prms, null));
        }

        /// <summary>
        /// 更新データ付きPOST送信（HttpClient）。body が null の時は Data を送らない。
        /// </summary>
        public bool PostRequestUpdateHttpClient(REQMODE mode, ConcurrentDictionary<string, string> prms, string body)
        {
            return PostHttpClient(mode, ToForm(prms, body));
        }

        private bool PostHttpClient(REQMODE mode, string form)
        {
            var si = Program.masterStorage.serverInfo;
            for (int n = 0; ; n++)
            {
                try
                {
                    using (var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(si.HTTPRETRYTMOT2) })
                    using (var content = new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded"))
                    using (var res = client.PostAsync(GetUrl(mode), content).Result)
                    {
                        res.EnsureSuccessStatusCode();
                        SetResult(res.Content.ReadAsStringAsync().Result);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    exception = (ex.InnerException ?? ex).Message;
                    Log4e.err("HTTP送信", $"{GetUrl(mode)} ({n + 1}回目) {exception}");
                    if (n >= si.HTTPRETRYCNT2)
                    {
                        return false;
                    }
                    Thread.Sleep(si.HTTPRETRYITVL2);
                }
            }
        }

        /// <summary>
        /// 応答行（ヘッダー行を含む）
        /// </summary>
        public List<string> GetResult()
        {
            return result;
        }

        /// <summary>
        /// ヘッダー行のチェック。「コード,OK,...」なら true。
        /// 失敗時も f を埋める（「コード,NG,要求,エラーコード,エラー内容」の f[3]・f[4]）。
        /// </summary>
        public bool CheckHeader(string line, string code, ref string[] f)
        {
            f = (line ?? "").Split(',');
            if (f.Length < 5)
            {
                Array.Resize(ref f, 5);
                for (int i = 0; i < f.Length; i++) f[i] = f[i] ?? "";
            }
            return f[0] == code && f[1] == "OK";
        }

        /// <summary>
        /// 直近の通信エラー
        /// </summary>
        public string GetException()
        {
            return exception;
        }

        /// <summary>
        /// ログファイル（zip）のアップロード（DataType=LUP、multipart）
        /// </summary>
        public bool LogUpload(string zipPath, ref string err)
        {
            var si = Program.masterStorage.serverInfo;
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(si.HTTPRETRYTMOT2) })
                using (var content = new MultipartFormDataContent())
                {
                    content.Add(new StringContent("LUP"), "DataType");
                    content.Add(new StringContent(Program.masterStorage.encrypt_userid), "UserCode");
                    content.Add(new StringContent(Program.masterStorage.encrypt_password), "Password");
                    content.Add(new ByteArrayContent(File.ReadAllBytes(zipPath)), "File", Path.GetFileName(zipPath));
                    using (var res = client.PostAsync(GetUrl(REQMODE.OPERATION), content).Result)
                    {
                        SetResult(res.Content.ReadAsStringAsync().Result);
                    }
                }
                string[] f = null;
                if (!CheckHeader(result.FirstOrDefault(), "RUP", ref f))
                {
                    err = $"ログのアップロードに失敗しました。({f[3]} : {f[4]})";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                exception = (ex.InnerException ?? ex).Message;
                err = "ログのアップロードに失敗しました。" + exception;
                Log4e.err("ログアップロード", exception);
                return false;
            }
        }
    }
}
