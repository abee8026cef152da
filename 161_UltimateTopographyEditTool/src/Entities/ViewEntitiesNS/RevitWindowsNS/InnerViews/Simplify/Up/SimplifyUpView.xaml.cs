/*
 * Code-behind for a WPF user control whose constructor only loads the companion markup via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.Simplify.Up;

/// <summary>
/// Логика взаимодействия для SimplifyUpView.xaml
/// </summary>
public partial class SimplifyUpView : UserControl
{
    public SimplifyUpView()
    {
        InitializeComponent();
    }
}
