/*
 * Holds a portfolio's settings and the rows used by the brand picker. PfConfig owns a BindingList
 * of PfBrand slots, and PfBrand raises PropertyChanged when its Name changes. PfMstBase is the
 * plain row bound to the category and brand lists.
 */
using System.ComponentModel;


namespace zenlezo
{
    public class PfConfig
    {
        public string Name { get; set; }
        public string DispType { get; set; }
        public BindingList<PfBrand> BrandList { get; set; } = new BindingList<PfBrand>();
    }

    public class PfBrand : INotifyPropertyChanged
    {
        /// <summary>
        /// Setting RefCode raises no notification, so bound views are not told about code changes.
        /// </summary>
        public string RefCode { get; set; }
        private string _name;
        public string Name
        {
            get { return this._name; }
            set
            {
                // Assigning an equal name returns early and raises no event.
                if (this._name == value)
                {
                    return;
                }
                this._name = value;
                this.NotifyPropertyChanged("Name");
            }
        }

        public PfBrand()
        {
        }
        public PfBrand(string refCode, string name)
        {
            this.RefCode = refCode;
            // The constructor writes the field directly, so building a brand raises no
            // PropertyChanged.
            this._name = name;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class PfMstBase
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string ParentCode { get; set; }
        public int DispOrder { get; set; }
    }
}
