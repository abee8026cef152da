using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IGeometryMatcher
{
    bool IsMatch(XYZ p0);
    bool IsMatch(ElementId p0);
    /// <summary>
    /// Checks a point, an element id or a geometry object.
    /// </summary>
    bool IsMatch(GeometryObject p0);
}
