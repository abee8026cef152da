/*
 * Code-behind for a WPF user control whose bindings point at the shared UndoRedoViewModel
 * singleton, assigned right after the XAML loads.
 */
using System.Windows.Controls;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.UndoRedoPanelNS;

/// <summary>
/// Логика взаимодействия для UndoRedoPanel.xaml
/// </summary>
public partial class UndoRedoPanel : UserControl
{
    public UndoRedoPanel()
    {
        InitializeComponent();
        DataContext = UndoRedoViewModel.Instance;
    }
}
