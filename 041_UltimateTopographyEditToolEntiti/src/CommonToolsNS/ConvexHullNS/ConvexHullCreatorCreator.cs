/*
 * Computes the convex hull of points in plan with a stack-based angular scan. Get flattens each
 * point to Z = 0 and keeps a dictionary from the flat points to the originals. It returns an empty
 * list when there are fewer than three points or when they are collinear. Otherwise it sorts the
 * points by angle around the lowest-Y point, scans them with a stack, and maps the hull back to
 * the original 3D points.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS
{
    /// <summary>
    /// Класс осуществляющий поиск выпуклой оболочки на плоскости из формы XYZ
    /// </summary>
    class ConvexHullCreatorCreator : IConvexHullCreator
    {
        private Document _doc;

        public IList<XYZ> Get(Document doc, IList<XYZ> points)
        {
            _doc = doc;
            if (points.Count < 3) return new List<XYZ>();

            Dictionary<XYZ, XYZ> dict = CreateDict(points);
            IList<XYZ> flatPoints = GetFlatPoints(dict);
            if(AreOnOneLine(flatPoints)) return new List<XYZ>();

            XYZ firstPoint = GetFirstPoint(flatPoints);
            var restPoints = flatPoints.Where(x => x != firstPoint).ToList();
            var orderedPoints = OrderPoints(firstPoint, restPoints);
            IList<XYZ> convexHullFlatPoints = GetConvexHull(firstPoint, orderedPoints);
            // The flat hull points are the dictionary keys, so each one maps back to its original
            // point with elevation.
            return GetPointsFromDict(convexHullFlatPoints, dict);
        }

        private bool AreOnOneLine(IList<XYZ> points)
        {
            if (points.Count < 3) return false;

            XYZ firstPoint = points[0];
            XYZ secondPoint = points[1];
            XYZ direction = (secondPoint - firstPoint).Normalize();
            IList<XYZ> restPoints = points.ToList()[2..];

            // Every remaining point must lie along the first-to-second direction or its opposite.
            // For (0,0), (1,0), (3,0), (-2,0), all directions are ±X, so the set counts as a line.
            bool result = restPoints.All(x => (x - firstPoint).Normalize().IsAlmostEqualTo(direction) || (x - firstPoint).Normalize().IsAlmostEqualTo(direction.Negate()));
            return result;
        }

        private IList<XYZ> GetPointsFromDict(IList<XYZ> convexHullFlatPoints, Dictionary<XYZ, XYZ> dict)
        {
            return convexHullFlatPoints.Select(s => dict[s]).ToList();
        }

        private IList<XYZ> GetConvexHull(XYZ firstPoint, IList<XYZ> orderedPoints)
        {
            // For each ordered point, the top of the stack is popped while the turn to that point
            // is not strictly left, and then the point is pushed. Straight turns, with a cross Z
            // of 0, are popped as well. The start point at the bottom is never popped.
            Stack<XYZ> stack = new Stack<XYZ>();
            stack.Push(firstPoint);

            foreach (XYZ orderedPoint in orderedPoints)
            {
                while (true)
                {
                    if (stack.Count == 1)
                    {
                        stack.Push(orderedPoint);
                        break;
                    }

                    XYZ lastPoint = stack.Peek();
                    XYZ preLastPoint = GetPrelastPoint(stack);
                    if (AreLeftTurn(orderedPoint, lastPoint, preLastPoint))
                    {
                        stack.Push(orderedPoint);
                        break;
                    }

                    stack.Pop();
                }
            }

            // A stack enumerates from top to bottom, so the hull comes back in reverse push order,
            // ending with the start point.
            return stack.ToList();
        }

        private bool AreLeftTurn(XYZ orderedPoint, XYZ lastPoint, XYZ preLastPoint)
        {
            // With preLast (0,0) and last (1,0), a new point (1,1) gives cross Z 1, a left turn. A
            // new point (2,-1) gives a negative cross Z, a right turn.
            var dir = (lastPoint - preLastPoint).Normalize();
            var bezierDir = orderedPoint - lastPoint;
            bezierDir = bezierDir.Normalize();
            var cross = dir.CrossProduct(bezierDir);
            var crossZSing = cross.Z > 0;
            return crossZSing;
        }

        private XYZ GetPrelastPoint(Stack<XYZ> stack)
        {
            // Pops and re-pushes the top item so the second item can be read without changing the
            // stack. This needs at least two items.
            XYZ lastPoint = stack.Pop();
            XYZ prelastPoint = stack.Peek();
            stack.Push(lastPoint);
            return prelastPoint;
        }

        private IList<XYZ> OrderPoints(XYZ firstPoint, List<XYZ> restPoints)
        {
            var valueTuples = restPoints.Select(s => (s, GetAngle(s, firstPoint)));
            // Angles closer than 0.1 are grouped by ClosenessComparer, and only the point farthest
            // from the start is kept in each group. The survivors are then sorted by ascending
            // angle.
            var result = valueTuples
                .GroupBy(x => x, new ClosenessComparer(1e-1))
                .Select(s => GetFarthestPoint(s, firstPoint))
                .OrderBy(x => x.Item2)
                .Select(s => s.Item1)
                .ToList();
            return result;
        }

        private (XYZ, double) GetFarthestPoint(IGrouping<(XYZ, double), (XYZ, double)> valueTuples, XYZ firstPoint)
        {
            var result = valueTuples.OrderBy(x => x.Item1.DistanceTo(firstPoint)).LastOrDefault();
            return result;
        }

        private double GetAngle(XYZ testPoint, XYZ firstPoint)
        {
            XYZ testDirection = (testPoint - firstPoint).Normalize();
            // Gives an angle from 0 to π, since the start point has the lowest Y. A point at (0,1)
            // relative to the start gives about 1.571.
            double angle = XYZ.BasisX.AngleTo(testDirection);

            return angle;
        }

        private XYZ GetFirstPoint(IList<XYZ> flatPoints)
        {
            var preResult = flatPoints;
            // On a tie in Y the later point wins, because x is kept only when its Y is strictly
            // lower.
            var result = preResult.Aggregate((x, y) => x.Y < y.Y ? x : y);
            return result;
        }

        private IList<XYZ> GetFlatPoints(Dictionary<XYZ, XYZ> dict)
        {
            var preResult = dict;

            var result = preResult.Select(s => s.Key).ToList();
            return result;
        }

        private Dictionary<XYZ, XYZ> CreateDict(IList<XYZ> points)
        {
            var preResult = points;

            var result = preResult.ToDictionary(SetElevation, x => x);
            return result;
        }

        private XYZ SetElevation(XYZ xyz)
        {
            const double ELEVATION = 0.0;

            // Zero elevation puts every point in one plane, so the cross-product Z in AreLeftTurn
            // gives the turn direction in plan.
            XYZ result = new XYZ(xyz.X, xyz.Y, ELEVATION);
            return result;
        }
    }
}
