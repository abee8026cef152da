/*
 * Simplifies a closed polygon by removing one vertex per pass. A vertex can be removed only if it
 * is not in the protected set and its triangle with its two neighbours is small against the
 * polygon area. No other vertex may lie in or on that triangle. Among the candidates, the vertex
 * with the largest such triangle goes first. Removal stops when no candidate is left, when
 * dropping the chosen vertex would cut the area by a quarter or more, or when the loop bound runs
 * out. A per-vertex turning-angle list is kept aligned with the vertex list throughout.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Tools;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class PolygonSimplifier
{
    Document doc;

    public IList<XYZ> SimplifyPolygon(Autodesk.Revit.DB.Document doc, IList<XYZ> vertexes, HashSet<XYZ> toChangePoints)
    {
        this.doc = doc;

        // A triangle is not simplified further; it yields an empty list rather than the input.
        if (vertexes.Count == 3)
        {
            return new List<XYZ>();
        }
        List<XYZ> newContourVertexes = new List<XYZ>(vertexes);

        var anglesVertex = GetAngles(vertexes);

        // The bound is re-read every pass, so it tightens as vertices are removed.
        for (int x = 0; x < newContourVertexes.Count - 3; x++)
        {
            int? item = FindErodedArea(anglesVertex, newContourVertexes, UltimateTopographyEditTool.Tools.GeomUtils.CalculateArea(newContourVertexes), toChangePoints);

            if (!item.HasValue)
            {
                return newContourVertexes;
            }
            double currSnapShot = GeomUtils.CalculateArea(newContourVertexes);
            double newSnapShot = GeomUtils.CalculateArea(newContourVertexes.Where((point, other) => other != item).ToList());

            // Example: an area of 100 that would drop to 74 without the vertex gives 0.74, so the
            // loop stops and returns the current polygon.
            if (newSnapShot / currSnapShot < 0.75)
            {
                return newContourVertexes;
            }
            removePoint(item.Value, newContourVertexes, anglesVertex);
        }

        return newContourVertexes;

    }

    private void removePoint(int index, IList<XYZ> listPoint, IList<double> angles)
    {
        // Neighbour indices are taken before removal and shifted down when they are above the
        // removed index, so they still point at the same vertices. Example: with five vertices,
        // removing index 0 gives neighbours 4 and 1, which become 3 and 0.
        int angleStart = index == 0 ? listPoint.Count - 1 : index - 1;
        int angleEnd = index == listPoint.Count - 1 ? 0 : index + 1;

        if (angleStart > index)
        {
            angleStart -= 1;
        }
        if (angleEnd > index)
        {
            angleEnd -= 1;
        }
        listPoint.RemoveAt(index);
        angles.RemoveAt(index);

        List<int> recalculatePoints = new List<int> { angleStart, angleEnd };

        foreach (int recalcPoint in recalculatePoints)
        {
            angles[recalcPoint] = CalculateAngle(recalcPoint, listPoint);

        }
    }
    /// <summary>
    /// Returns null when no vertex qualifies, because FirstOrDefault then returns a default tuple
    /// whose index is null.
    /// </summary>
    private int? FindErodedArea(IList<double> angles, IList<XYZ> listPoint, double currentSnapMetric, HashSet<XYZ> toChangePoints)
    {
        return angles
            .Select((angle, index) => (angle, (int?)index))
            .Where(anangle => anangle.Item2.HasValue)
            .Where(anangle => !toChangePoints.Contains(listPoint[anangle.Item2.Value]))
            .Where(index => IsCornerPoint(index.Item2.Value, listPoint, currentSnapMetric))
            .Where(index => FindErodedPoint(index.Item2.Value, listPoint))
            .OrderByDescending(index => CalculateAngleFromPoint(index.Item2.Value, listPoint))
            .FirstOrDefault().Item2;
    }

    /// <summary>
    /// Despite its name, this returns the area of the triangle formed by the vertex and its two
    /// neighbours, as GeomUtils.CalculateArea computes it.
    /// </summary>
    private double CalculateAngleFromPoint(int currPoint, IList<XYZ> listPoint)
    {
        int angleStart = currPoint == 0 ? listPoint.Count - 1 : currPoint - 1;
        XYZ angleStartPoint = listPoint[angleStart];
        int angleEnd = currPoint == listPoint.Count - 1 ? 0 : currPoint + 1;

        XYZ currPoint3D = listPoint[currPoint];
        double triangleArea = GeomUtils.CalculateArea(new List<XYZ>() { angleStartPoint, currPoint3D, listPoint[angleEnd] });


        return triangleArea;
    }


    private bool IsCornerPoint(int currPoint, IList<XYZ> listPoint, double currentSnapMetric)
    {

        double triangleArea = CalculateAngleFromPoint(currPoint, listPoint);
        // Example: a polygon area of 100 and a triangle of 5 give 0.05, below 0.07, so the vertex
        // qualifies; a triangle of 8 does not.
        return triangleArea / currentSnapMetric < 0.07;
    }
    /// <summary>
    /// True when no other polygon vertex lies inside the neighbour triangle or on its edges. If
    /// the polygon has only these three points, the remaining set is empty and All returns true.
    /// </summary>
    private bool FindErodedPoint(int currPoint, IList<XYZ> listPoint)
    {
        int angleStart = currPoint == 0 ? listPoint.Count - 1 : currPoint - 1;
        XYZ angleStartPoint = listPoint[angleStart];

        int angleEnd = currPoint == listPoint.Count - 1 ? 0 : currPoint + 1;
        XYZ angleEndPoint = listPoint[angleEnd];

        XYZ currPoint3D = listPoint[currPoint];

        var shapeListPoint = new List<XYZ>() { angleStartPoint, currPoint3D, angleEndPoint };
        IList<Line> shape = CreateContour(shapeListPoint);


        return listPoint
            .ToList()
            .Except(shapeListPoint)
            .All(point => !GeometryRayIntersection(point, shape));
    }

    private bool GeometryRayIntersection(XYZ point, IList<Line> shape)
    {

        return IsPointOnSegment(point, shape) || IsPointInside(point, shape);
    }
    private bool IsPointOnSegment(XYZ point, IList<Line> shape)
    {
        // A point within 1e-5 of an edge counts as on the triangle, which covers points the sign
        // test below rejects.
        return shape.Any(segment => segment.Distance(point) < 1e-5);
    }

    private bool IsPointInside(XYZ point, IList<Line> shape)
    {
        // Takes the Z of each edge's cross product with the point, so only the XY plane counts. A
        // single distinct sign means the point is on the same side of all three edges, so it is
        // strictly inside whichever way the triangle winds. Values under 1e-9 become 0, which
        // breaks the single-sign result.
        return shape
            .Select(segment => (segment.GetEndPoint(1) - segment.GetEndPoint(0)).CrossProduct(point - segment.GetEndPoint(0)).Z)
            .Select(direction => Math.Abs(direction) < 1e-9 ? 0 : direction)
            .Select(Math.Sign)
            .Distinct()
            .Count() == 1;
    }

    private IList<Line> CreateContour(IList<XYZ> listPoint)
    {
        List<Line> lines = new List<Line>();
        for (int i = 0; i < listPoint.Count; i++)
        {
            // The last point links back to the first, closing the contour.
            int indexThisPoint = i == listPoint.Count - 1 ? 0 : i + 1;

            lines.Add(Line.CreateBound(listPoint[i], listPoint[indexThisPoint]));
        }

        return lines;
    }

    private IList<double> GetAngles(IList<XYZ> listPoint)
    {
        List<double> angles = new List<double>();
        for (int i = 0; i < listPoint.Count(); i++)
        {
            angles.Add(CalculateAngle(i, listPoint));
        }

        return angles;
    }



    /// <summary>
    /// Angle between the incoming and outgoing edge directions: 0 for a straight continuation, up
    /// to pi for a full reversal.
    /// </summary>
    private double CalculateAngle(int currPoint, IList<XYZ> listPoint)
    {
        int indexFirst = currPoint == 0 ? listPoint.Count - 1 : currPoint - 1;
        int indexSecond = currPoint == listPoint.Count - 1 ? 0 : currPoint + 1;

        XYZ contourSideLeft = (listPoint[currPoint] - listPoint[indexFirst]).Normalize();
        XYZ contourSideRight = (listPoint[indexSecond] - listPoint[currPoint]).Normalize();

        return contourSideLeft.AngleTo(contourSideRight);
    }

}
