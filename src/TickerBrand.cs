/*
 * Holds one registered ticker brand, adding a delivery month, its number and a price alert to the
 * master data, and raises PropertyChanged when the notifying properties change. Setting DlvmNum
 * also sets TrueDlvmNum, the user's chosen number. SetOtherDlvm shows another month without
 * touching that number, and RestoreDlvm later looks the month up again from TrueDlvmNum. Prices
 * are kept as integers scaled by Digit decimal places; PriceToValue turns text into that form and
 * AlertPrice turns it back.
 */
using System;
using System.ComponentModel;

namespace zenlezo
{
    /// <summary>
    /// ティッカー登録銘柄（設定グリッドの1行、帯の1銘柄）
    /// </summary>
    public class TickerBrand : TickerBrandMst, INotifyPropertyChanged
    {
        private int _dlvmNum;
        private string _dlvm;
        private int _alertValue;
        private TickerAlertTypes _alertType = TickerAlertTypes.None;

        public TickerBrand()
        {
        }
        public TickerBrand(TickerBrandMst obj) : base(obj)
        {
        }
        // TrueDlvmNumはDlvmNumの設定で揃う（呼び出し側で必要なら設定し直す）
        public TickerBrand(TickerBrand obj) : base(obj)
        {
            // Order matters: the Dlvm setter clears InvalidDlvm, so the flag must be copied after
            // Dlvm or it would always end up false.
            this.DlvmNum = obj.DlvmNum;
            this.Dlvm = obj.Dlvm;
            this.InvalidDlvm = obj.InvalidDlvm;
            this.AlertValue = obj.AlertValue;
            this.AlertType = obj.AlertType;
        }

        public override string BrandName {
            get { return base.BrandName; }
            set { base.BrandName = value; this.NotifyPropertyChanged("BrandName"); }
        }
        public override char DecimalCode {
            get { return base.DecimalCode; }
            set { base.DecimalCode = value; this.NotifyPropertyChanged("DecimalCode"); }
        }
        /// <summary>
        /// 限月番号（1から）。0は限月なし。設定するとユーザー指定の番号(TrueDlvmNum)も変わる
        /// </summary>
        public int DlvmNum {
            get { return this._dlvmNum; }
            // Every public assignment resets TrueDlvmNum; only SetOtherDlvm and RestoreDlvm write
            // the field directly so the user's number survives.
            set { this._dlvmNum = value; this.TrueDlvmNum = value; this.NotifyPropertyChanged("DlvmNum"); }
        }
        public int TrueDlvmNum { get; set; }
        /// <summary>
        /// 限月（yyyymm）。設定すると無効フラグは解除される
        /// </summary>
        public string Dlvm {
            get { return this._dlvm; }
            // A newly set month counts as valid again, which RestoreDlvm relies on when its lookup
            // succeeds.
            set { this._dlvm = value; this.InvalidDlvm = false; this.NotifyPropertyChanged("Dlvm"); }
        }
        public bool InvalidDlvm { get; set; }
        public bool HasDlvm {
            get { return this.DlvmNum > 0; }
        }
        /// <summary>
        /// アラート価格（表示小数桁をはずした整数値）
        /// </summary>
        public int AlertValue {
            get { return this._alertValue; }
            set { this._alertValue = value; this.NotifyPropertyChanged("AlertValue"); }
        }
        public TickerAlertTypes AlertType {
            get { return this._alertType; }
            set { this._alertType = value; this.NotifyPropertyChanged("AlertType"); }
        }
        public string AlertPrice {
            get {
                if (string.IsNullOrEmpty(this.RefCode) || this.AlertValue == 0) { return ""; }
                // Example: AlertValue 123450 with Digit 2 gives 1234.50, formatted as "N2" in the
                // current culture, e.g. "1,234.50".
                return ((decimal)this.AlertValue / Pow10(this.Digit)).ToString("N" + this.Digit);
            }
        }
        public string AlertTypeName {
            get { return string.IsNullOrEmpty(this.RefCode) ? "" : GetAlertTypeName(this.AlertType); }
        }
        /// <summary>
        /// 設定画面用の名称（例: 金 1番限(202405)）
        /// </summary>
        public string DispDetailName {
            get {
                if (string.IsNullOrEmpty(this.RefCode)) { return ""; }
                if (!this.HasDlvm) { return this.BrandName; }
                return string.Format("{0} {1}番限({2})", this.BrandName, this.DlvmNum, this.Dlvm);
            }
        }
        /// <summary>
        /// 帯の表示名（例: 金(24/05)）
        /// </summary>
        public string DispName {
            get {
                // Unlike DispDetailName, this does not check RefCode, and a month number without a
                // month string falls back to the plain name.
                if (!this.HasDlvm || string.IsNullOrEmpty(this.Dlvm)) { return this.BrandName; }
                return string.Format("{0}({1})", this.BrandName, Commons.DlvmFormatYYMM("{0}/{1}", this.Dlvm));
            }
        }
        /// <summary>
        /// 価格の小数桁数
        /// </summary>
        public int Digit {
            // DecimalCode is used as a key into Commons.DispDecpList, and the found entry's text
            // is passed to Commons.GetDigit.
            get { return Commons.GetDigit(Commons.DispDecpList[this.DecimalCode].ToString()); }
        }

        /// <summary>
        /// 先限の切替で別の限月を表示する（ユーザー指定の番号は残す）
        /// </summary>
        public void SetOtherDlvm(string dlvm, int dlvmNum)
        {
            // The backing field is written directly, so TrueDlvmNum keeps the user's number and no
            // DlvmNum change is raised; HasDlvm and the display names follow the new number.
            this._dlvmNum = dlvmNum;
            this.Dlvm = dlvm;
        }
        /// <summary>
        /// ユーザー指定の限月番号に戻す
        /// </summary>
        public void RestoreDlvm()
        {
            this._dlvmNum = this.TrueDlvmNum;
            var dlvm = TickerForm.GetDlvmFromNum(this.RefCode, this.TrueDlvmNum);
            // When no month exists for the number, the old Dlvm string stays and only InvalidDlvm
            // is set.
            if (string.IsNullOrEmpty(dlvm)) {
                this.InvalidDlvm = true;
            } else {
                this.Dlvm = dlvm;
            }
        }

        public static string GetAlertTypeName(TickerAlertTypes type)
        {
            switch (type) {
                case TickerAlertTypes.Upper: return "以上";
                case TickerAlertTypes.Lower: return "以下";
                default: return "なし";
            }
        }
        /// <summary>
        /// 入力価格を整数値にする（例: "1234.5", 2桁 → 123450）。空や数値以外は0
        /// </summary>
        public static int PriceToValue(string text, int digit)
        {
            decimal price;
            if (!decimal.TryParse(text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out price)) {
                return 0;
            }
            // The cast truncates toward zero, so "1234.567" with 2 digits gives 123456; a result
            // beyond the int range makes the cast throw OverflowException.
            return (int)(price * Pow10(digit));
        }
        private static decimal Pow10(int digit)
        {
            decimal r = 1;
            // A digit of zero or less leaves r at 1, so values are not scaled.
            for (int i = 0; i < digit; i++) { r *= 10; }
            return r;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
