/*
 * Code-behind for an image user control that only loads its XAML content.
 */
using System.Windows.Controls;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.Images
{
    public partial class filterDisabledImage : UserControl
    {
        public filterDisabledImage()
        {
            InitializeComponent();
        }
    }
}
