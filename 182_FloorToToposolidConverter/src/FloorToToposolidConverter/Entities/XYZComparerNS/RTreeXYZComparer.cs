/*
 * Removes near-duplicate points by indexing each kept point as a tolerance box in an R-tree, then
 * answers nearest-point lookups against that same tree. InitialiseAndDistinct must run first,
 * because it creates _rTree and sets _isFlat, and both Nearest and GetRectangle read them.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using Rectangle = RTree.Rectangle;

namespace FloorToToposolidConverter.Entities.XYZComparerNS
{
    public class RTreeXYZComparer : IRTreeXYZComparer
    {
        private RTree<XYZ> _rTree;
        private bool _isFlat;

        public RTreeXYZComparer()
        {
        }

        public IList<XYZ> InitialiseAndDistinct(IList<XYZ> points, double tolerance, bool isFlat)
        {
            _isFlat = isFlat;
            var result = new List<XYZ>();
            _rTree = new RTree<XYZ>();
            for (var index = 0; index < points.Count; index++)
            {
                var point = points[index];
                var newPointRectangle = GetRectangle(point, tolerance);
                // A point is kept only if its box touches no kept box, so the first point of a
                // cluster wins. At tolerance 0.01, (0,0,0) and (0.015,0,0) overlap on every axis,
                // and the second is dropped.
                if (!CollectionHelper.IsNotNullOrEmpty(_rTree.Intersects(newPointRectangle)))
                {
                    _rTree.Add(newPointRectangle, point);
                    result.Add(point);
                }
            }

            return result;
        }

        public XYZ Nearest(XYZ point, double tolerance)
        {
            var pointRect = GetRectangle(point, tolerance);
            var intersectionList = _rTree.Intersects(pointRect);
            if (!CollectionHelper.IsNotNullOrEmpty(intersectionList))
            {
                return null;
            }

            // Candidates come from the box query, but they are ordered by full 3D distance even
            // when flat.
            return intersectionList.OrderBy(xyz => xyz.DistanceTo(point)).FirstOrDefault();
        }

        private Rectangle GetRectangle(XYZ xyz, double tolerance)
        {
            var rectangle = new Rectangle((float)(xyz.X - tolerance), (float)(xyz.Y - tolerance),
                (float)(xyz.X + tolerance), (float)(xyz.Y + tolerance), _isFlat ? 0 : (float)(xyz.Z - tolerance), _isFlat ? 1 : (float)(xyz.Z + tolerance));
            return rectangle;
        }
    }
}
