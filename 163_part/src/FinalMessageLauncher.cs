/*
 * Shows the final message window as a modal dialog, with a view model built from the given
 * schedule mode as its data context. The window is owned by Revit's main window through its native
 * handle and opens centered on the screen. ShowDialog blocks until the window is closed.
 */
#region Namespaces

using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.UI;
using PlantingAreaSchedule.Entities.FinalMessageNS.MVVM.View;

#endregion

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class FinalMessageLauncher : IScheduleActionRunner
{
    public void ShowFinalMessage(UIApplication uiApp, ScheduleMode messageType)
    {
        var viewModel = new CategoryFilterViewModel(messageType);
        var view = new FinalMessageView { DataContext = viewModel };
        SetOwner(view, uiApp);
        CenterOnScreen(view);

        view.ShowDialog();
    }


    private void CenterOnScreen(Window window)
    {
        window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
    }

    private void SetOwner(Window window, UIApplication uiApp)
    {
        new WindowInteropHelper(window).Owner = uiApp.MainWindowHandle;
    }
}
