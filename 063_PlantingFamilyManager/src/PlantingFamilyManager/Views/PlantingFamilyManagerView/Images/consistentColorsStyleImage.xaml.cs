/*
 * Code-behind for a XAML user control; the constructor only loads the markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.Images
{
    /// <summary>
    /// Interaction logic for consistentColorsStyleImage.xaml
    /// </summary>
    public partial class consistentColorsStyleImage : UserControl
    {
        public consistentColorsStyleImage()
        {
            InitializeComponent();
        }
    }
}
