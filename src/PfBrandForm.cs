/*
 * Lets the user pick portfolio brands by category and checks the choice against the caller's slots
 * before closing with OK. The constructor reads the master reference-code table once. It keeps
 * entries with minusflg false and mpfquote true, in dispnum order, and only the categories that
 * hold at least one of them. Choosing a category refills the brand list. The OK handler validates
 * the choice and fills SelectedBrand and SelectedBrands for the caller. When a refCode is given,
 * the form edits one slot: single selection, that brand preselected, and that slot ignored by the
 * duplicate and count checks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace zenlezo
{
    public partial class PfBrandForm : Form
    {
        private List<PfMstBase> CategoryMst { get; set; }
        /// <summary>
        /// ParentCode holds reftyp as a string so that it can be matched against the RefType keys
        /// and the category combo's value.
        /// </summary>
        private List<PfMstBase> BrandMst { get; set; }
        private string SelectedCategory { get; set; }
        private string SelectedRefCode { get; set; }
        /// <summary>
        /// The caller's slot list; it is only read for validation and never changed here.
        /// </summary>
        private readonly IList<PfBrand> BrandList;
        /// <summary>
        /// Code of the slot being replaced. It is excluded from the duplicate and count checks, so
        /// choosing the same brand again passes.
        /// </summary>
        private string InitialRefCode { get; set; }
        public PfBrand SelectedBrand { get; private set; }
        public IList<PfBrand> SelectedBrands { get; private set; }

        /// <param name="brandList">銘柄リスト</param>
        public PfBrandForm(IList<PfBrand> brandList)
        {
            InitializeComponent();

            this.BrandList = brandList;

            this.BrandMst = Program.masterStorage.dicMstRefcd
                .Where(r => r.Value.minusflg == false && r.Value.mpfquote == true)
                .Select(r => new PfMstBase()
                {
                    Code = r.Key,
                    Name = r.Value.refshort,
                    ParentCode = r.Value.reftyp.ToString(),
                    DispOrder = r.Value.dispnum,
                }).OrderBy(r => r.DispOrder).ToList();

            this.CategoryMst = Master.RefType
                .Where(r => this.BrandMst.Any(t => t.ParentCode == r.Key))
                .Select(r => new PfMstBase()
                {
                    Code = r.Key,
                    Name = r.Value,
                }).ToList();

            this.lstBrand.SelectionMode = SelectionMode.MultiExtended;
        }

        /// <param name="brandList">銘柄リスト</param>
        /// <param name="refCode">初期銘柄コード</param>
        public PfBrandForm(IList<PfBrand> brandList, string refCode) : this(brandList)
        {
            if (!string.IsNullOrEmpty(refCode))
            {
                this.InitialRefCode = refCode;
                this.SelectedRefCode = refCode;
                // A refCode missing from the master table throws here, outside any handler in this
                // form.
                this.SelectedCategory = Program.masterStorage.dicMstRefcd[refCode].reftyp.ToString();

                // 銘柄を変更する場合は単一選択のみ
                this.lstBrand.SelectionMode = SelectionMode.One;
            }
        }

        private void PfBrandForm_Load(object sender, EventArgs e)
        {
            try
            {
                this.SetListData(this.cmbCategory, this.CategoryMst);

                if (this.SelectedCategory != null)
                {
                    // The category is set before the brand because changing it refills lstBrand
                    // through cmbCategory_SelectedIndexChanged. The brand can only be found in its
                    // own category's list.
                    this.cmbCategory.SelectedValue = this.SelectedCategory;
                }

                if (this.SelectedRefCode != null)
                {
                    this.lstBrand.SelectedValue = this.SelectedRefCode;
                }
            }
            catch (Exception ex)
            {
                this.ErrorHandler(ex);
            }
        }

        private void cmbCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                var code = this.GetSelectedValue(this.cmbCategory);
                if (code != null)
                {
                    List<PfMstBase> collection = this.BrandMst
                        .Where(r => r.ParentCode == code)
                        .ToList();

                    this.SetListData(this.lstBrand, collection);
                }
                else
                {
                    // With no category selected, the brand list is emptied instead of keeping
                    // stale items.
                    this.lstBrand.DataSource = null;
                }
            }
            catch (Exception ex)
            {
                this.ErrorHandler(ex);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // btnOk carries no DialogResult: OK is set once every check has passed (Mono closes a
            // modal form as soon as OK is set, so a later reset to None would not keep it open).
            Action<string> fail = (msg) =>
            {
                // Shows the reason with this form as owner and clears DialogResult so the dialog
                // stays open for another try.
                MessageBox.Show(this, "銘柄選択:\r\n" + msg, Commons.GetAppTitle(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                this.DialogResult = System.Windows.Forms.DialogResult.None;
                return;
            };
            try
            {
                this.SelectedCategory = GetSelectedValue(this.cmbCategory);
                // The items are PfMstBase because SetListData binds lstBrand to that type.
                this.SelectedBrands = this.lstBrand.SelectedItems.Cast<PfMstBase>().Select(r =>new PfBrand(){
                    RefCode = r.Code,
                    Name = r.Name,
                }).ToList();

                if (this.SelectedBrands.Count < 1)
                {
                    fail("選択されていません。");
                    return;
                }
                else
                {
                    // In single-selection mode this is the only choice; otherwise it is the first
                    // in list order.
                    this.SelectedBrand = this.SelectedBrands[0];
                }

                var a1 = this.BrandList
                    .Where(r => r.RefCode != this.InitialRefCode)
                    .Select(r => r.RefCode);

                var a2 = this.SelectedBrands
                    .Select(r => r.RefCode);

                // Example: slots {A, B, ""} while editing B; selecting A intersects to {A} and
                // fails, but selecting B passes.
                if (Enumerable.Count(a1.Intersect(a2)) > 0)
                {
                    fail("同一銘柄がすでに存在しています。");
                    return;
                }

                // c1 counts filled slots (the slot being changed excluded) and c2 all slots. With
                // 10 slots and 7 filled, 3 selections pass and 4 fail.
                var c1 = this.BrandList
                    .Count(r => !string.IsNullOrEmpty(r.RefCode) && r.RefCode != this.InitialRefCode);
                var c2 = this.BrandList.Count;
                if (c1 + this.SelectedBrands.Count > c2)
                {
                    fail("選択数が多すぎます。");
                    return;
                }
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                this.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// DisplayMember and ValueMember are set before DataSource so the new binding uses them. On
        /// an empty list SelectedIndex stays -1, which GetSelectedValue reports as null.
        /// </summary>
        private void SetListData(ListControl control, IList<PfMstBase> dataList)
        {
            control.DisplayMember = "Name";
            control.ValueMember = "Code";
            control.DataSource = new BindingSource(dataList, null);
            if (dataList.Count > 0)
            {
                control.SelectedIndex = 0;
            }
        }

        private string GetSelectedValue(ListControl control)
        {
            if (control.SelectedIndex < 0)
            {
                return null;
            }
            // The cast expects string values, which the Code binding supplies.
            return (string)control.SelectedValue;
        }

        private void ErrorHandler(Exception ex)
        {
            // Any exception in load or the handlers ends the dialog as Cancel, so callers must not
            // rely on SelectedBrands then.
            PfSettingForm.LogAndMessage(ex, "ポートフォリオ銘柄選択画面", "");
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
