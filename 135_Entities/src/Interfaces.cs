/*
 * Contracts for the ramp tool. A creation context holds the selection data and draws previews, and
 * selection tools and data providers return DataFromSelection. A workflow has start, activate and
 * complete steps. Further helpers cover previews, edge styling, hiding elements in views,
 * selection filters, DirectShape creation and the current SelectionMode.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurbRampCreator.Entities;
using CurbRampCreator.Main.Selection;
using System.Collections.Generic;

internal interface IRampCreationContext
{
    void Initialize(UIApplication uiapp);
    void HandlePick(SelectionManager selectionManager, Reference refer);
    void ShowPreviewAt(XYZ point);
    void UpdateRampPreview(XYZ globalPoint, bool isFirstLeft, double leftDist, double rightDist, Curve boundaryLoop);
    void Cancel();
    DataFromSelection GetSelectedData();
    void ClearSelection();
    void SetTempData(TempDataFromSelection tempData);
}

internal interface IRampSelectionTool
{
    DataFromSelection SelectData(UIApplication uiapp, SelectionManager selectionManager);
    void Reset();
}

internal interface IDataProvider
{
    DataFromSelection ProvideData(UIApplication uiapp, SelectionManager selectionManager);
}

internal interface IRampWorkflow
{
    void StartWorkflow(UIApplication uiapp);
    void Begin();
    void Complete();
    void Activate(UIApplication uiapp);
    void Deactivate(UIApplication uiapp);
}

internal interface IPreviewController
{
    void Attach(UIApplication uiapp);
    void ShowPreview();
    void HidePreview();
}

internal interface IRampEdgeVisualizer
{
    void ApplyEdgeStyle(Curve curve, EdgePosition position);
    void HideElementInView(ElementId elementId, View view);
}

internal interface IViewElementHider
{
    void HideInViews(Document doc, IList<View> views, IList<ElementId> elementIds);
}

internal interface ISelectionFilterFactory
{
    /// <summary>
    /// The filter receives the context it reads pick data from, as HostSurfaceSelectionFilter does
    /// through its constructor.
    /// </summary>
    ISelectionFilter CreateSelectionFilter(UIDocument uidoc, IRampCreationContext context);
    bool IsAllowed(Element elem);
}

internal interface IDirectShapeCreator
{
    /// <summary>
    /// In DirectShapeCreator, this must be called before either CreateShape overload.
    /// </summary>
    void SetDocument(Document doc);
    ElementId CreateShape(IList<GeometryObject> geomObjects);
    ElementId CreateShape(GeometryObject geomObject);
}

internal interface IModeHolder
{
    SelectionMode Mode { get; set; }
}
