using Autodesk.Revit.DB;

/// <summary>
/// Returns a lazy sequence, which may be enumerated more than once by callers.
/// </summary>
internal interface ICurveExtractor
{
    IEnumerable<Curve> ExtractCurves(GeometryObject geometryObject);
}
