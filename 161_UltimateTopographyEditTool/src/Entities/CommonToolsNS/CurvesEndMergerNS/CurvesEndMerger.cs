/*
 * Closes gaps between consecutive curves treated as a closed loop: the end of each curve is moved
 * onto the start of the next, and the last curve wraps to the first. Gaps of 0.001 or more are
 * closed by rebuilding the curve from its tessellation. Curves already joined are kept as the same
 * objects.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CurvesEndMergerNS;

internal class CurvesEndMerger : ICurvesEndMerger
{
    public IList<Curve> MergeEnds(IList<Curve> curves)
    {
        // With fewer than two curves the input list itself is returned.
        if (curves.Count < 2) return curves;
        var newCurves = new Curve[curves.Count];
        var previous = default(Curve);
        var next = default(Curve);
        
        for (int i = 0; i < curves.Count; i += 1)
        {
            // The last curve is paired with the first, which closes the loop.
            var nextIndex = i == curves.Count - 1 ? 0 : i + 1;
            previous = curves[i];
            next = curves[nextIndex];
            
            var previousEnd = previous.GetEndPoint(1);
            var nextStart = next.GetEndPoint(0);

            if (previousEnd.DistanceTo(nextStart) < 0.001)
            {
                newCurves[i] = previous;
                continue;
            }

            previous = RebaseCurve(previous, nextStart);
            newCurves[i] = previous;
        }
        return newCurves.ToList();
    }

    /// <summary>
    /// Replaces the last tessellation point with the target start. A line tessellates to two points
    /// and so is rebuilt as a line; any longer point list becomes a non-periodic Hermite spline.
    /// </summary>
    private Curve RebaseCurve(Curve currentCurve, XYZ startPoint)
    {
        var points = currentCurve.Tessellate();
        var newPoints = points.Take(points.Count - 1).ToList().Append(startPoint).ToList();
        return CreateCurveFromPoints(newPoints);
    }

    private Curve CreateCurveFromPoints(List<XYZ> points)
    {
        if (points.Count == 2)
        {
            return CreateLineFromPoints(points);
        }
        
        return CreateHermiteSplineFrompoints(points);
    }

    private Curve CreateHermiteSplineFrompoints(List<XYZ> points)
    {
        return HermiteSpline.Create(points, false);
    }

    private Curve CreateLineFromPoints(List<XYZ> points)
    {
        return Line.CreateBound(points[0], points[1]);
    }
}
