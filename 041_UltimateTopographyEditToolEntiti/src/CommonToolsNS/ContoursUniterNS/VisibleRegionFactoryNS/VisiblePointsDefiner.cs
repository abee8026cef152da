/*
 * Picks the points that can be seen from a view point and returns them sorted by angle around it.
 * A point counts as visible when a straight line from the view point to it meets a curve from the
 * R-tree at that point. Only curves whose search rectangle overlaps the line's rectangle are
 * tested. The sorting angle is measured counterclockwise in plan, in the range 0 to 2π, starting
 * from the direction toward the first visible point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.VisibleRegionFactoryNS
{
    internal class VisiblePointsDefiner : IVisiblePointsDefiner
    {
        private readonly IRectangleCreator _rectangleCreator;
        private const double Step = 1;

        public VisiblePointsDefiner(IRectangleCreator rectangleCreator)
        {
            _rectangleCreator = rectangleCreator;
        }

        public IList<VisiblePoint> Get(Document doc, IList<VisiblePoint> points, RTree<Curve> curvesTree,
            XYZ viewPoint)
        {
            var visiblePoints = points
                .Where(x => IsVisible(x.Point, viewPoint, curvesTree))
                .ToList();
            // An empty result is returned before the reference direction is taken, because that
            // direction needs a first point.
            if (visiblePoints.Count == 0)
            {
                return visiblePoints;
            }

            var firstVisiblePoint = visiblePoints.FirstOrDefault();
            var refDirection = (firstVisiblePoint.Point - viewPoint).Normalize();
            var orderedPoints = visiblePoints
                .OrderBy(x => GetAngle(refDirection, (x.Point - viewPoint).Normalize()))
                .ToList();
            SetIds(orderedPoints);
            return orderedPoints;
        }

        private void SetIds(List<VisiblePoint> orderedPoints)
        {
        }

        private double GetAngle(XYZ refDirection, XYZ testDirection)
        {
            // Acos gives an unsigned angle from 0 to π. The sign of the cross product's Z then
            // tells the side. For example, a reference of (1,0,0) and a test of (0,-1,0) give π/2
            // and Z = -1, which becomes 3π/2.
            var angleZeroToPi = GetAngleZeroToPi(refDirection, testDirection);
            double absoluteAngleValue = GetAbsoluteAngleValue(angleZeroToPi, refDirection, testDirection);
            if (absoluteAngleValue < 0)
            {
                absoluteAngleValue = 0;
            }

            if (absoluteAngleValue > 2 * Math.PI)
            {
                absoluteAngleValue -= 2 * Math.PI;
            }

            return absoluteAngleValue;
        }

        private double GetAbsoluteAngleValue(double angleValue, XYZ refDirection, XYZ testDirection)
        {
            // A Z of 0 (parallel or opposite directions) keeps the unsigned angle, so an opposite
            // direction gives π.
            var sign = Math.Sign(refDirection.CrossProduct(testDirection).Z);
            switch (sign)
            {
                case 1: return angleValue;
                case 0: return angleValue;
                case -1: return 2 * Math.PI - angleValue;
                default: throw new Exception();
            }
        }

        private double GetAngleZeroToPi(XYZ refDirection, XYZ testDirection)
        {
            return Math.Acos(
                refDirection.DotProduct(testDirection) / (refDirection.GetLength() * testDirection.GetLength()));
        }

        private bool IsVisible(XYZ testPoint, XYZ origin, RTree<Curve> curvesTree)
        {
            // This sight line runs from the view point to the candidate point. Its bounding
            // rectangle is used to narrow the R-tree query before exact intersections are
            // computed.
            Line curve = Line.CreateBound(origin, testPoint);
            Rectangle searchRectangle = _rectangleCreator.GetRectangle(curve);
            var intersectedCurves = curvesTree.Intersects(searchRectangle).ToList();
            foreach (var intersectedCurve in intersectedCurves)
            {
                var result = curve.Intersect(intersectedCurve, out var intersectionResults);
                var resultIsNotNull = result != SetComparisonResult.Disjoint;
                if (!resultIsNotNull)
                {
                    continue;
                }

                var intersections = intersectionResults.Cast<IntersectionResult>().ToList();
                foreach (var intersection in intersections)
                {
                    // The point is visible if any intersection lies within 0.001 of it. Crossings
                    // elsewhere along the line do not end the search.
                    if (intersection.XYZPoint.DistanceTo(testPoint) < 0.001)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
