/*
 * Shows the conversion options as a modal WPF dialog on top of Revit and returns the context the
 * user settled on. SetApplication must run first, because building the context and setting the
 * window owner both read the stored application. The dialog's owner is set to Revit's main window,
 * and it opens at the point WindowProvider gives. ShowDialog blocks until the dialog closes, after
 * which the view model supplies the result.
 */
using System.Windows;
using System.Windows.Interop;
using static NordeZa.InterfaceTools.WindowTools;
using Autodesk.Revit.UI;
using FloorToToposolidConverter.Entities.DialogWindowNS.MVVM.View;

internal sealed class ToposolidOptionsCommand : ExternalCommandBase
{
    private readonly CommandBuilder _commandBuilder;
    private UIApplication _uiApp;

    public ToposolidOptionsCommand(CommandBuilder commandBuilder)
    {
        _commandBuilder = commandBuilder;
    }

    public ConversionContext ShowOptionsDialog(UIApplication uiapp)
    {
        SetApplication(uiapp);
        FloorViewModel viewModel = new FloorViewModel(CreateContext());
        ToposolidOptionsView view = new ToposolidOptionsView() { DataContext = viewModel };
        SetOwner(view);
        SetLocation(view);
        view.ShowDialog();
        return viewModel.GetResult();
    }

    private ConversionContext CreateContext()
    {
        // The initial context is built from the active document.
        return _commandBuilder.Build(_uiApp.ActiveUIDocument.Document);
    }

    private void SetLocation(Window window)
    {
        System.Drawing.Point location = WindowProvider.GetLocationPoint(_uiApp);
        // Manual startup location makes WPF use the Top and Left values below instead of its own
        // placement.
        window.WindowStartupLocation = WindowStartupLocation.Manual;
        window.Top = location.Y;
        window.Left = location.X;
    }

    private void SetOwner(Window window)
    {
        WindowInteropHelper interopHelper = new WindowInteropHelper(window);
        interopHelper.Owner = _uiApp.MainWindowHandle;
    }

    private void SetApplication(UIApplication uiapp)
    {
        _uiApp = uiapp;
    }
}
