using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The curves of a geometry object: a curve itself, an edge's curve, the segments of a polyline,
/// the edges of a face or a solid, and the curves of an instance's geometry.
/// </summary>
internal sealed class CurveExtractor : IGeometryCurveExtractor
{
    public IEnumerable<Curve> ExtractCurves(GeometryObject geometryObject)
    {
        switch (geometryObject)
        {
            case Curve curve:
                return new[] { curve };
            case Edge edge:
                return new[] { edge.AsCurve() };
            case PolyLine polyLine:
                var points = polyLine.GetCoordinates();
                return Enumerable.Range(0, points.Count - 1)
                    .Where(i => points[i].DistanceTo(points[i + 1]) > 1e-09)
                    .Select(i => (Curve)Line.CreateBound(points[i], points[i + 1]))
                    .ToList();
            case Face face:
                return face.EdgeLoops.Cast<EdgeArray>().SelectMany(x => x.Cast<Edge>()).Select(x => x.AsCurve()).ToList();
            case Solid solid:
                return solid.Edges.Cast<Edge>().Select(x => x.AsCurve()).ToList();
            case GeometryInstance instance:
                return instance.GetInstanceGeometry().SelectMany(ExtractCurves).ToList();
            default:
                return Enumerable.Empty<Curve>();
        }
    }
}
