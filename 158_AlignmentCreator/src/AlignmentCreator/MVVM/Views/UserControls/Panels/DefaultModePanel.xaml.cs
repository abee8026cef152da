/*
 * Starting panel shown when no alignment exists. Its button opens CreateNewAlignmentWindow as a
 * modal dialog. On confirmation it stores the entered name in AlignmentSetup.PendingMessage, makes
 * drawing mode active and raises the external event through UIControlHandler.
 */
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.MVVM.Views.UserControls.Windows;
using AlignmentCreator.Others;
using Autodesk.Revit.DB;
using System.Windows;
using System.Windows.Controls;
using UIFrameworkServices;
using Window = System.Windows.Window;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels;

/// <summary>
/// Панель, которая отображается в случае, если ни одна трасса не создана.
/// </summary>
public partial class DefaultModePanel : UserControl
{
    Document _doc;
    public DefaultModePanel(Document doc)
    {
        _doc = doc;
        InitializeComponent();
    }

    /// <summary>
    /// Создание новой трассы.
    /// </summary>
    private void CreateAlignmentButtonClick(object a, RoutedEventArgs b)
    {
        try
        {
            // The main window stays disabled while the dialog is open; finally re-enables it after
            // a cancel, a success or a swallowed exception.
            UIControlHandler.Window?.Disable();

            var window = new CreateNewAlignmentWindow(_doc);
            window.ShowDialog();
            // A cancelled dialog returns before any mode or setup state changes.
            if (!window.IsOk) return;

            AlignmentSetup.PendingMessage = window.AlignmentName;

            UIControlHandler.ActiveMode = UIAlignmentModes.DrawingMode;
            AlignmentSetup.SetExternalEventRequest(UIControlHandler.Instance.Raise());

            WindowTools.CancelSelection(true);
        }
        catch { }
        finally { UIControlHandler.Window?.Enable(); }
    }
}
