using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// InitializeGeometry has to run before GetGeometryObjects.
/// </summary>
internal interface IGeometryFetcher
{
    void InitializeGeometry(UIApplication uiapp);

    IList<GeometryObject> GetGeometryObjects(Reference reference, ElementId id);
}
