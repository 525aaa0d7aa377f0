/*
 * Covers an mdiParent window with a half-transparent, borderless overlay that shows a centred
 * loading image while work runs. Block disables the parent's main menu and minimize box and shows
 * the overlay owned by the parent. Unblock re-enables both and hides the overlay, keeping it for
 * reuse. The parent must be an mdiParent, or the casts throw.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace zenlezo
{
    public partial class OperationBlockForm : Form
    {
        // System.Windows.Forms.SystemInformation.FrameBorderSize が使用できないので、Win32APIを利用
        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(SystemMetric smIndex);
        /// <summary>
        /// The frame and size-frame names share the values 32 and 33, so either name returns the
        /// same metric.
        /// </summary>
        public enum SystemMetric
        {
            SM_CXFRAME = 32,
            SM_CYFRAME = 33,
            SM_CXSIZEFRAME = 32,
            SM_CYSIZEFRAME = 33,
        }

        private Form parentForm;
        public OperationBlockForm(Form parent)
        {
            InitializeComponent();

            // 親フォームをOwnerに指定しないと、モードレスのまま他フォームが操作できてしまう
            this.parentForm = parent;
        }

        /// <summary>
        /// 親フォームの操作をブロック
        /// </summary>
        public void Block()
        {
            ((mdiParent) this.parentForm).menuCtrl.mspMainMenu.Enabled = false;
            ((mdiParent) this.parentForm).MinimizeBox = false;

            // Example: with a 4 px frame and a 1000×600 parent at (100,50), the overlay sits at
            // (108,50) and is 984×592 in size. The picture is then centred inside that area.
            int borderSizeX = GetSystemMetrics(SystemMetric.SM_CXFRAME);
            int borderSizeY = GetSystemMetrics(SystemMetric.SM_CYFRAME);
            this.Show(this.parentForm);
            this.Top = this.parentForm.Location.Y;
            this.Left = this.parentForm.Location.X + (borderSizeX * 2);
            this.Width = this.parentForm.Size.Width - (borderSizeX * 4);
            this.Height = this.parentForm.Size.Height - (borderSizeY * 2);
            picLoadingImage.Top = (this.Height - picLoadingImage.Height) / 2;
            picLoadingImage.Left = (this.Width - picLoadingImage.Width) / 2;
            return;
        }

        /// <summary>
        /// 親フォームの操作ブロックを解除
        /// </summary>
        public void Unblock()
        {
            ((mdiParent) this.parentForm).menuCtrl.mspMainMenu.Enabled = true;
            ((mdiParent) this.parentForm).MinimizeBox = true;
            // Hide rather than Close keeps the instance, so Block can be called again.
            this.Hide();
            return;
        }
    }
}
