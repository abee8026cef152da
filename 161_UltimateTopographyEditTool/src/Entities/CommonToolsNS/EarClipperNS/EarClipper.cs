/*
 * Simplifies a closed polygon by repeatedly cutting off its largest valid ear vertex, keeping a
 * per-vertex turning-angle list in step with the vertex list. Triangulate computes the angles
 * once, then each pass asks GetIndexToRemoveByAreaRate for a candidate and RemovePoint drops it
 * and refreshes the two neighbours' angles. A candidate must turn, be unpinned, have no other
 * vertex inside or on its ear triangle, and have an ear that is not tiny against the whole area.
 * The reduced outline is returned, not a list of triangles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.EarClipperNS;

internal class EarClipper
{
    private Document _doc;

    public IList<XYZ> Triangulate(Document doc, IList<XYZ> points, HashSet<XYZ> pinnedPoints)
    {
        _doc = doc;

        // A triangle needs no reduction, so an empty list comes back here, while larger inputs
        // return their reduced vertex list.
        if (points.Count == 3) return new List<XYZ>();

        var workedPoints = new List<XYZ>(points);

        IList<double> values = CalculateValues(points);

        var i = 0;

        var area = default(double);

        // Each pass raises i and lowers the count, so 10 points give four removals and stop at 6
        // vertices (i=4, limit 6-3=3).
        while (i < workedPoints.Count - 3)
        {
            area = GeomUtils.CalculateArea(workedPoints);

            var indexToRemove = GetIndexToRemoveByAreaRate(values, workedPoints, area, pinnedPoints);

            // No vertex passed the filters, so the outline is returned as it stands.
            if (!indexToRemove.HasValue) return workedPoints;

            // Stops before a removal that would leave under 1% of the current area, for example an
            // area of 100 dropping to 0.5.
            if (GeomUtils.CalculateArea(workedPoints.Where((x, index) => index != indexToRemove.Value).ToList()) / area < 0.01) return workedPoints;

            RemovePoint(indexToRemove.Value, workedPoints, values);

            i += 1;
        }

        return workedPoints;
    }

    /// <summary>
    /// Places a text note showing each vertex's index at its position in the active view; Revit
    /// only allows this inside an open transaction.
    /// </summary>
    private void DrawTags(List<XYZ> points)
    {
        var tagIndex = 0;

        while (tagIndex < points.Count)
        {
            TextNote.Create(_doc, _doc.ActiveView.Id, points[tagIndex], 0.8, tagIndex.ToString(),
                _doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType));
            tagIndex += 1;
        }
    }

    private void RemovePoint(int indexToRemove, IList<XYZ> points, IList<double> values)
    {
        var previousIndex = 0 != indexToRemove ? indexToRemove - 1 : points.Count - 1;

        var afterIndex = indexToRemove != points.Count - 1 ? indexToRemove + 1 : 0;

        // Neighbour indices are taken before removal and shifted down when they lie after the
        // removed slot: removing index 0 of 5 turns previous 4 into 3 and next 1 into 0.
        if (previousIndex > indexToRemove) previousIndex -= 1;

        if (afterIndex > indexToRemove) afterIndex -= 1;

        points.RemoveAt(indexToRemove);

        values.RemoveAt(indexToRemove);

        // Only the two neighbours' angles change, since their adjacent edges are the ones
        // replaced.
        new List<int> { previousIndex, afterIndex }.ForEach(s => values[s] = RecalculateValueAtIndex(s, points));
    }

    private int? GetIndexToRemoveByAreaRate(IList<double> values,
        IList<XYZ> points, double area, HashSet<XYZ> pinnedPoints)
    {
        // Zero-angle, straight-through vertices are skipped; when nothing is left, FirstOrDefault
        // yields a default tuple whose index is null.
        return values.Select((s, index) => (s, (int?)index)).Where(s => s.Item1 > 0)
            .Where(x => !pinnedPoints.Contains(points[x.Item2.Value])).Where(x =>
                DoesNotContainOtherPoints(x.Item2.Value, points) &&
                AreaWithinAreaRate(x.Item2.Value, points, area)).OrderByDescending(x =>
                CalculateAreaByIndex(x.Item2.Value, points)).FirstOrDefault().Item2;
    }

    private double CalculateAreaByIndex(int index, IList<XYZ> points)
    {
        var previousIndex = 0 != index ? index - 1 : points.Count - 1;

        var previousPoint = points[previousIndex];

        var afterIndex = index == points.Count - 1 ? 0 : index + 1;

        var afterPoint = points[afterIndex];

        var point = points[index];

        return GeomUtils.CalculateArea(new List<XYZ> { previousPoint, point, afterPoint });
    }

    private bool AreaWithinAreaRate(int index, IList<XYZ> points, double area)
    {
        var currentArea = CalculateAreaByIndex(index, points);

        // Rejects ears smaller than 1/70 of the polygon: area 140 with an ear of 2.5 gives 56 and
        // passes, an ear of 1 gives 140 and fails; a zero-area ear against a positive area gives
        // infinity and fails.
        return area / currentArea < 70;
    }

    private bool DoesNotContainOtherPoints(int index, IList<XYZ> points)
    {
        var previousIndex = 0 != index ? index - 1 : points.Count - 1;

        var previousPoint = points[previousIndex];

        var afterIndex = index == points.Count - 1 ? 0 : index + 1;

        var afterPoint = points[afterIndex];

        var point = points[index];

        var curPoints = new List<XYZ> { previousPoint, point, afterPoint };

        var borders = CreateBorders(curPoints);

        // True when no other vertex lies inside the ear triangle or within 0.01 of its edges.
        return points.ToList().Except(curPoints).All(x => !IsLieInsideOrOnBorder(x, borders));
    }

    private bool IsLieInsideOrOnBorder(XYZ xyz, IList<Line> borders)
    {
        return IsLieOnBorder(xyz, borders) || IsLieInside(xyz, borders);
    }

    private bool IsLieInside(XYZ point, IList<Line> borders)
    {
        // Uses only the Z of each edge's cross product, so the test is in plan; values within
        // 0.001 count as zero, and the point is inside when all three edges give the same sign.
        return borders.Select(s => s.Direction.CrossProduct(s.GetEndPoint(0) - point).Z)
            .Select(s => Math.Abs(s) > 0.001 ? s : 0).Select(Math.Sign).Distinct().Count() == 1;
    }

    private bool IsLieOnBorder(XYZ xyz, IList<Line> borders)
    {
        return borders.Any(border => border.Distance(xyz) < 0.01);
    }

    private IList<Line> CreateBorders(IList<XYZ> curPoints)
    {
        var retVal = new List<Line>();

        for (var index = 0; index < curPoints.Count; index += 1)
        {
            // The last corner links back to the first so the three edges close the triangle.
            var nextIndex = index == curPoints.Count - 1 ? 0 : index + 1;

            retVal.Add(Line.CreateBound(curPoints[index], curPoints[nextIndex]));
        }

        return retVal;
    }

    private IList<double> CalculateValues(IList<XYZ> points)
    {
        var retVal = new List<double>();

        for (var i = 0; i < points.Count(); i += 1)
        {
            retVal.Add(RecalculateValueAtIndex(i, points));
        }

        return retVal;
    }

    private double RecalculateValueAtIndex(int index, IList<XYZ> points)
    {
        var previousIndex = 0 == index ? points.Count - 1 : index - 1;

        var previousPoint = points[previousIndex];

        var afterIndex = index == points.Count - 1 ? 0 : index + 1;

        var afterPoint = points[afterIndex];

        var currentPoint = points[index];

        var firstVector = (afterPoint - currentPoint).Normalize();

        var secondVector = (currentPoint - previousPoint).Normalize();

        // Turning angle between incoming and outgoing directions: 0 when the path runs straight
        // on, pi/2 at a right-angle corner, near pi at a hairpin.
        return firstVector.AngleTo(secondVector);
    }
}
