/*
 * Shows a web page in an MDI child window using a WebView2 control. The constructor picks a
 * referer value by looking for known host names in the target address, then starts browser
 * initialization. If the WebView2 runtime cannot be initialized, the user is offered a download
 * and install of the runtime. When initialization completes, the page is requested with the
 * referer sent as an extra header, the default context menu is turned off and a cookie is added.
 * Resize, move and size-change events are passed to the EpForm base class together with the parent
 * form.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.IO;

namespace zenlezo
{
    public partial class WebForm : EpForm 
    {
        /// <summary>
        /// Set in the constructor by casting the owner form, so the owner passed in must be a
        /// mdiParent or construction throws InvalidCastException.
        /// </summary>
        mdiParent parentForm = null;

        public string linkurl;       //表示するドメイン
        public string referer;       //リンククリック時に表示するURL

        public string title;         //ｳｲﾝﾄﾞｳﾀｲﾄﾙ

        public string param;         //ﾊﾟﾗﾒｰﾀ(未使用)

        public MenuCtrl.MenuItem menuitem;

        /// <summary>
        /// Substrings searched for in linkurl to choose the referer; spserver2 is tested before
        /// spserver3, so an address containing both gets referer2.
        /// </summary>
        private const string spserver2 = "newsweb.vendor-net.example";              //railsDomain環境　新聞WEBﾄﾞﾒｲﾝ(本番)
        private const string spserver3 = "speweb.vendor.example";                   //ﾃｽﾄ環境　新聞WEBﾄﾞﾒｲﾝ(確認環境用)
        private const string referer1 = "http://vendor.example";                    //通常時
        private const string referer2 = ".vendor.example/";                         //新聞WEBﾄﾞﾒｲﾝの場合
        private const string referer3 = "http://quickreport.example/";              //裏目読み速報（汎用性はないが参照しているので仮設定）

        /// <summary>
        /// Set to true only when the form becomes hidden; nothing in this class reads it or sets it
        /// back to false.
        /// </summary>
        public bool reload;

        /// <summary>
        /// Webブラウザ
        /// </summary>
        private Microsoft.Web.WebView2.WinForms.WebView2 webBrowser;
        /// <summary>
        /// Exposes the control created by InitializeComponent; the initialization-completed handler
        /// is attached by the designer to that control only, not to one assigned through this
        /// setter.
        /// </summary>
        public Microsoft.Web.WebView2.WinForms.WebView2 Browser
        {
            set
            {
                webBrowser = value;
            }
            get
            {
                return webBrowser;
            }
        }

        // 新規作成
        public WebForm(System.Windows.Forms.Form pfrm, string linkurl, string title)
        {
            // Must run first, because InitializeAsync calls EnsureCoreWebView2Async on the
            // webBrowser control created here.
            InitializeComponent();

            // Not awaited, since the method is async void; the completion handler reads linkurl
            // and referer, so those must hold their values by the time initialization completes.
            InitializeAsync();

            this.linkurl = linkurl;
            this.title = title;

            // Example: a linkurl containing spserver2 gets referer2, one containing only spserver3
            // gets referer3, and any other address keeps referer1; a null linkurl throws here.
            referer = referer1;
            if (linkurl.IndexOf(spserver2) >= 0)
            {
                referer = referer2;
            }
            else if (linkurl.IndexOf(spserver3) >= 0)
            {
                referer = referer3;
            }

            this.Text = title;
            this.MdiParent = pfrm;
            this.parentForm = (mdiParent)pfrm;
        }

        async void InitializeAsync()
        {
            // Declared outside the try so the catch block can build the installer paths from it.
            string localAppFolder = "";
            try
            {
                // Microsoft Edge Webview2のインストール
                localAppFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\zenlezo+\";
                if (!System.IO.Directory.Exists(localAppFolder))
                {
                    System.IO.Directory.CreateDirectory(localAppFolder);
                }


                // Passing null uses the default environment; any exception here or in creating the
                // folder above is treated as a missing runtime and handled by the catch.
                await webBrowser.EnsureCoreWebView2Async(null);
            }
            catch (System.Exception)
            {
                // Only a Yes answer downloads and runs the installer; No shows a message and
                // leaves the browser without a core, so no page is loaded.
                if (MessageBox.Show("コンビニの利用には、Webview2ランタイムが必要となります。\n\nMicrosoft Edge Webview2 Runtimeをインストールしても宜しいですか？",
                    Commons.GetAppTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    try
                    {
                        string tmpFolder = localAppFolder + @"tmp\";              //AppData\Local\zenlezo+\tmp
                        string webview2Setup = tmpFolder + "MicrosoftEdgeWebview2Setup.exe";                                    //AppData\Local\zenlezo+\tmp\MicrosoftEdgeWebview2Setup.exe

                        System.IO.Directory.CreateDirectory(tmpFolder);

                        WebClient wc = new WebClient();
                        // The installer address comes from server settings held in
                        // Program.masterStorage.
                        wc.DownloadFile(Program.masterStorage.serverInfo.WEBVIEW2, webview2Setup);
                        wc.Dispose();

                        System.Diagnostics.Process prc = new System.Diagnostics.Process();
                        prc.StartInfo.FileName = webview2Setup;
                        prc.StartInfo.Arguments = "/install";
                        prc.Start();
                        // WaitForExit blocks the UI thread until the installer ends, so the
                        // temporary folder is not deleted while the installer is still running.
                        prc.WaitForExit();

                        System.IO.Directory.Delete(tmpFolder, true);
                        // No page is loaded after installing; the user has to close this form and
                        // open it again.
                        MessageBox.Show("Webview2ランタイムのインストールが終了しました。\n画面を閉じて、再度実行して下さい。\n\n表示が出来ない場合は、\nzenlezo+サポートページの手順に沿ってインストールをお願いいたします。",
                            Commons.GetAppTitle(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                    catch(System.Exception)
                    {
                        MessageBox.Show("Webview2ランタイムのインストールに失敗しました。\n\nコンビニの利用には、Webview2ランタイムが必要となります。\nzenlezo+サポートページの手順に沿ってインストールをお願いいたします。",
                            Commons.GetAppTitle(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    
                }
                else
                {
                    MessageBox.Show("コンビニの利用には、Webview2ランタイムが必要となります。\nzenlezo+サポートページの手順に沿ってインストールをお願いいたします。",
                            Commons.GetAppTitle(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }


        // ﾌｫｰﾑﾛｰﾄﾞ
        private void WebForm_Load(object sender, EventArgs e)
        {
            this.parentForm.obfrm.Unblock();
        }

        // ﾘｻｲｽﾞ開始時
        private void WebForm_ResizeBegin(object sender, EventArgs e)
        {
            // Passes the current bounds and the parent form to EpForm at the start of a resize;
            // ResizeFinish on ResizeEnd closes that span.
            base.ResizeStart(this.Bounds, this.parentForm);
        }

        // ﾘｻｲｽﾞ終了時
        private void WebForm_ResizeEnd(object sender, EventArgs e)
        {
            base.ResizeFinish();
        }

        // ﾘｻｲｽﾞ中
        private void WebForm_Resize(object sender, EventArgs e)
        {
            base.Resizing(sender, e);
        }

        /// <summary>
        /// 移動時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebForm_Move(object sender, EventArgs e)
        {
            base.Moving();
        }

        // ﾌｫｰﾑ表示時
        private void WebForm_Shown(object sender, EventArgs e)
        {
            this.SizeChanged += new EventHandler(WebForm_SizeChanged);
        }

        /// <summary>
        /// 最大化、最小化時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void WebForm_SizeChanged(object sender, EventArgs e)
        {
            base.ChildSizeChanged(sender, e);
        }

        private void WebForm_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible == false)
            {
                reload = true;
            }
        }

        /// <summary>
        /// ブラウザ初期化完了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void webView_CoreWebView2InitializationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs e)
        {
            try
            {
                // CoreWebView2 is null when initialization failed, so the handler reports the
                // failure and stops instead of navigating.
                if (webBrowser == null || webBrowser.CoreWebView2 == null)
                {
                    MessageBox.Show("WEBページの読込みに失敗しました。", Commons.GetAppTitle(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                //--- Referer送信ﾃﾞﾊﾞｯｸﾞ用
                Microsoft.Web.WebView2.Core.CoreWebView2WebResourceRequest request;
                // Builds a GET request for linkurl whose only extra header line carries the
                // referer chosen in the constructor under the name MNKBRFRR; the content stream is
                // null because a GET sends no body.
                request = webBrowser.CoreWebView2.Environment.CreateWebResourceRequest(
                    linkurl, "GET", null, "MNKBRFRR: " + referer);

                webBrowser.CoreWebView2.NavigateWithWebResourceRequest(request);
                webBrowser.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;

                Microsoft.Web.WebView2.Core.CoreWebView2Cookie cookie;

                // The cookie named ovwebcont with value login is created with null domain and path
                // and is added after the navigation request has been issued.
                cookie = webBrowser.CoreWebView2.CookieManager.CreateCookie("ovwebcont", "login", null, null);
                webBrowser.CoreWebView2.CookieManager.AddOrUpdateCookie(cookie);

            }
            catch (System.Exception)
            {
                MessageBox.Show("WEBページの読込みに失敗しました。", Commons.GetAppTitle(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        // ブラウザの更新
        public void BrowseRefresh()
        {
            // The null-conditional call makes this do nothing while the browser core is not yet
            // initialized or failed to start.
            this.webBrowser.CoreWebView2?.Reload();
        }

        // ﾌｫｰﾑﾊﾝﾄﾞﾙが破棄される直前に発生する
        private void WebForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // ﾌｫｰﾑを破棄する
            Dispose();
        }
    }
}
