/*
 * Builds a TopographySurface from a set of Revit faces by triangulating each face, merging
 * vertices that fall close together in plan, and indexing the triangles against the merged point
 * list. Create first sets the box half-width, then runs CollectMeshes, CollectPoints, CreateRTree
 * and CreateFacets in that order. The point list and the R-tree share index positions, so the
 * facet indices refer to the same list that is passed to TopographySurface.Create.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RTree;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace NordeZa.TopographyTools.TopoCreationToolsNS.TopoFromFacesNS
{
    internal class TopoFromFaces : ITopoFromFaces
    {
        /// <summary>
        /// Half of the caller's tolerance, used as the half-width of every search box.
        /// </summary>
        private double _tolerance;

        public TopographySurface Create(Document doc, IList<Face> faces, double level, double tolerance)
        {
            // Boxes of half-width tolerance/2 touch when two points differ by at most tolerance in
            // both X and Y. With tolerance 0.2, a point at (1,1) gets the box [0.9,1.1] by
            // [0.9,1.1].
            _tolerance = tolerance * 0.5;
            var meshes = CollectMeshes(faces, level);
            var points = CollectPoints(meshes);
            var rTree = CreateRTree(points);
            var facets = CreateFacets(meshes, rTree);
            return TopographySurface.Create(doc, points, facets);
        }

        public TopographySurface Create(Document doc, IList<Face> faces, double level)
        {
            // Applies a fixed default tolerance.
            return Create(doc, faces, level, 0.03280839895013123);
        }

        private IList<PolymeshFacet> CreateFacets(IList<Mesh> meshes, RTree<(XYZ, int)> rTree)
        {
            return meshes.SelectMany(s => CreatePolymeshFacetsFromMesh(s, rTree)).ToList();
        }

        private IEnumerable<PolymeshFacet> CreatePolymeshFacetsFromMesh(Mesh mesh, RTree<(XYZ, int)> rTree)
        {
            return Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle)
                .Select(s => CreatePolymeshFacetFromTriangle(s, rTree))
                .Where(x => x != null);
        }

        /// <summary>
        /// Each corner is matched to the closest stored point, by 3D distance, among the boxes its
        /// own box touches. If no box is touched, FirstOrDefault gives the default tuple (null, 0),
        /// which the Where drops; a real match with index 0 survives because its point is not null.
        /// A triangle left with fewer than three distinct indices has collapsed and yields null,
        /// which the caller filters out.
        /// </summary>
        private PolymeshFacet CreatePolymeshFacetFromTriangle(MeshTriangle meshTriangle, RTree<(XYZ Point, int N)> rTree)
        {
            var indexes = Enumerable.Range(0, 3).Select(meshTriangle.get_Vertex)
                .Select(s => rTree.Intersects(CreateRectangleFromPoint(s))
                    .OrderBy(x => x.Point.DistanceTo(s))
                    .FirstOrDefault())
                .Where(x => x.Point != null || x.N != 0)
                .Select(s => s.N)
                .Distinct()
                .ToList();
            return indexes.Count != 3 ? null : new PolymeshFacet(indexes[0], indexes[1], indexes[2]);
        }

        /// <summary>
        /// Only the first point in any box-sized neighbourhood is stored, so near duplicates from
        /// adjacent faces share one index. CollectPoints drops the same neighbours first, so every
        /// point in the surface's point list is stored.
        /// </summary>
        private RTree<(XYZ, int)> CreateRTree(IList<XYZ> points)
        {
            var rTree = new RTree<(XYZ, int)>();
            for (var i = 0; i < points.Count; i++)
            {
                var point = points[i];
                var rectangle = CreateRectangleFromPoint(point);
                if (!rTree.Intersects(rectangle).Any()) rTree.Add(rectangle, (point, i));
            }

            return rTree;
        }

        /// <summary>
        /// Keeps a vertex only if its box touches no box already kept, so the first vertex of each
        /// cluster wins. Each kept point is stored with its position in the result list.
        /// </summary>
        private IList<XYZ> CollectPoints(IList<Mesh> meshes)
        {
            var rTree = new RTree<(XYZ, int)>();
            var result = new List<XYZ>();
            foreach (var point in meshes.SelectMany(s => s.Vertices))
            {
                var rectangle = CreateRectangleFromPoint(point);
                if (rTree.Intersects(rectangle).Any()) continue;
                rTree.Add(rectangle, (point, result.Count));
                result.Add(point);
            }

            return result;
        }

        private IList<Mesh> CollectMeshes(IList<Face> faces, double level)
        {
            // level is passed to Face.Triangulate as its level of detail.
            return faces.Select(s => s.Triangulate(level)).ToList();
        }

        /// <summary>
        /// Z is ignored: the boxes compare only X and Y, narrowed to float.
        /// </summary>
        private Rectangle CreateRectangleFromPoint(XYZ point)
        {
            return new Rectangle(
                (float)(point.X - _tolerance), (float)(point.Y - _tolerance),
                (float)(point.X + _tolerance), (float)(point.Y + _tolerance), 0, 1);
        }
    }
}
