/*
 * Code-behind for the lower match-reference-surface panel; the constructor builds the elements
 * declared in its XAML through InitializeComponent, and the class adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.View;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.ViewEntities.FilterWindowNS;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.MatchReferenceSurface.Down
{
    public partial class MatchReferenceSurfaceDownView
    {
        public MatchReferenceSurfaceDownView()
        {
            InitializeComponent();
        }
    }
}
