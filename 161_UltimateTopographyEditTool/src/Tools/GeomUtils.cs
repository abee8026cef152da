/*
 * Geometry helpers for Revit curves and meshes. They chain loose curves into connected runs and
 * test whether a point lies inside a curve boundary by casting rays. They also check and flip loop
 * orientation with a shoelace sum, flatten curves to Z = 0, compute polygon area, collect sketch
 * curve elements, and find the first mesh triangle a ray meets. OrderCurves2 builds an R-tree of
 * padded curve boxes with CreateRtreeFromCurves and queries it at chain ends.
 * IsPointInsideBoundaries takes a tree from the caller and sizes its rays with GetLength.
 * RayDistance serves only GetTriangleMeshUnder.
 */
using Autodesk.Revit.DB;
using RTree;
using Rectangle = RTree.Rectangle;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Tools;

public static class GeomUtils
{
    /// <summary>
    /// Grows one chain at a time, first at its tail and then at its head, reversing curves as
    /// needed so each one starts where the previous ends. When neither end can grow, the chain is
    /// closed out and a new one starts from any remaining curve.
    /// </summary>
    public static IList<IList<Curve>> OrderCurves2(this IList<Curve> iniCurves)
    {
        // A single curve also gives an empty result, not a one-curve chain.
        if (iniCurves.Count < 2)
        {
            return new List<IList<Curve>>();
        }

        // The set holds curves not yet placed. The tree covers all input curves, so every query is
        // filtered through curves.Contains to skip placed ones.
        var curves = new HashSet<Curve>(iniCurves);
        var result = new List<IList<Curve>>();
        var curveList = new List<Curve>();
        var currentCurve = curves.First();
        curveList.Add(currentCurve);
        curves.Remove(currentCurve);
        var tree = CreateRtreeFromCurves(iniCurves.ToList());

        while (curves.Count > 0)
        {
            // The tail point is padded by 0.1 on each axis, the same padding the tree uses, so
            // nearby candidates overlap. The exact 0.1 distance filter below then decides.
            var point = curveList.Last().GetEndPoint(1);
            var currentRectangle = GetRectangleFromPoints(new List<XYZ> { point });
            var nextCurvesList = tree.Intersects(currentRectangle)
                .Where(curves.Contains)
                .ToList();

            // A curve whose start meets the tail is appended as is. Example: with the tail at
            // (5,0,0), a curve starting at (5.05,0,0) is 0.05 away and is accepted. If instead
            // only its end lay there, it would be appended reversed.
            currentCurve = nextCurvesList
                .Where(x => x.GetEndPoint(0).DistanceTo(point) < 0.1)
                .OrderBy(x => x.GetEndPoint(0).DistanceTo(point))
                .FirstOrDefault();

            if (currentCurve != null)
            {
                curveList.Add(currentCurve);
                curves.Remove(currentCurve);
                continue;
            }

            currentCurve = nextCurvesList
                .Where(x => x.GetEndPoint(1).DistanceTo(point) < 0.1)
                .OrderBy(x => x.GetEndPoint(1).DistanceTo(point))
                .FirstOrDefault();

            if (currentCurve != null)
            {
                // Reversed so its start meets the tail.
                curveList.Add(currentCurve.CreateReversed());
                curves.Remove(currentCurve);
                continue;
            }

            // The tail cannot grow, so the head is tried. A curve ending at the head is prepended
            // as is, and one starting there is prepended reversed.
            point = curveList.First().GetEndPoint(0);
            currentRectangle = GetRectangleFromPoints(new List<XYZ> { point });
            nextCurvesList = tree.Intersects(currentRectangle)
                .Where(curves.Contains)
                .ToList();

            currentCurve = nextCurvesList
                .Where(x => x.GetEndPoint(1).DistanceTo(point) < 0.1)
                .OrderBy(x => x.GetEndPoint(1).DistanceTo(point))
                .FirstOrDefault();

            if (currentCurve != null)
            {
                curveList.Insert(0, currentCurve);
                curves.Remove(currentCurve);
                continue;
            }

            currentCurve = nextCurvesList
                .Where(x => x.GetEndPoint(0).DistanceTo(point) < 0.1)
                .OrderBy(x => x.GetEndPoint(0).DistanceTo(point))
                .FirstOrDefault();

            if (currentCurve != null)
            {
                curveList.Insert(0, currentCurve.CreateReversed());
                curves.Remove(currentCurve);
                continue;
            }

            // Neither end found a neighbour, so this chain is finished. Whether it closes on
            // itself is not checked.
            result.Add(curveList);

            currentCurve = curves.First();
            curveList = new List<Curve>();
            curveList.Add(currentCurve);
            curves.Remove(currentCurve);
        }

        // The loop exits as soon as the set empties, so the last chain is added here.
        result.Add(curveList);
        return result;
    }
    /// <summary>
    /// Create RTree by curves (tolerance is necessary)
    /// </summary>
    private static RTree<Curve> CreateRtreeFromCurves(IList<Curve> curveList, double tolerance = 0.1)
    {
        // Each curve's box comes from its tessellated points plus the tolerance, so curves whose
        // ends meet within the tolerance have overlapping boxes.
        RTree<Curve> tree = new RTree<Curve>();

        foreach (var curve in curveList)
        {
            // Get rectangle from curve
            Rectangle r = GetRectangleFromCurve(curve, tolerance);
            // Attach curve to rtree
            tree.Add(r, curve);
        }
        return tree;
    }

