/*
 * Shows the display-style dialog modally over the Revit main window and reports whether the user
 * confirmed it; the parameterless IsEnabled later reads the checked state of the last dialog's
 * view model and gives false if no dialog has been shown.
 */
using System.Windows.Interop;
using ColorAnalyseCommonSchemas.Entities.ViewDisplayStyleManagerNS.DisplayStyleViewNS.MVVM.View;

internal sealed class DisplayStyleCommand : IFeatureToggle
{
    DialogViewModel _viewModel;
    public bool IsEnabled(Autodesk.Revit.UI.UIApplication uIApp)
    {
        _viewModel = new DialogViewModel();
        var win = new DisplayStyleWindow { DataContext = _viewModel, WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen };
        new WindowInteropHelper(win) { Owner = uIApp.MainWindowHandle };
        win.ShowDialog();
        return _viewModel.IsOkPressed();
    }
    public bool IsEnabled()
    {
        return _viewModel?.IsChecked ?? false;
    }
}
