/*
 * Lets the user pick a base instrument and a comparison instrument, each with a contract month and
 * a magnification, plus one shared date span and a display style for the spread chart. It returns
 * them as a two-element StockSelectInfo list: index 0 is the base and index 1 is the comparison.
 * The constructors and event handlers fill the controls through the static StockSelectFrm helpers,
 * and ListStockFlg stops those programmatic refills from re-entering the handlers. On OK the
 * inputs are validated and the two infos are built. The new list is handed to an owner named
 * "ChartFrm" before the dialog closes with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static zenlezo.Master;
using static zenlezo.MasterStorage;


namespace zenlezo
{
    /// <summary>
    /// 指定画面
    /// </summary>
    public partial class StockSelectSayaFrm : Form
    {
        /// <summary>
        /// The no-list constructor writes this into both magnification boxes. ValidateCheck rejects
        /// values below 0.01.
        /// </summary>
        const string MAGNIFICATION = "1.00";

        /// <summary>
        /// On entry this holds the previous selection, if the second constructor was used.
        /// btnOk_Click replaces it with a new two-element list, so callers read the result from
        /// here after DialogResult.OK.
        /// </summary>
        public List<StockSelectInfo> infoList = new List<StockSelectInfo>();
        /// <summary>
        /// Re-entrancy guard. While it is false, every selection handler returns right after the
        /// connection check. This way, list and combo changes made by the helpers do not start
        /// another reload. Each constructor and handler clears it before filling controls and sets
        /// it back afterwards.
        /// </summary>
        private bool ListStockFlg = true;
        /// <summary>
        /// Chart type code passed to every SetDateSpan call. It stays "D" unless the three-argument
        /// constructor supplies one.
        /// </summary>
        private string Chttyp = "D";

        #region コンストラクタ
        /// <summary>
        /// Both other constructors chain here, so the designer controls exist before any helper
        /// touches them.
        /// </summary>
        public StockSelectSayaFrm()
        {
            InitializeComponent();
            // 欧文フォント（Mono のカレンダーは CJK フォントでは日付を描かない）
            dateStart.CalendarFont = dateEnd.CalendarFont = new System.Drawing.Font("Tahoma", 8F);
        }

        /// <summary>
        /// 親 フォームの中央に配置
        /// </summary>
        public StockSelectSayaFrm(Form form) : this()
        {
            this.Owner = form;

            // 銘柄（親画面）
            ListStockFlg = false;
            StockSelectFrm.Init(ref StockType, null);     // 銘柄コンボ
            StockSelectFrm.Init(ref StockTypeSub, null);     // 銘柄コンボ
            // The field is reassigned to whatever list StockTypeChange returns, and all later code
            // uses that returned list.
            this.ListStock = StockSelectFrm.StockTypeChange(StockType, ListStock, ref cbDataTypeGen, null, false);        // 限月リスト
            this.ListStockSub = StockSelectFrm.StockTypeChange(StockTypeSub, ListStockSub, ref cbDataTypeGenSub, null, false);        // 限月リスト
            // OK stays disabled while either side has no entries. Otherwise it keeps its designer
            // default of enabled.
            if (ListStock.Items.Count == 0 || ListStockSub.Items.Count == 0)
            {
                // 銘柄が未登録なら OK ボタンを押させない
                btnOk.Enabled = false;
            }
            // The contract-month combo is filled before SetDateSpan because SetDateSpan reads
            // cbDataTypeGen.SelectedValue.
            StockSelectFrm.Dlvminfo(StockType, ListStock, ref cbDataTypeGen, (StockSelectInfo)null, false);     // 限月コンボ
            if (ListStock.Items.Count != 0)
            {
                // Only the base side drives the shared date pickers. The comparison side never
                // calls SetDateSpan.
                StockSelectFrm.SetDateSpan((MstRefcd)ListStock.SelectedItem, cbDataTypeGen.SelectedValue.ToString(), Chttyp,
                    ref cbDateSet, ref dateStart, ref dateEnd,null);
            }
            txtMag.Text = MAGNIFICATION;

            // 銘柄（比較画面）
            StockSelectFrm.Dlvminfo(StockTypeSub, ListStockSub, ref cbDataTypeGenSub, (StockSelectInfo)null, false);     // 限月コンボ
            txtMagSub.Text = MAGNIFICATION;

            ListStockFlg = true;
        }

        /// <summary>
        /// 親 フォームの中央に配置、初期値表示あり
        /// </summary>
        public StockSelectSayaFrm(Form form, List<StockSelectInfo> infoList,string chttyp) : this()
        {
            this.Owner = form;

            this.ListStockFlg = false;
            // Indexes 0 and 1 are read below, so the list must hold at least two entries or the
            // constructor throws. The reference is kept so that btnOk_Click can compare the old
            // Refcd values.
            this.infoList = infoList;
            this.Chttyp = chttyp;
            // 銘柄（親画面）
            StockSelectFrm.Init(ref StockType, infoList[0]);     // 銘柄コンボ
            StockSelectFrm.Init(ref StockTypeSub, infoList[1]);     // 銘柄コンボ
            this.ListStock = StockSelectFrm.StockTypeChange(StockType, ListStock, ref cbDataTypeGen, infoList[0], false);        // 限月リスト
            this.ListStockSub = StockSelectFrm.StockTypeChange(StockTypeSub, ListStockSub, ref cbDataTypeGenSub, infoList[1], false);        // 限月リスト

            if (ListStock.Items.Count == 0 || ListStockSub.Items.Count == 0)
            {
                // 銘柄が未登録なら OK ボタンを押させない
                this.btnOk.Enabled = false;
            }
            else
            {
                this.btnOk.Enabled = true;
            }
            StockSelectFrm.Dlvminfo(StockType, ListStock, ref cbDataTypeGen, infoList[0], false);     // 限月コンボ

            if (ListStock.Items.Count != 0)
            {
                StockSelectFrm.SetDateSpan((MstRefcd)ListStock.SelectedItem, cbDataTypeGen.SelectedValue.ToString(), this.Chttyp,
                    ref this.cbDateSet, ref this.dateStart, ref this.dateEnd, infoList[0]);
            }
            // Option1 carries the magnification text that btnOk_Click stored, so a reopened dialog
            // shows the previous factors.
            this.txtMag.Text = infoList[0].Option1;

            // 銘柄（比較画面）
            StockSelectFrm.Dlvminfo(StockTypeSub, ListStockSub, ref cbDataTypeGenSub, infoList[1], false);     // 限月コンボ
            txtMagSub.Text = infoList[1].Option1;

            // DispStyle holds the Name of the radio button chosen on OK. If no name matches, the
            // designer default rbStyleSayaCandle stays checked. Renaming a radio button stops
            // saved styles from being restored.
            if (infoList[0].DispStyle == "rbStyleSayaCandle")
            {
                rbStyleSayaCandle.Checked = true;
            }
            if (infoList[0].DispStyle == "rbStyleCombo")
            {
                rbStyleCombo.Checked = true;
            }
            if (infoList[0].DispStyle == "rbStyleUpDn")
            {
                rbStyleUpDn.Checked = true;
            }
            if (infoList[0].DispStyle == "rbStyleComboSaya")
            {
                rbStyleComboSaya.Checked = true;
            }

            this.ListStockFlg = true;
        }
        #endregion

        #region カレンダ設定処理
        /// <summary>
        /// The connection check runs before the guard test, so even a guarded call can close the
        /// dialog with Cancel. Unlike ListStock_SelectedIndexChanged, this handler does not
        /// recompute the date span.
        /// </summary>
        private void StockType_SelectionChangeCommitted(Object sender, EventArgs e)
        {
            // ★データベースへの接続エラー発生
            if (!StockSelectFrm.parentForm(this).ConnectCheck(false))
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            if (!ListStockFlg) return;
            ListStockFlg = false;
            this.ListStock = StockSelectFrm.StockTypeChange(StockType, ListStock, ref cbDataTypeGen, null, false);        // 限月リスト
            // The enable test looks at both lists, because OK needs entries on both sides.
            if (ListStock.Items.Count == 0 || ListStockSub.Items.Count == 0)
            {
                // 銘柄が未登録なら OK ボタンを押させない
                btnOk.Enabled = false;
            }
            else
            {
                btnOk.Enabled = true;
            }
            StockSelectFrm.Dlvminfo(StockType, ListStock, ref cbDataTypeGen, (StockSelectInfo)null, false);     // 限月コンボ
            ListStockFlg = true;
        }

        /// <summary>
        /// 銘柄ヘルプ（指定２）
        /// </summary>
        private void StockTypeSub_SelectionChangeCommitted(Object sender, EventArgs e)
        {
            // ★データベースへの接続エラー発生
            if (!StockSelectFrm.parentForm(this).ConnectCheck(false))
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            if (!ListStockFlg) return;
            ListStockFlg = false;
            // Same steps as the base handler, but for the comparison side only. The shared dates
            // are left alone.
            this.ListStockSub = StockSelectFrm.StockTypeChange(StockTypeSub, ListStockSub, ref cbDataTypeGenSub, null, false);        // 限月リスト
            if (ListStock.Items.Count == 0 || ListStockSub.Items.Count == 0)
            {
                // 銘柄が未登録なら OK ボタンを押させない
                btnOk.Enabled = false;
            }
            else
            {
                btnOk.Enabled = true;
            }
            StockSelectFrm.Dlvminfo(StockTypeSub, ListStockSub, ref cbDataTypeGenSub, (StockSelectInfo)null, false);     // 限月コンボ
            ListStockFlg = true;
        }

        /// <summary>
        /// Refreshes the base contract-month combo first and then the date span, since SetDateSpan
        /// reads that combo's SelectedValue.
        /// </summary>
        private void ListStock_SelectedIndexChanged(Object sender, EventArgs e)
        {
            // ★データベースへの接続エラー発生
            if (!StockSelectFrm.parentForm(this).ConnectCheck(false))
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            if (!ListStockFlg) return;
            ListStockFlg = false;
            StockSelectFrm.Dlvminfo(StockType, ListStock, ref cbDataTypeGen, (StockSelectInfo)null, false);     // 限月コンボ
            if (ListStock.Items.Count != 0)
            {
                StockSelectFrm.SetDateSpan((MstRefcd)ListStock.SelectedItem, cbDataTypeGen.SelectedValue.ToString(), Chttyp,
                    ref cbDateSet, ref dateStart, ref dateEnd,null);
            }
            ListStockFlg = true;
        }

        /// <summary>
        /// The comparison list only refreshes its own combo. The dates follow the base side alone.
        /// </summary>
        private void ListStockSub_SelectedIndexChanged(Object sender, EventArgs e)
        {
            // ★データベースへの接続エラー発生
            if (!StockSelectFrm.parentForm(this).ConnectCheck(false))
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            if (!ListStockFlg) return;
            ListStockFlg = false;

            StockSelectFrm.Dlvminfo(StockTypeSub, ListStockSub, ref cbDataTypeGenSub, (StockSelectInfo)null, false);     // 限月コンボ
            ListStockFlg = true;
        }


        /// <summary>
        /// 限月コンボ
        /// </summary>
        private void cbDataTypeGen_SelectionChangeCommitted(Object sender, EventArgs e)
        {
            // ★データベースへの接続エラー発生
            if (!StockSelectFrm.parentForm(this).ConnectCheck(false))
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            if (!ListStockFlg) return;
            ListStockFlg = false;
            if (ListStock.Items.Count != 0)
            {
                // The designer wires only cbDataTypeGen to this handler, so sender is always the
                // base combo. cbDataTypeGenSub has no event handlers.
                StockSelectFrm.SetDateSpan((MstRefcd)ListStock.SelectedItem, ((ComboBox)sender).SelectedValue.ToString(), Chttyp,
                    ref cbDateSet, ref dateStart, ref dateEnd, null);
            }
            ListStockFlg = true;
        }
        /// <summary>
        /// Runs on every focus loss, with no connection check and no guard. It passes the raw
        /// SelectedValue, which may be null, to SetDateSpanOut.
        /// </summary>
        private void cbDataTypeGen_Leave(Object sender, EventArgs e)
        {
            if (ListStock.Items.Count != 0)
            {
                StockSelectFrm.SetDateSpanOut(((MstRefcd)ListStock.SelectedItem).refcd, ((ComboBox)sender).SelectedValue,
                    ref dateStart, ref dateEnd);
            }
        }

        /// <summary>
        /// The pickers start disabled in the designer and are editable only while the box is
        /// checked. Their values are still passed to ReturnStockInfo either way, together with the
        /// checked flag.
        /// </summary>
        private void cbDateSet_CheckedChanged(Object sender, EventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            dateStart.Enabled = cb.Checked;
            dateEnd.Enabled = cb.Checked;
        }
        #endregion
        #region OKボタン
        /// <summary>
        /// 画面各部のチェックを行い、全てチェックOKならチャート画面の初期値、画面終了時に使用する検索条件を
        /// セットする
        /// </summary>
        private void btnOk_Click(Object sender, EventArgs e)
        {
            // ★データベースへの接続エラー発生
            if (!StockSelectFrm.parentForm(this).ConnectCheck(false))
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            // 入力チェック
            if (!ValidateCheck()) return;
            
            // Receives the list as it was before this OK, because the new entries are built after
            // this call.
            StockSelectFrm.SendTextDLS(infoList);
            // The stock-type combo items are KeyValue<string, string>, and only the Key is passed
            // on. The base and comparison infos get the same dates and checkbox state.
            StockSelectInfo info = StockSelectFrm.ReturnStockInfo(((KeyValue<string, string>)StockType.SelectedItem).Key, 
                (MstRefcd)ListStock.SelectedItem, cbDataTypeGen, dateStart.Value, dateEnd.Value, cbDateSet.Checked);

            // The four radio buttons share groupBox3, so at most one is checked, and its Name
            // becomes DispStyle. The three-argument constructor matches these same names.
            if (rbStyleSayaCandle.Checked)
            {
                info.DispStyle = rbStyleSayaCandle.Name;
            }
            if (rbStyleCombo.Checked)
            {
                info.DispStyle = rbStyleCombo.Name;
            }
            if (rbStyleUpDn.Checked)
            {
                info.DispStyle = rbStyleUpDn.Name;
            }
            if (rbStyleComboSaya.Checked)
            {
                info.DispStyle = rbStyleComboSaya.Name;
            }
            info.Option1 = txtMag.Text;

            StockSelectInfo infoSub = StockSelectFrm.ReturnStockInfo(((KeyValue<string, string>)StockTypeSub.SelectedItem).Key,
                (MstRefcd)ListStockSub.SelectedItem, cbDataTypeGenSub, dateStart.Value, dateEnd.Value, cbDateSet.Checked);

            if (rbStyleSayaCandle.Checked)
            {
                infoSub.DispStyle = rbStyleSayaCandle.Name;
            }
            if (rbStyleCombo.Checked)
            {
                infoSub.DispStyle = rbStyleCombo.Name;
            }
            if (rbStyleUpDn.Checked)
            {
                infoSub.DispStyle = rbStyleUpDn.Name;
            }
            if (rbStyleComboSaya.Checked)
            {
                infoSub.DispStyle = rbStyleComboSaya.Name;
            }
            infoSub.Option1 = txtMagSub.Text;

            // && binds tighter than ||, so this reads as (old base exists and its Refcd differs)
            // or (old comparison exists and its Refcd differs). With an empty previous list,
            // changed stays false. A change of magnification, style or dates alone also leaves it
            // false.
            bool changed = false;
            //前回infoListと今回のinfoListが異なる場合は、チャートを作り直す
            if ((infoList.Count != 0) && !(infoList[0].Refcd.Equals(info.Refcd)) || (infoList.Count > 1) && !(infoList[1].Refcd.Equals(infoSub.Refcd)))
            {
                changed = true;
            }

            // A new list is built rather than filling the one passed to the constructor, so the
            // caller's list object is not modified.
            infoList = new List<StockSelectInfo>();
            infoList.Add(info);
            infoList.Add(infoSub);

            // The owner is identified by its Name string before the cast. Any other owner gets
            // only DialogResult and the infoList field.
            if (this.Owner != null && this.Owner.Name == "ChartFrm")
            {
                ChartFrm chart = (ChartFrm)Owner;
                chart.SetStockDialog(infoList, changed);
            }

            DialogResult = DialogResult.OK;
            Close();
        }
        #endregion

        #region キャンセルボタン
        private void btnCancel_Click(Object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        #endregion

        #region 入力内容チェック処理
        private bool ValidateCheck()
        {
            // Checks run in a fixed order, and the first failure ends validation with false, so
            // btnOk_Click returns without closing. The base side is checked first, then the
            // comparison side, then the dates.
            if (!Commons.ChkReq(ListStock, "照会データ区分(基準)")) return false;
            if (!Commons.ChkReq(StockType, "銘柄(基準)")) return false;
            if (!Commons.ChkReq(cbDataTypeGen, "限月(基準)")) return false;

            // The minimum is 0.01, so 0.00 or a negative factor fails.
            if (!Commons.ChkReqDblMin(txtMag, "倍率(基準)",true,(decimal)0.01,null)) return false;

            if (!Commons.ChkReq(ListStockSub, "照会データ区分(比較)")) return false;
            if (!Commons.ChkReq(StockTypeSub, "銘柄(比較)")) return false;
            if (!Commons.ChkReq(cbDataTypeGenSub, "限月(比較)")) return false;
            if (!Commons.ChkReqDblMin(txtMagSub, "倍率(比較)", true, (decimal)0.01, null)) return false;

            if (!Commons.ChkReq(dateEnd, "開始日付")) return false;
            if (!Commons.ChkReq(dateStart, "終了日付")) return false;
            if (!Commons.ChkDateMaxMin(dateEnd, dateStart.Value, "終了日付", "開始日付", true)) return false;
            if (!Commons.ChkDlvmMst(cbDataTypeGen, ListStock.SelectedValue.ToString())) return false;
            if (!Commons.ChkDlvmMst(cbDataTypeGenSub, ListStockSub.SelectedValue.ToString())) return false;
            // Two selections are identical when both the list values and the contract-month values
            // are equal under Object.Equals, where two nulls also count as equal. For example, the
            // same entry and the same month on both sides shows the warning and moves focus to the
            // comparison list.
            if (Object.Equals(ListStock.SelectedValue, ListStockSub.SelectedValue) && Object.Equals(cbDataTypeGen.SelectedValue, cbDataTypeGenSub.SelectedValue))
            {
                MessageBox.Show("同一条件の照会はできません、条件を変更してください。", "照会条件チェック", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                ListStockSub.Focus();
                return false;
            }
            
            return true;
        }
        #endregion
    }
}
