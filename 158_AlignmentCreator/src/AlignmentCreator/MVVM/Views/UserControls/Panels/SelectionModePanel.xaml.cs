/*
 * Panel shown in selection mode. Clicking create-new sets the active UI mode to EditMode and
 * raises the UI handler's Instance. It passes the result to
 * AlignmentSetup.SetExternalEventRequest, then cancels the current selection.
 */
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using AlignmentCreator.Common;
using AlignmentCreator.Common.Modes.SelectionMode;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.EventManagement;
using AlignmentCreator.Others;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels;

/// <summary>
/// <seealso cref="UserControl" />
/// </summary>
public partial class SelectionModePanel : UserControl
{
    private AlignmentCreator.Common.Modes.SelectionMode.SelectionMode _selectionMode;

    public SelectionModePanel(AlignmentCreator.Common.Modes.SelectionMode.SelectionMode selectionMode)
    {
        _selectionMode = selectionMode;
        InitializeComponent();
    }

    private void CreateNewButton_OnClick(object sender, RoutedEventArgs e)
    {
        // sets the active UI mode SelectionMode -> EditMode
        UIControlHandler.ActiveMode = UIAlignmentModes.
            EditMode;

        // The mode is set first, so the handler raised here finds EditMode already active.
        AlignmentSetup.SetExternalEventRequest(UIControlHandler.
            Instance.Raise());
        WindowTools.CancelSelection(true);
    }

    private void CancelButton_OnClick(object sender, RoutedEventArgs e)
    {
    }
}
