/*
 * Decides whether two topography surfaces have the same boundary points. It first compares point
 * counts, then indexes the first surface's points in an R-tree and matches each point of the
 * second surface against it. Matched entries are deleted from the tree, so each stored point can
 * pair with at most one query point.
 */
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using InsertCivilData.Entities.RectangleCreatorNS;

namespace InsertCivilData.Entities.TopoBorderPointsComparerNS
{
    internal class TopoBorderPointsComparer : ITopoBorderPointsComparer
    {
        private readonly IRectangleCreator _rectangleCreator;

        public TopoBorderPointsComparer(IRectangleCreator rectangleCreator)
        {
            _rectangleCreator = rectangleCreator;
        }

        public bool AreTopoBorderPointsSame(
            TopographySurface topo1,
            TopographySurface topo2)
        {
            // The count check is cheap, and it lets the one-to-one matching below conclude
            // equality without checking for leftover points in the tree.
            if (!CompareBoundaryPointsCount(topo1, topo2))
            {
                return false;
            }

            var rTree = CreateRtree(topo1);
            return CompareBoundaryPoints(rTree, topo2);
        }

        private bool CompareBoundaryPointsCount(
            TopographySurface topo1,
            TopographySurface topo2)
        {
            return topo1.GetBoundaryPoints().Count ==
                   topo2.GetBoundaryPoints().Count;
        }

        private RTree.RTree<Autodesk.Revit.DB.XYZ> CreateRtree(TopographySurface topo1)
        {
            var rTree = new RTree.RTree<Autodesk.Revit.DB.XYZ>();
            foreach (var borderPoint in topo1.GetBoundaryPoints())
            {
                RTree.Rectangle rectangle = _rectangleCreator
                    .GetRectangleFromPoints(borderPoint, 0.01);
                rTree.Add(rectangle, borderPoint);
            }

            return rTree;
        }

        private bool CompareBoundaryPoints(
            RTree.RTree<Autodesk.Revit.DB.XYZ> rTree,
             TopographySurface topo2)
        {
            foreach (var borderPoint in topo2.GetBoundaryPoints())
            {
                RTree.Rectangle rectangle = _rectangleCreator
                    .GetRectangleFromPoints(borderPoint, 0.01);

                // Candidates from the rectangle query are kept only within 0.00001 of the query
                // point, and the nearest one wins. When none remain, FirstOrDefault yields a
                // default tuple whose s is null.
                var result = rTree
                    .Intersects(rectangle)
                    .ToList()
                    .Select(s => (s, distance: s.DistanceTo(borderPoint)))
                    .Where(x => x.distance < 0.00001)
                    .OrderBy(x => x.distance)
                    .FirstOrDefault()
                    .s;

                if (result == null)
                {
                    return false;
                }

                // The rectangle is rebuilt from the stored point with the same 0.01 argument used
                // at insertion, so Delete finds the matching entry.
                RTree.Rectangle rectangle1 = _rectangleCreator
                     .GetRectangleFromPoints(result, 0.01);
                rTree.Delete(rectangle1, result);
            }

            return true;
        }
    }
}
