using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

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
