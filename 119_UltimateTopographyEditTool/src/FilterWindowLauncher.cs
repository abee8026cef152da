/*
 * Opens the filter window as a modal dialog over Revit, with a view model built from the running
 * application. The Revit main window is set as the WPF owner through its native handle so the
 * dialog can be centered on it, and ShowDialog blocks until the window closes.
 */
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.FilterWindowNS.MVVM.View;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class FilterWindowLauncher : IApplicationStarter
{
    public void StartApplication(UIApplication application)
    {
        FilterWindowViewModel viewModel = new FilterWindowViewModel(application);
        FilterWindowView view = new FilterWindowView { DataContext = viewModel };
        SetOwner(view, application);
        CenterOnOwner(view);
        view.ShowDialog();
    }

    private void SetOwner(Window window, UIApplication application)
    {
        new WindowInteropHelper(window).Owner = application.MainWindowHandle;
    }

    private void CenterOnOwner(Window window)
    {
        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
    }
}
