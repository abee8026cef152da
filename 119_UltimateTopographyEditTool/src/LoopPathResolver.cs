/*
 * Extracts the stretch of a profile between two of its points, returning both the curves and the
 * point coordinates along it. An open profile yields the single index range between the two
 * points. A closed profile has the same point instance at its first and last entries. It is walked
 * forward from each point to the other with wrap-around, and the shorter or longer of the two
 * paths is returned according to the RangeBound value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class LoopPathResolver : ICurveSplitter2
{
    public (IList<Curve> shortCurves, IList<XYZ> shortCoords) SplitCurves(IProfilePoint firstPoint, IProfilePoint secondPoint, IList<IProfilePoint> coordPoints, IList<Curve> curves, RangeBound factor)
    {
        var firstIndex = coordPoints.IndexOf(firstPoint);
        var secondIndex = coordPoints.IndexOf(secondPoint);

        // An open list has only one path, so the two indices are just ordered and factor is not
        // used.
        if (NotIsClosedCurve(coordPoints))
        {
            return GetPriorityPath(coordPoints, Math.Min(firstIndex, secondIndex), Math.Max(firstIndex, secondIndex), curves);
        }
        
        var firstListId = GetShortPathPoints(coordPoints, firstIndex, secondIndex, curves);
        var secondListId = GetShortPathPoints(coordPoints, secondIndex, firstIndex, curves);

        var firstListLength = GetSumLength(firstListId.shortCurves);

        var secondListLength = GetSumLength(secondListId.shortCurves);

        // Ties go to the second path in both cases. Example: lengths 12.0 and 8.0 return the
        // second path for Min and the first for Max.
        switch (factor)
        {
            case RangeBound.Min:

                if (firstListLength < secondListLength)
                {
                    return firstListId;
                }

                return secondListId;

            case RangeBound.Max:

                if (firstListLength > secondListLength)
                {
                    return firstListId;
                }

                return secondListId;

            default: throw new ArgumentOutOfRangeException(nameof(factor), factor, null);
        }
    }

    private double GetSumLength(IList<Curve> list)
    {
        if (!list.Any())
        {
            return 0;
        }

        return list.Sum(q => q.Length);
    }

    private (IList<Curve> shortCurves, IList<XYZ> shortCoords) GetShortPathPoints(
        IList<IProfilePoint> coordPoints,
        int firstIndex,
        int secondIndex, 
        IList<Curve> curves)
    {
        var coords = new List<XYZ>();
        var tempCurves = new List<Curve>();

        // Steps forward from firstIndex, wrapping past the last index to 0, and takes curve i at
        // each step. Example: with five points, first 3 and second 1, it visits 3, 4 and 0,
        // collecting curves 3, 4 and 0 and coords 3, 4, 0 and 1. Equal indices give one coordinate
        // and no curves.
        for (var i = firstIndex; i != secondIndex;)
        {
            var nextIndex = i == coordPoints.Count - 1 ? 0 : i + 1;
            var curve = GetOptimalCurve(curves, i);

            if (curve != null)
            {
                tempCurves.Add(curve);
            }

            coords.Add(coordPoints[i].GetXyz());

            i = nextIndex;
        }

        // The end point is added here because the loop stops before visiting it.
        coords.Add(coordPoints[secondIndex].GetXyz());

        return (tempCurves, coords);
    }

    private Curve GetOptimalCurve(IList<Curve> curves, int i)
    {
        // An index past the curve list gives null, which the caller skips, so a curve list shorter
        // than the point list simply yields fewer curves.
        if (i > curves.Count - 1)
        {
            return null;
        }

        return curves[i];
    }

    private (IList<Curve> shortCurves, IList<XYZ> shortCoords) GetPriorityPath(
        IList<IProfilePoint> coordPoints,
        int firstIndex,
        int secondIndex, 
        IList<Curve> curves)
    {
        // Points include both ends, while curves take one fewer: indices 1 and 4 give points 1 to
        // 4 and curves 1 to 3.
        var coordsXyz = 
            coordPoints.ToList().GetRange(firstIndex, secondIndex - firstIndex + 1).Select(q => q.GetXyz()).ToList();

        return (curves.ToList().GetRange(firstIndex, secondIndex - firstIndex).ToList(), coordsXyz);
    }

    private bool NotIsClosedCurve(IList<IProfilePoint> coords) =>
        !((coords.Count > 1) && (coords.First() == coords.Last()));
}
