/*
 * Cuts each input curve at the points where it meets a set of intersection points, then shortens
 * every piece by a fixed length at both ends. Sample is the only entry point. It feeds each curve
 * through SplitByIntersects, which calls SplitByParameters. Each resulting piece then goes through
 * TrimEnds, which picks a trimming method by curve type. Pieces too short to trim, or of a curve
 * type with no handler, become null and are dropped, so the result can hold fewer curves than the
 * input or none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveSplitter : ICurveSampler
{
    public IList<Autodesk.Revit.DB.Curve> Sample
        (IList<Autodesk.Revit.DB.Curve> curves, double length, IList<XYZ> intersects)
    {
        // A length below 1e-05 returns the same list object, unsplit and untrimmed; the
        // intersection points are ignored too.
        if (length < 1e-05)
            return curves;
        // Pieces from all curves come back in one flat list, kept in input curve order and in
        // parameter order within each curve.
        var results = curves
            .SelectMany(c => this.SplitByIntersects(c, intersects))
            .Select(c => this.TrimEnds(c, length))
            .Where(c => c != null)
            .ToList();
        return results;
    }

    private IList<Autodesk.Revit.DB.Curve> SplitByIntersects(Autodesk.Revit.DB.Curve curve, IList<XYZ> intersects)
    {
        // Works on a clone so the caller's curve keeps its bounds. Unbounded or closed curves are
        // bound to 0..2π so they have finite end parameters; a circle then covers one full turn.
        Autodesk.Revit.DB.Curve f = curve.Clone();
        if (!this.IsOpenBounded(curve))
            f.MakeBound(0, 2 * Math.PI);
        // Points that do not project onto the curve give null and are skipped; sorting lets
        // consecutive parameters form pieces in order.
        var intersectParams = intersects
            .Select(i => f.Project(i))
            .Where(i => !(i is null))
            .Select(i => i.Parameter)
            .OrderBy(p => p)
            .ToList();
        // Adding both end parameters makes the first and last pieces reach the curve ends. The
        // tolerance Distinct then merges an intersection lying on an end, so no near-zero piece is
        // made there.
        intersectParams.Insert(0, f.GetEndParameter(0));
        intersectParams.Add(f.GetEndParameter(1));
        intersectParams = intersectParams
            .Distinct(new ToleranceComparer(0.0032808398950131233))
            .ToList();
        var splitCurves = SplitByParameters(f, intersectParams);
        return splitCurves;
    }

    private bool IsOpenBounded(Autodesk.Revit.DB.Curve curve)
    {
        if (!curve.IsBound)
            return false; //the unbounded circle or line
        if (CurveExtensions.IsClosedCurve(curve))
            return false;
        return true;
    }

    private IList<Autodesk.Revit.DB.Curve> SplitByParameters(Autodesk.Revit.DB.Curve c, List<double> ps)
    {
        // Fewer than three parameters means only the two ends remain, with no interior cut, so the
        // curve is returned whole.
        if (ps.Count() < 3)
            return new List<Autodesk.Revit.DB.Curve>() { c };
        List<Autodesk.Revit.DB.Curve> curves = new List<Autodesk.Revit.DB.Curve>();
        // Parameters [0, 2, 5] give the pieces [0, 2] and [2, 5].
        for (int i = 0; i < ps.Count - 1; i++)
        {
            var start = ps[i];
            var end = ps[i + 1];
            // When MakeBound rejects a pair, that piece is skipped and leaves a gap in the output.
            try
            {
                var clone = c.Clone();
                clone.MakeBound(start, end);
                curves.Add(clone);
            }
            catch { }
        }
        return curves;
    }

    private Autodesk.Revit.DB.Curve TrimEnds(Autodesk.Revit.DB.Curve c, double length)
    {
        // With length 1, a 1.5 long piece is dropped, since at least 2 is needed to trim 1 from
        // each end.
        if (c.Length < 2.0 * length)
            return null; //clear the begin and end areas
        switch (c)
        {
            case Line line:
                return TrimLine(line, length);
            case HermiteSpline _:
            case NurbSpline _:
                return TrimSpline(c, length);
            case Arc _:
            case Ellipse _:
                return TrimByTessellation(c, length);
            default:
                return null;
        }
    }

    private Autodesk.Revit.DB.Curve TrimByTessellation(Autodesk.Revit.DB.Curve c, double length)
    {
        IList<XYZ> ps = c.Tessellate();
        var preIndex = this.FindStartIndex(ps, length);
        var nexIndex = this.FindEndIndex(ps, length);
        // The start index reaching the end index means the two trimmed ends overlap on the
        // tessellation.
        if (preIndex >= nexIndex)
            return null;
        var prePoint = ps[preIndex];
        var preParam = c.Project(prePoint).Parameter;
        var nexPoint = ps[nexIndex];
        var nexParam = c.Project(nexPoint).Parameter;
        // On arcs and ellipses the parameter can wrap past the period; adding 2π keeps the end
        // parameter after the start.
        if (nexParam < preParam)
            nexParam += 2 * Math.PI;
        var clone = c.Clone();
        clone.MakeBound(preParam, nexParam);
        return clone;
    }

    private int FindEndIndex(IList<XYZ> ps, double targetLength)
    {
        // Walks back from the last point. It returns the index of the near end of the first
        // segment whose running length exceeds the target, so the trimmed span is at most
        // targetLength. It returns 0 if the whole polyline is shorter.
        double st = 0;
        for (int i = ps.Count - 1; i > 0; i--)
        {
            st += ps[i].DistanceTo(ps[i - 1]);
            if (st <= targetLength)
                continue;
            return i;
        }
        return 0;
    }

    private int FindStartIndex(IList<XYZ> ps, double targetLength)
    {
        // With points 0.4 apart and target 1, the sums are 0.4, 0.8 and 1.2, so it returns 2, the
        // point 0.8 from the start. It returns the last index if the target is never exceeded.
        double st = 0;
        for (int i = 0; i < ps.Count - 1; i++)
        {
            st += ps[i].DistanceTo(ps[i + 1]);
            if (st <= targetLength)
                continue;
            return i;
        }
        return ps.Count - 1;
    }

    private Autodesk.Revit.DB.Curve TrimSpline(Autodesk.Revit.DB.Curve c, double length)
    {
        // Shifts the end parameters by length, so the amount removed is measured in parameter
        // units rather than along the curve.
        var pre = c.GetEndParameter(0) + length;
        var nex = c.GetEndParameter(1) - length;
        var clone = c.Clone();
        clone.MakeBound(pre, nex);
        return clone;
    }

    private Autodesk.Revit.DB.Curve TrimLine(Line line, double length)
    {
        if (!line.IsBound)
            return null;
        var up = line.GetEndPoint(0) + line.Direction * length;
        var dn = line.GetEndPoint(1) - line.Direction * length;
        // A remainder under this tolerance is dropped instead of building a near-degenerate line.
        if (up.DistanceTo(dn) < 0.0032808398950131233)
            return null;
        return Line.CreateBound(up, dn);
    }
}
