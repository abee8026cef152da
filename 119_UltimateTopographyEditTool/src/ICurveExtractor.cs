namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Yields curves lazily from one geometry object.
/// </summary>
internal interface ICurveExtractor
{
    System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.Curve> ExtractCurves(Autodesk.Revit.DB.GeometryObject geometryObject);
}
