/*
 * Removes near-duplicate points and then finds the nearest kept point, using an R-tree of
 * tolerance boxes. InitialiseAndDistinct must run first: it builds the tree and sets the flat flag
 * that Calculate reads. Nearest queries that same tree, always measuring distance in plan.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS
{
    public class RTreeXYZComparer : IRTreeXYZComparer
    {
        private RTree<XYZ> tree;

        private bool is_flat;

        public RTreeXYZComparer()
        { }

        public IList<XYZ> InitialiseAndDistinct(IList<XYZ> points, double tolerance, bool isFlat)
        {
            is_flat = isFlat;
            List<XYZ> list = new List<XYZ>();
            tree = new RTree<XYZ>();

            for (int i = 0; i < points.Count; i++)
            {
                var point = points[i];

                var rect = Calculate(point, tolerance);
                var intersectPoints = tree.Intersects(rect);

                // The first point wins. With tolerance 0.1, the points (0,0,0), (0.05,0,0) and
                // (0.2,0,0) give: the second is dropped, and the third is kept because it is 0.2
                // from the only stored point.
                if (!intersectPoints.Any(p => Similar(point, p, isFlat, tolerance)))
                {
                    tree.Add(rect, point);
                    list.Add(point);
                }
            }

            return list;
        }


        public XYZ Nearest(XYZ point, double tolerance)
        {
            var rect = Calculate(point, tolerance);
            var points = tree.Intersects(rect);

            // Candidates found in the box can still be farther away than the tolerance, so
            // FirstOrDefault may return null here too.
            if (!points.Any()) return null;

            return points
                .Where(p => IsClose(point, p, tolerance))
                .OrderBy(p => point.DistanceTo(p))
                .FirstOrDefault();
        }

        private Rectangle Calculate(XYZ point, double tolerance)
        {
            // Point (10,5,3) with tolerance 0.5 gives X 9.5–10.5, Y 4.5–5.5, Z 2.5–3.5. When flat,
            // Z is fixed at 0–1, so every box overlaps in Z and only X and Y filter.
            return new Rectangle((float)(point.X - tolerance), (float)(point.Y - tolerance), (float)(point.X + tolerance), (float)(point.Y + tolerance), is_flat ? 0.0f : (float)(point.Z - tolerance), is_flat ? 1.0f : (float)(point.Z + tolerance));
        }

        private bool Similar(XYZ a, XYZ b, bool isFlat, double tolerance)
        {
            XYZ p = isFlat ? a.SetElevation(0) : a;
            XYZ q = isFlat ? b.SetElevation(0) : b;

            return p.DistanceTo(q) < tolerance;
        }

        private bool IsClose(XYZ a, XYZ b, double tolerance)
        {
            // Ignores Z even when the tree was built non-flat.
            return a.SetElevation(0).DistanceTo(b.SetElevation(0)) < tolerance;
        }
    }
}
