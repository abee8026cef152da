/*
 * Builds the path that scattered copies follow, shifted sideways so that it passes by the host
 * family instance. The stored path loop is sampled into points and fitted with a Hermite spline.
 * The instance's base point is then projected onto that spline. A copy of the spline, moved toward
 * the point by the perpendicular distance, is returned as a chain of straight segments. Whenever a
 * step cannot be done, the stored loop is returned unchanged; the method returns null only when
 * there is no path at all.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class CurveLoopResolver
{
    private Document _doc;
    private ArrayOptions _fmInstanceData;
    /// <summary>
    /// Normalized parameter step used for sampling, so each curve gives up to about 101 points from
    /// 0 to 1.
    /// </summary>
    private double defaultStep = 0.01;
    public CurveLoopResolver(Document doc, ArrayOptions fmInstanceData)
    {
        _doc = doc;
        _fmInstanceData = fmInstanceData;
    }
    public CurveLoop BuildTrajectoryCurveLoop()
    {
        // Null when there are no options or the path loop is null or empty; every later fallback
        // returns the loop itself.
        if (_fmInstanceData?.GetPathCurveLoop()?.Any() != true) return null;
        var splineBuilded = GetSpline(_fmInstanceData.GetPathCurveLoop(), defaultStep);
        if (splineBuilded == null) return _fmInstanceData.GetPathCurveLoop();
        var basePointPosition = XYZ.Zero;
        // In-place families use the middle of their bounding box and other instances use their
        // location point, both flattened to Z = 0. For example, a transformed min of (0,0,5) and
        // max of (4,2,9) give (2,1,0).
        if (_fmInstanceData?.GetFamilyInstance() != null && _fmInstanceData.GetFamilyInstance().IsValidObject
                && _fmInstanceData?.GetFamilyInstance()?.Symbol?.Family?.IsInPlace == true)
        {
            var bb = _fmInstanceData.GetFamilyInstance().get_BoundingBox(null);
            basePointPosition = GeometryExtensions.WithZ(bb.Transform.OfPoint(bb.Min).Add(bb.Transform.OfPoint(bb.Max)).Multiply(0.5), 0d);
        }
        else if (_fmInstanceData.GetFamilyInstance()?.IsValidObject == true && _fmInstanceData.GetFamilyInstance().Location is LocationPoint locationPoint)
            basePointPosition = GeometryExtensions.WithZ(locationPoint.Point, 0d);
        else
            return _fmInstanceData.GetPathCurveLoop();
        var projectionResult = splineBuilded.Project(basePointPosition);
        // A base point already within tolerance of the spline needs no shift, so the stored loop
        // is kept.
        if (projectionResult == null || projectionResult.Distance < UnitConstants.Tolerance)
            return _fmInstanceData.GetPathCurveLoop();
        var spline = GetSpline(basePointPosition, splineBuilded);
        if (spline?.Any() != true)
            return _fmInstanceData.GetPathCurveLoop();
        return spline;
    }
    /// <summary>
    /// Samples every curve of the loop and fits one open Hermite spline through all the samples;
    /// any exception gives null, which the caller treats as falling back to the stored loop.
    /// </summary>
    private Curve GetSpline(CurveLoop ccl, double step)
    {
        try
        {
            var mdl = new List<XYZ>();
            foreach (var curve in ccl)
                for (var param = 0d; param <= 1d; param += step)
                    mdl.Add(curve.Evaluate(param, true));
            // Consecutive curves share endpoints; dropping points that match in XY after rounding
            // to 6 decimals keeps the spline from getting repeated points.
            mdl = GeometryExtensions.DistinctByRoundedXY(mdl, 6);
            var H = HermiteSpline.Create(mdl, false);
            return H;
        }
        catch (Exception) { return null; }
    }
    /// <summary>
    /// Returns the spline moved sideways toward point, as joined line segments, or null when the
    /// projection or the segment building fails.
    /// </summary>
    private CurveLoop GetSpline(XYZ point, Curve currentSplineCurve)
    {
        var startPoint = point;
        // The point is lifted to the spline's start Z before projecting, so the foot point and
        // offset are taken at the spline's height.
        var endPoint = currentSplineCurve.Project(GeometryExtensions.WithZ(startPoint, currentSplineCurve.GetEndPoint(0).Z));
        if (endPoint == null)
            return null;
        var distance = endPoint.Distance;
        var tangent = CurveGeometryHelpers.GetCurveTangentAtPoint(endPoint.XYZPoint, currentSplineCurve, false).CrossProduct(XYZ.BasisZ);
        // Of the two horizontal normals at the foot point, the one whose step of length distance
        // lands closer to the point faces it and is ordered first.
        var orderedTangentList = new List<XYZ> { tangent, tangent.Negate() }.OrderBy(t => endPoint.XYZPoint.Add(t * distance).DistanceTo(startPoint));
        var tanWithZeroDist = orderedTangentList.First();
        var projectedPointLine = Line.CreateUnbound(endPoint.XYZPoint, tanWithZeroDist);
        var projectionResultOnReversedLine = projectedPointLine.Project(startPoint);
        // The length of the shift is the part of the point's offset that lies along the chosen
        // normal, measured on an unbound line through the foot point.
        var distanceToProjectedPoint = endPoint.XYZPoint.DistanceTo(projectionResultOnReversedLine.XYZPoint);
        // Reversing the curve flips its tangent, so tangent × Z on every sample then points to the
        // same side as the chosen normal.
        if (!tangent.IsAlmostEqualTo(tanWithZeroDist))
            currentSplineCurve = currentSplineCurve.CreateReversed();
        var evaluatedList = new List<XYZ>();
        for (var currentParam = 0d; currentParam <= 1d; currentParam += defaultStep)
            evaluatedList.Add(currentSplineCurve.Evaluate(currentParam, true));
        var lastChoordList = new List<XYZ>();
        foreach (var point10 in evaluatedList)
        {
            var pointTangent = CurveGeometryHelpers.GetCurveTangentAtPoint(point10, currentSplineCurve, false);
            // Each sample moves along its own tangent × Z, scaled by the shift length, giving an
            // offset copy rather than a translated one.
            var pointChord = pointTangent.CrossProduct(XYZ.BasisZ) * distanceToProjectedPoint;
            var resultPoint = point10.Add(pointChord);
            lastChoordList.Add(resultPoint);
        }
        if (lastChoordList.Count < 2)
            return null;
        try
        {
            var currentCurvelLoop = new CurveLoop();
            // Points closer than tolerance are removed first, because Line.CreateBound throws on
            // lines that are too short; any such failure yields null.
            lastChoordList = GeometryExtensions.RemoveClosePoints(lastChoordList, UnitConstants.Tolerance);
            for (var i = 0; i < lastChoordList.Count - 1; i++)
                currentCurvelLoop.Append(Line.CreateBound(lastChoordList[i], lastChoordList[i + 1]));
            return currentCurvelLoop;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
