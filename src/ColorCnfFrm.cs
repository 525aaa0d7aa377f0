using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace zenlezo
{
    /// <summary>
    /// 色彩設定画面（表示中の色設定を変更してサーバーに保存し、各画面に反映）
    /// </summary>
    public class ColorCnfFrm : Form
    {
        private mdiParent parentForm;
        private List<MasterStorage.UserRgb> rgbList;

        private DataGridView dgvColor;
        private Button btnOk;
        private Button btnCancel;

        public ColorCnfFrm(mdiParent parent)
        {
            InitializeComponent();
            this.parentForm = parent;
            this.Owner = parent;
        }

        private void ColorCnfFrm_Load(object sender, EventArgs e)
        {
            // 使用中の色設定を編集する
            try
            {
                rgbList = Program.masterStorage.GetUserRgbTrgUser(Program.masterStorage.mstUsrId.colorid);
            }
            catch (Exception ex)
            {
                Log4e.err("色設定情報", ex.Message);
                MessageBox.Show(this, "色設定情報の取得に失敗しました。", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                this.Close();
                return;
            }
            int cols = 0;
            foreach (MasterStorage.UserRgb r in rgbList) cols = Math.Max(cols, r.rgb == null ? 0 : r.rgb.Length);
            dgvColor.Columns.Add("type", "種別");
            for (int i = 0; i < cols; i++)
            {
                dgvColor.Columns.Add("rgb" + i, (i + 1).ToString());
                dgvColor.Columns[i + 1].Width = 28;
            }
            foreach (MasterStorage.UserRgb r in rgbList)
            {
                int row = dgvColor.Rows.Add();
                dgvColor.Rows[row].Cells[0].Value = r.datatype + " " + (int)r.detailtype;
                for (int i = 0; r.rgb != null && i < r.rgb.Length; i++)
                {
                    dgvColor.Rows[row].Cells[i + 1].Style.BackColor = Color.FromArgb(255, Color.FromArgb(r.rgb[i]));
                }
            }
        }

        /// <summary>セルのダブルクリックで色を選ぶ</summary>
        private void dgvColor_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 1) return;
            int[] rgb = rgbList[e.RowIndex].rgb;
            int slot = e.ColumnIndex - 1;
            if (rgb == null || rgb.Length <= slot) return;
            using (ColorDialog dlg = new ColorDialog())
            {
                dlg.Color = Color.FromArgb(255, Color.FromArgb(rgb[slot]));
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                // 上位バイトは元の値のまま
                rgb[slot] = (int)((uint)rgb[slot] & 0xFF000000) | (dlg.Color.ToArgb() & 0x00FFFFFF);
                dgvColor.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.BackColor = dlg.Color;
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if (!Program.masterStorage.UpdateServerUserRgb(Program.masterStorage.mstUsrId.colorid))
            {
                return;
            }
            // 各画面に色変更を通知
            Program.mctrl.RaiseSetColor(this);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.dgvColor = new System.Windows.Forms.DataGridView();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvColor)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvColor
            // 
            this.dgvColor.AllowUserToAddRows = false;
            this.dgvColor.AllowUserToDeleteRows = false;
            this.dgvColor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvColor.Location = new System.Drawing.Point(12, 12);
            this.dgvColor.Name = "dgvColor";
            this.dgvColor.ReadOnly = true;
            this.dgvColor.RowHeadersVisible = false;
            this.dgvColor.Size = new System.Drawing.Size(660, 380);
            this.dgvColor.TabIndex = 0;
            this.dgvColor.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvColor_CellDoubleClick);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(486, 402);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(90, 26);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(582, 402);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(90, 26);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "キャンセル";
            // 
            // ColorCnfFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(684, 440);
            this.Controls.Add(this.dgvColor);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.MinimizeBox = false;
            this.Name = "ColorCnfFrm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "色彩設定";
            this.Load += new System.EventHandler(this.ColorCnfFrm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvColor)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
