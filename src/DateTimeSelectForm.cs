/*
 * Modal date picker built in code: a single-date MonthCalendar above OK and Cancel buttons, laid
 * out from the calendar's own bounds. SetInitialDate caps the selectable range at the latest trade
 * date and preselects the shown day. The chosen date is copied into dtSelectDate when the form
 * closes, so the caller reads it after ShowDialog returns, together with the DialogResult.
 */
namespace zenlezo
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;

    /// <summary>
    /// 日付指定ダイアログ（相場表の日付ラベル・カレンダーから呼ばれる）
    /// </summary>
    public class DateTimeSelectForm : Form
    {
        /// <summary>選択された日付（OK 時）</summary>
        public DateTime dtSelectDate;

        private MonthCalendar calendar;
        private Button btnOk;
        private Button btnCancel;

        public DateTimeSelectForm()
        {
            this.calendar = new MonthCalendar();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();

            this.calendar.Location = new Point(9, 9);
            // 欧文フォント（Mono のカレンダーは CJK フォントでは日付を描かない）
            this.calendar.Font = new Font("Tahoma", 8F);
            this.calendar.MaxSelectionCount = 1;
            this.calendar.Name = "calendar";
            // 日付のダブルクリックは OK と同じ
            this.calendar.DoubleClick += (s, e) => { this.DialogResult = DialogResult.OK; };

            // The buttons sit 8 px under the calendar, right-aligned to it: Cancel ends at the
            // calendar's right edge and OK starts 85 px further left, which leaves a 10 px gap.
            int y = this.calendar.Bottom + 8;
            this.btnOk.Name = "btnOk";
            this.btnOk.Text = "OK";
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.SetBounds(this.calendar.Right - 160, y, 75, 23);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.SetBounds(this.calendar.Right - 75, y, 75, 23);

            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            // Leaves 9 px margins around the calendar and below the 23 px buttons.
            this.ClientSize = new Size(this.calendar.Right + 9, y + 23 + 9);
            this.Controls.Add(this.calendar);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "DateTimeSelectForm";
            this.Text = "日付指定";
            // Runs on every close, Cancel and the window's close box included, so dtSelectDate
            // alone does not show whether the user confirmed.
            this.FormClosing += (s, e) => { this.dtSelectDate = this.calendar.SelectionStart.Date; };
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 初期表示日付（表示中の取引日）と選択できる最終日（最新の取引日）を設定する
        /// </summary>
        public void SetInitialDate(string currTradeDate, string tradeDate)
        {
            DateTime date;
            if (DateTime.TryParseExact(tradeDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                // MaxDate is set before the initial date, so the check below compares against the
                // new limit; an unparsable tradeDate leaves the limit unchanged.
                this.calendar.MaxDate = date;
            }
            // A current date later than the limit, or not in yyyyMMdd form, keeps the calendar's
            // existing selection.
            if (DateTime.TryParseExact(currTradeDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                && date <= this.calendar.MaxDate)
            {
                this.calendar.SetDate(date);
            }
            // Set at once so dtSelectDate holds a valid date even before the dialog is shown.
            this.dtSelectDate = this.calendar.SelectionStart.Date;
        }
    }
}
