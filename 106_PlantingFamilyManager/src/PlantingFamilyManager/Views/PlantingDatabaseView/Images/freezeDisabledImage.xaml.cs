/*
 * Code-behind for an image user control. Its constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.Images
{
    /// <summary>
    /// Interaction logic for freezeDisabledImage.xaml
    /// </summary>
    public partial class freezeDisabledImage : UserControl
    {
        public freezeDisabledImage()
        {
            InitializeComponent();
        }
    }
}
