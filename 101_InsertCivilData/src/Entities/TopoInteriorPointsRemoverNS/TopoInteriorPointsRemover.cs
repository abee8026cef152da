/*
 * Removes interior points of a topography surface that lie within a tolerance of any of its
 * boundary points. Boundary points are first indexed in an R-tree, each under a rectangle built
 * from the point and twice the tolerance. Each interior point then queries the tree with a
 * rectangle of the same size, and only the hits whose true distance is below the tolerance count.
 * All matching points are deleted together inside one topography edit scope.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using InsertCivilData.Common;
using InsertCivilData.Entities.RectangleCreatorNS;
using RTree;
using Line = Autodesk.Revit.DB.Line;
using Transaction = Autodesk.Revit.DB.Transaction;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace InsertCivilData.Entities.TopoInteriorPointsRemoverNS
{
    internal class TopoInteriorPointsRemover : ITopoInteriorPointsRemover
    {
        private readonly IRectangleCreator _rectangleCreator;
        public TopoInteriorPointsRemover(IRectangleCreator rectangleCreator)
        {
            _rectangleCreator = rectangleCreator;
        }

        public void Remove(TopographySurface topo, double tolerance)
        {
            RTree<XYZ> rTree = CreateRtree(topo, tolerance);
            // The tree must already hold every boundary point, since each interior point is tested
            // against it only once.
            var pointsToRemove = GetPointsToRemove(topo, rTree, tolerance);
            RemovePoints(topo, pointsToRemove);
        }

        private void RemovePoints(TopographySurface topo, IList<XYZ> pointsToRemove)
        {
            // Returning early means no edit scope or transaction is opened when no interior point
            // matched.
            if (!pointsToRemove.Any())
            {
                return;
            }

            using TopographyEditScope editScope = new TopographyEditScope(topo.Document, "TopoLinesRemover");
            // Revit allows point edits on a topography only inside a started TopographyEditScope,
            // so the scope starts before the transaction and commits after it.
            editScope.Start(topo.Id);
            using Transaction transaction = new Transaction(topo.Document);
            transaction.Start("Removing XYZ from topo");
            topo.DeletePoints(pointsToRemove);
            transaction.Commit();
            editScope.Commit(new EmptyFailurePreprocessor());
        }

        private IList<XYZ> GetPointsToRemove(TopographySurface topo, RTree<XYZ> rTree, double tolerance)
        {
            IList<XYZ> interiorPoints = topo.GetInteriorPoints();
            return interiorPoints
                .Where(x => IsToCloseToBoundary(x, rTree, tolerance))
                .ToList();
        }

        private bool IsToCloseToBoundary(XYZ point, RTree<XYZ> rTree, double tolerance)
        {
            var rectangle = _rectangleCreator.GetRectangleFromPoints(point, 2 * tolerance);
            // Rectangle intersection only narrows the search to candidate boundary points; the
            // distance test below makes the decision.
            var results = rTree.Intersects(rectangle);
            // The test is strict and measured in 3D. With tolerance 0.5, an interior point 0.3
            // from a boundary point is removed, while one exactly 0.5 away is kept.
            return results.Any(x => x.DistanceTo(point) < tolerance);
        }

        private RTree<XYZ> CreateRtree(TopographySurface topo, double tolerance)
        {
            IList<XYZ> polyLine = topo.GetBoundaryPoints();
            var rTree = new RTree<XYZ>();
            foreach (XYZ xyz in polyLine)
            {
                Rectangle rectangle = _rectangleCreator.GetRectangleFromPoints(xyz, 2 * tolerance);
                rTree.Add(rectangle, xyz);
            }
            return rTree;
        }
    }
}
