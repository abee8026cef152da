/*
 * Dialog that reports its result through Tag as a (checkbox state, confirmed) tuple. The second
 * value is true from CloseForm and false from CancelForm. Closing by the title bar sets no Tag.
 */
using System.Windows;
using MultiLan;

namespace TreeAreaOutline.PlantingRegionWPF
{
    /// <summary>
    /// Логика взаимодействия для DoNotShowAgainForm.xaml
    /// </summary>
    public partial class DoNotShowAgainForm : Window
    {
        public DoNotShowAgainForm()
        {
            InitializeComponent();
            this.Icon = ResourceConfigurator.Icon;
        }

        private void CloseForm(object sender, RoutedEventArgs e)
        {
            this.Tag = (checkBox.IsChecked.Value, true);
            this.Close();
        }

        private void CancelForm(object sender, RoutedEventArgs e)
        {
            this.Tag = (checkBox.IsChecked.Value, false);
            this.Close();
        }
    }
}
