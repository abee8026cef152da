/*
 * A dialog that, once closed by a button, leaves in Tag a pair: the check box state, and true for
 * Yes or false for No.
 */
using System.Windows;
using TreeAreaOutline.Settings;
using TreeAreaOutline.StorageUtils;

namespace TreeAreaOutline.PlantingRegionWPF
{
    /// <summary>
    /// Interaction logic for DoNotShowAgainForm.xaml
    /// </summary>
    public partial class DoNotShowAgainForm
    {
        public DoNotShowAgainForm()
        {
            InitializeComponent();

            this.Icon = MultiLan.ResourceConfigurator.Icon;
        }

        private void YesBtn_Click(object sender, RoutedEventArgs e)
        {
            // The caller reads Tag after the window closes; closing it another way leaves Tag
            // unset.
            this.Tag = (checkBox.IsChecked.Value, true);

            this.Close();
        }

        private void NoBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Tag = (checkBox.IsChecked.Value, false);

            this.Close();
        }
    }
}
