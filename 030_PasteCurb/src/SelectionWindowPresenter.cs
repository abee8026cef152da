/*
 * Opens the selection window: marks the user as the Esc sender, attaches a main view model for the
 * Revit application, sets the window's owner and shows it.
 */
using Autodesk.Revit.UI;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Enumerations;
using PasteCurb.Entities.SelectionWindowNS;
using PasteCurb.Entities.SelectionWindowNS.MainWindow.View;
using PasteCurb.Entities.SelectionWindowNS.MainWindow.ViewModel;

internal sealed partial class SelectionWindowPresenter : ISelectionWindow
{
    public void Show(UIApplication app)
    {
        CurrentState.EscSender = EscSender.User;
        var selectWindow = new SelectWindow();
        MainViewModelManager.SetViewModel(selectWindow, app);
        SetOwner(app, selectWindow);
        selectWindow.Show();
    }
}
