/*
 * Code-behind for the expander image control; construction just loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.Images
{
    /// <summary>
    /// Interaction logic for expanderImage.xaml
    /// </summary>
    public partial class expanderImage : UserControl
    {
        public expanderImage()
        {
            InitializeComponent();
        }
    }
}
