/// <summary>
/// Point, element and geometry tests against one region.
/// </summary>
internal interface IGeometryTester
{
    bool IsInside(Autodesk.Revit.DB.XYZ point);
    bool IsIncluded(Autodesk.Revit.DB.ElementId elementId);
    bool Intersects(Autodesk.Revit.DB.GeometryObject geometryObject);
}
