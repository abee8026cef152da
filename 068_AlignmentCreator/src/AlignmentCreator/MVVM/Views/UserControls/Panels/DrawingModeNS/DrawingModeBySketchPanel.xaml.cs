/*
 * Code-behind for a sketch drawing panel; when the mouse leaves its main grid, focus is handed
 * back to Revit through WindowTools.
 */
using AlignmentCreator.Others;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels.DrawingModeNS;
/// <summary>
/// Interaction logic for DrawingModeBySketchPanel.xaml
/// </summary>
public partial class DrawingModeBySketchPanel : UserControl
{
    public DrawingModeBySketchPanel()
    {
        InitializeComponent();
    }
    private void MainGrid_MouseLeave(object sender, MouseEventArgs e)
    {
        WindowTools.SetFocusToRevit();
    }
}
