using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using zenlezo;
using static zenlezo.Tests.WindowScenario;

namespace zenlezo.Tests
{
    /// <summary>
    /// The link window (WebForm, menu "L" rows) and the indicative rows (Commons.ShowEdge). Neither
    /// the WebView2 runtime nor Edge is on these machines: each ends in the code's own message.
    /// </summary>
    public class WebTests
    {
        [Fact]
        public void LinkRowOpensTheLinkWindowAndOffersTheMissingRuntime()
        {
            Run((srv, main, ui) =>
            {
                // no browser: the page fails, the runtime is offered, its download is not served
                ui.Answer(DialogResult.OK).Answer(DialogResult.Yes).Answer(DialogResult.OK);
                Menu(main, m => m.filelink.EndsWith("/link/guide.html"));
                // Zero pending means all three boxes appeared, in this order, during the click.
                Assert.Equal(0, ui.Pending);

                var web = main.MdiChildren.OfType<WebForm>().Single();
                Assert.Equal("ご利用ガイド", web.Text);
                Assert.Equal(mdiParent.FORM_IDENT.LINK, web.formIdent);
                Assert.True(Ui.Pump(() => web.Visible));
                Assert.Contains("GET /webview2/MicrosoftEdgeWebview2Setup.exe", srv.Output);
            });
        }

        [Theory]
        [InlineData("https://newsweb.vendor-net.example/top.html", ".vendor.example/")]
        [InlineData("https://speweb.vendor.example/top.html", "http://quickreport.example/")]
        [InlineData("http://127.0.0.1:18080/link/guide.html", "http://vendor.example")]
        public void RefererIsChosenByTheLinkDomain(string url, string referer)
        {
            Ui.Run(() =>
            {
                using (var ui = new Ui())
                {
                    // Unlike the link-row test, the second box is answered No, and the window has
                    // no parent.
                    ui.Answer(DialogResult.OK).Answer(DialogResult.No).Answer(DialogResult.OK);
                    using (var web = new WebForm(null, url, "link"))
                    {
                        Assert.Equal(url, web.linkurl);
                        Assert.Equal(referer, web.referer);
                    }
                    Assert.Equal(0, ui.Pending);
                }
            });
        }

        [Theory]
        [InlineData("ose_indicative")]
        [InlineData("tocom_indicative")]
        [InlineData("doujima_indicative")]
        public void IndicativeRowWithoutEdgeEndsInItsMessage(string filelink)
        {
            Run((srv, main, ui) =>
            {
                // A single OK closes the message that ends a row when Edge is absent.
                ui.Answer(DialogResult.OK);
                Menu(main, filelink);
                Assert.Equal(0, ui.Pending);
                // The ?? chain is null only when all three fields are null, so no row leaves an
                // indicative object behind.
                Assert.Null(MenuCtrl.oseIndicative ?? MenuCtrl.tceIndicative ?? MenuCtrl.odeIndicative);
                Assert.False(main.IsDisposed);
            });
        }

        [Fact]
        public void OnlyTheNewestEdgeDriverIsKept()
        {
            using (var srv = StandInServer.Start())
            {
                var versions = new[] { "99.0.1150.36", "120.0.2210.61", "120.0.2210.91" };
                foreach (var v in versions)
                {
                    Directory.CreateDirectory(Path.Combine(srv.WorkDir, "Edge", v));
                    File.WriteAllText(Path.Combine(srv.WorkDir, "Edge", v, "msedgedriver.exe"), "");
                }
                srv.Use();
                Assert.False(new MasterStorage().initError);
                // Versions compare by number, not by text. As strings, "99.0.1150.36" would sort
                // above "120.0.2210.91", yet only the 120.0.2210.91 driver remains.
                Assert.Equal(new[] { false, false, true }, versions.Select(v => File.Exists(Path.Combine(srv.WorkDir, "Edge", v, "msedgedriver.exe"))));
            }
        }
    }
}
