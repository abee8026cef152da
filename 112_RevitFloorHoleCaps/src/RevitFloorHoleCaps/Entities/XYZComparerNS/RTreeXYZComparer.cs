/*
 * Removes near-duplicate points using an R-tree, then answers nearest-point queries against the
 * points it kept. InitialiseAndDistinct must run first, because it replaces the tree and sets the
 * flat mode that later calls use.
 */
using Autodesk.Revit.DB;
using RTree;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Tools;

namespace RevitFloorHoleCaps.Entities.XYZComparerNS
{
    public class RTreeXYZComparer : IRTreeXYZComparer
    {
        private RTree<XYZ> rTree;

        private bool isFlat;
        public RTreeXYZComparer()
        {
        }
        public IList<XYZ> InitialiseAndDistinct(IList<XYZ> points, double tolerance, bool isFlat)
        {
            this.isFlat = isFlat;
            var distinctPoints = new List<XYZ>();
            rTree = new RTree<XYZ>();
            for (var i = 0; i < points.Count; i++)
            {
                var p1 = points[i];
                var rect = ConstructRect(p1, tolerance);
                var rectContents = rTree.Intersects(rect);
                // Greedy and order-dependent: the first point of a cluster stays. With tolerance
                // 0.01, the points (0,0,0), (0.005,0,0) and (0.02,0,0) keep the first and the
                // third.
                if (rectContents.Any(p2 => Distance(p1, p2, isFlat, tolerance))) continue;
                rTree.Add(rect, p1);
                distinctPoints.Add(p1);
            }
            return distinctPoints;
        }

        bool Distance(XYZ p1, XYZ p2, bool isFlat, double tolerance)
        {
            // In flat mode, both points pass through GeomUtils.SetElevation with 0, so Z does not
            // decide the match.
            var p11 = isFlat ? GeomUtils.SetElevation(p1, 0) : p1;
            var p21 = isFlat ? GeomUtils.SetElevation(p2, 0) : p2;
            return p11.DistanceTo(p21) < tolerance;
        }
        public XYZ Nearest(XYZ point, double tolerance)
        {
            var rect = ConstructRect(point, tolerance);
            var ints = rTree.Intersects(rect);
            if (!CollectionChecks.HasItems(ints)) return null;
            // Candidates must lie within 0.75 of the tolerance, measured in full 3D; the closest
            // one wins, otherwise the result is null.
            return ints.
                Where(i => i.DistanceTo(point) < tolerance*0.75).
                OrderBy(i => i.DistanceTo(point)).FirstOrDefault();
        }

        private RTree.Rectangle ConstructRect(XYZ p, double tolerance)
        {
            // Flat mode fixes the Z span at 0..1, so every box overlaps in Z.
            return new RTree.Rectangle((float)(p.X - tolerance), (float)(p.Y - tolerance),
                (float)(p.X + tolerance), (float)(p.Y + tolerance),
                isFlat ? 0 : (float)(p.Z - tolerance),
                isFlat ? 1 : (float)(p.Z + tolerance));
        }

    }
}
