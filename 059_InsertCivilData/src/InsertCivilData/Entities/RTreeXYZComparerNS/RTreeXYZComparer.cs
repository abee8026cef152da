/*
 * Removes near-duplicate points and later finds the closest kept point, using an RTree of small
 * boxes around each point. InitialiseAndDistinct must run first, because it sets the flat mode and
 * builds the tree that Nearest searches.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
// ReSharper disable UnusedMember.Global
// ReSharper disable ArrangeNamespaceBody
// ReSharper disable NamespaceStyle

namespace InsertCivilData.Entities.RTreeXYZComparerNS
{
    public class RTreeXYZComparer:IRTreeXYZComparer
    {
        /// <summary>
        /// Holds only the points kept by the last InitialiseAndDistinct; null until then.
        /// </summary>
        private RTree.RTree<XYZ> _tree;
        /// <summary>
        /// When true, every box spans Z from 0 to 1, so heights play no part in finding overlaps.
        /// </summary>
        private bool _isFlat;

        public RTreeXYZComparer()
        {
        }

        /// <summary>
        /// Keeps points in input order and drops any point whose box overlaps the box of a point
        /// already kept. Boxes of half-width t overlap when coordinates differ by less than 2t:
        /// with tolerance 0.5, (0,0,0) is kept and (0.9,0,0) is dropped because [-0.5,0.5] meets
        /// [0.4,1.4].
        /// </summary>
        public List<XYZ> InitialiseAndDistinct(List<XYZ> points, double tolerance, bool isFlat)
        {
            _isFlat = isFlat;
            var pointsToReturn = new List<XYZ>();
            _tree = new RTree.RTree<XYZ>();
            for (var i = 0; i < points.Count; i++)
            {
                var point = points[i];
                var rectangle = FromPoint(point, tolerance);
                var points1 = _tree.Intersects(rectangle);
                if (points1.Any())
                {
                    continue;
                }
                _tree.Add(rectangle, point);
                pointsToReturn.Add(point);
            }
            return pointsToReturn;
        }

        /// <summary>
        /// Returns null when no kept box overlaps the query box. Otherwise it returns the candidate
        /// with the least DistanceTo, which measures in 3D even in flat mode.
        /// </summary>
        public XYZ Nearest(XYZ point, double tolerance)
        {
            var rectangle = FromPoint(point, tolerance);
            var pointsIntersected = _tree.Intersects(rectangle);
            if (!pointsIntersected.Any())
            {
                return null;
            }
            return pointsIntersected.OrderBy(x => x.DistanceTo(point)).First();
        }


        /// <summary>
        /// Coordinates are cast to float, so the boxes carry only single precision.
        /// </summary>
        private RTree.Rectangle FromPoint(XYZ point, double tolerance)
        {
            return new RTree.Rectangle(
                (float)(point.X - tolerance),
                (float)(point.Y - tolerance),
                (float)(point.X + tolerance),
                (float)(point.Y + tolerance),
                _isFlat ? 0 : (float)(point.Z - tolerance),
                _isFlat ? 1 : (float)(point.Z + tolerance));
        }
    }
}
