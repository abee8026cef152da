/*
 * Code-behind for a WPF user control; its constructor only loads the control's companion markup
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SlopePath.Down;

/// <summary>
/// Логика взаимодействия для SlopePathDownView.xaml
/// </summary>
public partial class SlopePathDownView : UserControl
{
    public SlopePathDownView()
    {
        InitializeComponent();
    }
}
