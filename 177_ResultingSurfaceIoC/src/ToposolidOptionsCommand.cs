using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.DialogWindowNS.MVVM.View;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Shows the view <see cref="ToposolidOptionsView"/> next to the main window
/// and returns the choice made by the user in it.
/// </summary>
internal sealed class ToposolidOptionsCommand : ISettingsAccessor
{
    private readonly IProviderStore _rsOptionAux;
    private UIApplication _uIApplication;
    private Document _doc;
    public ToposolidOptionsCommand(IProviderStore rsOptionAux)
    {
        _rsOptionAux = rsOptionAux;
    }

    /// <summary>
    /// Order matters: the application and document must be set before the selection is loaded and
    /// the view model is built, since both read them.
    /// </summary>
    public SelectionResult GetProvider(UIApplication uiApplication)
    {
        SetApplication(uiApplication);
        var selection = LoadSelection();
        var viewModel = new LevelTypeViewModel(_doc, selection);
        var view = new ToposolidOptionsView { DataContext = viewModel };
        // Giving the dialog the main window as owner keeps it above that window while ShowDialog
        // blocks.
        SetOwner(view);
        SetLocation(view);
        view.ShowDialog();
        return viewModel.GetResult();
    }

    private SelectionResult LoadSelection()
    {
        return _rsOptionAux.LoadProvider(_uIApplication.ActiveUIDocument.Document);
    }

    private void SetLocation(Window window)
    {
        var point = NordeZa.InterfaceTools.WindowTools.WindowProvider.GetLocationPoint(_uIApplication);
        // Manual startup location is required, otherwise the Top and Left values set below are
        // ignored.
        window.WindowStartupLocation = WindowStartupLocation.Manual;
        window.Top = point.Y;
        window.Left = point.X;
    }

    private void SetOwner(Window window)
    {
        var helper = new WindowInteropHelper(window);
        helper.Owner = _uIApplication.MainWindowHandle;
    }

    private void SetApplication(UIApplication uiApplication)
    {
        _uIApplication = uiApplication;
        _doc = uiApplication.ActiveUIDocument.Document;
    }
}
