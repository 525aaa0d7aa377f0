using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace zenlezo
{
    /// <summary>
    /// 色彩設定画面（表示中の色設定を変更してサーバーに保存し、各画面に反映）
    /// </summary>
    public class ColorCnfFrm : Form
    {
        private mdiParent parentForm;
        /// <summary>データ種別の名称（"L" は本文・ティッカー）</summary>
        private static readonly Dictionary<string, string> DataTypeNames = new Dictionary<string, string> { { "Q", "相場表" }, { "C", "チャート" }, { "L", "文字" } };

        private DataGridView dgvColor;
        private Button btnOk;
        private Button btnCancel;

        public ColorCnfFrm(mdiParent parent)
        {
            InitializeComponent();
            this.parentForm = parent;
            this.Owner = parent;
        }

        /// <summary>行の名称（データ種別 + 区分）</summary>
        private static string RowName(MasterStorage.UserRgb r)
        {
            string name;
            string type = DataTypeNames.TryGetValue(r.datatype, out name) ? name : r.datatype;
            string detail = (int)r.detailtype + "";
            if (r.datatype == "C")
            {
                Master.KeyValue<Master.DetailTypeNo, string> kv = Master.DetailTypeList["C"].Find(x => x.Key == r.detailtype);
                if (kv != null) detail = kv.Value;
            }
            else if (r.datatype == "Q" && Enum.IsDefined(typeof(TDraw.CT), (int)r.detailtype - 1))
            {
                detail = ((TDraw.CT)((int)r.detailtype - 1)).ToString();
            }
            return type + " " + detail;
        }

        private void ColorCnfFrm_Load(object sender, EventArgs e)
        {
            // 使用中の色設定を表示する（編集は画面上のみ、OK で反映）
            List<MasterStorage.UserRgb> rgbList;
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
            // 色の位置は上位バイト（不透明度）のあるもの（線の太さや空きは除く）
            List<List<int>> slots = rgbList.Select(r => Enumerable.Range(0, r.rgb == null ? 0 : r.rgb.Length)
                .Where(i => ((uint)r.rgb[i] & 0xFF000000) != 0).ToList()).ToList();
            int cols = slots.Count == 0 ? 0 : slots.Max(x => x.Count);
            dgvColor.Columns.Add("type", "種別");
            dgvColor.Columns[0].Width = 160;
            for (int i = 0; i < cols; i++)
            {
                dgvColor.Columns.Add("rgb" + i, (i + 1).ToString());
                dgvColor.Columns[i + 1].Width = 28;
            }
            for (int n = 0; n < rgbList.Count; n++)
            {
                MasterStorage.UserRgb r = rgbList[n];
                List<Master.KeyValueFlg<Master.RGBNo, string, bool>> parts;
                Master.PartsList.TryGetValue(r.datatype + r.detailtype, out parts);
                int row = dgvColor.Rows.Add();
                dgvColor.Rows[row].Cells[0].Value = RowName(r);
                for (int i = slots[n].Count; i < cols; i++)
                {
                    dgvColor.Rows[row].Cells[i + 1].Style.BackColor = SystemColors.Control;
                    dgvColor.Rows[row].Cells[i + 1].Style.SelectionBackColor = SystemColors.Control;
                }
                for (int i = 0; i < slots[n].Count; i++)
                {
                    DataGridViewCell cell = dgvColor.Rows[row].Cells[i + 1];
                    cell.Tag = slots[n][i];
                    cell.Style.BackColor = Color.FromArgb(255, Color.FromArgb(r.rgb[slots[n][i]]));
                    cell.Style.SelectionBackColor = cell.Style.BackColor;
                    if (parts != null && i < parts.Count) cell.ToolTipText = parts[i].Value;
                }
            }
        }

        /// <summary>セルのダブルクリックで色を選ぶ</summary>
        private void dgvColor_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 1) return;
            DataGridViewCell cell = dgvColor.Rows[e.RowIndex].Cells[e.ColumnIndex];
            if (!(cell.Tag is int)) return;
            using (ColorDialog dlg = new ColorDialog())
            {
                dlg.Color = cell.Style.BackColor;
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                cell.Style.BackColor = dlg.Color;
                cell.Style.SelectionBackColor = dlg.Color;
                dgvColor.InvalidateCell(cell);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            string colorid = Program.masterStorage.mstUsrId.colorid;
            List<MasterStorage.UserRgb> rgbList = Program.masterStorage.GetUserRgbTrgUser(colorid);
            List<int[]> before = rgbList.Select(r => (int[])r.rgb.Clone()).ToList();
            // 画面の色を色設定へ（上位バイトは元の値のまま）
            foreach (DataGridViewRow row in dgvColor.Rows)
            {
                int[] rgb = rgbList[row.Index].rgb;
                foreach (DataGridViewCell cell in row.Cells)
                {
                    if (!(cell.Tag is int)) continue;
                    int slot = (int)cell.Tag;
                    rgb[slot] = (int)((uint)rgb[slot] & 0xFF000000) | (cell.Style.BackColor.ToArgb() & 0x00FFFFFF);
                }
            }
            if (!Program.masterStorage.UpdateServerUserRgb(colorid))
            {
                // 保存できなければ元の色に戻す
                for (int i = 0; i < rgbList.Count; i++) Array.Copy(before[i], rgbList[i].rgb, before[i].Length);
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
            this.dgvColor.Size = new System.Drawing.Size(740, 380);
            this.dgvColor.TabIndex = 0;
            this.dgvColor.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvColor_CellDoubleClick);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(566, 402);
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
            this.btnCancel.Location = new System.Drawing.Point(662, 402);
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
            this.ClientSize = new System.Drawing.Size(764, 440);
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
