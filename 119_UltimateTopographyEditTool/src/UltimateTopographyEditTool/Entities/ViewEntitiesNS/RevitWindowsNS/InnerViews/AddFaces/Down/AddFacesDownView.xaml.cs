/*
 * Code-behind for the lower add-faces panel; the constructor only loads its XAML through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddFaces.Down
{
    public partial class AddFacesDownView
    {
        public AddFacesDownView()
        {
            InitializeComponent();
        }  
    }
}
