/*
 * Mirrors a DisplayItem on a Label: setting Item moves the PropertyChanged subscription from the
 * old item to the new one and copies its Text and TextColor, later changes flow in through the
 * handler, and Dispose clears Item so the item stops holding a reference to the label.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace zenlezo
{
    /// <summary>
    /// ティッカーの表示項目(DisplayItem)を表示し、その変更に追従するラベル
    /// </summary>
    public class ItemLabel : Label
    {
        private DisplayItem _item;

        /// <summary>
        /// Leaves Item null and AutoSize at the Label default.
        /// </summary>
        public ItemLabel()
        {
        }
        public ItemLabel(DisplayItem item)
        {
            // 追加直後に幅を使うので自動サイズ
            this.AutoSize = true;
            this.Item = item;
        }

        public DisplayItem Item {
            get { return this._item; }
            set {
                if (this._item != null) {
                    this._item.PropertyChanged -= this.Item_PropertyChanged;
                }
                // Assigning null only detaches; the label keeps the last text and colour it
                // showed.
                this._item = value;
                if (this._item != null) {
                    this._item.PropertyChanged += this.Item_PropertyChanged;
                    this.Text = this._item.Text;
                    this.ForeColor = this._item.TextColor;
                }
            }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names other than Text and TextColor are ignored.
            if (e.PropertyName == "Text") {
                this.Text = this._item.Text;
            } else if (e.PropertyName == "TextColor") {
                this.ForeColor = this._item.TextColor;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                this.Item = null;
            }
            base.Dispose(disposing);
        }
    }
}
