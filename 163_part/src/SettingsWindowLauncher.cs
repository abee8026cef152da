/*
 * Shows the schedule settings dialog. It loads the stored settings of the active document into a
 * view model and opens the window modally over Revit at a computed position. Once the window
 * closes, it returns whatever settings the view model builds, whatever the dialog result.
 */
using Autodesk.Revit.UI;
using PlantingAreaSchedule.Entities.SettingsWindowNS.MVVM.View;
using System.Windows;
using System.Windows.Interop;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class SettingsWindowLauncher : IContextProvider
{
    private readonly IElementStateStore settingsStorage;

    public SettingsWindowLauncher(IElementStateStore settingsStorage) => this.settingsStorage = settingsStorage;

    public ScheduleOptions ShowSettings(UIApplication uiApplication)
    {
        ScheduleOptionsViewModel settingsWindowViewModel = new ScheduleOptionsViewModel(this.settingsStorage.LoadSettings(uiApplication.ActiveUIDocument.Document));
        SettingsWindowView settingsWindowView = new SettingsWindowView()
        {
            DataContext = (object) settingsWindowViewModel
        };
        this.SetOwner((Window) settingsWindowView, uiApplication);
        this.SetLocation((Window) settingsWindowView, uiApplication);
        settingsWindowView.ShowDialog();
        return settingsWindowViewModel.BuildSettings();
    }

    private void SetLocation(Window window, UIApplication uiApplication)
    {
        System.Drawing.Point locationPoint = NordeZa.InterfaceTools.WindowTools.WindowProvider.GetLocationPoint(uiApplication);
        // With a Manual startup location, WPF uses the Left and Top set here instead of centering
        // the window.
        window.WindowStartupLocation = WindowStartupLocation.Manual;
        window.Left = locationPoint.X;
        window.Top = locationPoint.Y;
    }

    private void SetOwner(Window window, UIApplication uiApplication)
    {
        // Making Revit's main window the owner keeps the dialog above Revit and minimizes it along
        // with Revit.
        new WindowInteropHelper(window).Owner = uiApplication.MainWindowHandle;
    }
}
