/*
 * Closes gaps in a list of curves treated as a closed loop, where the last curve's successor is
 * the first. When a curve's end lies at least the fixed threshold away from the next curve's
 * start, the curve is rebuilt so that it ends exactly at that start. Only the earlier curve of
 * each pair is changed.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CurvesEndMergerNS;

internal class CurvesEndMerger : ICurvesEndMerger
{
    public IList<Curve> MergeEnds(IList<Curve> curves)
    {
        // With fewer than two curves, the same list instance comes back unchanged.
        if (curves.Count < 2)
        {
            return curves;
        }
        Curve[] tempList = new Curve[curves.Count];
        for (int i = 0; i < curves.Count; i++)
        {
            // Wraps around to close the loop. With 4 curves, i=3 pairs the last curve with curve
            // 0.
            int cross = (i == curves.Count - 1) ? 0 : i + 1;
            Curve curve = curves[i]; Curve nextCurve = curves[cross];
            tempList[i] = curve;
            XYZ endPoint = curve.GetEndPoint(1);
            XYZ startPoint = nextCurve.GetEndPoint(0);
            // Gaps below the threshold are left as they are, and that curve keeps its original
            // geometry.
            if (endPoint.DistanceTo(startPoint) < 0.196850393700787)
            {
                continue;
            }
            Curve newCurve = RebaseCurve(curve, startPoint);
            tempList[i] = newCurve;
        }
        return tempList.ToList<Curve>();
    }

    private Curve RebaseCurve(Curve currentCurve, XYZ startPoint)
    {
        IList<XYZ> points = currentCurve.Tessellate();
        // Replaces the last tessellated point with the next curve's start: [A,B,C] becomes
        // [A,B,S]. A two-point tessellation becomes [A,S], which rebuilds as a Line.
        List<XYZ> newPoints = [.. (points.Take(points.Count - 1).ToList()).Append(startPoint)];
        return CreateCurveFromPoints(newPoints);
    }

    private Curve CreateCurveFromPoints(List<XYZ> points)
    {
        // Two points give a straight line. Anything longer is fitted with an open Hermite
        // spline.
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
