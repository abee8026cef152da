/*
 * Removes near-duplicate points by indexing each kept point in an R-tree, then answers
 * nearest-point queries against that same index. InitialiseAndDistinct must run first, because it
 * creates the tree and stores the flat flag that Nearest, the distance check and box building all
 * read. Dispose swaps in an empty tree. In flat mode elevation is ignored: boxes drop the Z range,
 * and distances are measured between copies of the points with Z set to 0.
 */
using System.Collections.Generic;
using System.Linq;
using EnvTopo.GeometryEntities.ResultingSurfaceIoC.Utils;
using RTree;

namespace EnvTopo.Entities.RTreeXYZComparerNS
{
    public class RTreeXYZComparer : IRTreeXYZComparer
    {
        private RTree<EnvPoint> _tree;
        private bool _isFlat;

        /// <summary>
        /// Keeps the first point of each cluster in input order; a later point is dropped if any
        /// kept point found in its box lies within tolerance. Each box is padded by 1.5 times the
        /// tolerance, so tolerance 0.2 around (10,20,5) gives X 9.7–10.3 and Y 19.7–20.3.
        /// </summary>
        public List<EnvPoint> InitialiseAndDistinct(IList<EnvPoint> points, double tolerance, bool isFlat)
        {
            var result = new List<EnvPoint>();
            _tree = new RTree<EnvPoint>();
            _isFlat = isFlat;
            for (int i = 0; i < points.Count; i++)
            {
                var point = points[i];
                var boundingBox = FromPoint(point, 1.5 * tolerance);
                if (!_tree.Intersects(boundingBox).Any(x => AreNear(x, point, isFlat, tolerance)))
                {
                    _tree.Add(boundingBox, point);
                    result.Add(point);
                }
            }
            return result;
        }

        private bool AreNear(EnvPoint point1, EnvPoint point2, bool isFlat, double tolerance)
        {
            if (!isFlat)
                return point1.DistanceTo(point2) < tolerance;
            return SetElevation(point1).DistanceTo(SetElevation(point2)) < tolerance;
        }

        public EnvPoint Nearest(EnvPoint point, double tolerance)
        {
            // Returns null when no stored box meets the query box; otherwise returns the candidate
            // closest by the same flat-aware distance.
            var rect = FromPoint(point, tolerance);
            var xyz = _tree.Intersects(rect);
            if (!xyz.Any())
                return null;
            return xyz.OrderBy(x => GetDistanceBetween(point, x)).First();
        }

        public void Dispose()
        {
            _tree = new RTree<EnvPoint>();
        }

        private double GetDistanceBetween(EnvPoint point, EnvPoint xyz)
        {
            if (!_isFlat)
                return point.DistanceTo(xyz);
            return SetElevation(point).DistanceTo(SetElevation(xyz));
        }

        private Rectangle FromPoint(EnvPoint point, double tolerance)
        {
            return new Rectangle((float)(point.X - tolerance),
                (float)(point.Y - tolerance),
                (float)(point.X + tolerance),
                (float)(point.Y + tolerance),
                _isFlat ? 1 : (float)(point.Z - tolerance),
                _isFlat ? 0 : (float)(point.Z + tolerance));
        }

        private EnvPoint SetElevation(EnvPoint envPoint)
        {
            return new EnvPoint(envPoint.X, envPoint.Y, 0);
        }
    }
}
