/*
 * Checks Commons helpers against fixed inputs: price and change formatting, date and time strings,
 * rounding ticks to bars and stepping bars ahead, input validators that show a message, currency
 * conversion and delivery-month captions. Most calls pass NoMst, a code without a master entry, so
 * default rules apply. One test signs in to a server first so GOLD's master entry can be read.
 * Refused runs a validator while a timer closes the modal message it raises, and returns that
 * message's text.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using zenlezo;

namespace zenlezo.Tests
{
    public class CommonsTests
    {
        // 銘柄マスタに無いコード（既定のマスタ：マイナス値なし、清算値を先に見る）
        private const string NoMst = "NOMST";
        /// <summary>
        /// VALUE_7F marks a missing value in the cases below, and EditPrice prints it as empty.
        /// </summary>
        private const long V7F = Commons.VALUE_7F;

        /// <summary>
        /// Traced cases: code '2' places two decimals in 123456 to give 1,234.56, and 'B' turns 12
        /// into 1,200. Missing, zero and negative prices print empty for this code. CHG prints a
        /// sign, and VOLINT prints thousands separators and keeps 0.
        /// </summary>
        [Theory]
        [InlineData(Commons.PTYPE.PRICE, '2', 123456L, "1,234.56")]
        [InlineData(Commons.PTYPE.PRICE, 'B', 12L, "1,200")]
        [InlineData(Commons.PTYPE.PRICE, '2', V7F, "")]
        [InlineData(Commons.PTYPE.PRICE, '2', 0L, "")]
        [InlineData(Commons.PTYPE.PRICE, '2', -150L, "")]
        [InlineData(Commons.PTYPE.CHG, '1', 25L, "+2.5")]
        [InlineData(Commons.PTYPE.CHG, '1', -25L, "-2.5")]
        [InlineData(Commons.PTYPE.VOLINT, '2', 1234567L, "1,234,567")]
        [InlineData(Commons.PTYPE.VOLINT, '0', 0L, "0")]
        public void EditPriceFormatsByTypeAndDecimalCode(Commons.PTYPE ptype, char decp, long value, string expected)
        {
            Assert.Equal(expected, Commons.EditPrice(NoMst, ptype, decp, value));
        }

        [Fact]
        public void EditValueLatestChgAndAskBidWorkFromSettlementAndLastPrice()
        {
            // EditValueLatest prints settlement 10000 ahead of last 10050 when both exist, and
            // prints last only when settlement is missing.
            Assert.Equal("100.50", Commons.EditValueLatest(NoMst, '2', V7F, 10050));
            Assert.Equal("100.00", Commons.EditValueLatest(NoMst, '2', 10000, 10050));
            // With settlement missing, 10050 is compared with the fourth argument 10000 to give
            // +0.50; when that argument is missing, the fifth is used (9850 - 10000 = -1.50), and
            // with both missing the result is empty.
            Assert.Equal("+0.50", Commons.EditValueChg(Commons.PTYPE.PRICE, NoMst, '2', V7F, 10050, 10000, 9900));
            Assert.Equal("-1.50", Commons.EditValueChg(Commons.PTYPE.PRICE, NoMst, '2', V7F, 9850, V7F, 10000));
            Assert.Equal("", Commons.EditValueChg(Commons.PTYPE.PRICE, NoMst, '2', V7F, 10050, V7F, V7F));
            // EditValueAskBid prints the price only when settlement is missing.
            Assert.Equal("100.60", Commons.EditValueAskBid(NoMst, '2', V7F, 10060));
            Assert.Equal("", Commons.EditValueAskBid(NoMst, '2', 10000, 10060));
        }

        [Fact]
        public void ValueLatestFollowsTheMasterFlagAndSkipsMissingValues()
        {
            // The using block disposes the server at its end.
            using (var srv = StandInServer.Start())
            {
                srv.SignIn();
                // GOLD は cls2valid '1'：現在値が先
                Assert.Equal('1', Program.masterStorage.GetRefMst("GOLD").cls2valid);
                // With cls2valid '1', the second value wins when present, and the first is used
                // when the second is missing.
                Assert.Equal(9510, Commons.ValueLatest("GOLD", 9500, 9510));
                Assert.Equal(9500, Commons.ValueLatest("GOLD", 9500, V7F));
                // 既定は清算値が先
                Assert.Equal(9500, Commons.ValueLatest(NoMst, 9500, 9510));
                Assert.Equal(9510, Commons.ValueLatest(NoMst, V7F, 9510));
                Assert.Equal(V7F, Commons.ValueLatest(NoMst, V7F, V7F));
                // 0 は zeroFlg の時だけ値
                Assert.Equal(V7F, Commons.ValueLatest(NoMst, 0, V7F));
                Assert.Equal(0, Commons.ValueLatest(NoMst, 0, V7F, true));
            }
        }

        [Fact]
        public void DateTimeAndMonthFormats()
        {
            Assert.Equal("2024年03月05日", Commons.DateFormatYMD("{0}年{1}月{2}日", "20240305", false, "-"));
            // A missing date with the flag true gives the fallback "-", and a null date gives an
            // empty string.
            Assert.Equal("-", Commons.DateFormatYMD("{0}/{1}/{2}", V7F.ToString(), true, "-"));
            Assert.Equal("", Commons.DateFormatYMD("{0}/{1}/{2}", null));
            Assert.Equal("(03/05)", Commons.DateFormatMD("({0}/{1})", "20240305"));
            Assert.Equal("2024/03/05", Commons.DateFormatYMDSLA("20240305091500"));
            Assert.Equal("09時15分", Commons.TimeFormatHM("{0}時{1}分", "091530", "-"));
            Assert.Equal("-", Commons.TimeFormatHM("{0}:{1}", "", "-"));
            Assert.Equal("09:15", Commons.TimeFormatHMColon("20240305091530", ""));
            // TimeFormatHMColon needs the time part, so a bare date gives empty;
            // TimeFormatHMSColon accepts both the 14- and 6-character forms.
            Assert.Equal("", Commons.TimeFormatHMColon("20240305", ""));
            Assert.Equal("09:15:30", Commons.TimeFormatHMSColon("20240305091530", ""));
            Assert.Equal("09:15:30", Commons.TimeFormatHMSColon("091530", ""));
            Assert.Equal(new DateTime(2024, 3, 5, 9, 15, 30), Commons.StrToDateTime("20240305091530"));
            Assert.Equal(new DateTime(2024, 3, 5), Commons.StrToDateTime("2024/03/05"));
            Assert.Equal(DateTime.MinValue, Commons.StrToDateTime(""));
            // 2024-03-10 is a Sunday and gives Monday 03-04, so a week starts on Monday and Sunday
            // closes the week before.
            Assert.Equal("20240304", Commons.FirstDayOfThisWeek(new DateTime(2024, 3, 10)));
        }

        [Theory]
        [InlineData("D", "20240305", "235959", "20240306", "20240306")]
        [InlineData("W", "20240305", "091500", "20240307", "20240304")]
        [InlineData("M", "20240305", "091500", "20240307", "202403")]
        [InlineData("T", "20240305", "0915", "20240305", "20240305091500")]
        [InlineData("5", "20240305", "091459", "20240305", "202403050910")]
        public void ChkRoundDateRoundsATickToItsBar(string key, string ddate, string dtime, string tdate, string expected)
        {
            Assert.Equal(expected, Commons.ChkRoundDate(key, ddate, dtime, tdate, 0));
        }

        [Theory]
        [InlineData("D", 1, "20240311")]
        [InlineData("W", 2, "20240318")]
        [InlineData("M", 2, "20240501")]
        [InlineData("5", 3, "20240308092500")]
        public void GetRoundDateStepsBarsAhead(string key, int steps, string expected)
        {
            // 2024/03/08 は金曜日（営業日カレンダーの無い銘柄は土日を飛ばす）
            Assert.Equal(expected, Commons.GetRoundDate(NoMst, key, "20240308", "091000", "20240308", steps));
        }

        [Fact]
        public void InputChecksAcceptTheBoundAndRefuseBeyondIt()
        {
            var txt = new TextBox();
            // check sets the text box before running the validator, so each validator reads the
            // text as typed.
            Func<string, Func<bool>, bool> check = (text, f) => { txt.Text = text; return f(); };

            // ChkReqDblMin accepts exactly the minimum. It refuses anything below it, above a
            // given maximum or not numeric.
            Assert.True(check("0.01", () => Commons.ChkReqDblMin(txt, "倍率", true, 0.01m, null)));
            Assert.Equal("倍率は、0.01以上で入力して下さい。", Refused(() => check("0.009", () => Commons.ChkReqDblMin(txt, "倍率", true, 0.01m, null))));
            Assert.Equal("倍率は、1～5の範囲で入力して下さい。", Refused(() => check("5.5", () => Commons.ChkReqDblMin(txt, "倍率", true, 1m, 5m))));
            Assert.Equal("倍率は数値で入力して下さい。", Refused(() => check("abc", () => Commons.ChkReqDblMin(txt, "倍率", true, 0.01m, null))));
            Assert.True(check("", () => Commons.ChkReqDblMin(txt, "倍率", false, 0.01m, null)));
            // A single space counts as blank when input is required.
            Assert.Equal("倍率を入力して下さい。", Refused(() => check(" ", () => Commons.ChkReqDblMin(txt, "倍率", true, 0.01m, null))));

            Assert.True(check("1", () => Commons.ChkReqNumMin(txt, "本数", true, 1)));
            // ChkReqNumMin refuses values below the minimum and any non-integer.
            Assert.Equal("本数は、1以上で入力して下さい。", Refused(() => check("0", () => Commons.ChkReqNumMin(txt, "本数", true, 1))));
            Assert.Equal("本数は整数で入力して下さい。", Refused(() => check("1.5", () => Commons.ChkReqNumMin(txt, "本数", true, 1))));

            Assert.True(check("-12.5", () => Commons.ChkReqMnsDblMin(txt, "下限値", true)));

            Assert.True(check("1000.1", () => Commons.ChkNumMaxMin(txt, "1000", "上限値", "下限値", false)));
            // Equal to the bound fails unless the last argument allows equality.
            Assert.Equal("上限値は、下限値より大きい値を入力して下さい。", Refused(() => check("1000", () => Commons.ChkNumMaxMin(txt, "1000", "上限値", "下限値", false))));
            Assert.True(check("1000", () => Commons.ChkNumMaxMin(txt, "1000", "上限値", "下限値", true)));

            Assert.True(check("1.5", () => Commons.ChkDecimal(txt, "目盛間隔", 0.5m)));
            // The value must be a whole multiple of the unit: 1.5 is three 0.5 steps, and 1.6 is
            // not.
            Assert.Equal("目盛間隔は、0.5単位で入力して下さい。", Refused(() => check("1.6", () => Commons.ChkDecimal(txt, "目盛間隔", 0.5m))));

            var end = new DateTimePicker { Value = new DateTime(2024, 3, 5) };
            // Equal dates pass when the flag is true, and an end before the start is refused.
            Assert.True(Commons.ChkDateMaxMin(end, new DateTime(2024, 3, 5), "終了日付", "開始日付", true));
            Assert.Equal("終了日付は、開始日付以降の日付を入力して下さい。", Refused(() => Commons.ChkDateMaxMin(end, new DateTime(2024, 3, 6), "終了日付", "開始日付", true)));

            // An empty ListBox has no selection, so ChkReq refuses it.
            Assert.Equal("銘柄を選択して下さい。", Refused(() => Commons.ChkReq(new ListBox(), "銘柄")));
        }

        [Fact]
        public void CalcExchangeValueConvertsADollarPriceWithUsdJpy()
        {
            // 1,850.00 ドル/トロイオンス × 150.25 円 × 0.0321507 (オンス→グラム) = 8,936.69 円/g → 整数(小数桁 '0')
            Assert.Equal(8937, Commons.CalcExchangeValue('1', '2', '0', 185000, 150.25f, 0.0321507));
            // 換算率 0 は 1 とみなす。換算元の小数桁 '1' には 0.1 単位で四捨五入
            Assert.Equal(1503, Commons.CalcExchangeValue('1', '0', '1', 1, 150.25, 0));
        }

        [Fact]
        public void DeliveryMonthStrings()
        {
            Assert.Equal("24/06", Commons.DlvmFormatYYMM("{0}/{1}", "202406"));
            Assert.Equal("2024/06", Commons.DlvmFormatYYYYMM("{0}/{1}", "202406"));
            // A pattern with no placeholders comes back unchanged.
            Assert.Equal("　", Commons.DlvmFormatYYYYMM("　", "202406"));
            Assert.Equal(Commons.DLVM_TUNAGI_DISP, Commons.DlvmFormatYYMM("{0}/{1}", Commons.DLVM_TUNAGI));
            // 限月のない銘柄（画面の 000000、サーバーの空白6文字）は限月を出さない
            Assert.Equal("", Commons.DlvmFormatYYMM("{0}/{1}", "      "));
            Assert.Equal("", Commons.DlvmFormatYYYYMM("{0}/{1}", "000000"));
            // Only the text before the space is kept.
            Assert.Equal("24/06", Commons.GetDlvmString("24/06 S"));
            var mst = new MasterStorage.MstRefcd { refcd = "GOLD", refname = "金標準先物" };
            // The caption joins refname and the four-digit month, shows DLVM_TUNAGI_DISP for that
            // key, and drops the month for 000000.
            Assert.Equal("金標準先物 2024/06", Commons.GetCaption("202406", mst, false, false));
            Assert.Equal("金標準先物 " + Commons.DLVM_TUNAGI_DISP, Commons.GetCaption(Commons.DLVM_TUNAGI, mst));
            Assert.Equal("金標準先物", Commons.GetCaption("000000", mst));
        }

        /// <summary>チェックが false を返し、出したメッセージ（閉じる）の本文を返す</summary>
        private static string Refused(Func<bool> check)
        {
            string message = null;
            // A WinForms timer ticks on the UI thread while the validator's modal message loop
            // runs. Each tick closes every modal form, taking the text from a private msgbox_text
            // field when the form has one and from the title otherwise.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    var field = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    message = field == null ? f.Text : (string)field.GetValue(f);
                    f.Close();
                }
            };
            timer.Start();
            try
            {
                Assert.False(check());
            }
            finally
            {
                // Stopping and disposing in finally keeps the timer from closing later dialogs
                // after a failed assertion.
                timer.Stop();
                timer.Dispose();
            }
            // Null when no modal form appeared.
            return message;
        }
    }
}
