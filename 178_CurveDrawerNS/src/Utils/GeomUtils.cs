using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace CurveDrawerNS.Utils;

/// <summary>
/// The drawer's curve-chain helpers: ordering curves into chains that meet end to start, the sets
/// of curves that touch, points on a level, and the arc and line shapes the tools build.
/// </summary>
internal static class GeomUtils
{
    /// <summary>
    /// Ends closer than this count as meeting (1 mm in feet).
    /// </summary>
    private const double JoinTolerance = 0.0032808398950131233;

    /// <summary>
    /// Orders the curves into chains: each chain starts with the first curve left and takes, at
    /// either of its ends, a curve that meets it (reversed when it meets the wrong way round).
    /// </summary>
    public static IList<IList<Curve>> OrderCurves(IList<Curve> curves)
    {
        var left = curves.Where(x => x != null).ToList();
        var chains = new List<IList<Curve>>();
        while (left.Any())
        {
            var chain = new List<Curve> { left[0] };
            left.RemoveAt(0);
            bool added = true;
            while (added)
            {
                added = false;
                for (int i = 0; i < left.Count; i++)
                {
                    var curve = left[i];
                    var start = chain[0].GetEndPoint(0);
                    var end = chain[chain.Count - 1].GetEndPoint(1);
                    if (end.DistanceTo(curve.GetEndPoint(0)) < JoinTolerance) chain.Add(curve);
                    else if (end.DistanceTo(curve.GetEndPoint(1)) < JoinTolerance) chain.Add(curve.CreateReversed());
                    else if (start.DistanceTo(curve.GetEndPoint(1)) < JoinTolerance) chain.Insert(0, curve);
                    else if (start.DistanceTo(curve.GetEndPoint(0)) < JoinTolerance) chain.Insert(0, curve.CreateReversed());
                    else continue;
                    left.RemoveAt(i);
                    added = true;
                    break;
                }
            }
            chains.Add(chain);
        }
        return chains;
    }

    /// <summary>
    /// The sets of curves that touch one another at an end, each in the order the curves came.
    /// </summary>
    public static IList<IList<Curve>> CollectConnectedSets(IList<Curve> curves)
    {
        var left = curves.Where(x => x != null).ToList();
        var sets = new List<IList<Curve>>();
        while (left.Any())
        {
            var set = new List<Curve> { left[0] };
            left.RemoveAt(0);
            for (int k = 0; k < set.Count; k++)
            {
                var touching = left.Where(x => Touch(set[k], x)).ToList();
                set.AddRange(touching);
                left.RemoveAll(touching.Contains);
            }
            sets.Add(set);
        }
        return sets;
    }

    public static bool IsOnlyOneConnectedSet(IList<Curve> curves)
    {
        return CollectConnectedSets(curves).Count == 1;
    }

    private static bool Touch(Curve a, Curve b)
    {
        if (!a.IsBound || !b.IsBound) return false;
        return new[] { a.GetEndPoint(0), a.GetEndPoint(1) }
            .Any(p => p.DistanceTo(b.GetEndPoint(0)) < JoinTolerance || p.DistanceTo(b.GetEndPoint(1)) < JoinTolerance);
    }

    /// <summary>
    /// A closed arc (a circle) rebuilt so that its parameter zero lies half way round, opposite its
    /// former start; other arcs come back unchanged.
    /// </summary>
    public static Curve MoveZeroToMiddle(Arc arc)
    {
        if (arc.IsBound && arc.GetEndPoint(0).DistanceTo(arc.GetEndPoint(1)) > JoinTolerance) return arc;
        return Arc.Create(arc.Center, arc.Radius, Math.PI, 3 * Math.PI, arc.XDirection, arc.YDirection);
    }

    public static XYZ SetElevation(XYZ point, double elevation)
    {
        return new XYZ(point.X, point.Y, elevation);
    }

    /// <summary>
    /// Lines between consecutive points; points closer than the short-curve tolerance are skipped.
    /// </summary>
    public static IEnumerable<Curve> SplitPointsAndCreateCurves(IList<XYZ> points)
    {
        for (int i = 0; i < points.Count - 1; i++)
        {
            if (points[i].DistanceTo(points[i + 1]) < JoinTolerance) continue;
            yield return Line.CreateBound(points[i], points[i + 1]);
        }
    }

    /// <summary>
    /// The line between the curve's ends when the curve is a line, or an arc so flat that its
    /// middle lies within the tolerance of that line; null otherwise.
    /// </summary>
    public static Line IsLikeLine(Curve curve)
    {
        if (curve is Line line) return line;
        if (!curve.IsBound) return null;
        var start = curve.GetEndPoint(0);
        var end = curve.GetEndPoint(1);
        if (start.DistanceTo(end) < JoinTolerance) return null;
        var chord = Line.CreateBound(start, end);
        var middle = curve.Evaluate(0.5, true);
        return chord.Distance(middle) < JoinTolerance ? chord : null;
    }
}
