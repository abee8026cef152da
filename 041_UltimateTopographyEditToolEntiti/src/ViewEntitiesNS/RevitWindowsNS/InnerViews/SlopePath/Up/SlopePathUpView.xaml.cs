/*
 * Code-behind for a WPF user control whose whole content is built from its paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SlopePath.Up;

/// <summary>
/// SlopePathUpView.xaml
/// </summary>
public partial class SlopePathUpView : UserControl
{
    public SlopePathUpView()
    {
        InitializeComponent();
    }

}
