/*
 * Code-behind for a WPF user control that does nothing beyond loading its markup through
 * InitializeComponent in its constructor.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.PointSelectionView.Down;

/// <summary>
///     Interaction logic for PointSelectionDownView.xaml
/// </summary>
public partial class PointSelectionDownView : UserControl
{
    public PointSelectionDownView()
    {
        InitializeComponent();
    }
}
