/*
 * Splits solids into groups joined by shared faces, using an R-tree of padded bounding boxes so
 * that only nearby pairs are compared face by face. Sort builds the tree once. It then repeatedly
 * takes an unvisited solid as a seed and runs a stack-based depth-first search from it. Each
 * neighbour found is removed from both the unvisited set and the tree, so it is collected once.
 * Two solids are connected when a face of one matches a face of the other: opposite normals and
 * the same point at the UV origin, and areas within 0.00001.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using Rectangle = RTree.Rectangle;

namespace InsertCivilData.Entities.RoadExploderNS.SolidSorterNS
{
    internal class SolidSorter: ISolidSorter
    {
        /// <summary>
        /// Positive, so each box grows by 0.1 on every side; e.g. X from 0 to 10 becomes -0.1 to
        /// 10.1. Solids that only touch then pass the box test.
        /// </summary>
        private double _tolerance = 0.1;

        public IList<List<Solid>> Sort(IList<Solid> solids)
        {
            var rTree = InitRtree(solids);
            return SortByConnection(solids, rTree);
        }

        private IList<List<Solid>> SortByConnection(IList<Solid> solids, RTree<Solid> rTree)
        {
            var hashSet = new HashSet<Solid>(solids);
            List<List<Solid>> result = new List<List<Solid>>();

            while (hashSet.Any())
            {
                // The seed leaves the set but stays in the tree; the hashSet.Contains filter keeps
                // it from being collected again.
                Solid firstSolid = hashSet.FirstOrDefault();
                hashSet.Remove(firstSolid);
                // E.g. A touches B, B touches C, and D touches none; this gives {A,B,C} and {D},
                // in set enumeration order.
                var resultList = CollectConnected(firstSolid, hashSet, rTree);
                result.Add(resultList);
            }

            return result;
        }

        private List<Solid> CollectConnected(Solid firstSolid, HashSet<Solid> hashSet, RTree<Solid> rTree)
        {
            List<Solid> resultList = new List<Solid> { firstSolid };
            Stack<Solid> stack = new Stack<Solid>();
            stack.Push(firstSolid);

            while (stack.Any())
            {
                Solid curSolid = stack.Pop();
                // Connected solids are removed from the set before being pushed, so no solid
                // enters resultList twice.
                IList<Solid> connectSolids = GetConnectedSolids(curSolid, hashSet, rTree);
                resultList.AddRange(connectSolids);
                RemoveFromHashSet(hashSet, connectSolids);
                RemoveFromRtree(rTree, connectSolids);
                AddToStack(stack, connectSolids);
            }

            return resultList;
        }

        private void RemoveFromRtree(RTree<Solid> rTree, IList<Solid> connectSolids)
        {
            foreach (var solid in connectSolids)
            {
                rTree.Delete(CreateRectangleFromSolid(solid), solid);
            }
        }

        private void AddToStack(Stack<Solid> stack, IList<Solid> connectSolids)
        {
            foreach (var solid in connectSolids)
            {
                stack.Push(solid);
            }
        }

        private void RemoveFromHashSet(HashSet<Solid> hashSet, IList<Solid> connectSolids)
        {
            foreach (var solid in connectSolids)
            {
                hashSet.Remove(solid);
            }
        }

        private IList<Solid> GetConnectedSolids(Solid curSolid, HashSet<Solid> hashSet, RTree<Solid> rTree)
        {
            var faces = curSolid.Faces.Cast<Face>().ToList();
            // The box query is only a prefilter; AreConnected decides the actual connection.
            return rTree.Intersects(CreateRectangleFromSolid(curSolid)).Where(hashSet.Contains)
                .Where(x => AreConnected(faces, x)).ToList();
        }

        private bool AreConnected(List<Face> faces, Solid solid)
        {
            var facesToCheck = solid.Faces.Cast<Face>().ToList();
            return faces.Any(x => facesToCheck.Any(y => AreFacesEqual(x, y)));
        }

        private bool AreFacesEqual(Face face, Face face1)
        {
            // Normals are compared at UV.Zero only. One is negated because matching faces of two
            // adjoining solids point opposite ways.
            return face.ComputeNormal(UV.Zero).Negate().Normalize().IsAlmostEqualTo(face1.ComputeNormal(UV.Zero).Normalize())
                   && face.Evaluate(UV.Zero).DistanceTo(face1.Evaluate(UV.Zero)) < 0.00001
                   && Math.Abs(face.Area - face1.Area) < 0.00001;
        }

        private RTree<Solid> InitRtree(IList<Solid> solids)
        {
            var rTree = new RTree<Solid>();
            foreach (var solid in solids)
            {
                var rectangle = CreateRectangleFromSolid(solid);
                rTree.Add(rectangle, solid);
            }

            return rTree;
        }

        private Rectangle CreateRectangleFromSolid(Solid solid)
        {
            BoundingBoxXYZ bb = solid.GetBoundingBox();

            // Cast to float because the RTree Rectangle is built from float coordinates.
            float minX = (float)(bb.Min.X - _tolerance);
            float minY = (float)(bb.Min.Y - _tolerance);
            float minZ = (float)(bb.Min.Z - _tolerance);

            float maxX = (float)(bb.Max.X + _tolerance);
            float maxY = (float)(bb.Max.Y + _tolerance);
            float maxZ = (float)(bb.Max.Z + _tolerance);

            // Arguments are passed as minX, minY, maxX, maxY, then minZ, maxZ.
            return new Rectangle(minX, minY, maxX, maxY, minZ, maxZ);
        }
    }
}
