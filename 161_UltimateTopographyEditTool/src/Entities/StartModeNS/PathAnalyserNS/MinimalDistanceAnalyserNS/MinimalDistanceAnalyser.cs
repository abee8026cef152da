/*
 * Extracts the stretch of a point sequence between two given points, returning the curves joining
 * them and the points as XYZ coordinates. If the first and last entries are equal, the sequence is
 * treated as a closed loop: both ways around it are walked, each is measured by its summed curve
 * length, and the shorter or longer one is returned as requested. Otherwise the slice between the
 * two indices is returned. Curve i is treated as the link from point i to point i + 1.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;


namespace UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS.MinimalDistanceAnalyserNS;

internal class MinimalDistanceAnalyser : IMinimalDistanceAnalyser
{
    public (IList<Curve> curves, IList<XYZ> points) GetPoints(ITopoPoint firstPoint, ITopoPoint secondPont,
        IList<ITopoPoint> list,
        IList<Curve> curves,
        PreliminaryPath preliminaryPath)
    {
        (IList<Curve> firstCurves, IList<XYZ> firstPoints) firstSetInformation;
        (IList<Curve> firstCurves, IList<XYZ> firstPoints) secondSetInformation;
        double firstPathLength;
        double secondPathLength;

        var firstIndex = list.IndexOf(firstPoint);
        var secondIndex = list.IndexOf(secondPont);
        var isSetClosed = this.CheckIsSetClosed(list);
        if (!isSetClosed)
        {
            return this.CollectPointsInOpenSet(list, Math.Min(firstIndex, secondIndex),
                Math.Max(firstIndex, secondIndex), curves);
        }

        firstSetInformation = this.CollectSet(list, firstIndex, secondIndex, curves);
        secondSetInformation = this.CollectSet(list, secondIndex, firstIndex, curves);

        firstPathLength = CalculateLength(firstSetInformation.firstCurves);

        secondPathLength = CalculateLength(secondSetInformation.firstCurves);

        switch (preliminaryPath)
        {
            case PreliminaryPath.Shortest:
                // When both lengths are equal, Shortest and Longest both return the second walk,
                // which runs from the second point round to the first.
                return firstPathLength < secondPathLength ? firstSetInformation : secondSetInformation;
            case PreliminaryPath.Longest:
                return firstPathLength > secondPathLength ? firstSetInformation : secondSetInformation;
            default:
                // Any other enum value throws.
                throw new ArgumentOutOfRangeException(nameof(preliminaryPath), preliminaryPath, null);
        }
    }

    private double CalculateLength(IList<Curve> firstCurves)
    {
        if (!firstCurves.Any())
        {
            return 0;
        }

        return firstCurves.Sum(x => x.Length);
    }

    /// <summary>
    /// Walks forward from firstIndex to secondIndex, adding each visited point and the curve at
    /// that index, then appends the end point. For example, first 3 and second 1 on 5 entries give
    /// points 3, 0, 1 and curves 3, 0. Indices past the end of allCurves add no curve.
    /// </summary>
    private (IList<Curve> firstCurves, IList<XYZ> firstPoints) CollectSet(IList<ITopoPoint> set, int firstIndex,
        int secondIndex,
        IList<Curve> allCurves)
    {
        var setList = new List<XYZ>();
        var curves = new List<Curve>();

        var current = firstIndex;
        while (current != secondIndex)
        {
            // Wraps to index 0 after the second-last entry, because the last entry repeats the first;
            // with 5 entries, index 3 is followed by 0.
            var next = current == set.Count - 2 ? 0 : current + 1;
            var curve = GetCurve(allCurves, current);
            if (curve != null)
            {
                curves.Add(curve);
            }

            setList.Add(set[current].XYZPoint);
            current = next;
        }

        setList.Add(set[secondIndex].XYZPoint);


        return (curves, setList);
    }

    private Curve? GetCurve(IList<Curve> curves, int i)
    {
        // An index past the end yields null, so the walk leaves out that curve.
        if (i > curves.Count - 1)
        {
            return null;
        }

        return curves[i];
    }

    private (IList<Curve> firstCurves, IList<XYZ> firstPoints) CollectPointsInOpenSet(IList<ITopoPoint> list, int min,
        int max,
        IList<Curve> curves)
    {
        // Points run from min to max inclusive and curves from min to max - 1. For example, min 1
        // and max 3 give points 1, 2, 3 and curves 1, 2.
        var range = list.ToList().GetRange(min, max - min + 1).ToList();
        var points = range.Select(s => s.XYZPoint).ToList();

        return (curves.ToList().GetRange(min, max - min).ToList(), points);
    }

    private bool CheckIsSetClosed(IList<ITopoPoint> set)
    {
        // An empty or one-entry sequence counts as closed.
        if (set.Count > 1)
        {
            return set.First() == set.Last();
        }

        return true;
    }
}
