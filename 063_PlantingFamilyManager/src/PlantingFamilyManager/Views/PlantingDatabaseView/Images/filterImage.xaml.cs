/*
 * Code-behind for an image user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.Images
{
    public partial class filterImage : UserControl
    {
        public filterImage()
        {
            InitializeComponent();
        }
    }
}
