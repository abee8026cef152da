/*
 * Removes near-duplicate points by putting each kept point in an R-tree as a box of half-width
 * tolerance, then confirming candidates with an exact distance check. In flat mode Z is ignored,
 * both in the boxes and in the distance. The tree and the flat flag built by InitialiseAndDistinct
 * are then used by Nearest, Intersect and GetFlatRectanglePoints, so it must be called first.
 */
using System.Collections.Generic;
using System.Linq;
using RTree;
using Autodesk.Revit.DB;
using Rectangle = RTree.Rectangle;

namespace Extrapolator
{
    public class RTreeXYZComparer
    {
        private RTree<XYZ> _tree;
        private bool _isFlat;
        /// <summary>
        /// Each call replaces the previous tree. Null entries are skipped; a point is kept only if
        /// no already kept point lies closer than tolerance, so the earliest point of each cluster
        /// survives.
        /// </summary>
        public IList<XYZ> InitialiseAndDistinct(IList<XYZ> points, double tolerance, bool isFlat) 
        {
            _tree = new RTree<XYZ>();
            // Must be set before FromPoint is called in the loop, because the boxes depend on it.
            _isFlat = isFlat;
            var result = new List<XYZ>();

            for (var i = 0; i < points.Count; i++) 
            {
                XYZ point = points[i];
                if (point == null) continue;
                // The box query only narrows the candidates; a box corner can lie up to tolerance
                // times the square root of 3 away, so the exact check below is still needed.
                var intersects = _tree.Intersects(FromPoint(point, tolerance));
                if (!intersects.Any(x => IsClose(x,point, isFlat, tolerance))) 
                {
                    _tree.Add(FromPoint(point, tolerance), point);
                    result.Add(point);
                }
            }
            return result;
        }
        private bool IsClose(XYZ firstPoint, XYZ secondPoint, bool isFlat, double tolerance)
        {
            XYZ firstP = isFlat ? SetElevation(firstPoint) : firstPoint;
            XYZ secondP = isFlat ? SetElevation(secondPoint) : secondPoint;
            return firstP.DistanceTo(secondP) < tolerance;
        }
        private XYZ SetElevation(XYZ firstPoint) => new XYZ(firstPoint.X, firstPoint.Y, 0);
        /// <summary>
        /// Returns the closest stored point within tolerance, or null when nothing is that close.
        /// </summary>
        public XYZ Nearest(XYZ point, double tolerance)
        {
            var rect = FromPoint(point, tolerance);
            var nodes = _tree.Intersects(rect);

            return nodes.Any()
                ? nodes
                    .Where(x => IsClose(x, point, _isFlat, tolerance))
                    .OrderBy(x => x.DistanceTo(point))
                    .FirstOrDefault()
                : null;
        }
        /// <summary>
        /// Coordinates are cast to float for the R-tree, so box edges lose some precision compared
        /// with the double values; in flat mode both Z bounds are 0.
        /// </summary>
        public Rectangle FromPoint(XYZ point, double tolerance) =>
            new Rectangle(
                (float)(point.X - tolerance),
                (float)(point.Y - tolerance),
                (float)(point.X + tolerance),
                (float)(point.Y + tolerance),
                _isFlat ? 0 : (float)(point.Z - tolerance),
                _isFlat ? 0 : (float)(point.Z + tolerance)
            );
        private bool IsFlatClose(XYZ firstPoint, XYZ secondPoint, double tolerance)
        {
            return SetElevation(firstPoint).DistanceTo(SetElevation(secondPoint)) < tolerance;
        }
        /// <summary>
        /// Gives the four XY corners of the tree's overall bounds at Z 0, in order min-min,
        /// max-min, max-max, min-max; dimension 0 of the bounds is X and dimension 1 is Y.
        /// </summary>
        public IList<XYZ> GetFlatRectanglePoints()
        {
            if (_tree == null) return new List<XYZ>();
            var boundingBox = _tree.getBounds();

            if (boundingBox == null) return new List<XYZ>();

            var rectMinX = boundingBox.get(0).Value.min;
            var rectMaxX = boundingBox.get(0).Value.max;
            var rectMinY = boundingBox.get(1).Value.min;
            var rectMaxY = boundingBox.get(1).Value.max;

            return new List<XYZ>() 
            {
                new XYZ(rectMinX, rectMinY, 0),
                new XYZ(rectMaxX, rectMinY, 0),
                new XYZ(rectMaxX, rectMaxY, 0),
                new XYZ(rectMinX, rectMaxY, 0)
            };
        }
        public IList<XYZ> Intersect(Rectangle rectangle)
        {
            if (_tree == null) return new List<XYZ>();
            return _tree.Intersects(rectangle);
        }
    }
}
