/*
 * Wraps a PolyLine as a reflection candidate made of straight segments. The constructor hands the
 * base class the geometry, the length summed over every consecutive vertex pair and the vertex
 * count. It keeps Line segments between neighbouring vertices and skips very short ones. Point
 * queries then pick the nearest of these segments, or the nearest point projected onto them.
 */
using CurveDrawerNS.Utils;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class PolyLineCurveProvider : ReflectionCandidate
{
    private readonly IList<Curve> _source;

    public PolyLineCurveProvider(PolyLine source)
    {
        SetGeometry(source);

        // The length counts every gap, even those too short to become segments; e.g. vertices
        // (0,0,0), (3,0,0) and (3,4,0) give 3 + 4 = 7.
        SetMeasure(GetTotalLength(source));

        _source = CreateCurves(source);

        SetIndex(source.NumberOfCoordinates);
    }

    public override XYZ ProjectPoint(XYZ point)
    {
        // A segment whose projection fails contributes null; such points get double.MaxValue as
        // their distance, so they never win over a real projection.
        List<XYZ> interception = _source
            .Select(c => InterceptZ(c, point))
            .ToList();

        //if intercept wasn't found return null
        return !ListHelper.HasValues(interception)
            ? null
            : interception
                .Select(pt => (pt, pt?.DistanceTo(point) ?? double.MaxValue))
                .Aggregate((minCt, ct) => minCt.Item2 < ct.Item2 ? minCt : ct).pt;
    }

    /// <summary>
    /// The point of the segment nearest the point; null when the segment gives none.
    /// </summary>
    private static XYZ InterceptZ(Curve curve, XYZ point)
    {
        return curve.Project(point)?.XYZPoint;
    }

    public override IList<Curve> GetCurves()
    {
        return _source;
    }

    private double GetTotalLength(PolyLine source)
    {
        int count = source.NumberOfCoordinates;
        double length = 0;
        for (int i = 0; i < count - 1; ++i)
        {
            length += source.GetCoordinate(i).DistanceTo(source.GetCoordinate(i + 1));
        }

        return length;
    }

    private IList<Curve> CreateCurves(PolyLine source)
    {
        int count = source.NumberOfCoordinates;
        var list = new List<Curve>();
        for (int i = 0; i < count - 1; ++i)
        {
            var fromPt = source.GetCoordinate(i);
            var toPt = source.GetCoordinate(i + 1);
            // Vertex pairs closer than this threshold give no segment, so Line.CreateBound never
            // receives near-coincident points.
            if (fromPt.DistanceTo(toPt) < 0.0032808398950131233)
                continue;
            var line = Line.CreateBound(fromPt, toPt);
            // Each segment keeps the polyline's graphics style.
            line.SetGraphicsStyleId(source.GraphicsStyleId);
            list.Add(line);
        }

        return list;
    }

    public Curve FindNearestCurve(XYZ point)
    {
        if (!_source.Any())
            return null;

        // Strict < keeps the earlier segment on a tie: with distances 2, 1 and 1, the second
        // segment is returned.
        return _source
            .Select(crv => (crv, crv.Distance(point)))
            .Aggregate((minCt, ct) => minCt.Item2 < ct.Item2 ? minCt : ct).crv;
    }

    public int FindNearestCurveIndex(XYZ point)
    {
        // With no segments, 0 is returned rather than an error.
        if (!_source.Any())
            return 0;

        // The index counts kept segments only, so after a skipped short gap it no longer matches
        // the vertex numbering.
        return _source
            .Select((crv, index) => (index, crv.Distance(point)))
            .Aggregate((minCt, ct) => minCt.Item2 < ct.Item2 ? minCt : ct).index;
    }
}
