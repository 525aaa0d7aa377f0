/*
 * Edits one chart scale setting. The constructor copies the first entry of the given list into the
 * controls: the range mode, the upper and lower limits, the reference max and min, and the tick
 * interval. The click handlers switch inputs on and off as the selections change. OK runs
 * ValidateCheck, builds a new one-entry list and passes it to SetScale on the owner, which must be
 * a ChartFrm because of the cast. unit is kept for validation and is the low end shown in the
 * interval range message.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MessageBox = System.Windows.Forms.MessageBox;

namespace zenlezo
{
    /// <summary>
    /// スケール設定画面用のフォーム
    /// </summary>
    public partial class ScaleSubFrm : Form
    {
        /// <summary>
        ///  数値を設定する値
        /// </summary>
        private decimal unit;

        /// <summary>
        /// 上限値テキストボックスと上限値ラベルの記載を共通化
        /// </summary>
        private static readonly object txtMaxObj = "上限値";

        /// <summary>
        /// 下限値テキストボックスと下限値ラベルの記載を共通化
        /// </summary>
        private static readonly object txtMinObj = "下限値";

        /// <summary>
        /// 目盛間隔チェックボックスとテキストボックスの記載を共通化
        /// </summary>
        private static readonly object txtScaleObj = "目盛間隔";

        /// <summary>
        /// スケール設定画面用のフォーム
        /// </summary>
        /// <param name="scaleParamList">スケール値の保存リスト</param>
        /// <param name="unit">数値を設定する値</param>
        public ScaleSubFrm(List<Master.ScaleParam> scaleParamList, decimal unit)
        {
            // InitializeComponent must run first so the controls exist before values are assigned
            // to them.
            InitializeComponent();
            this.unit = unit;

            // スケール
            var scaleParam = scaleParamList[0];

            // 画面に合わせる
            rbScreenDisp.Checked = true;

            // データ全体に合わせる
            if (scaleParam.scaleCnf == rbAllData.Name)
            {
                // The radio buttons share the form as their container, so checking one clears
                // rbScreenDisp. A scaleCnf that matches neither name leaves screen-fit selected.
                rbAllData.Checked = true;
            }

            // ユーザー定義
            if (scaleParam.scaleCnf == rbUserCnf.Name)
            {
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
            // 上限値 下限値を基準にする
            cbMinBase.Checked = scaleParam.minBase;
            // 目盛間隔
            cbScale.Checked = scaleParam.scale;
            txtScale.Text = scaleParam.txtScale;

            // チェックボックス制御
            this.txtMax.Enabled = this.rbUserCnf.Checked;
            this.txtMin.Enabled = this.rbUserCnf.Checked;
            // Here cbMinBase follows cbScaleCnf, which the constructor never loads.
            // CbScaleCnf_Click later ties cbMinBase to rbUserCnf instead.
            this.cbMinBase.Enabled = this.cbScaleCnf.Checked;
            this.txtScale.Enabled = this.cbScale.Checked;
        }

        /// <summary>
        /// OK押下時の処理
        /// </summary>
        /// <param name="sender">イベント発行元</param>
        /// <param name="e">イベントハンドラ</param>
        private void BtnOk_Click(object sender, EventArgs e)
        {
            // 入力チェック
            if (!ValidateCheck(
                this.rbUserCnf
                , this.txtMax, txtMaxObj.ToString()
                , this.txtMin, txtMinObj.ToString()
                , cbScale
                , this.txtScale, txtScaleObj.ToString()
                , this.txtSmplMax, this.txtSmplMin, this.unit))
            {
                // When validation fails, the dialog stays open with the input as typed and nothing
                // is sent to the owner.
                return;
            }

            // スケール値の保存リスト生成
            var scaleParamList = new List<Master.ScaleParam>();
            // A fresh ScaleParam is built, so the object passed to the constructor is not changed
            // by this form.
            var scaleParam = new Master.ScaleParam();

            // 画面に合わせる
            if (rbScreenDisp.Checked)
            {
                scaleParam.scaleCnf = this.rbScreenDisp.Name;
            }
            // データ全体に合わせる
            else if (rbAllData.Checked)
            {
                scaleParam.scaleCnf = this.rbAllData.Name;
            }
            // ユーザー定義
            else if (rbUserCnf.Checked)
            {
                scaleParam.scaleCnf = this.rbUserCnf.Name;
            }

            // 上限値
            scaleParam.txtMax = this.txtMax.Text;
            // 下限値
            scaleParam.txtMin = this.txtMin.Text;
            // 上限値 下限値を基準にする
            scaleParam.minBase = (this.cbScaleCnf.Checked && this.cbMinBase.Checked);
            // 目盛間隔
            scaleParam.scale = this.cbScale.Checked;
            scaleParam.txtScale = this.txtScale.Text;

            // The list always holds exactly one entry, matching the constructor, which reads only
            // index 0. minBase above is stored true only when both cbScaleCnf and cbMinBase are
            // checked.
            scaleParamList.Add(scaleParam);

            // 親画面にスケール設定を戻す
            ((ChartFrm)Owner).SetScale(scaleParamList);

            // 画面を閉じる
            Close();
        }

        /// <summary>
        /// キャンセル押下時の処理
        /// </summary>
        /// <param name="sender">イベント発行元</param>
        /// <param name="e">イベントハンドラ</param>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            // The result is marked Cancel for a ShowDialog caller, and SetScale is not called on
            // this path.
            DialogResult = DialogResult.Cancel;
            // 画面を閉じる
            Close();
        }

        /// <summary>
        /// 上下限値の制御
        /// </summary>
        /// <param name="sender">イベント発行元</param>
        /// <param name="e">イベントハンドラ</param>
        private void CbScaleCnf_Click(object sender, EventArgs e)
        {
            // This handler is shared by the three radio buttons and cbScaleCnf. It makes the
            // limits and cbMinBase editable only in user-defined mode.
            txtMax.Enabled = rbUserCnf.Checked;
            txtMin.Enabled = rbUserCnf.Checked;
            cbMinBase.Enabled = rbUserCnf.Checked;
        }

        /// <summary>
        /// 目盛間隔の制御
        /// </summary>
        /// <param name="sender">イベント発行元</param>
        /// <param name="e">イベントハンドラ</param>
        private void CbScale_Click(object sender, EventArgs e)
        {
            // When the box is disabled its text is kept. Validation decides from cbScale.Checked
            // whether the interval is needed.
            txtScale.Enabled = cbScale.Checked;
        }

        /// <summary>
        /// 入力チェック
        /// </summary>
        /// <returns>問題なければ、true、エラーであれば、false</returns>
        public static bool ValidateCheck(
            RadioButton rbUserCnf,
            TextBox txtMaxObj, string maxObjNm,
            TextBox txtMinObj, string minObjNm,
            CheckBox cbScale,
            TextBox txtScaleObj, string scaleNm,
            TextBox txtSmplMaxObj,
            TextBox txtSmplMinObj,
            decimal transUnit)
        {
            // 上限値
            if (!Commons.ChkReqMnsDblMin(txtMaxObj, maxObjNm, rbUserCnf.Checked))
            {
                // The checks run in a fixed order and stop at the first failure: upper, lower,
                // lower below upper, interval, decimals, then the interval against the span.
                return false;
            }

            // 下限値
            if (!Commons.ChkReqMnsDblMin(txtMinObj, minObjNm, rbUserCnf.Checked))
            {
                return false;
            }

            // 下限値 ＜ 上限値
            if (!Commons.ChkNumMaxMin(txtMaxObj, txtMinObj.Text, maxObjNm, minObjNm, false))
            {
                // This comparison runs whatever mode is selected, not only in user-defined mode.
                return false;
            }

            // 目盛間隔
            if (!Commons.ChkReqDblMin(txtScaleObj, scaleNm, cbScale.Checked, transUnit))
            {
                return false;
            }

            // 小数チェック
            if (!Commons.ChkDecimal(txtScaleObj, scaleNm, transUnit))
            {
                return false;
            }

            // targetRange is only computed and used when cbScale is checked.
            var targetRange = 0m;

            // 目盛間隔 ＜ 上限値(下限値) 差分
            if (cbScale.Checked)
            {
                // 上限・下限設定があるとき
                if (rbUserCnf.Checked)
                {
                    // For example, an upper limit of 1000 and a lower limit of 200 give 800. An
                    // interval of 900 is rejected, while 800 passes because only a strictly
                    // greater value fails.
                    targetRange = decimal.Parse(txtMaxObj.Text) - decimal.Parse(txtMinObj.Text);
                }
                else
                {
                    // Outside user-defined mode the span comes from the read-only reference max
                    // and min. decimal.Parse needs numeric text in both boxes.
                    targetRange = decimal.Parse(txtSmplMaxObj.Text) - decimal.Parse(txtSmplMinObj.Text);
                }

                if (decimal.Parse(txtScaleObj.Text) > targetRange)
                {
                    // The range shows transUnit through targetRange with at most nine decimals and
                    // no trailing zeros, so 0.5 and 800 appear as 0.5～800.
                    _ = MessageBox.Show(string.Format("{0}は、{1}～{2}の範囲で入力して下さい。",
                            scaleNm,
                            transUnit.ToString("#0.#########"),
                            targetRange.ToString("#0.#########")),
                            "範囲チェック",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);

                    // Focus moves back to the interval box so the user can correct the value.
                    txtScaleObj.Focus();
                    return false;
                }
            }

            return true;
        }
    }
}
