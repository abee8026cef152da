/*
 * Window that only loads its XAML layout; its Loaded handler does nothing.
 */
using System.Windows;

namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews
{
    /// <summary>
    /// Interaction logic for UpdateCompleted.xaml
    /// </summary>
    public partial class UpdateCompleted : Window
    {
        public UpdateCompleted()
        {
            InitializeComponent();
        }

        private void UpdateComplete_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
