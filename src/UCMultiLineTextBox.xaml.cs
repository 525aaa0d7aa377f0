using System.Windows.Controls;

namespace zenlezo
{
    /// <summary>
    /// Interaction logic for UCMultiLineTextBox.xaml
    /// </summary>
    public partial class MultiLineTextBox : UserControl
    {
        /// <summary>
        /// Enter inserts new lines here. No Click is raised.
        /// </summary>
        public MultiLineTextBox()
        {
            InitializeComponent();
        }
    }
}
