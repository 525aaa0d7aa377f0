/*
 * Dialog that edits the chart's scale settings for two instruments, one per tab, with tab 0 bound
 * to list entry 0 and tab 1 to entry 1. The constructor loads both ScaleParam entries into the
 * controls. The CheckedChanged handlers keep the bound and interval boxes enabled only while their
 * mode or checkbox is selected, and the copy buttons mirror one tab's settings onto the other. OK
 * validates each tab through ScaleSubFrm.ValidateCheck with that tab's unit, builds a new
 * two-entry list in the same order, hands it to the owning ChartFrm through SetScale and closes,
 * while Cancel closes without calling the owner.
 */
using static zenlezo.Master;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace zenlezo
{
    public partial class ScaleSayaSubFrm : Form
    {
        /// <summary>
        /// Unit of the main instrument, passed to ValidateCheck when OK checks the first tab.
        /// </summary>
        decimal unit;
        /// <summary>
        /// Unit of the sub instrument, passed to ValidateCheck when OK checks the second tab.
        /// </summary>
        decimal unitSub;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="scaleParamList">設定値リスト</param>
        /// <param name="unit">主銘柄名の単位</param>
        /// <param name="unitSub">副銘柄名の単位</param>
        public ScaleSayaSubFrm(List<ScaleParam> scaleParamList, decimal unit, decimal unitSub)
        {
            // Controls must exist before the assignments below, and the CheckedChanged handlers
            // wired there fire during them, so loading user definition or a checked interval also
            // enables the matching text boxes. The list must hold at least two entries, since
            // indexes 0 and 1 are read and a shorter list throws ArgumentOutOfRangeException.
            InitializeComponent();

            this.unit = unit;
            this.unitSub = unitSub;

            // リスト0番の主銘柄名の設定
            ScaleParam scaleParam = scaleParamList[0];
            // 初期表示は画面に合わせる
            rbScreenDisp.Checked = true;
            // データ全体に合わせる
            if (scaleParam.scaleCnf == rbAllData.Name)
            {
                // Radio buttons sharing tabPage1 uncheck each other, so this clears the screen-fit
                // default; a scaleCnf that matches no button name, null or empty included, leaves
                // screen-fit selected.
                rbAllData.Checked = true;
            }
            // ユーザー定義
            if (scaleParam.scaleCnf == rbUserCnf.Name)
            {
                // Matching is by control Name, the same string BtnOk_Click stores, so a saved
                // "rbUserCnf" selects this button and, through RbUserCnf_CheckedChanged, enables
                // the upper and lower bound boxes.
                rbUserCnf.Checked = true;
            }
            // 上限値
            txtMax.Text = scaleParam.txtMax;
            // 下限値
            txtMin.Text = scaleParam.txtMin;
            // 参考最高値
            txtSmplMax.Text = scaleParam.txtSmplMax;
            // 参考最安値
            txtSmplMin.Text = scaleParam.txtSmplMin;
            // 下限値を基準にする
            cbMinBase.Checked = scaleParam.minBase;
            // 目盛設定
            cbScale.Checked = scaleParam.scale;
            // 目盛幅
            txtScale.Text = scaleParam.txtScale;
            // タブ名
            tabControl1.TabPages[0].Text = scaleParam.tabName;

            // リスト1番の副銘柄名の設定
            scaleParam = scaleParamList[1];
            // 初期表示は画面に合わせる
            rbScreenDispSub.Checked = true;
            // データ全体に合わせる
            if (scaleParam.scaleCnf == rbAllDataSub.Name)
            {
                // Same rule as the first tab, compared against the Sub button names on tabPage2.
                rbAllDataSub.Checked = true;
            }
            // ユーザー定義
            if (scaleParam.scaleCnf == rbUserCnfSub.Name)
            {
                rbUserCnfSub.Checked = true;
            }
            // 上限値
            txtMaxSub.Text = scaleParam.txtMax;
            // 下限値
            txtMinSub.Text = scaleParam.txtMin;
            // 参考最高値
            txtSmplMaxSub.Text = scaleParam.txtSmplMax;
            // 参考最安値
            txtSmplMinSub.Text = scaleParam.txtSmplMin;
            // 下限値を基準にする
            cbMinBaseSub.Checked = scaleParam.minBase;
            // 目盛設定
            cbScaleSub.Checked = scaleParam.scale;
            // 目盛幅
            txtScaleSub.Text = scaleParam.txtScale;
            // タブ名
            tabControl1.TabPages[1].Text = scaleParam.tabName;
        }

        /// <summary>
        /// OKボタン Clickイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOk_Click(object sender, EventArgs e)
        {
            // 指示値の妥当性チェック
            if (!ScaleSubFrm.ValidateCheck(rbUserCnf, txtMax, "上限値(" + tabPage1.Text + ")",
                            txtMin, "下限値(" + tabPage1.Text + ")", cbScale, txtScale, "目盛間隔(" + tabPage1.Text + ")",
                            txtSmplMax, txtSmplMin, unit))

            {
                // A failed check on the first tab returns before the second tab is checked,
                // leaving the dialog open.
                return;
            }
            // 指示値の妥当性チェック
            if (!ScaleSubFrm.ValidateCheck(rbUserCnfSub, txtMaxSub, "上限値(" + tabPage2.Text + ")",
                            txtMinSub, "下限値(" + tabPage2.Text + ")", cbScaleSub, txtScaleSub, "目盛間隔(" + tabPage2.Text + ")",
                            txtSmplMaxSub, txtSmplMinSub, unitSub))

            {
                // Nothing reaches the owner until both tabs pass.
                return;
            }
            // A fresh list is built rather than editing the one given to the constructor; its
            // order must match it, main at index 0 and sub at index 1. Reference max/min and tab
            // name are not put into the result.
            List<ScaleParam> scaleParamList = new List<ScaleParam>();
            // minBase below is true only when both cbScaleCnf and cbMinBase are checked; cbMinBase
            // checked alone stores false.
            ScaleParam scaleParam = new ScaleParam();
            // 画面に合わせる
            if (rbScreenDisp.Checked)
            {
                // The stored key is the checked button's Name, which is what the constructor
                // compares against on the next open.
                scaleParam.scaleCnf = rbScreenDisp.Name;
            }
            else if (rbAllData.Checked)
            {
                // データ全体に合わせる
                scaleParam.scaleCnf = rbAllData.Name;
            }
            else if (rbUserCnf.Checked)
            {
                // ユーザー定義
                scaleParam.scaleCnf = rbUserCnf.Name;
            }
            // 上限値
            scaleParam.txtMax = txtMax.Text;
            // 下限値
            scaleParam.txtMin = txtMin.Text;
            // 下限値を基準にする
            scaleParam.minBase = (cbScaleCnf.Checked && cbMinBase.Checked);
            // 目盛設定
            scaleParam.scale = cbScale.Checked;
            // 目盛幅
            scaleParam.txtScale = txtScale.Text;

            // リスト0番に主銘柄名の情報を設定
            scaleParamList.Add(scaleParam);

            // Second entry for the sub tab, filled by the same rules from the Sub controls.
            scaleParam = new ScaleParam();
            // 画面に合わせる
            if (rbScreenDispSub.Checked)
            {
                scaleParam.scaleCnf = rbScreenDispSub.Name;
            }
            else if (rbAllDataSub.Checked)
            {
                // データ全体に合わせる
                scaleParam.scaleCnf = rbAllDataSub.Name;
            }
            else if (rbUserCnfSub.Checked)
            {
                // ユーザー定義
                scaleParam.scaleCnf = rbUserCnfSub.Name;
            }
            // 上限値
            scaleParam.txtMax = txtMaxSub.Text;
            // 下限値
            scaleParam.txtMin = txtMinSub.Text;
            // 下限値を基準にする
            scaleParam.minBase = (cbScaleCnfSub.Checked && cbMinBaseSub.Checked);
            // 目盛設定
            scaleParam.scale = cbScaleSub.Checked;
            // 目盛幅
            scaleParam.txtScale = txtScaleSub.Text;

            // リスト1番に副銘柄名の情報を設定
            scaleParamList.Add(scaleParam);

            // チャート画面のスケール情報を設定する
            ((ChartFrm)Owner).SetScale(scaleParamList);
            // Owner must be a ChartFrm: the cast above throws InvalidCastException for any other
            // owner, and a null Owner fails on the SetScale call, in both cases before Close runs.
            Close();
        }

        /// <summary>
        /// キャンセルボタン Clickイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            // Sets the result explicitly so a ShowDialog caller gets Cancel; SetScale is not
            // called on this path.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// 上限・下限設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbScaleCnf_Click(object sender, EventArgs e)
        {
            txtMax.Enabled = rbUserCnf.Checked;
            txtMin.Enabled = rbUserCnf.Checked;
            cbMinBase.Enabled = rbUserCnf.Checked;
        }

        /// <summary>
        /// 他銘柄も同じ設定にするボタン Clickイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCnfCopy_Click(object sender, EventArgs e)
        {
            // 副銘柄に主銘柄と同じ設定を値をセットする
            rbScreenDispSub.Checked = rbScreenDisp.Checked;
            // Setting a radio to true unchecks the other Sub radios and setting false leaves them
            // alone, so after the three lines the Sub button matching the main tab's choice is the
            // one selected. Setting rbUserCnfSub fires its handler, which enables or disables the
            // sub bound boxes.
            rbAllDataSub.Checked = rbAllData.Checked;
            rbUserCnfSub.Checked = rbUserCnf.Checked;
            // Only mode, bounds and interval are copied; the reference values and the
            // base-on-lower-bound checkbox keep their sub-tab values.
            txtMaxSub.Text = txtMax.Text;
            txtMinSub.Text = txtMin.Text;
            // Fires CbScaleSub_CheckedChanged when the value changes, so txtScaleSub's enabled
            // state follows.
            cbScaleSub.Checked = cbScale.Checked;
            txtScaleSub.Text = txtScale.Text;
        }

        /// <summary>
        /// 他銘柄も同じ設定にするボタン Clickイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCnfCopySub_Click(object sender, EventArgs e)
        {
            // 主銘柄に副銘柄と同じ設定を値をセットする
            rbScreenDisp.Checked = rbScreenDispSub.Checked;
            // Mirror of BtnCnfCopy_Click in the other direction, with the same radio-group and
            // handler behaviour.
            rbAllData.Checked = rbAllDataSub.Checked;
            rbUserCnf.Checked = rbUserCnfSub.Checked;
            txtMax.Text = txtMaxSub.Text;
            txtMin.Text = txtMinSub.Text;
            cbScale.Checked = cbScaleSub.Checked;
            txtScale.Text = txtScaleSub.Text;
        }

        /// <summary>
        /// ユーザー定義 CheckedChangedイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RbUserCnf_CheckedChanged(object sender, EventArgs e)
        {
            // Runs on both check and uncheck, so the bound boxes are enabled only while user
            // definition is selected; switching away disables them but keeps their text, which OK
            // still stores.
            txtMax.Enabled = rbUserCnf.Checked;
            txtMin.Enabled = rbUserCnf.Checked;
            cbMinBase.Enabled = rbUserCnf.Checked;
        }

        /// <summary>
        /// ユーザー定義 CheckedChangedイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RbUserCnfSub_CheckedChanged(object sender, EventArgs e)
        {
            // Same as RbUserCnf_CheckedChanged, for the sub tab.
            txtMaxSub.Enabled = rbUserCnfSub.Checked;
            txtMinSub.Enabled = rbUserCnfSub.Checked;
            cbMinBaseSub.Enabled = rbUserCnfSub.Checked;
        }

        /// <summary>
        /// 目盛設定　CheckedChangedイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbScale_CheckedChanged(object sender, EventArgs e)
        {
            // OK stores txtScale's text whether or not it is enabled, next to the cbScale flag.
            txtScale.Enabled = cbScale.Checked;
        }

        /// <summary>
        /// 目盛設定　CheckedChangedイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbScaleSub_CheckedChanged(object sender, EventArgs e)
        {
            // Same as CbScale_CheckedChanged, for the sub tab.
            txtScaleSub.Enabled = cbScaleSub.Checked;
        }
    }
}
