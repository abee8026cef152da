/*
 * Code-behind for a XAML user control; the constructor just loads its markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.Images
{
    /// <summary>
    /// Interaction logic for modifyGeometryImage.xaml
    /// </summary>
    public partial class modifyGeometryImage : UserControl
    {
        public modifyGeometryImage()
        {
            InitializeComponent();
        }
    }
}
