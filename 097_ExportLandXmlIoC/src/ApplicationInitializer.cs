namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using System.Reflection;
using LicenseManager;
using Autodesk.Revit.UI;
using ExportLandXmlIoC.Entities.RevitWindowNS.MVVM.View;

internal sealed class ApplicationInitializer : Pickers
{
    private readonly ExportPathStore _labelProvider;
    private readonly ModelUpdater _stateStore;

    public ApplicationInitializer(ExportPathStore labelProvider, ModelUpdater stateStore)
    {
        _labelProvider = labelProvider;
        _stateStore = stateStore;
    }

    /// <summary>
    /// Begins the licence session that the controller ends (Cancel, or Run and Finish), then opens the selection window
    /// (modeless) on the selection mode kept with the document: its view model is the selection state the controller
    /// reads, and the window counts as active until it is closed.
    /// </summary>
    public void Run(UIApplication uiapp)
    {
        EnvLicenseManagerProvider.GetInstance().Menu(uiapp, Assembly.GetExecutingAssembly().Location);
        var viewModel = new ExportViewModel(uiapp, _labelProvider, _stateStore.GetSelectionType(uiapp.ActiveUIDocument.Document));
        SelectionState.SetState(viewModel);
        DependencyContainer.GetCurrentState().IsMainWindowActive = true;
        new SelectionWindow { DataContext = viewModel }.Show();
    }
}
