using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using zenlezo;
using static zenlezo.Tests.WindowScenario;

namespace zenlezo.Tests
{
    /// <summary>
    /// The headline lists of the ニュース menu rows (LiteralHeadFrm) and the text windows they open
    /// (LiteralBodyFrm), against the stand-in server (data/market: market reports of the literal
    /// codes 1002/1003 (commodities, hlitem01), 2001 (FX, hlitem17), news of 1001 (hlitem16), a
    /// notice of 9001).
    /// </summary>
    public class LiteralTests
    {
        private static ListView List(Form head) { return Ui.Find<ListView>(head, "lvHead"); }

        private static List<string> Heads(Form head) { return List(head).Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToList(); }

        /// <summary>The headlines the window asked for (dicLtrlHeader under its own key), newest first.</summary>
        private static List<DataStorage.LTHD_DATA> Loaded()
        {
            return Program.dataStorage.dicLtrlHeader.Where(k => k.Key.StartsWith("head")).Single().Value.OrderByDescending(h => h.ldate).ToList();
        }

        private static void DoubleClick(Form head, int row)
        {
            List(head).Items[row].Selected = true;
            Call(List(head), "OnDoubleClick", EventArgs.Empty);
        }

        /// <summary>Opens the headlines of the commodity market row and waits for them.</summary>
        internal static LiteralHeadFrm OpenMarketHeadlines(mdiParent main)
        {
            Menu(main, m => m.menutyp == "H" && m.gccd1 == "CM");
            var head = main.MdiChildren.OfType<LiteralHeadFrm>().Single();
            Assert.True(Ui.Pump(() => List(head).Items.Count > 0));
            return head;
        }

        [Fact]
        public void EachMenuRowListsItsOwnHeadlinesNewestFirst()
        {
            Run((srv, main, ui) =>
            {
                var head = OpenMarketHeadlines(main);
                var loaded = Loaded();
                Assert.All(loaded, h => Assert.Contains(h.refcd, new[] { "1002", "1003" }));
                Assert.Equal(loaded.Select(h => h.lthead), Heads(head));

                // another market row reuses the window of this workspace
                Menu(main, m => m.menutyp == "H" && m.gccd1 == "FX");
                Assert.Same(head, main.MdiChildren.OfType<LiteralHeadFrm>().Single());
                Assert.Equal("為替市況", head.Text);
                Assert.All(Loaded(), h => Assert.Equal("2001", h.refcd));
                Assert.Equal(Loaded().Select(h => h.lthead), Heads(head));

                // news opens its own window
                Menu(main, m => m.menutyp == "N");
                var news = main.MdiChildren.OfType<LiteralHeadFrm>().Single(f => f.formIdent == mdiParent.FORM_IDENT.NEWS_HEADLINE);
                Assert.Equal(new[] { "金・白金、海外市場の流れを受けて始まる見込み", "とうもろこし、天候懸念から買い優勢", "貴金属、手仕舞い売りに押される" }, Heads(news));
            });
        }

        [Fact]
        public void PushedHeadlinesGoOnTopReplaceTheirArticleAndDeletedOnesGo()
        {
            Run((srv, main, ui) =>
            {
                var head = OpenMarketHeadlines(main);
                var before = Loaded();
                var replaced = before[3];
                var deleted = before[5];

                // the stand-in publishes, in this order: a news article, a new article, a new version of
                // one listed, a deletion
                string now = DateTime.Now.ToString("yyyyMMddHHmmss");
                string Entry(string refcd, string ddate, string ftype, string text) =>
                    "{\"at\":\"" + now + "\",\"code\":\"LTH\",\"refcd\":\"" + refcd + "\",\"ddate\":\"" + ddate + "\",\"ftype\":\"" + ftype
                    + "\",\"head\":\"" + text + "\",\"body\":\"" + text + "\"}";
                var file = Path.Combine(srv.DataDir, "market", "notices.json");
                File.WriteAllText(file, File.ReadAllText(file).TrimEnd().TrimEnd(']') + ","
                    + string.Join(",", Entry("1001", "20000103", "", "商品ニュース"), Entry("1003", "20000103", "", "臨時の農産物市況"),
                        Entry(replaced.refcd, replaced.ddate, "", "訂正版"), Entry(deleted.refcd, deleted.ddate, "D", "")) + "]");

                var expected = new[] { "訂正版", "臨時の農産物市況" }.Concat(before.Where(h => h.ddate + h.refcd != replaced.ddate + replaced.refcd
                    && h.ddate + h.refcd != deleted.ddate + deleted.refcd).Select(h => h.lthead)).ToList();
                Assert.True(Ui.Pump(() => Heads(head).SequenceEqual(expected)), string.Join(" / ", Heads(head)));
                Assert.DoesNotContain("商品ニュース", Heads(head));
            });
        }

        [Fact]
        public void ChosenHeadlineOpensItsTextInOneOwnedWindow()
        {
            Run((srv, main, ui) =>
            {
                Menu(main, m => m.menutyp == "N");
                var news = main.MdiChildren.OfType<LiteralHeadFrm>().Single();
                Assert.True(Ui.Pump(() => List(news).Items.Count == 3));

                DoubleClick(news, 0);
                var body = (LiteralBodyFrm)news.OwnedForms.Single();
                Assert.Equal(mdiParent.FORM_IDENT.NEWS_BODY, body.formIdent);
                Assert.Equal("本日の国内貴金属市場は、海外市場の流れを受けて始まる見込み。\n\n前日の海外市場では、金が小幅に上昇、白金は横ばいで推移した。", body.getPrintLiteral());
                Assert.Equal(body.getPrintLiteral().Replace("\n", Environment.NewLine), Ui.Find<TextBox>(body, "txtBody").Text);
                Assert.StartsWith("金・白金、海外市場の流れを受けて始まる見込み  ", body.getHeaderText(false));

                // the next choice goes to the same window; printing takes it while its list is active
                DoubleClick(news, 2);
                Assert.Same(body, news.OwnedForms.Single());
                Assert.Equal("週末を前に手仕舞い売りが出て、貴金属は総じて軟調に推移した。", body.getPrintLiteral());
                Assert.StartsWith("貴金属、手仕舞い売りに押される  ", body.getHeaderText(false));
                news.Activate();
                Assert.True(Ui.Pump(() => main.ActiveMdiChild == news));
                Assert.Same(body, main.GetActiveFrm());
            });
        }
    }
}
