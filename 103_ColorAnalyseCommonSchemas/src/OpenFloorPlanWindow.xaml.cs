/*
 * Shows the open-floor-plan window modally, centred on screen and owned by Revit's main window,
 * and returns whether its view model reports that OK was pressed.
 */
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.OpenFloorPlanViewNS.MVVM.View;


internal sealed class FloorPlanDialogRunner : EditPermissionChecker
{
    public bool ShowFloorPlanDialog(UIApplication app)
    {
        var vm = new ConfirmDialogViewModel();
        var window = new OpenFloorPlanWindow
        {
            DataContext = vm,
            WindowStartupLocation = WindowStartupLocation.CenterScreen
        };

        new WindowInteropHelper(window).Owner = app.MainWindowHandle;
        window.ShowDialog();

        return vm.IsOkPressed();
    }
}
