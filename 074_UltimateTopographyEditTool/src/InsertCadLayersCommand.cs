/*
 * Acts as a selection filter: for each candidate reference it asks the registry for that
 * reference's CAD layers and lets the user pick among them in a modal dialog owned by the Revit
 * main window. A reference is accepted only when the dialog reports success, and then its chosen
 * layer ids are registered against it. References with no layers skip the dialog and fall back to
 * HasSelectedCadInTheViewPanel.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS.MVVM.View;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class InsertCadLayersCommand : ISelectionFilter2
{
    private readonly IReferenceRegistry _referenceRegistry;
    private Document _document;
    private UIApplication _uiApplication;

    public InsertCadLayersCommand(IReferenceRegistry referenceRegistry)
    {
        _referenceRegistry = referenceRegistry;
    }

    public bool AllowSelection(UIApplication uiApplication, Reference reference)
    {
        SetUp(uiApplication);

        IList<CadLayerItem> cadDialogs = GetCadDialogs(reference);    
        // With no layers for this reference, the dialog is skipped and the answer comes from the
        // panel check alone.
        if (!cadDialogs.Any()) return HasSelectedCadInTheViewPanel();
        LayerSelectionViewModel cadListDialog = new LayerSelectionViewModel(cadDialogs);

        InsertCadLayersView insertCadLayersView = new InsertCadLayersView();

        insertCadLayersView.DataContext = cadListDialog;

        SetUpDialog(insertCadLayersView, uiApplication);

        insertCadLayersView.WindowStartupLocation = WindowStartupLocation.CenterOwner;

        insertCadLayersView.ShowDialog();

        if (!cadListDialog.IsSucceed) return false;

        IList<ElementId> elementIds = cadListDialog.GetSelectedLayerIds;
        _referenceRegistry.RegisterReference(reference, elementIds);

        return true;
    }

    private void SetUpDialog(Window insertCadLayersView, UIApplication uiApplication)
    {
        WindowInteropHelper windowsInteropHelper = new WindowInteropHelper(insertCadLayersView);
        // Making the Revit main window the owner keeps the dialog in front of Revit and gives
        // CenterOwner a window to center on. It therefore has to be set before ShowDialog.
        windowsInteropHelper.Owner = uiApplication.MainWindowHandle;
    }

    private IList<CadLayerItem> GetCadDialogs(Reference reference)
    {
        return _referenceRegistry.FindCadLayers(reference);
    }

    private void SetUp(UIApplication uiApplication)
    {
        _document = uiApplication.ActiveUIDocument.Document;
        _uiApplication = uiApplication;
    }
}