    /// <summary>
    /// Create rectangle from list of points
    /// </summary>
    private static Rectangle GetRectangleFromPoints(IList<XYZ> points, double tolerance = 0.1)
    {
        // Define rectangle bounds from curve's bbox with a little tolerance
        var minX = points.Min(s => s.X) - tolerance;
        // An empty point list throws from Min. Bounds are cast to float, and the padding absorbs
        // that rounding.
        var maxX = points.Max(s => s.X) + tolerance;
        var minY = points.Min(s => s.Y) - tolerance;
        var maxY = points.Max(s => s.Y) + tolerance;
        var minZ = points.Min(s => s.Z) - tolerance;
        var maxZ = points.Max(s => s.Z) + tolerance;

        Rectangle r = new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY,
            (float)minZ, (float)maxZ);
        return r;
    }
    /// <summary>
    /// Create rectangle from curve
    /// </summary>
    private static Rectangle GetRectangleFromCurve(Curve curve, double tolerance = 0.1)
    {
        return GetRectangleFromPoints(curve.Tessellate(), tolerance);
    }

    /// <summary>
    /// Computes is the point is inside curves boundaries
    /// </summary>
    /// <remarks>
    /// Расчитывает находится ли точка внутри границ криваых
    /// </remarks>
    public static bool IsPointInsideBoundaries(
        this XYZ point,
        RTree<Curve> curvesTree,
        int count = 11)
    {
        // Get curves::Distinct for rays intersections
        var curvesList = curvesTree.Contains(curvesTree.getBounds()).ToList();

        // Calculate rays from point and count intersections with curves
        var countOut = 0;
        // Each ray votes in or out by the parity of its crossings, and the majority wins.
        var countIn = 0;
        // Ray length comes from GetLength, so a ray from the point reaches past the tree's XY
        // extent.
        var envPoint = GetLength(curvesTree, point);
        // At most count curves are sampled, taking every second index. Example: count 11 with 20
        // curves casts rays toward indices 0, 2 … 10, which is six rays. With 4 curves it casts
        // two rays, toward 0 and 2.
        count = Math.Min(count, curvesList.Count);
        for (var i = 0; i < count; i += 2)
        {
            var intersectionPointsList = new List<XYZ>();
            // Get sides median
            var direction = (((curvesList[i].GetEndPoint(0) + curvesList[i].GetEndPoint(1)) * 0.5) - point)
                .Normalize();
            // A zero-length direction, when the point sits on a sampled curve's chord midpoint,
            // counts as inside right away.
            if (direction.IsZeroLength())
            {
                return true;
            }

            // The ray aims at the chord midpoint of the sampled curve. Its box has no padding, so
            // only curves whose boxes overlap the ray are tested.
            var ray = Line.CreateBound(point, point + (direction * envPoint));
            // Create line and rectnagle around ray
            var currentRectangle = GetRectangleFromCurve(ray, 0d);
            // Get envelop curves
            var rayCurves = curvesTree.Intersects(currentRectangle);
            // Intersection of ray is casted here.
            foreach (var curve in rayCurves)
            {
                // Compute intersection
                var inter = ray.Intersect(curve, out var results);
                // if intersect
                if (!inter.Equals(SetComparisonResult.Overlap))
                {
                    // Only Overlap results are counted as crossings.
                    continue;
                }

                // For each intersection
                for (var j = 0; j < results.Size; j ++)
                {
                    var interPoint = results[j].XYZPoint;
                    if (interPoint is null)
                    {
                        continue;
                    }

                    // Get points count
                    if (!intersectionPointsList.Any(x => x.DistanceTo(interPoint) < 0.00000001))
                    {
                        intersectionPointsList.Add(interPoint);
                    }
                }
            }

            // Count intersections
            if (intersectionPointsList.Count % 2 == 0)
            {
                countOut ++;
            }
            else
            {
                countIn ++;
            }
        }

        return countOut < countIn;
    }

    /// <summary>
    /// Get length variation of point
    /// </summary>
    /// <remarks>
    /// Получить длину вариации для точки
    /// </remarks>
    private static double GetLength<T>(RTree<T> tree, XYZ envPoint)
    {
        // Dimension 0 is X and 1 is Y. Z is ignored for the bounds, but envPoint's own Z still
        // enters DistanceTo against the z = 0 corners.
        var bounds = tree.getBounds();
        var dim = bounds.get(0);
        var xLength = (float)(dim.Value.max - dim.Value.min + 0.0001f);
        dim = bounds.get(1);
        var yLength = (float)(dim.Value.max - dim.Value.min + 0.0001f);
        // length1 is twice the padded XY diagonal. Example: bounds of 3 by 4 give a diagonal of
        // about 5, so length1 is about 10.
        var length1 = 2 * Math.Sqrt((xLength * xLength) + (yLength * yLength));
        dim = bounds.get(0);
        var xMin = dim.Value.min;
        dim = bounds.get(1);
        var yMin = dim.Value.min;
        dim = bounds.get(0);
        var xMax = dim.Value.max;
        dim = bounds.get(1);
        var yMax = dim.Value.max;
        var points = new List<XYZ>
        {
            new XYZ(xMin, yMin, 0),
            new XYZ(xMax, yMin, 0),
            new XYZ(xMax, yMax, 0),
            new XYZ(xMin, yMax, 0)
        };

        // length2 is the distance to the farthest corner. Example: from (10,0,0) with those
        // bounds, the corner (0,4) is about 10.77 away, so the method returns about 21.54.
        var length2 = points.Max(s => s.DistanceTo(envPoint));
        return Math.Max(2 * length2, length1);
    }

    /// <summary>
    /// Set elevation
    /// </summary>
    public static XYZ SetElevation(this XYZ point, double elevation = 0)
    {
        return new XYZ(point.X, point.Y, elevation);
    }

    /// <summary>
    /// Order curves clockwise
    /// </summary>
    public static IList<Curve> OrderClockwise(IList<Curve> curveList)
    {
        // Lists of fewer than six curves come back unchanged, without an orientation check.
        if (curveList.Count < 6)
        {
            return curveList;
        }

        if (!IsCounterclockwise(curveList))
        {
            return curveList;
        }

        // Both the order and each curve are reversed, so the loop runs the other way and stays
        // head to tail.
        var reverted = (from curve in curveList select curve.CreateReversed()).Reverse().ToList();

        return reverted;
    }

    /// <summary>
    /// Check is curve list is counterclockwise
    /// </summary>
    public static bool IsCounterclockwise(IList<Curve> curves)
    {
        // Only start points are used, so an arc's bulge does not affect the result.
        var points = curves.Select(s => s.GetEndPoint(0))
            .ToList();

        var sum = 0d;
        for (var index = 0; index < points.Count; index++)
        {
            var nextIndex = index == points.Count - 1
                ? 0
                : index + 1;

            var start = points[index];
            var end = points[nextIndex];

            // Sums (x2 − x1)(y2 + y1), which is negative for counterclockwise loops. Example: the
            // unit square (0,0), (1,0), (1,1), (0,1) sums to −2. A zero sum gives false.
            sum += (end.X - start.X) * (end.Y + start.Y);
        }

        return sum < 0;
    }

    public static Curve? FlatCurve(this Curve curve)
    {
        var points = curve.Tessellate().ToList();
        // Fewer than two distinct 3D points, within 0.0001, means the curve has no extent and
        // yields null.
        var newPoints = IoCContainer.RTreeXYZComparer.InitialiseAndDistinct(points, 0.0001, true);
        if (newPoints.Count < 2)
        {
            return null;
        }

        var flatPoints = points.Select(FlatPoint).ToList();

        // Two points become a line, which is null when the flattened ends are under 0.001 apart,
        // as for a vertical segment.
        if (flatPoints.Count == 2)
        {
            return CreateLine(flatPoints[0], flatPoints[1]);
        }

        // Three or more points become a non-periodic Hermite spline through the flattened points.
        return HermiteSpline.Create(flatPoints, false);
    }

    private static Curve? CreateLine(XYZ start, XYZ end)
    {
        if (start.DistanceTo(end) < 0.001)
        {
            return null;
        }

       return Line.CreateBound(start, end);
    }

    private static XYZ FlatPoint(XYZ point)
    {
        return new XYZ(point.X, point.Y, 0);
    }

    public static IList<Curve> FlatCurves(IList<Curve> curves)
    {
        // Curves that flatten to null are dropped, so the output can be shorter than the input and
        // indices no longer correspond.
        return curves
            .Select(FlatCurve)
            .Where(x => x is not null)
            .ToList();
    }

    public static double CalculateArea(IList<XYZ> points)
    {
        // Example: the unit square gives |−2| / 2 = 1. The input must be non-empty, because
        // points[0] is read. The first point is repeated at the end, so the closing edge counts.
        var closedPoints = points.Append(points[0]).ToList();
        // Taking the absolute value makes the result independent of orientation.
        return Math.Abs(closedPoints
            .Take(points.Count)
            .Select((p, i) =>
                (closedPoints[i + 1].X - p.X) * (closedPoints[i + 1].Y + p.Y)).Sum()) / 2;
    }

    public static IList<CurveElement> GetSketchCurveElements(this Sketch sketch)
    {
        // Keeps only the sketch's curve elements that carry the ALL_MODEL_MODEL_NAME parameter.
        return sketch.GetAllElements()
            .Select(sketch.Document.GetElement)
            .Where(x => x is CurveElement)
            .Cast<CurveElement>()
            .Where(x => x.get_Parameter(BuiltInParameter.ALL_MODEL_MODEL_NAME) is not null)
            .ToList();
    }

    /// <summary>
    /// The triangle of the meshes that the ray from origin along direction meets first, as a
    /// one-triangle mesh; null when the ray misses them all.
    /// </summary>
    public static Mesh GetTriangleMeshUnder(IList<Mesh> meshes, XYZ origin, XYZ direction)
    {
        // Null meshes are skipped and every triangle is tested. A distance of zero or more means a
        // hit at or ahead of the origin, and the nearest one wins.
        var hit = meshes
            .Where(x => x is not null)
            .SelectMany(m => Enumerable.Range(0, m.NumTriangles).Select(m.get_Triangle))
            .Select(t => (Triangle: t, Distance: RayDistance(origin, direction, t)))
            .Where(x => x.Distance >= 0)
            .OrderBy(x => x.Distance)
            .Select(x => x.Triangle)
            .FirstOrDefault();
        if (hit is null) return null;

        // Rebuilds the hit triangle's three vertices as a single-face mesh. The cast yields null
        // if the build result holds no Mesh.
        using var builder = new TessellatedShapeBuilder();
        builder.OpenConnectedFaceSet(false);
        builder.AddFace(new TessellatedFace(Enumerable.Range(0, 3).Select(hit.get_Vertex).ToList(), ElementId.InvalidElementId));
        builder.CloseConnectedFaceSet();
        builder.Target = TessellatedShapeBuilderTarget.Mesh;
        builder.Fallback = TessellatedShapeBuilderFallback.Mesh;
        builder.Build();
        return builder.GetBuildResult().GetGeometricalObjects().FirstOrDefault() as Mesh;
    }

    /// <summary>
    /// Distance along the ray to the triangle (Moller-Trumbore), or -1 when it misses.
    /// </summary>
    private static double RayDistance(XYZ origin, XYZ direction, MeshTriangle triangle)
    {
        XYZ a = triangle.get_Vertex(0), b = triangle.get_Vertex(1), c = triangle.get_Vertex(2);
        XYZ ab = b - a, ac = c - a;
        var p = direction.CrossProduct(ac);
        // A det near zero means the ray runs parallel to the triangle's plane.
        var det = ab.DotProduct(p);
        if (Math.Abs(det) < 1e-12) return -1;
        var t0 = origin - a;
        // u and v are barycentric coordinates, and u ≥ 0, v ≥ 0, u + v ≤ 1 keeps the hit inside
        // the triangle.
        var u = t0.DotProduct(p) / det;
        if (u < 0 || u > 1) return -1;
        var q = t0.CrossProduct(ab);
        var v = direction.DotProduct(q) / det;
        if (v < 0 || u + v > 1) return -1;
        // The value is in multiples of direction's length, and it is negative behind the origin.
        // Example: triangle (0,0,0), (1,0,0), (0,1,0) with origin (0.25,0.25,5) and direction
        // (0,0,−1) gives det 1, u 0.25, v 0.25 and a result of 5.
        return ac.DotProduct(q) / det;
    }
}
