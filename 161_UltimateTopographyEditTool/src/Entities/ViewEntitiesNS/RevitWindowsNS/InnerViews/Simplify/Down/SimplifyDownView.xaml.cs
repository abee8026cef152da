/*
 * Code-behind for a WPF user control; its constructor only loads the control's companion markup
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.Simplify.Down;

/// <summary>
/// Логика взаимодействия для SimplifyDownView.xaml
/// </summary>
public partial class SimplifyDownView : UserControl
{
    public SimplifyDownView()
    {
        InitializeComponent();
    }
}
