/*
 * Code-behind for the geometry image control; its constructor only loads the markup.
 */
using System.Windows;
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
