/*
 * Removes near-duplicate points and finds the nearest stored point, using an R-tree as a spatial
 * index. InitialiseAndDistinct builds the tree and the flat flag that Nearest later reads, so it
 * must run before Nearest. In flat mode elevation is ignored: query boxes use a Z range of 0 and
 * distances are measured with elevation set to 0. AddPointsWithTolerance does not touch that state
 * and builds its own flat tree from a resolved rectangle creator.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS
{
    public class RTreeXYZComparer : IRTreeXYZComparer
    {
        private RTree<XYZ> _tree;
        private bool _isFlat;
        public IList<XYZ> InitialiseAndDistinct(IList<XYZ> points, double tolerance, bool isFlat)
        {
            var result = new List<XYZ>();
            // This is set before FromPoint runs, because FromPoint reads the field to decide
            // whether to collapse the Z range.
            _isFlat = isFlat;
            _tree = new RTree<XYZ>();

            for (int i = 0; i < points.Count; i++)
            {
                var point = points[i];
                var rect = FromPoint(point, tolerance);

                // The box test only narrows the candidates, and IsClose then checks the true
                // distance. For example, a point at a box corner is about 1.41 × tolerance away in
                // XY, so it stays distinct.
                var exists = _tree.Intersects(rect).Any(x =>
                    IsClose(x, point, isFlat, tolerance));
                // The first point of each cluster is kept and later points within tolerance of it
                // are dropped, so input order decides which point survives.
                if (!exists)
                {

                    _tree.Add(rect, point);
                    result.Add(point);
                }
            }

            return result;
        }
        private bool IsClose(XYZ firstPoint, XYZ secondPoint, bool isFlat, double tolerance)
        {
            var p0 = isFlat 
                ? firstPoint.SetElevation(0)
                : firstPoint;
            var p1 = isFlat
                ? secondPoint.SetElevation(0)
                : secondPoint;
            var distance = p0.DistanceTo(p1);
            // The comparison is strict, so a point exactly one tolerance away counts as distinct.
            return distance < tolerance;
        }
        public XYZ Nearest(XYZ point, double tolerance)
        {
            var rect = FromPoint(point, tolerance);
            var resultPoints = _tree.Intersects(rect).ToList();
            // FirstOrDefault returns null both when the box finds nothing and when every hit fails
            // the true-distance check.
            return !resultPoints.Any()
                ? null
                : resultPoints
                .Where(x => IsClose(x, point, _isFlat, tolerance))
                .OrderBy(x => x.DistanceTo(point))
                .FirstOrDefault();
        }
        /// <summary>
        /// For example, X 10, Y 5 with tolerance 0.5 gives the box X 9.5–10.5, Y 4.5–5.5; the
        /// values are cast to float.
        /// </summary>
        private Rectangle FromPoint(XYZ point, double tolerance)
        {
            return new Rectangle(
                (float)(point.X - tolerance),
                (float)(point.Y - tolerance),
                (float)(point.X + tolerance),
                (float)(point.Y + tolerance),
                _isFlat
                    ? 0
                    : (float)(point.Z - tolerance),
                _isFlat 
                    ? 0 
                    : (float)(point.Z + tolerance));
        }
        public IList<XYZ> AddPointsWithTolerance(IList<XYZ> points, IList<XYZ> newPoints, double tolerance)
        {
            var result = new List<XYZ>();

            var creator = IoCContainer
                .ResolveMain<IRectangleCreator>();
            var tree = creator.GetFlatTree(points, tolerance);
            foreach (var newPoint in newPoints)
            {
                var rect = creator.GetFlatRectangle(newPoint, tolerance);
                var exists = tree
                    .Intersects(rect).Any(x =>
                    IsFlatClose(x, newPoint, tolerance));
                if (!exists)
                {

                    result.Add(newPoint);
                    // Each accepted new point is added to the tree, so later new points are also
                    // checked against it.
                    tree.Add(rect, newPoint);
                }
            }
            // Every original point is kept unchanged, and only the accepted new points are added
            // after them.
            return points.Concat(result).ToList();
        }
        private bool IsFlatClose(XYZ firstPoint, XYZ secondPoint, double tolerance)
        {
            var p0 = firstPoint.SetElevation(0);
            var p1 = secondPoint.SetElevation(0);
            var distance = p0.DistanceTo(p1);
            return distance < tolerance;
        }
    }
}
