/*
 * Handles events for a user control's inner PasswordBox, wired from XAML. The first click on an
 * unfocused box only focuses it, focusing selects its whole content, and pressing Return raises
 * this control's Click with the control as sender.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace zenlezo
{
    /// <summary>
    /// Interaction logic for UCRoundedCornerPasswordBox.xaml
    /// </summary>
    public partial class RoundedCornerPasswordBox : UserControl
    {
        public RoundedCornerPasswordBox()
        {
            InitializeComponent();
        }

        private void TextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var sender1 = (PasswordBox)sender;
            if (!sender1.IsFocused)
            {
                sender1.Focus();
                // Handling the press stops it from positioning the caret, which would cancel the
                // SelectAll from TextBox_GotFocus.
                e.Handled = true;
            }
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            ((PasswordBox)sender).SelectAll();
        }

        public event RoutedEventHandler Click;

        private void TextBox_KeyDown(object sender, RoutedEventArgs e) 
        {
            // The cast relies on KeyDown delivering KeyEventArgs; Click is raised only when a
            // handler is attached.
            if (((KeyEventArgs)e).Key == Key.Return && this.Click != null) 
            {
              this.Click(this, e);
            }
        }
    }
}
