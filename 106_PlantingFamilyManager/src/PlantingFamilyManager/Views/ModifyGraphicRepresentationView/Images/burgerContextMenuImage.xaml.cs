/*
 * Code-behind for a user control that only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Images
{
    /// <summary>
    /// Interaction logic for burgerContextMenuImage.xaml
    /// </summary>
    public partial class burgerContextMenuImage : UserControl
    {
        public burgerContextMenuImage()
        {
            InitializeComponent();
        }
    }
}
