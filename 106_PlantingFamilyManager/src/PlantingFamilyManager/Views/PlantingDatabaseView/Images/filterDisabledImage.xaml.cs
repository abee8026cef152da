/*
 * Code-behind for an image user control. Its constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.Images
{
    /// <summary>
    /// Interaction logic for filterDisabledImage.xaml
    /// </summary>
    public partial class filterDisabledImage : UserControl
    {
        public filterDisabledImage()
        {
            InitializeComponent();
        }
    }
}
