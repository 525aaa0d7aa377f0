/*
 * Provides a modal dialog for editing a ticker configuration: up to ten brands in display order,
 * an alert price and alert type for each brand, and the news type. The constructor wraps the
 * configuration's brand items in a BindingList of working TickerBrand objects. Load pads that list
 * with empty placeholders and binds the grid to it. Add, change, delete and move edits keep the
 * filled rows packed at the top, so "filled" means a row index below the count of non-empty
 * RefCode values. OK writes the filled rows back into the configuration's own list and sets
 * NewsType. Every handler sends exceptions to ErrorHandler, which closes the dialog with Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace zenlezo
{
    public class TickerSettingForm : Form
    {
        /// <summary>
        /// The grid always holds this many rows, filled and empty together, and Add is disabled
        /// once this many rows have a RefCode.
        /// </summary>
        private const int MAX_BRAND = 10; //登録銘柄数

        /// <summary>
        /// The configuration passed in. Its masters feed TickerBrandForm, and OK overwrites its
        /// NewsType.
        /// </summary>
        private TickerConfig Tc;
        /// <summary>
        /// This is the same list object as Tc.BrandItemList, so clearing and refilling it on OK
        /// changes the configuration in place.
        /// </summary>
        private List<BrandItem> ItemList;
        /// <summary>
        /// Working rows bound to the grid. Filled brands come first, then empty TickerBrand
        /// placeholders, so list indexes and grid row indexes match.
        /// </summary>
        private BindingList<TickerBrand> BrandList;

        private IContainer components;
        private DataGridView dgvBrand;
        private GroupBox groupBox1;
        private Label label1;
        private Label lblBrandName;
        private Label label2;
        private TextBox txtPrice;
        private ComboBox cmbAlert;
        private GroupBox groupBox2;
        private RadioButton optMarket;
        private RadioButton optNews;
        private CheckBox chkNews;
        private Button btnAdd;
        private Button btnChange;
        private Button btnDelete;
        private Button btnDown;
        private Button btnUp;
        private Button btnCancel;
        private Button btnOk;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewTextBoxColumn Column3;

        #region コンストラクタ　－　Constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TickerSettingForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TickerSettingForm(TickerConfig tc) : this()
        {
            this.Tc = tc;
            this.ItemList = tc.BrandItemList;
            // Each item's Brand is wrapped in a new TickerBrand that carries TrueDlvmNum. When the
            // brand has a derived code and its DlvmNum differs from TrueDlvmNum, RestoreDlvm is
            // called on the working copy.
            this.BrandList = new BindingList<TickerBrand>(tc.BrandItemList.Select(r =>
            {
                var brand = new TickerBrand(r.Brand) { TrueDlvmNum = r.Brand.TrueDlvmNum };
                if (brand.HasDlvm && brand.DlvmNum != brand.TrueDlvmNum) { brand.RestoreDlvm(); }
                return brand;
            }).ToList());
        }

        #endregion

        #region イベントハンドラ　－　Event Handler

        private void TickerSettingForm_Load(object sender, EventArgs e)
        {
            try
            {
                //表示データを作成
                for (int i = this.BrandList.Count; i < MAX_BRAND; i++)
                {
                    // Pads the list to MAX_BRAND rows. For example, 3 configured brands get 7
                    // empty placeholders, giving 10 grid rows.
                    this.BrandList.Add(new TickerBrand());
                }

                //グリッドの設定
                this.dgvBrand.AutoGenerateColumns = false;
                // AutoGenerateColumns is off, so only the three designer columns show, each bound
                // by property name to TickerBrand.
                this.dgvBrand.Columns[0].DataPropertyName = "DispDetailName";
                this.dgvBrand.Columns[1].DataPropertyName = "AlertPrice";
                this.dgvBrand.Columns[2].DataPropertyName = "AlertTypeName";
                this.dgvBrand.DataSource = this.BrandList;

                //ニュース種別の設定
                if (this.Tc.NewsType == TickerConfig.NewsTypes.None)
                {
                    // With news off, both radio buttons start disabled, and chkNews_CheckedChanged
                    // re-enables them when the box is ticked.
                    this.optNews.Enabled = false;
                    this.optMarket.Enabled = false;
                    this.chkNews.Checked = false;
                }
                else
                {
                    this.optNews.Enabled = true;
                    this.optMarket.Enabled = true;
                    this.chkNews.Checked = true;
                }

                // Only in the IsCx case can the user choose between news and market. Otherwise
                // optMarket is checked and both radios are hidden, so a ticked chkNews makes OK
                // record Market.
                if (this.Tc.IsCx)
                {
                    this.optNews.Visible = true;

                    if (this.Tc.NewsType == TickerConfig.NewsTypes.Market)
                    {
                        this.optMarket.Checked = true;
                    }
                    else if (this.Tc.NewsType == TickerConfig.NewsTypes.News)
                    {
                        this.optNews.Checked = true;
                    }
                }
                else
                {
                    this.optNews.Visible = false;
                    this.optMarket.Checked = true;
                    this.optMarket.Visible = false;
                }

                //アラートの設定
                var dic = new Dictionary<TickerAlertTypes, string>
                {
                    { TickerAlertTypes.None, TickerBrand.GetAlertTypeName(TickerAlertTypes.None) },
                    { TickerAlertTypes.Upper, TickerBrand.GetAlertTypeName(TickerAlertTypes.Upper) },
                    { TickerAlertTypes.Lower, TickerBrand.GetAlertTypeName(TickerAlertTypes.Lower) },
                };

                // The handler is detached while the data source is bound and index 0 is selected,
                // so these programmatic changes do not write an alert type into the current row's
                // brand.
                this.cmbAlert.SelectedIndexChanged -= new EventHandler(this.cmbAlert_SelectedIndexChanged);
                this.cmbAlert.DisplayMember = "Value";
                this.cmbAlert.ValueMember = "Key";
                // A BindingSource over the dictionary lists KeyValuePair items, so Value is shown
                // and SelectedValue returns the TickerAlertTypes key.
                this.cmbAlert.DataSource = new BindingSource(dic, null);
                this.cmbAlert.SelectedIndex = 0;
                this.cmbAlert.SelectedIndexChanged += new EventHandler(this.cmbAlert_SelectedIndexChanged);

                //上限に達していたら追加ボタンを無効にする
                if (this.BrandList.Count(r => !string.IsNullOrEmpty(r.RefCode)) >= MAX_BRAND)
                {
                    this.btnAdd.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Draws a 1-based row number in the row header of each data row. The default painting is
        /// done first, then the text is drawn inside the cell bounds shrunk by 2 pixels on each
        /// side, and Handled stops the default header drawing from running again.
        /// </summary>
        private void dgvBrand_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            try
            {
                if (e.ColumnIndex < 0 && e.RowIndex >= 0)
                {
                    e.Paint(e.ClipBounds, DataGridViewPaintParts.All);

                    Rectangle rect = e.CellBounds;
                    rect.Inflate(new Size(-2, -2));
                    TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(), e.CellStyle.Font, rect, e.CellStyle.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Rows at or after the filled count are placeholders. Entering one clears the detail panel
        /// and disables every edit button. For a filled row, Up is off only on row 0 and Down only
        /// on the last filled row. With 3 filled rows, row 2 gets Up enabled and Down disabled.
        /// </summary>
        private void dgvBrand_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.RowIndex < 0) { return; }

                var brand = (TickerBrand)this.dgvBrand.Rows[e.RowIndex].DataBoundItem;
                var count = this.BrandList.Count(r => !string.IsNullOrEmpty(r.RefCode));

                if (e.RowIndex < count)
                {
                    ShowBrandInfo(brand);
                    this.txtPrice.Enabled = true;
                    this.cmbAlert.Enabled = true;
                    this.btnChange.Enabled = true;
                    this.btnDelete.Enabled = true;
                    this.btnUp.Enabled = (e.RowIndex > 0);
                    this.btnDown.Enabled = (e.RowIndex < count - 1);
                }
                else
                {
                    ShowBrandInfo(null);
                    this.txtPrice.Enabled = false;
                    this.cmbAlert.Enabled = false;
                    this.btnChange.Enabled = false;
                    this.btnDelete.Enabled = false;
                    this.btnUp.Enabled = false;
                    this.btnDown.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler(ex);
            }
        }

        /// <summary>
        /// optNews is enabled only while it is visible (the IsCx case). optMarket's enabled state
        /// follows the check box even when it is hidden.
        /// </summary>
        private void chkNews_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.optNews.Visible) { this.optNews.Enabled = this.chkNews.Checked; }
                this.optMarket.Enabled = this.chkNews.Checked;
            }
            catch (Exception ex)
            {
                ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Lets through digits, backspace (char 8) and a single '.', judged by the current text,
        /// and blocks every other key. The designer also disables shortcuts (so no paste) and
        /// limits the text to 8 characters.
        /// </summary>
        private void txtPrice_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if ((e.KeyChar >= '0' && e.KeyChar <= '9') || e.KeyChar == 8 /* backspace */)
                {
                    // 数値とバックスペースはそのまま
                }
                else if (e.KeyChar == '.')
                {
                    // 小数点は一つまで
                    e.Handled = this.txtPrice.Text.Contains(".");
                }
                else
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler(ex);
            }
        }

        /// <summary>
        /// The number of digits after '.' is compared with the brand's Digit. With Digit 1,
        /// "123.45" gives 2 &gt; 1, so a warning is shown and AlertValue keeps its previous value.
        /// Otherwise the text is converted by TickerBrand.PriceToValue.
        /// </summary>
        private void txtPrice_TextChanged(object sender, EventArgs e)
        {
            try
            {
                var brand = (TickerBrand)this.dgvBrand.CurrentRow.DataBoundItem;

                if (GetDigit(this.txtPrice.Text) > brand.Digit)
                {
                    var msg = brand.Digit > 0 ? 
                        string.Format("小数点{0}位までが有効です。", brand.Digit) // 小数が有効
                        : "小数は無効です。"; // 小数は無効

                    MessageBox.Show(this, string.Format("アラート設定:\r\n{0}\r\n\r\n{1}", brand.BrandName, msg),
                        Commons.GetAppTitle(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // RowEnter is detached around the assignment, so a RowEnter raised during it
                // cannot run ShowBrandInfo and overwrite the text being typed.
                this.dgvBrand.RowEnter -= new DataGridViewCellEventHandler(this.dgvBrand_RowEnter);
                brand.AlertValue = TickerBrand.PriceToValue(this.txtPrice.Text, brand.Digit);
                this.dgvBrand.RowEnter += new DataGridViewCellEventHandler(this.dgvBrand_RowEnter);
            }
            catch (Exception ex)
            {
                ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Writes the chosen alert type into the current row's brand. Load and ShowBrandInfo detach
        /// this handler while they set the combo box themselves.
        /// </summary>
        private void cmbAlert_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                var brand = (TickerBrand)this.dgvBrand.CurrentRow.DataBoundItem;
                brand.AlertType = (TickerAlertTypes)this.cmbAlert.SelectedValue;
            }
            catch (Exception ex)
            {
                ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Opens TickerBrandForm to pick a brand code and derived number. The code is looked up
        /// with First, so a code missing from BrandMst throws and ends in ErrorHandler.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            try
            {
                using (var f = new TickerBrandForm(this.Tc.CategoryMst, this.Tc.BrandMst, this.Tc.DlvmMst))
                {
                    if (f.ShowDialog() != DialogResult.OK) { return; }

                    var brand = new TickerBrand(this.Tc.BrandMst.First(r => r.Code == f.SelectedBrand))
                    {
                        DlvmNum = f.SelectedDlvmNum,
                        AlertValue = 0,
                        AlertType = TickerAlertTypes.None
                    };
                    SetDlvm(brand);

                    // The new brand goes into the first empty slot, whose index equals the filled
                    // count. The last placeholder is then removed. With 4 filled rows, it is
                    // inserted at 4, the list briefly has 11 rows, and it returns to 10.
                    var idx = this.BrandList.Count(r => !string.IsNullOrEmpty(r.RefCode));
                    this.BrandList.Insert(idx, brand);
                    SelectRow(idx);
                    this.BrandList.RemoveAt(this.BrandList.Count - 1);//末尾の空きを消す

                    //上限に達していたら追加ボタンを無効にする
                    if (idx + 1 >= MAX_BRAND) { this.btnAdd.Enabled = false; }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Edits the selected brand object in place from the chosen master entry. The alert value
        /// and type are reset to 0/None, and the derived code is recomputed.
        /// </summary>
        private void btnChange_Click(object sender, EventArgs e)
        {
            try
            {
                var brand = (TickerBrand)this.dgvBrand.CurrentRow.DataBoundItem;

                using (var f = new TickerBrandForm(this.Tc.CategoryMst, this.Tc.BrandMst, this.Tc.DlvmMst, brand.RefCode, brand.DlvmNum))
                {
                    if (f.ShowDialog() != DialogResult.OK) { return; }

                    var mst = this.Tc.BrandMst.First(r => r.Code == f.SelectedBrand);
                    brand.CopyValue(mst);
                    brand.DlvmNum = f.SelectedDlvmNum;
                    brand.AlertValue = 0;
                    brand.AlertType = TickerAlertTypes.None;
                    SetDlvm(brand);

                    ShowBrandInfo(brand);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler(ex);
            }
        }

        /// <summary>
        /// The confirmation defaults to No. A placeholder is appended before the row is removed, so
        /// the list stays at MAX_BRAND rows and later filled rows shift up by one.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (MessageBox.Show(this, "ティッカー設定:\r\n削除してよろしいですか？",
                                    Commons.GetAppTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)
                    != DialogResult.Yes) { return; }

                var idx = this.dgvBrand.CurrentRow.Index;

                //削除対象を空きに入替える
                this.BrandList.Add(new TickerBrand());
                this.BrandList.RemoveAt(idx);

                //最終行を削除したときは自分を上に上げる
                if (string.IsNullOrEmpty(((TickerBrand)this.dgvBrand.CurrentRow.DataBoundItem).RefCode) && idx > 0) { SelectRow(idx - 1); }

                // At least one slot is now free.
                this.btnAdd.Enabled = true;
            }
            catch (Exception ex)
            {
                ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Swaps the current row with the one above it. For current row 3, idx = 2: a new
        /// TickerBrand built from it is inserted at 2, the original moves to 4 (idx + 2), and that
        /// original is removed.
        /// </summary>
        private void btnUp_Click(object sender, EventArgs e)
        {
            try
            {
                var brand = (TickerBrand)this.dgvBrand.CurrentRow.DataBoundItem;
                var idx = this.dgvBrand.CurrentRow.Index - 1;

                var newBrand = new TickerBrand(brand);
                this.BrandList.Insert(idx, newBrand);

                SelectRow(idx);
                this.BrandList.RemoveAt(idx + 2);
            }
            catch (Exception ex)
            {
                ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Swaps the current row with the one below it. For current row 1, idx = 3: the copy is
        /// inserted at 3, the original at 1 (idx - 2) is removed, and the copy ends at row 2.
        /// </summary>
        private void btnDown_Click(object sender, EventArgs e)
        {
            try
            {
                var brand = (TickerBrand)this.dgvBrand.CurrentRow.DataBoundItem;
                var idx = this.dgvBrand.CurrentRow.Index + 2;

                var newBrand = new TickerBrand(brand);
                this.BrandList.Insert(idx, newBrand);

                SelectRow(idx);
                this.BrandList.RemoveAt(idx - 2);
            }
            catch (Exception ex)
            {
                ErrorHandler(ex);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                if (MessageBox.Show(this, "ティッカー設定:\r\n登録してよろしいですか？",
                                    Commons.GetAppTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)
                                    != DialogResult.Yes)
                {
                    // btnOk carries no DialogResult: OK is set once the settings are taken (Mono closes
                    // a modal form as soon as OK is set, so a later reset to None would not keep it open).
                    this.DialogResult = DialogResult.None;
                    return;
                }

                //派生コードを設定する
                foreach (var b in this.BrandList) { SetDlvm(b); }

                // Only rows with a RefCode are saved, in grid order, each as a new BrandItem.
                this.ItemList.Clear();
                this.ItemList.AddRange(
                        this.BrandList.Where(r => !string.IsNullOrEmpty(r.RefCode)).Select(r => new BrandItem(r)));

                // The News/Market choice applies only while chkNews is ticked. Unticked means
                // None.
                if (this.chkNews.Checked)
                {
                    if (this.optNews.Checked)
                    {
                        this.Tc.NewsType = TickerConfig.NewsTypes.News;
                    }
                    else
                    {
                        this.Tc.NewsType = TickerConfig.NewsTypes.Market;
                    }
                }
                else
                {
                    this.Tc.NewsType = TickerConfig.NewsTypes.None;
                }
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                ErrorHandler(ex);
            }
        }

        #endregion

        #region メソッド　－　Method

        /// <summary>
        /// Fills the detail panel from a brand, or clears it for null. The text and selection
        /// handlers are detached meanwhile, so filling the controls does not write back into the
        /// brand. Commas are stripped from AlertPrice so the text holds only characters the
        /// KeyPress filter accepts.
        /// </summary>
        private void ShowBrandInfo(TickerBrand brand)
        {
            this.txtPrice.TextChanged -= new EventHandler(this.txtPrice_TextChanged);
            this.cmbAlert.SelectedIndexChanged -= new EventHandler(this.cmbAlert_SelectedIndexChanged);

            if (brand != null)
            {
                this.lblBrandName.Text = brand.DispDetailName;
                this.txtPrice.Text = brand.AlertPrice.Replace(",", "");
                this.cmbAlert.SelectedValue = brand.AlertType;
            }
            else
            {
                this.lblBrandName.Text = null;
                this.txtPrice.Clear();
                this.cmbAlert.SelectedValue = TickerAlertTypes.None;
            }

            this.txtPrice.TextChanged += new EventHandler(this.txtPrice_TextChanged);
            this.cmbAlert.SelectedIndexChanged += new EventHandler(this.cmbAlert_SelectedIndexChanged);
        }

        /// <summary>
        /// 新番号から派生コードを取り出して設定する
        /// </summary>
        private void SetDlvm(TickerBrand brand)
        {
            // Without a derived code, Dlvm is cleared. With one, the code is looked up from
            // RefCode and DlvmNum.
            if (brand.HasDlvm)
            {
                var dlvm = TickerForm.GetDlvmFromNum(brand.RefCode, brand.DlvmNum);

                // On an empty lookup result, Dlvm keeps its previous value and only InvalidDlvm is
                // set.
                if (!string.IsNullOrEmpty(dlvm))
                {
                    brand.Dlvm = dlvm;
                }
                else
                {
                    // 削除された場合は旧番号でのメッセージ受信が中止されてしまうので、
                    // 個別にフラグを設定する
                    brand.InvalidDlvm = true;
                }
            }
            else
            {
                brand.Dlvm = null;
            }
        }

        /// <summary>
        /// Moving CurrentCell to another row raises RowEnter, which refreshes the detail panel and
        /// button states for that row.
        /// </summary>
        private void SelectRow(int index)
        {
            this.dgvBrand.CurrentCell = this.dgvBrand[0, index];
            this.dgvBrand.Rows[index].Selected = true;
        }

        #endregion

        #region ユーティリティ

        /// <summary>
        /// 価格の桁数を取得する
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int GetDigit(string value)
        {
            // Counts the characters after the first '.'. "12.345" gives 3, while "12" and "12."
            // give 0.
            var digit = 0;
            var tmp = value.Split('.');
            if (tmp.Length > 1) { digit = tmp[1].Length; }

            return digit;
        }

        /// <summary>
        /// Logs the exception and closes the dialog with Cancel, so the caller treats any failure
        /// as a cancelled edit.
        /// </summary>
        private void ErrorHandler(Exception ex)
        {
            TickerForm.LogAndMessage(ex, "設定画面", "");
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        #endregion

        /// <summary>
        /// Releases the designer's component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The grid is read-only, single-selection, full-row, with no user
        /// add/delete and no scroll bars. Its 200-pixel height fits an 18-pixel header plus ten
        /// 18-pixel rows (198). btnCancel returns Cancel, and optNews starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle headerStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle priceStyle = new DataGridViewCellStyle();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TickerSettingForm));
            this.dgvBrand = new DataGridView();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewTextBoxColumn();
            this.Column3 = new DataGridViewTextBoxColumn();
            this.groupBox1 = new GroupBox();
            this.cmbAlert = new ComboBox();
            this.label2 = new Label();
            this.txtPrice = new TextBox();
            this.label1 = new Label();
            this.lblBrandName = new Label();
            this.groupBox2 = new GroupBox();
            this.optMarket = new RadioButton();
            this.optNews = new RadioButton();
            this.chkNews = new CheckBox();
            this.btnAdd = new Button();
            this.btnChange = new Button();
            this.btnDelete = new Button();
            this.btnDown = new Button();
            this.btnUp = new Button();
            this.btnCancel = new Button();
            this.btnOk = new Button();
            ((ISupportInitialize)(this.dgvBrand)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvBrand
            // 
            this.dgvBrand.AllowUserToAddRows = false;
            this.dgvBrand.AllowUserToDeleteRows = false;
            this.dgvBrand.AllowUserToResizeColumns = false;
            this.dgvBrand.AllowUserToResizeRows = false;
            headerStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            headerStyle.BackColor = SystemColors.Control;
            headerStyle.Font = new Font("ＭＳ ゴシック", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            headerStyle.ForeColor = SystemColors.WindowText;
            headerStyle.SelectionBackColor = SystemColors.Control;
            headerStyle.SelectionForeColor = SystemColors.WindowText;
            headerStyle.WrapMode = DataGridViewTriState.True;
            this.dgvBrand.ColumnHeadersDefaultCellStyle = headerStyle;
            this.dgvBrand.ColumnHeadersHeight = 18;
            this.dgvBrand.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvBrand.Columns.AddRange(new DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3});
            defaultStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultStyle.BackColor = SystemColors.Window;
            defaultStyle.Font = new Font("ＭＳ ゴシック", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            defaultStyle.ForeColor = SystemColors.ControlText;
            defaultStyle.SelectionBackColor = SystemColors.Highlight;
            defaultStyle.SelectionForeColor = SystemColors.HighlightText;
            defaultStyle.WrapMode = DataGridViewTriState.False;
            this.dgvBrand.DefaultCellStyle = defaultStyle;
            this.dgvBrand.EnableHeadersVisualStyles = false;
            this.dgvBrand.Location = new Point(12, 12);
            this.dgvBrand.MultiSelect = false;
            this.dgvBrand.Name = "dgvBrand";
            this.dgvBrand.ReadOnly = true;
            this.dgvBrand.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvBrand.RowTemplate.Height = 18;
            this.dgvBrand.ScrollBars = ScrollBars.None;
            this.dgvBrand.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvBrand.ShowCellToolTips = false;
            this.dgvBrand.Size = new Size(463, 200);
            this.dgvBrand.StandardTab = true;
            this.dgvBrand.TabIndex = 0;
            this.dgvBrand.CellPainting += new DataGridViewCellPaintingEventHandler(this.dgvBrand_CellPainting);
            this.dgvBrand.RowEnter += new DataGridViewCellEventHandler(this.dgvBrand_RowEnter);
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Column1.HeaderText = "表示銘柄";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.Resizable = DataGridViewTriState.False;
            this.Column1.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            priceStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            priceStyle.NullValue = null;
            this.Column2.DefaultCellStyle = priceStyle;
            this.Column2.FillWeight = 40F;
            this.Column2.HeaderText = "アラート価格";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.Resizable = DataGridViewTriState.False;
            this.Column2.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Column3
            // 
            this.Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Column3.FillWeight = 30F;
            this.Column3.HeaderText = "設定";
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.Resizable = DataGridViewTriState.False;
            this.Column3.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cmbAlert);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.txtPrice);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.lblBrandName);
            this.groupBox1.Location = new Point(216, 237);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(258, 117);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "選択銘柄";
            // 
            // cmbAlert
            // 
            this.cmbAlert.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbAlert.FormattingEnabled = true;
            this.cmbAlert.IntegralHeight = false;
            this.cmbAlert.Location = new Point(86, 80);
            this.cmbAlert.Name = "cmbAlert";
            this.cmbAlert.Size = new Size(166, 20);
            this.cmbAlert.TabIndex = 4;
            this.cmbAlert.SelectedIndexChanged += new EventHandler(this.cmbAlert_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.Location = new Point(4, 80);
            this.label2.Name = "label2";
            this.label2.Size = new Size(72, 20);
            this.label2.TabIndex = 3;
            this.label2.Text = "設定";
            this.label2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // txtPrice
            // 
            this.txtPrice.Font = new Font("ＭＳ ゴシック", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.txtPrice.ImeMode = ImeMode.Disable;
            this.txtPrice.Location = new Point(86, 50);
            this.txtPrice.MaxLength = 8;
            this.txtPrice.Name = "txtPrice";
            this.txtPrice.ShortcutsEnabled = false;
            this.txtPrice.Size = new Size(166, 19);
            this.txtPrice.TabIndex = 2;
            this.txtPrice.TextAlign = HorizontalAlignment.Right;
            this.txtPrice.TextChanged += new EventHandler(this.txtPrice_TextChanged);
            this.txtPrice.KeyPress += new KeyPressEventHandler(this.txtPrice_KeyPress);
            // 
            // label1
            // 
            this.label1.Location = new Point(6, 50);
            this.label1.Name = "label1";
            this.label1.Size = new Size(72, 19);
            this.label1.TabIndex = 1;
            this.label1.Text = "アラート価格";
            this.label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblBrandName
            // 
            this.lblBrandName.BorderStyle = BorderStyle.FixedSingle;
            this.lblBrandName.Location = new Point(6, 20);
            this.lblBrandName.Name = "lblBrandName";
            this.lblBrandName.Size = new Size(246, 19);
            this.lblBrandName.TabIndex = 0;
            this.lblBrandName.Text = "label1";
            this.lblBrandName.TextAlign = ContentAlignment.MiddleLeft;
            this.lblBrandName.UseMnemonic = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.optMarket);
            this.groupBox2.Controls.Add(this.optNews);
            this.groupBox2.Controls.Add(this.chkNews);
            this.groupBox2.Location = new Point(12, 237);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(178, 117);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "ニュース";
            // 
            // optMarket
            // 
            this.optMarket.AutoSize = true;
            this.optMarket.Location = new Point(50, 81);
            this.optMarket.Name = "optMarket";
            this.optMarket.Size = new Size(47, 16);
            this.optMarket.TabIndex = 2;
            this.optMarket.TabStop = true;
            this.optMarket.Text = "市況";
            this.optMarket.UseVisualStyleBackColor = true;
            // 
            // optNews
            // 
            this.optNews.AutoSize = true;
            this.optNews.Checked = true;
            this.optNews.Location = new Point(50, 54);
            this.optNews.Name = "optNews";
            this.optNews.Size = new Size(59, 16);
            this.optNews.TabIndex = 1;
            this.optNews.TabStop = true;
            this.optNews.Text = "ニュース";
            this.optNews.UseVisualStyleBackColor = true;
            // 
            // chkNews
            // 
            this.chkNews.AutoSize = true;
            this.chkNews.Location = new Point(33, 28);
            this.chkNews.Name = "chkNews";
            this.chkNews.Size = new Size(60, 16);
            this.chkNews.TabIndex = 0;
            this.chkNews.Text = "ニュース";
            this.chkNews.UseVisualStyleBackColor = true;
            this.chkNews.CheckedChanged += new EventHandler(this.chkNews_CheckedChanged);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new Point(481, 12);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new Size(100, 40);
            this.btnAdd.TabIndex = 3;
            this.btnAdd.Text = "銘柄追加";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            // 
            // btnChange
            // 
            this.btnChange.Location = new Point(481, 58);
            this.btnChange.Name = "btnChange";
            this.btnChange.Size = new Size(100, 40);
            this.btnChange.TabIndex = 4;
            this.btnChange.Text = "銘柄変更";
            this.btnChange.UseVisualStyleBackColor = true;
            this.btnChange.Click += new EventHandler(this.btnChange_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new Point(481, 104);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new Size(100, 40);
            this.btnDelete.TabIndex = 5;
            this.btnDelete.Text = "銘柄削除";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            // 
            // btnDown
            // 
            this.btnDown.Location = new Point(481, 207);
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new Size(100, 40);
            this.btnDown.TabIndex = 7;
            this.btnDown.Text = "▼ 下へ";
            this.btnDown.UseVisualStyleBackColor = true;
            this.btnDown.Click += new EventHandler(this.btnDown_Click);
            // 
            // btnUp
            // 
            this.btnUp.Location = new Point(481, 161);
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new Size(100, 40);
            this.btnUp.TabIndex = 6;
            this.btnUp.Text = "▲ 上へ";
            this.btnUp.UseVisualStyleBackColor = true;
            this.btnUp.Click += new EventHandler(this.btnUp_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(481, 313);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(100, 40);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Location = new Point(481, 267);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(100, 40);
            this.btnOk.TabIndex = 8;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // TickerSettingForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(592, 368);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnDown);
            this.Controls.Add(this.btnUp);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnChange);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.dgvBrand);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TickerSettingForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "ティッカー設定";
            this.Load += new EventHandler(this.TickerSettingForm_Load);
            ((ISupportInitialize)(this.dgvBrand)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
