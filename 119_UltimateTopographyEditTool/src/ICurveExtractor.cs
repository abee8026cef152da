/// <summary>
/// Yields curves lazily from one geometry object.
/// </summary>
internal interface ICurveExtractor
{
    System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.Curve> ExtractCurves(Autodesk.Revit.DB.GeometryObject geometryObject);
}
