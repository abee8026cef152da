/*
 * Code-behind for an image user control; the constructor only loads its XAML markup.
 */
using System.Windows;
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
