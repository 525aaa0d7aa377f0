/*
 * Read-only dialog that lists a contract month's name, month and three key dates as caption/value
 * label pairs built from a table, with one Close button; its height grows with the number of rows.
 */
namespace zenlezo
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// 限月情報ダイアログ（相場表の限月ラベルクリックで表示）
    /// </summary>
    public class DlvmInfoFrm : Form
    {
        public DlvmInfoFrm(string refname, MasterStorage.MstDlvm dlvm)
        {
            // A null name shows as blank, and the month and dates are formatted by Commons helpers
            // as slash-separated text.
            string[,] rows = new string[,] {
                { "銘柄", refname == null ? "" : refname.Trim() },
                { "限月", Commons.DlvmFormatYYMM("{0}/{1}", dlvm.dlvm) },
                { "取引開始日", Commons.DateFormatYMD("{0}/{1}/{2}", dlvm.firsttrade) },
                { "最終取引日", Commons.DateFormatYMD("{0}/{1}/{2}", dlvm.lasttrade) },
                { "最終決済日", Commons.DateFormatYMD("{0}/{1}/{2}", dlvm.finalsett) },
            };

            this.SuspendLayout();
            int y = 12;
            for (int i = 0; i < rows.GetLength(0); i++)
            {
                // Each row puts the caption at x 12 and the value at x 100, 22 px below the
                // previous row.
                this.Controls.Add(new Label() { Text = rows[i, 0], AutoSize = true, Location = new Point(12, y) });
                // UseMnemonic is off, so an ampersand in a value is shown as written.
                this.Controls.Add(new Label() { Text = rows[i, 1], AutoSize = true, Location = new Point(100, y), UseMnemonic = false, Name = "lblValue" + i });
                y += 22;
            }
            Button btnClose = new Button() { Text = "閉じる", DialogResult = DialogResult.Cancel, Name = "btnClose" };
            btnClose.SetBounds(157, y + 6, 75, 23);
            this.Controls.Add(btnClose);
            this.CancelButton = btnClose;
            // Enter and Esc both close the dialog through the same button.
            this.AcceptButton = btnClose;
            // The height follows the rows: with five rows y ends at 122, the button spans 128 to
            // 151, and the client area is 163 px high, which leaves 12 px under the button.
            this.ClientSize = new Size(244, y + 41);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "DlvmInfoFrm";
            this.Text = "限月情報";
            this.ResumeLayout(false);
        }
    }
}
