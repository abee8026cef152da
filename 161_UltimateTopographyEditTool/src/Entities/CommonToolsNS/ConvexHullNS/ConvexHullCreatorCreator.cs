using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS;

/// <summary>
/// Computes the convex hull in plan of a set of points by a Graham scan on their XY projections,
/// returning the original 3D points so elevations are kept.
/// </summary>
internal class ConvexHullCreatorCreator : IConvexHullCreator
{
    /// <summary>The active document.</summary>
    private Document _doc;

    /// <summary>
    /// Gets convex hull.
    /// </summary>
    /// <param name="doc">The document.</param>
    /// <param name="points">The points.</param>
    /// <returns>The convex hull.</returns>
    public IList<XYZ> Get(Document doc, IList<XYZ> points)
    {
        // The document is stored but not read by any shown member.
        _doc = doc;
        if (points.Count < 3)
        {
            return new List<XYZ>();
        }

        // Flattened points are dictionary keys, so two inputs with the same X and Y make
        // ToDictionary throw instead of being merged.
        var dict = CreateDict(points);
        var flatPoints = GetFlatPoints(dict);

        // Collinear input has no area, so it yields an empty hull rather than a degenerate one.
        if (AreOnOneLine(flatPoints))
        {
            return new List<XYZ>();
        }

        var firstPoint = GetFirstPoint(flatPoints);
        // Removes the start point by reference; its flat copy is the very key instance, so only
        // that one entry is excluded.
        var restPoints = flatPoints.Where(x => x != firstPoint).ToList();
        var orderedPoints = OrderPoints(firstPoint, restPoints);

        var convexHullFlatPoints = GetConvexHull(firstPoint, orderedPoints);
        return GetPointsFromDict(convexHullFlatPoints, dict);
    }

    /// <summary>
    /// Determines whether all flatPoints are in on one line
    /// </summary>
    /// <param name="points">The points.</param>
    /// <returns>
    /// <c>true</c> if points are in one line; otherwise, <c>false</c>.
    /// </returns>
    private bool AreOnOneLine(IList<XYZ> points)
    {
        if (points.Count < 3)
        {
            return true;
        }

        var firstPoint = points[0];
        var secondPoint = points[1];
        var direction = (secondPoint - firstPoint).Normalize();

        var list = points.ToList();
        // The count equals points.Count - 2, taking every point after the first two.
        var restPoints = list.GetRange(2, (points.Count - 1) - 2 + 1);

        // Compares unit directions, so a point lying on the line but behind the first point has
        // the opposite direction and counts as off the line.
        return restPoints.All(x => (x - firstPoint).Normalize().IsAlmostEqualTo(direction));
    }

    /// <summary>
    /// Gets the original points of the flat points from the dictionary.
    /// </summary>
    /// <param name="convexHullFlatPoints">The convexHull flat points.</param>
    /// <param name="dict">The dictionary of input and output points.</param>
    /// <returns>The convex hull points.</returns>
    private IList<XYZ> GetPointsFromDict(IList<XYZ> convexHullFlatPoints, Dictionary<XYZ, XYZ> dict)
    {
        return convexHullFlatPoints.Select(s => dict[s]).ToList();
    }

    /// <summary>
    /// Gets convex hull.
    /// </summary>
    /// <param name="firstPoint">The first point.</param>
    /// <param name="orderedPoints">The input points.</param>
    /// <returns>The convex hull flat points.</returns>
    private IList<XYZ> GetConvexHull(XYZ firstPoint, IList<XYZ> orderedPoints)
    {
        var stack = new Stack<XYZ>();
        stack.Push(firstPoint);

        foreach (var orderedPoint in orderedPoints)
        {
            if (stack.Count == 1)
            {
                stack.Push(orderedPoint);
                continue;
            }

            while (true)
            {
                if (stack.Count == 1)
                {
                    stack.Push(orderedPoint);
                    break;
                }

                var lastPoint = stack.Peek();
                // Needs at least two points on the stack; the Count == 1 checks above ensure this.
                var preLastPoint = GetPrelastPoint(stack);
                // A point that makes a right turn or goes straight causes the top to be popped, so
                // collinear points on an edge are dropped.
                if (AreLeftTurn(orderedPoint, lastPoint, preLastPoint))
                {
                    stack.Push(orderedPoint);
                    break;
                }

                stack.Pop();
            }
        }

        // Stack enumeration runs from top to bottom, so the hull comes back in the reverse of the
        // scan order.
        return stack.ToList();
    }

