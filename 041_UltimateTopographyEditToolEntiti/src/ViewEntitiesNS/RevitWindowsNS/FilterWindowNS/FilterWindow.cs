/*
 * Opens the filter dialog over Revit: it creates a view model from the UI application, binds it to
 * a new view, makes Revit's main window the owner, centers it there and shows it modally.
 */
using Autodesk.Revit.UI;
using System.Windows;
using System.Windows.Interop;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.FilterWindowNS.MVVM.View;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.FilterWindowNS.MVVM.ViewModel;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.FilterWindowNS;

/// <summary>
/// Обертка окна фильтров
/// </summary>
internal class FilterWindow : IFilterWindow
{
    public void Show(UIApplication uiApplication)
    {
        FilterWindowView window;
        FilterWindowViewModel vm = new FilterWindowViewModel(uiApplication);
        window = new FilterWindowView { DataContext = vm };
        // The owner has to be set before showing, because centering on the owner needs that window
        // as its reference.
        SetRevitAsFather(window, uiApplication);
        SetStartUpLocation(window);
        // ShowDialog blocks the caller until the window closes.
        window.ShowDialog();
    }
    /// <summary>
    /// Сетит родителя для окна
    /// </summary>
    /// <param name="view"></param>
    /// <param name="uiApplication"></param>
    private void SetRevitAsFather(Window view, UIApplication uiApplication)
    {
        // Revit's main window is a raw Win32 handle, not a WPF Window, so the owner is assigned
        // through WindowInteropHelper.
        new WindowInteropHelper(view).Owner = uiApplication.MainWindowHandle;
    }
    /// <summary>
    /// Сетит стартовую локацию
    /// </summary>
    /// <param name="view"></param>
    private void SetStartUpLocation(Window view)
    {
        view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
    }
}
