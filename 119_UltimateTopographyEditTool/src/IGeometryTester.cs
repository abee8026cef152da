namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Point, element and geometry tests against one region.
/// </summary>
internal interface IGeometryTester
{
    bool IsInside(Autodesk.Revit.DB.XYZ point);
    bool IsIncluded(Autodesk.Revit.DB.ElementId elementId);
    bool Intersects(Autodesk.Revit.DB.GeometryObject geometryObject);
}
