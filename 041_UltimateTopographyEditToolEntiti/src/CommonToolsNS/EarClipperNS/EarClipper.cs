/*
 * Reduces a closed polygon by repeatedly cutting off "ears", vertices whose triangle with their
 * two neighbours holds no other polygon point, and returns the vertices that remain. Each vertex
 * keeps a turning-angle value in a list that runs parallel to the point list; removing a point
 * updates both lists and refreshes its two neighbours. Pinned points are never removed, and each
 * loop pass removes the ear with the largest triangle area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.EarClipperNS;

internal class EarClipper
{
    /// <summary>
    /// Set by Triangulate so DrawTags can reach the active view.
    /// </summary>
    private Document _doc;
    public IList<XYZ> Triangulate(Document doc, IList<XYZ> points, HashSet<XYZ> pinnedPoints)
    {
        _doc = doc;
        // A triangle has no ear to remove, so three input points give an empty list rather than a
        // copy.
        if (points.Count == 3)
            return new List<XYZ>();

        var tempList = new List<XYZ>(points);

        IList<double> values = CalculateValues(points);
        // Count shrinks with each removal while i grows, so the bound tightens from both sides and
        // at least three points always remain.
        for (int i = 0; i < tempList.Count - 3; i += 1)
        {
            var area = GeomUtils.CalculateArea(tempList);
            int? indexToRemove = GetIndexToRemoveByAreaRate(values, tempList, area, pinnedPoints);
        
            if (!indexToRemove.HasValue) 
                break;
        
            // Stops when removing the ear would change the area by at most a seventh of the
            // polygon's area; a zero change divides to infinity and also stops.
            if (area / Math.Abs(area - GeomUtils.CalculateArea(tempList
                .Where((x, index) => index != indexToRemove.Value).ToList())) >= 7)
                break;

            RemovePoint(indexToRemove.Value, tempList, values);
        }

        return tempList;
    }

    private void DrawTags(List<XYZ> points)
    {
        for (int i = 0; i < points.Count; i += 1)
        {
            // Each text note is labelled with the point's index; Revit allows this only inside an
            // open transaction.
            TextNote.Create(_doc, _doc.ActiveView.Id, points[i], 1, i.ToString(),
                _doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType));
        }
    }

    private void RemovePoint(int indexToRemove, IList<XYZ> points, IList<double> values)
    {
        int leftIndex = indexToRemove == 0 ? points.Count - 1 : indexToRemove - 1;
        int rightIndex = indexToRemove == points.Count - 1 ? 0 : indexToRemove + 1;
        // The neighbour indices were taken before removal, so any index past the removed one moves
        // down by one (remove 0 of 5: left 4→3, right 1→0).
        if (leftIndex > indexToRemove)
            leftIndex -= 1;

        if (rightIndex > indexToRemove)
            rightIndex -= 1;

        points.RemoveAt(indexToRemove);
        values.RemoveAt(indexToRemove);

        foreach (int index in new List<int> { leftIndex, rightIndex })
        {
            // Both neighbours now border a different edge, so their turning angles are stale.
            values[index] = RecalculateValueAtIndex(index, points);
        }
    }

    private int? GetIndexToRemoveByAreaRate(IList<double> values, IList<XYZ> points, double area,
        HashSet<XYZ> pinnedPoints)
    {
        return values
                .Select((s, index) => (s, index: (int?)index))
                .Where(x => x.s > 0)
                .Where(x => !pinnedPoints.Contains(points[x.index.Value]))
                .Where(x => this.DoesNotContainOtherPoints(x.index.Value, points))
                .Where(x => this.AreaWithinAreaRate(x.index.Value, points, area))
                .OrderByDescending(x => this.CalculateAreaByIndex(x.index.Value, points))
                .FirstOrDefault().index
            ;
    }

    private double CalculateAreaByIndex(int index, IList<XYZ> points)
    {
        int leftIndex = index == 0 ? points.Count - 1 : index - 1;
        XYZ left = points[leftIndex];
        XYZ curr = points[index];
        int rightIndex = index == points.Count - 1 ? 0 : index + 1;
        XYZ right = points[rightIndex];
        return GeomUtils.CalculateArea(new List<XYZ>() { left, curr, right });
    }

    private bool AreaWithinAreaRate(int index, IList<XYZ> points, double area)
    {
        double calculateAreaByIndex = this.CalculateAreaByIndex(index, points);
        return area / calculateAreaByIndex < 7d;
    }

    private bool DoesNotContainOtherPoints(int index, IList<XYZ> points)
    {
        int leftIndex = index == 0 ? points.Count - 1 : index - 1;
        XYZ left = points[leftIndex];
        XYZ curr = points[index];
        int rightIndex = index == points.Count - 1 ? 0 : index + 1;
        XYZ right = points[rightIndex];

        List<XYZ> triplet = new() { left, curr, right };
        IList<Line> borders = this.CreateBorders(triplet);
        // Except drops the triplet's own points before the containment test.
        return points.Except(triplet)
            .ToList()
            .All(x => !this.IsLieInsideOrOnBorder(x, borders));
    }

    private bool IsLieInsideOrOnBorder(XYZ xyz, IList<Line> borders) =>
        this.IsLieOnBorder(xyz, borders)
            ? true
            : this.IsLieInside(xyz, borders);

    private bool IsLieInside(XYZ point, IList<Line> borders)
    {
        var directions = borders
            .Select(s => s.Direction.CrossProduct(s.GetEndPoint(0) - point).Z)
            .Select(s => Math.Abs(s) > 1e-6 ? s : 0)
            .Select(Math.Sign);

        return directions.Distinct().Count() == 1;
    }

    private bool IsLieOnBorder(XYZ xyz, IList<Line> borders)
    {
        return borders.Any(border => border.Distance(xyz) < 1e-6);
    }

    private IList<Line> CreateBorders(IList<XYZ> curPoints)
    {
        var edges = new List<Line>();
        for (int i = 0; i < curPoints.Count; i += 1)
        {
            int next = i == curPoints.Count - 1 ? 0 : i + 1;
            // The last edge wraps back to the first point to close the loop.
            edges.Add(Line.CreateBound(curPoints[i], curPoints[next]));
        }

        return edges;
    }

    private IList<double> CalculateValues(IList<XYZ> points)
    {
        var values = new List<double>();
        for (int i = 0; i < points.Count(); i += 1)
        {
            values.Add(this.RecalculateValueAtIndex(i, points));
        }

        return values;
    }

    private double RecalculateValueAtIndex(int index, IList<XYZ> points)
    {
        int leftIndex = index == 0 ? points.Count - 1 : index - 1;
        XYZ left = points[leftIndex];
        int rightIndex = index == points.Count - 1 ? 0 : index + 1;
        XYZ right = points[rightIndex];
        XYZ curr = points[index];
        // AngleTo returns 0 to π: 0 for a straight continuation, π/2 at a square corner.
        var v1 = (right - curr).Normalize();
        var v2 = (curr - left).Normalize();
        return v1.AngleTo(v2);
    }
}
