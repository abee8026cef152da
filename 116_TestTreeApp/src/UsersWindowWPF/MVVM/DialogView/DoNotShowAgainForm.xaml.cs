/*
 * Code-behind for a yes/no dialog. The answer is stored in the window's Tag property, where the
 * caller can read it after the window closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace TestTreeApp.UsersWindowWPF.MVVM.DialogView
{
    /// <summary>
    /// Логика взаимодействия для DoNotShowAgainForm.xaml
    /// </summary>
    public partial class DoNotShowAgainForm : Window
    {
        public DoNotShowAgainForm()
        {
            InitializeComponent();
        }

        private void OkButton(object sender, RoutedEventArgs e)
        {
            // OK sets Tag to true and Cancel sets it to false. If the window is closed any other
            // way, Tag keeps whatever value it already had.
            Tag = true;
            Close();
        }

        private void CancelButton(object sender, RoutedEventArgs e)
        {
            Tag = false;
            Close();
        }
    }
}
