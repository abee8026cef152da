/*
 * Code-behind for a WPF user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddFaces.Down
{
    public partial class AddFacesDownView : UserControl
    {
        public AddFacesDownView()
        {
            InitializeComponent();
        }
    }
}
