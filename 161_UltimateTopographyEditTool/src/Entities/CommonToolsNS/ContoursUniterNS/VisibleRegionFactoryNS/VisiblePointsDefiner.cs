/*
 * Picks the points that can be seen from a view point and orders them by angle around it. For each
 * candidate, a line is drawn from the view point to the candidate. The contour curves are narrowed
 * to those whose tree rectangles meet the line's rectangle, and the point is rejected if the line
 * hits any of them away from the point. Visible points are then sorted by a 0 to 2π angle measured
 * from the first visible point's direction, turning counterclockwise about Z.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using RTree;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.VisibleRegionFactoryNS
{
    class VisiblePointsDefiner : IVisiblePointsDefiner
    {
        private readonly IRectangleCreator _rectangleCreator;
        private const double Step = 1.0;

        public VisiblePointsDefiner(IRectangleCreator rectangleCreator)
        {
            _rectangleCreator = rectangleCreator;
        }

        public IList<VisiblePoint> Get(Document doc, IList<VisiblePoint> points, 
            RTree<Curve> curvesTree, XYZ viewPoint)
        {
            var visiblePoints = points
                .Where(x => IsVisible(x.Point, viewPoint, curvesTree)).ToList();
            // With no visible points there is no reference direction, so the empty list returns
            // early.
            if (visiblePoints.Count == 0) return visiblePoints;
            var firstPoint = visiblePoints.FirstOrDefault();
            // The first visible point gets angle 0, and OrderBy is stable, so it stays first after
            // sorting.
            var refDirection = (firstPoint.Point - viewPoint).Normalize();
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
            var angle = GetAngleZeroToPi(refDirection, testDirection);
            var absoluteAngle = GetAbsoluteAngleValue(angle, refDirection, testDirection);
            if (absoluteAngle < 0.0)
            {
                absoluteAngle = 0.0;
            }

            if (absoluteAngle > 2 * Math.PI)
            {
                absoluteAngle -= 2 * Math.PI;
            }
            return absoluteAngle;
        }

        /// <summary>
        /// Acos only covers 0 to π, so the sign of the cross product's Z part picks the side. For a
        /// reference of (1,0,0) and a test of (0,-1,0), the raw angle is π/2, Z is -1, and the
        /// result is 3π/2.
        /// </summary>
        private double GetAbsoluteAngleValue(double angleValue, XYZ refDirection, XYZ testDirection)
        {
            switch (Math.Sign(refDirection.CrossProduct(testDirection).Z))
            {
                case 1:
                    return angleValue;
                case 0:
                    return angleValue;
                case -1:
                    return 2 * Math.PI - angleValue;
                default:
                    throw new Exception();
            }
        }

        private double GetAngleZeroToPi(XYZ refDirection, XYZ testDirection)
        {
            return Math.Acos(refDirection.DotProduct(testDirection) / 
                             (refDirection.GetLength() * testDirection.GetLength()));
        }

        private bool IsVisible(XYZ testPoint, XYZ origin, RTree<Curve> curvesTree)
        {
            var testLine = Line.CreateBound(origin, testPoint);
            var rectangle = _rectangleCreator.GetRectangle(testLine);
            var intersectedCurves = curvesTree.Intersects(rectangle).ToList();
            foreach (var intersectedCurve in intersectedCurves)
            {
                var result = testLine.Intersect(intersectedCurve, out var intersectionResults);
                if (result.Equals(SetComparisonResult.Overlap))
                {
                    var intersectResults = intersectionResults.Cast<IntersectionResult>()
                        .ToList();
                    foreach (var intersectResult in intersectResults)
                    {
                        // Hits within 0.1 of the test point are tolerated, such as a curve meeting
                        // that point. A single hit farther away makes the point hidden.
                        if (!(intersectResult.XYZPoint.DistanceTo(testPoint) < 0.1))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
    }
}
