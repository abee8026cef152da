using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Returns a lazy sequence, which may be enumerated more than once by callers.
/// </summary>
internal interface ICurveExtractor
{
    IEnumerable<Curve> ExtractCurves(GeometryObject geometryObject);
}
