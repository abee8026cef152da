/*
 * Closes small gaps in a chain of curves, with the last curve wrapping round to the first. Each
 * curve whose end lies near the next curve's start is rebuilt to end exactly there: lines as
 * straight lines, other curves as Hermite splines through their tessellated points plus the new
 * end.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.MultiCurveNS;

namespace InsertCivilData.Entities.CurveEndsMergerNS;

internal class CurveEndMerger : ICurveEndsMerger
{
    public CurveEndMerger()
    {
    }

    public IList<CivilCurve> MergeEnds(IList<CivilCurve> curves, double maxDistance)
    {
        // Works on a copy, so the caller's list is left as given. Null entries and null curves are
        // skipped and kept unchanged.
        var list = new List<CivilCurve>(curves);

        for (var i = 0; i < curves.Count; i++)
        {
            var civilCurve = list[i];
            if (civilCurve is null) continue;
            if (civilCurve.Curve is null) continue;

            var endPoint = civilCurve.Curve.GetEndPoint(1);
            var index = i == list.Count - 1 ? 0 : i + 1;
            var nextCivilCurve = list[index];
            
            if (nextCivilCurve is null) continue;
            if (nextCivilCurve.Curve is null) continue;

            var startPointNext = nextCivilCurve.Curve.GetEndPoint(0);
            var distance = startPointNext.DistanceTo(endPoint);

            // Gaps under 0.00001 count as already joined, and gaps over maxDistance stay open. For
            // example, end (10,0,0), next start (10.5,0,0) and maxDistance 1 give a merge.
            if (distance < 0.00001 || distance > maxDistance) continue;

            var newCurve = CreateNewCurve(civilCurve.Curve, startPointNext);

            list[i] = new CivilCurve(newCurve);
        }

        return list;
    }

    private Curve CreateNewCurve(Curve curve, XYZ startPoint)
    {
        if (curve is Line line)
        {
            return AddPointToLine(line, startPoint);
        }

        return AddPointToCurve(curve, startPoint);
    }

    private Curve AddPointToCurve(Curve curve, XYZ startPoint)
    {
        var points = curve.Tessellate();
        points.Add(startPoint);

        var newCurve = HermiteSpline.Create(points, false);
        return newCurve;
    }

    private Curve AddPointToLine(Line line, XYZ startPoint)
    {
        var newLine = Line.CreateBound(line.GetEndPoint(0), startPoint);
        return newLine;
    }
}
