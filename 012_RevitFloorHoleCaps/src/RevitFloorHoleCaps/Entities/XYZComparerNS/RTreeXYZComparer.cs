/*
 * Removes near-duplicate points and finds the nearest stored point, using an R-tree of boxes that
 * reach tolerance around each point. InitialiseAndDistinct must run first, because it builds the
 * tree from the kept points and records the flat mode that the box builder and Nearest both read
 * later. In flat mode every box spans Z 0 to 1, so the tree query ignores height.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Tools;

namespace RevitFloorHoleCaps.Entities.XYZComparerNS
{
    public class RTreeXYZComparer : IRTreeXYZComparer
    {
        private RTree<XYZ> _tree;
        private bool _flat;

        public RTreeXYZComparer()
        {
            
        }

        public IList<XYZ> InitialiseAndDistinct(IList<XYZ> points, double tolerance, bool isFlat)
        {

            _flat = isFlat;
            
            var distinctList = new List<XYZ>();
            _tree = new RTree<XYZ>();


            for (var i = 0; i < points.Count; i++)
            {
                
                var point = points[i];

                var rectangle = GetRectangle(point, tolerance);

                // A point is kept only if no already-kept point lies strictly closer than
                // tolerance. For example, with tolerance 0.1 and points (0,0,0), (0.05,0,0),
                // (1,0,0), the second point is 0.05 away from the first and is dropped, leaving
                // two points.
                if (_tree.Intersects(rectangle).Any(a => a.DistanceTo(point) < tolerance)) 
                    continue;

                _tree.Add(rectangle, point);
                distinctList.Add(point);

            }

            return distinctList;

            
        }

        /// <summary>
        /// Despite its name, this returns whether a and b lie closer than tolerance, after passing
        /// both through SetElevation(0) when flat.
        /// </summary>
        private bool GetRectangle(XYZ a, XYZ b, bool isFlat, double tolerance)
        {
            var x = isFlat ? a.SetElevation(0.0f) : a;
            var y = isFlat ? b.SetElevation(0.0f) : b;

            return (x.DistanceTo(y) < tolerance);
        }

        public XYZ Nearest(XYZ point, double tolerance)
        {
            var rectangle = GetRectangle(point, tolerance);

            var intersects = _tree.Intersects(rectangle);

            if (!intersects.Any()) return null;

            return intersects
                .Where(x => GetRectangle(point, x, _flat, tolerance))
                .OrderBy(a => a.DistanceTo(point))
                .FirstOrDefault();
        }

        private Rectangle GetRectangle(XYZ a, double tolerance)
        {
            return new Rectangle(
                (float) (a.X - tolerance), 
                (float) (a.Y - tolerance),
                (float) (a.X + tolerance), 
                (float) (a.Y + tolerance),
                _flat ? 0 : (float) (a.Z - tolerance), 
                _flat ? 1 : (float) (a.Z + tolerance));
        }
    }
}
