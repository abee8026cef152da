/*
 * Geometry helpers for the wall tool: a tolerant 2D segment intersection, plus routines that
 * order, group, grow and merge Revit curves meeting end to start. TryIntersectPoints first settles
 * shared endpoints, then defers to CurveData.TryIntersect, and in extend mode falls back to
 * endpoint-on-segment tests. ChainCurves reorders a list in place so each curve starts where the
 * previous one ends, which is the order CreateCurveLoops reads when it splits the list into loops
 * at gaps.
 */
using ArrangeWalls.Common.CurvesUtils;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using Point = System.Windows.Point;

internal static class CurveGeometry
{
    /// <summary>
    /// Public and mutable, so a change affects every later call of TryIntersectPoints,
    /// CreateCurveLoops and JoinCurves.
    /// </summary>
    public static double Tolerance = 1e-06;

    public static bool TryIntersectPoints(Point a, Point b, Point c, Point d, out Point res, bool extend)
    {
        res = default(Point);
        try
        {
            // Segments sharing an endpoint meet there; that point is returned only in extend mode,
            // and without extend a shared endpoint is reported as no intersection.
            if (GeometryExtensions.IsNear(a, c, Tolerance) || GeometryExtensions.IsNear(a, d, Tolerance))
            {
                if (!extend)
                {
                    return false;
                }

                res = a;
                return true;
            }

            if (GeometryExtensions.IsNear(b, c, Tolerance) || GeometryExtensions.IsNear(b, d, Tolerance))
            {
                if (!extend)
                {
                    return false;
                }

                res = b;
                return true;
            }

            var xb = new CurveData(a, b);
            var ab = new CurveData(c, d);
            var hasIntersect = xb.TryIntersect(ab, out res, extend);
            // In extend mode a miss may still be a touch or a collinear overlap, so each endpoint
            // is tested against the other segment within Tolerance; the first match in the order
            // a, b, c, d is returned.
            if (!hasIntersect && extend)
            {
                if (GeometryExtensions.IsPointOnSegment(ab, a, Tolerance))
                {
                    res = a;
                    return true;
                }
                if (GeometryExtensions.IsPointOnSegment(ab, b, Tolerance))
                {
                    res = b;
                    return true;
                }
                if (GeometryExtensions.IsPointOnSegment(xb, c, Tolerance))
                {
                    res = c;
                    return true;
                }
                if (GeometryExtensions.IsPointOnSegment(xb, d, Tolerance))
                {
                    res = d;
                    return true;
                }
            }
            return hasIntersect;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// 将首尾相接的曲线按顺序排列
    /// </summary>
    /// <param name="curves"></param>
    public static List<Curve> ChainCurves(List<Curve> curves)
    {
        if (curves.Count.Equals(0) || curves.Count.Equals(1))
        {
            return curves;
        }

        // Revit lengths are in feet, so 1/12 is an inch and this is a sixteenth of an inch, about
        // 0.0052 ft.
        var minDist = 1.0 / 12 / 16;
        var firstReversed = false;

        // The first later curve whose start or end lies within minDist of curve i's end moves into
        // slot i+1, reversed if its end matched; reversed only records that a successor was found.
        for (int i = 0; i < curves.Count; i++)
        {
            var reversed = false;

            var pE = curves[i].GetEndPoint(1);
            for (int j = i + 1; j < curves.Count; j++)
            {
                var pNext = curves[j].GetEndPoint(0);
                var d = pNext.DistanceTo(pE);
                if (minDist > d)
                {
                    if (i + 1 != j)
                    {
                        var tmp = curves[i + 1];
                        curves[i + 1] = curves[j];
                        curves[j] = tmp;
                    }
                    reversed = true;
                    break;
                }
                pNext = curves[j].GetEndPoint(1);
                d = pNext.DistanceTo(pE);
                if (minDist > d)
                {
                    if (i + 1 == j)
                    {
                        curves[i + 1] = curves[j].CreateReversed();
                    }
                    else
                    {
                        var tmp = curves[i + 1];
                        curves[i + 1] = curves[j].CreateReversed();
                        curves[j] = tmp;
                    }
                    reversed = true;
                    break;
                }
            }

            // If the first curve leads nowhere it is reversed once and i reset, so slot 0 is
            // retried from its other end. Example: A(1→0), B(1→2): A's end 0 matches nothing, A
            // becomes 0→1, and on the retry B's start 1 matches.
            if (i.Equals(0) && !reversed && !firstReversed)
            {
                curves[i] = curves[i].CreateReversed();
                firstReversed = true;
                i--;
                continue;
            }
        }

        return curves;
    }

    /// <summary>
    /// 将首尾相连的曲线依次分组为曲线环
    /// </summary>
    /// <param name="curves"></param>
    /// <returns></returns>
    public static IEnumerable<CurveLoop> CreateCurveLoops(List<Curve> curves)
    {
        // An empty list still yields one empty loop.
        var curLoop = new CurveLoop();

        foreach (var item in curves)
        {
            var curve = item;
            if (curLoop.Any())
            {
                var curPre = curLoop.Last();
                if (curPre.GetEndPoint(1).DistanceTo(curve.GetEndPoint(0)) < Tolerance)
                {
                }
                else if (curPre.GetEndPoint(1).DistanceTo(curve.GetEndPoint(1)) < Tolerance)
                {
                    curve = curve.CreateReversed();
                }
                else
                {
                    // A curve that meets the loop's end in neither direction closes the current
                    // loop and starts the next one.
                    yield return curLoop;
                    curLoop = new CurveLoop();
                }
            }

            curLoop.Append(curve);
        }

        yield return curLoop;
    }

    /// <summary>
    /// 从集合中取出一条与链首或链尾相连的曲线接到链上
    /// </summary>
    /// <param name="ciSet">待连接的曲线集合</param>
    /// <param name="intersectLine">曲线链</param>
    /// <returns></returns>
    public static bool AppendConnectedCurve(List<Curve> ciSet, List<Curve> intersectLine)
    {
        // First and Last throw on an empty chain, so it must already hold at least one curve.
        var frontElement = intersectLine.First();
        var lastElement = intersectLine.Last();
        // Removing from ciSet inside the foreach is always followed by a return, so the
        // enumeration never continues after the change. Curves are never reversed: only an item
        // starting at the chain's end or ending at its start is taken.
        foreach (var item in ciSet)
        {
            var distance = lastElement.GetEndPoint(1).DistanceTo(item.GetEndPoint(0));
            if (distance < UnitConversion.FeetPerMillimetre)
            {
                intersectLine.Add(item);
                ciSet.Remove(item);
                return true;
            }
            distance = frontElement.GetEndPoint(0).DistanceTo(item.GetEndPoint(1));
            if (distance < UnitConversion.FeetPerMillimetre)
            {
                intersectLine.Insert(0, item);
                ciSet.Remove(item);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Joins two arcs of one circle that follow each other into one arc through their shared
    /// point; for other curves result is null.
    /// </summary>
    public static bool JoinCurves(Curve first, Curve second, out Curve result)
    {
        result = null;
        // Centers are compared with IsAlmostEqualTo's default tolerance, radii and the shared
        // point with Tolerance; a pair where b ends at a's start is not joined.
        if (first is Arc a && second is Arc b && a.Center.IsAlmostEqualTo(b.Center) && System.Math.Abs(a.Radius - b.Radius) < Tolerance
            && a.GetEndPoint(1).DistanceTo(b.GetEndPoint(0)) < Tolerance)
        {
            // The shared point is passed as the point on the arc, which picks the side of the
            // circle the two arcs cover.
            result = Arc.Create(a.GetEndPoint(0), b.GetEndPoint(1), a.GetEndPoint(1));
        }

        return result != null;
    }
}
