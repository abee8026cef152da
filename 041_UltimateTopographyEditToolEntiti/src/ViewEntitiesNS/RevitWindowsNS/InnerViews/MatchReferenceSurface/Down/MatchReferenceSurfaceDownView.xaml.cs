/*
 * Code-behind for a WPF user control whose constructor only loads the XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.MatchReferenceSurface.Down
{
    public partial class MatchReferenceSurfaceDownView : UserControl
    {
        public MatchReferenceSurfaceDownView()
        {
            InitializeComponent();
        }
    }
}
