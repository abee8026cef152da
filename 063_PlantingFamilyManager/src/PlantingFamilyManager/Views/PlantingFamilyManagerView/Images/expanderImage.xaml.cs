/*
 * Code-behind for a XAML user control; the constructor only loads its markup through
 * InitializeComponent.
 */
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
