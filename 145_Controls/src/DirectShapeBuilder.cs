using Autodesk.Revit.DB;

/// <summary>
/// Creates DirectShapes in the generic model category; the route topo category id is resolved
/// separately.
/// </summary>
internal sealed class DirectShapeBuilder : IDirectShapeManager {
    private Document _doc;
    private ElementId routeTopoCategoryId;
    private ElementId genericModelCategoryId = new ElementId(BuiltInCategory.OST_GenericModel);
    public DirectShapeBuilder() {
    }

}
