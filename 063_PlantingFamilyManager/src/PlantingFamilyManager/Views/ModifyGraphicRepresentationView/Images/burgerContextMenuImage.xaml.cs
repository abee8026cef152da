/*
 * Code-behind for a user control whose constructor only calls InitializeComponent to build its
 * content from markup; it holds no state or logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Images
{
    /// <summary>
    /// Logique d'interaction pour burgerContextMenuImage.xaml
    /// </summary>
    public partial class burgerContextMenuImage : UserControl
    {
        public burgerContextMenuImage()
        {
            InitializeComponent();
        }
    }
}
