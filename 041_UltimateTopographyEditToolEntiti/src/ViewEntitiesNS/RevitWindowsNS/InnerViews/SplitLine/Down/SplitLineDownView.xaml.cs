/*
 * WPF user control code-behind that adds no logic; the constructor only loads the paired XAML
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SplitLine.Down;

/// <summary>
/// SplitLineDownView.xaml
/// </summary>
public partial class SplitLineDownView : UserControl
{
    public SplitLineDownView()
    {
        InitializeComponent();
    }

}
