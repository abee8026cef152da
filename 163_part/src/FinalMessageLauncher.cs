#region Namespaces

using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.UI;
using PlantingAreaSchedule.Entities.FinalMessageNS.MVVM.View;

#endregion

internal sealed class FinalMessageLauncher : DialogLauncherBase
{
    /// <summary>
    /// Blocks until the dialog closes. It is owned by the Revit main window so it stays in front of
    /// it.
    /// </summary>
    public void ShowFinalMessage(UIApplication uiApp, ScheduleAction messageType)
    {
        var viewModel = new ScheduleViewModel(messageType);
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
        // The Revit window handle is a native HWND, so the owner is set through
        // WindowInteropHelper and not the WPF Owner property.
        new WindowInteropHelper(window).Owner = uiApp.MainWindowHandle;
    }
}
