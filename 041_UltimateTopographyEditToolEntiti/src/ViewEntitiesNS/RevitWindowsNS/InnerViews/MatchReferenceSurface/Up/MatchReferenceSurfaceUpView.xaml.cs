/*
 * Code-behind for a WPF user control whose only work is loading its markup through
 * InitializeComponent when it is constructed.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.MatchReferenceSurface.Up;

/// <summary>
///     Interaction logic for MatchReferenceSurfaceUpView.xaml
/// </summary>
public partial class MatchReferenceSurfaceUpView : UserControl
{
    public MatchReferenceSurfaceUpView()
    {
        InitializeComponent();
    }
}
