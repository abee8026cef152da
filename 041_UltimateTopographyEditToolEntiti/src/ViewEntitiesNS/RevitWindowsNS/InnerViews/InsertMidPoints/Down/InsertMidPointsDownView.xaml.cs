/*
 * Code-behind for a WPF UserControl whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.InsertMidPoints.Down;

/// <summary>
/// Interaction logic for InsertMidPointsDownView.xaml
/// </summary>
public partial class InsertMidPointsDownView : UserControl
{
    public InsertMidPointsDownView()
    {
        InitializeComponent();
    }
}
