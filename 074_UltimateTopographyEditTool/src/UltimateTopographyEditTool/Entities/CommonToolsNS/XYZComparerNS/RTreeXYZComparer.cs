/*
 * Removes near-duplicate Revit points and looks up stored points through an R-tree of tolerance
 * boxes. InitialiseAndDistinct builds the tree and must run before Nearest, which queries the same
 * tree. When the points are flat, every box spans the same fixed Z band, so only X and Y decide
 * overlap.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using Rectangle = RTree.Rectangle;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS
{
    public class RTreeXYZComparer : IRTreeXYZComparer
    {
        private RTree<XYZ> _rtree;
        private bool _isFlat;

        /// <summary>
        /// The first point of a cluster wins: a point is kept only if its box touches no stored
        /// box. Boxes are 2·tolerance wide, so with tolerance 0.5 the point (0.8,0,0) is dropped
        /// after (0,0,0), because [-0.5,0.5] and [0.3,1.3] overlap.
        /// </summary>
        public IList<XYZ> InitialiseAndDistinct(IList<XYZ> points, double tolerance, bool isFlat)
        {
            _isFlat = isFlat;
            var newList = new List<XYZ>();
            _rtree = new RTree<XYZ>();

            for (var i = 0; i < points.Count; i++)
            {
                var point = points[i];
                var rectangle = GetRectangle(point, tolerance);
                var isIntersection = _rtree.Intersects(rectangle);
                if (isIntersection.IsNullOrEmptyCollection())
                {
                    _rtree.Add(rectangle, point);
                    newList.Add(point);
                }
            }

            return newList;
        }

        /// <summary>
        /// Candidates are found by box overlap, then ranked by true 3D distance to the query point.
        /// Returns null when no stored box overlaps the query box.
        /// </summary>
        public XYZ Nearest(XYZ point, double tolerance)
        {
            var rectangle = GetRectangle(point, tolerance);
            var intersections = _rtree.Intersects(rectangle);
            if (intersections.IsNullOrEmptyCollection()) return null;

            return intersections.OrderBy(i => i.DistanceTo(point)).First();
        }

        private Rectangle GetRectangle(XYZ point, double tolerance)
        {
            return new Rectangle(
                (float)(point.X - tolerance),
                (float)(point.Y - tolerance),
                (float)(point.X + tolerance),
                (float)(point.Y + tolerance),
                _isFlat ? 0 : (float)(point.Z - tolerance),// if is flat, generate rectangle from one surface to other;
                _isFlat ? 1 : (float)(point.Z + tolerance));
        }
    }
}