    private bool AreLeftTurn(XYZ orderedPoint, XYZ lastPoint, XYZ preLastPoint)
    {
        var first = (lastPoint - preLastPoint).Normalize();
        var second = (orderedPoint - lastPoint).Normalize();
        var cross = first.CrossProduct(second);

        // Positive Z of the cross product means a counter-clockwise turn in plan.
        return cross.Z > 0;
    }

    /// <summary>
    /// Gets the prelast point of stack points
    /// </summary>
    /// <param name="stack">The stack of points.</param>
    /// <returns>The point below the top of the stack.</returns>
    private XYZ GetPrelastPoint(Stack<XYZ> stack)
    {
        var last = stack.Pop();
        var preLastPoint = stack.Peek();

        stack.Push(last);

        return preLastPoint;
    }

    /// <summary>
    /// Gets ordered points.
    /// </summary>
    /// <param name="firstPoint">The first point.</param>
    /// <param name="restPoints">The rest points.</param>
    /// <returns>The ordered points.</returns>
    private IList<XYZ> OrderPoints(XYZ firstPoint, List<XYZ> restPoints)
    {
        var pointAngle = restPoints.Select(s => (s, angle: GetAngle(s, firstPoint)));

        // Groups points whose angle from the start differs by less than 1e-7 radians, so only the
        // farthest point along each ray is kept.
        var angleGroups = pointAngle.GroupBy(x => x, new ClosenessComparer(1e-7));

        var lastPoints = angleGroups.Select(s => GetFarthestPoint(s, firstPoint));

        var orderedPoints = lastPoints.OrderBy(x => x.Item2).Select(s => s.Item1);

        return orderedPoints.ToList();
    }

    /// <summary>
    /// Gets the farthest point 
    /// </summary>
    /// <param name="valueTuples">The points in input.</param>
    /// <param name="firstPoint">The first point in the group.</param>
    /// <returns>The point of the group farthest from the first point.</returns>
    private (XYZ, double) GetFarthestPoint(IGrouping<(XYZ, double), (XYZ, double)> valueTuples, XYZ firstPoint)
    {
        return valueTuples.OrderBy(x => x.Item1.DistanceTo(firstPoint)).LastOrDefault();
    }

    /// <summary>
    /// Gets the angle from first point to testPoint.
    /// </summary>
    /// <param name="testPoint">The test point.</param>
    /// <param name="firstPoint">The first point.</param>
    /// <returns>The angle.</returns>
    private double GetAngle(XYZ testPoint, XYZ firstPoint)
    {
        // AngleTo lies in 0..pi, which is enough because every other point lies at or above the
        // start point's Y.
        return XYZ.BasisX.AngleTo((testPoint - firstPoint).Normalize());
    }

    /// <summary>
    /// Gets the point with the lowst y.
    /// </summary>
    /// <param name="flatPoints">The points.</param>
    /// <returns>The first point.</returns>
    private XYZ GetFirstPoint(IList<XYZ> flatPoints)
    {
        // On equal Y the later point wins, so which start point is chosen depends on input order
        // when minimum Y is shared.
        return flatPoints.Aggregate((x, y) => x.Y < y.Y ? x : y);
    }

    /// <summary>
    /// Gets the dictionary flat points.
    /// </summary>
    /// <param name="dict">The dictionary.</param>
    /// <returns>The flat points.</returns>
    private IList<XYZ> GetFlatPoints(Dictionary<XYZ, XYZ> dict)
    {
        return dict.Select(s => s.Key).ToList();
    }

    /// <summary>
    /// Creates the dictionary.
    /// </summary>
    /// <param name="points">The points.</param>
    /// <returns>The result.</returns>
    private Dictionary<XYZ, XYZ> CreateDict(IList<XYZ> points)
    {
        return points.ToDictionary(SetElevation, x => x);
    }

    /// <summary>
    /// Sets the <paramref name="xyz"/> elevation to default.
    /// </summary>
    /// <param name="xyz">The xyz.</param>
    /// <returns>The the <paramref name="xyz"/> with setted elevation.</returns>
    private XYZ SetElevation(XYZ xyz)
    {
        return new XYZ(xyz.X, xyz.Y, 0);
    }
}
