/*
 * Sketch-drawing panel whose only behaviour is returning focus to Revit through
 * WindowTools.SetFocusToRevit whenever the mouse leaves it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlignmentCreator.Others;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels.DrawingModeNS;

/// <summary>
/// Панель создания трассы по эскизу.
/// </summary>
public partial class DrawingModeBySketchPanel : UserControl
{
    public DrawingModeBySketchPanel()
    {
        InitializeComponent();
    }

    private void OnMouseLeave(object a, MouseEventArgs b)
    {
        WindowTools.SetFocusToRevit();
    }
}
