/*
 * Code-behind for a WPF user control that only loads its XAML markup through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.PointSelectionView.Down;

/// <summary>
/// Interaction logic for PointSelectionDownView.xaml
/// </summary>
public partial class PointSelectionDownView : UserControl
{
    public PointSelectionDownView()
    {
        InitializeComponent();
    }
}
