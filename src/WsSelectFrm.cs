/*
 * A dialog that lists the workspaces stored on the server and either opens one or saves the
 * current workspace under a name. blnOpenDialog chooses the mode: open mode hides Delete and keeps
 * the name box read-only, while save mode makes the name editable and uploads when the action
 * button is pressed. Initialize downloads the list into Program.dataStorage.serverWorkspace and
 * copies the names into the list box in the same order, so a list index doubles as an index into
 * serverWorkspace for upload and delete. After the dialog closes, the caller reads DialogResult,
 * SelectIndex and wsname.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace zenlezo
{
    public partial class WsSelectFrm : Form
    {
        /// <summary>
        /// Stays true, meaning open mode, when the parameterless constructor is used.
        /// </summary>
        private bool blnOpenDialog = true;  //開く/保存ダイアログ
        public string wsname = "";
        private mdiParent.WORK_SPACE_INFO wsi;
        /// <summary>
        /// Remains -1 unless the action button succeeds; then it holds the list box selection,
        /// which can still be -1 in save mode with no row selected.
        /// </summary>
        public int SelectIndex = -1;

        public WsSelectFrm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// wsi is used only as the data passed to UploadWorkspace in save mode, and wsname seeds
        /// the name box in that mode.
        /// </summary>
        public WsSelectFrm(bool blnOpenDialog, string wsname = "", mdiParent.WORK_SPACE_INFO wsi  = null)
            : this()
        {
            this.blnOpenDialog = blnOpenDialog;
            this.wsname = wsname;
            this.wsi = wsi;
        }

        #region イベント処理
        //--表示--//
        private void WsSelectFrm_Load(object sender, EventArgs e)
        {
            Initialize();

            // Cleared after Initialize because selecting row 0 there fills the box through
            // SelectedIndexChanged.
            this.txtWsName.Text = "";
        }

        //--表示後--//
        private void WsSelectFrm_Shown(Object sender, EventArgs e)
        {
            // Runs after Load, so in save mode the passed-in name replaces the text cleared there
            // and the name box gets focus.
            if (!blnOpenDialog)
            {
                this.txtWsName.Text = wsname;
                this.txtWsName.Focus();
            }
        }

        //--リストボックス選択行--//
        private void lbxWorkspace_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex becomes -1 when Initialize clears the items; returning here avoids
            // indexing Items with -1.
            if (this.lbxWorkspace.SelectedIndex < 0)
            {
                return;
            }
            this.txtWsName.Text = this.lbxWorkspace.Items[this.lbxWorkspace.SelectedIndex].ToString();
        }

        //--リストボックスダブルクリック--//
        private void lbxWorkspace_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (-1 < this.lbxWorkspace.SelectedIndex)
            {
                btnAction_Click(this, null);
            }
        }

        //--開く--//
        private void btnAction_Click(object sender, EventArgs e)
        {
            string wrkspname = txtWsName.Text.Trim();
            if (!blnOpenDialog)
            {
                // The length is checked after Trim, so a 32-character name passes and a
                // 33-character name is refused.
                if (32 < wrkspname.Length)
                {
                    MessageBox.Show(this, "ワークスペース名称は３２文字以内で指定して下さい。", "ワークスペース名", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                // FindStringExact ignores case, so a name that differs only in case counts as
                // existing and leads to the overwrite prompt.
                int i = this.lbxWorkspace.FindStringExact(wrkspname);

                if (-1 < i)
                {
                    if (DialogResult.Yes != MessageBox.Show(this, string.Format("既にサーバーにワークスペース【{0}】は存在します。\n\n上書き保存しますか？", wrkspname), "上書き確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    {
                        return;
                    }
                }
                
                int max = Program.masterStorage.serverInfo.WORKSPACEMAX;
                // The limit applies only to new names: with a maximum of 10 and 10 rows, a new
                // name is refused but overwriting one of the 10 is allowed.
                if (i == -1 && max <= lbxWorkspace.Items.Count)
                {
                    MessageBox.Show(this, string.Format("サーバーに保存可能なワークスペースは{0}個迄です。", max), "ワークスペース数オーバー", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                // An existing name sends that entry's seqno, found by list index, so the upload
                // targets it; a new name sends "-1". If the upload fails, the dialog stays open.
                if (!Program.dataStorage.UploadWorkspace(i > -1 ? Program.dataStorage.serverWorkspace[i].seqno : "-1", wrkspname, wsi))
                {
                    return;
                }
            }

            // In open mode nothing is uploaded; the caller gets the selected row and the trimmed
            // name from the text box.
            this.SelectIndex = lbxWorkspace.SelectedIndex;
            this.wsname = wrkspname;

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        //--削除--//
        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (DialogResult.Yes != MessageBox.Show(this, string.Format("サーバーに保存されているワークスペース【{0}】を削除します。\n\nよろしいですか？", this.lbxWorkspace.Items[this.lbxWorkspace.SelectedIndex].ToString()), "サーバーワークスペースの削除", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                return;
            }

            // seqno is looked up by list index, which relies on the list box and serverWorkspace
            // keeping the same order.
            if (!Program.dataStorage.DeleteServerWorkspace(Program.dataStorage.serverWorkspace[lbxWorkspace.SelectedIndex].seqno))
            {
                return;
            }

            // Downloads and refills the list so the deleted entry disappears; the mode setup is
            // applied again as well.
            Initialize();
        }

        //--ｷｬﾝｾﾙ--//
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        #endregion

        #region メソッド

        /// <summary>
        /// 初期化
        /// </summary>
        private void Initialize()
        {
            if (!this.blnOpenDialog)
            {
                this.Text = "サーバにワークスペースを保存";    //⑤
                this.btnAction.Text = "保存(&S)";              //⑥
                this.txtWsName.ReadOnly = false;                //⑨
            }
            else
            {
                this.btnDelete.Visible = false;                 //⑩
            }

            // Refreshes Program.dataStorage.serverWorkspace from the server; the list box below is
            // filled from that array.
            if (!Program.dataStorage.DownloadWorkspace())
            {
                MessageBox.Show(this, "サーバーのワークスペース一覧の取得に失敗しました。", "ワークスペース取得失敗", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                this.Close();
            }

            this.lbxWorkspace.Items.Clear();
            foreach (DataStorage.SERVER_WS s in Program.dataStorage.serverWorkspace)
            {
                this.lbxWorkspace.Items.Add(s.wsname);
            }
            // With rows present the first row is selected; with none, the button that needs a row
            // is disabled: Open in open mode, Delete in save mode.
            if (0 < this.lbxWorkspace.Items.Count)
            {
                this.lbxWorkspace.SelectedIndex = 0;
            }
            else
            {
                if (blnOpenDialog)
                {
                    this.btnAction.Enabled = false;
                }

                if (!blnOpenDialog)
                {
                    btnDelete.Enabled = false;
                }
            }
        }
        #endregion ******** メソッド ********
    }
}
