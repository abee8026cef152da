using Autodesk.Revit.DB;

internal interface IGeometryMatcher
{
    bool IsMatch(XYZ p0);
    bool IsMatch(ElementId p0);
    /// <summary>
    /// Checks a point, an element id or a geometry object.
    /// </summary>
    bool IsMatch(GeometryObject p0);
}
