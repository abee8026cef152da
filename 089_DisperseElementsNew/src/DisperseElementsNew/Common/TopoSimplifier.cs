/*
 * Thins a topography surface's mesh by snapping vertices that lie close to each other in plan onto
 * one representative vertex, then rebuilding the surviving triangles as geometry. An R-tree merge
 * map sends every vertex index to a representative index. Triangles are remapped through that map,
 * collapsed ones are dropped, and a TessellatedShapeBuilder turns the rest into geometry objects.
 * The tolerance is a field that each Simplify overload sets before the map is built, because the
 * rectangle helper reads it from there.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DisperseElementsNew.Common
{
    public partial class TopoSimplifier
    {
        private double _tolerance;

        public TopoSimplifier()
        { }

        public IList<GeometryObject> Simplify(TopographySurface topo, double tolerance)
        {
            _tolerance = tolerance;
            var mesh = GetMesh(topo);
            if (mesh == null) return null;
            var mapping = GetMergeMap(mesh, out var _);
            var faces = GetTessalationMeshTriangles(mesh, mapping);
            var posts = GetVertices(mesh.Vertices, faces);
            return posts;
        }

        /// <summary>
        /// Searches for the tolerance instead of taking it: starting from 1, it doubles until fewer
        /// than pointsCount representatives remain. For example, with pointsCount 400, getting 500
        /// representatives at tolerance 1 and 300 at tolerance 2 stops at 2.
        /// </summary>
        public IList<GeometryObject> Simplify(TopographySurface topo, int pointsCount)
        {
            _tolerance = 1;
            var mesh = GetMesh(topo);
            if (mesh == null) return null;
            var mapping = GetMergeMap(mesh, pointsCount);
            var faces = GetTessalationMeshTriangles(mesh, mapping);
            var posts = GetVertices(mesh.Vertices, faces);
            return posts;
        }

        private Dictionary<int, int> GetMergeMap(Mesh mesh, int pointsCount)
        {
            Dictionary<int, int> mapping;
            int count;
            do
            {
                mapping = GetMergeMap(mesh, out count);
                if (count < pointsCount) return mapping;
                _tolerance *= 2;
            }
            while (true);
        }

        private List<TriangleIndices> GetTessalationMeshTriangles(Mesh mesh, Dictionary<int, int> mapping)
        {
            var faces = new List<TriangleIndices>();
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                var triangle = mesh.get_Triangle(i);
                // Each corner is replaced by its representative, and Distinct removes corners that
                // merged together. A triangle keeps three indices only if all three
                // representatives differ; otherwise it is dropped as degenerate. The indices still
                // point into the original vertex list, so representatives keep their own
                // positions.
                var indexes = Enumerable.Range(0, 3).Select(j => triangle.get_Index(j)).Select(index => mapping[(int)index]).Distinct().ToList();
                if (indexes.Count() != 3) continue;
                faces.Add(new TriangleIndices(indexes));
            }

            return faces;
        }

        private Mesh GetMesh(TopographySurface a)
        {
            // Returns null when the surface's geometry holds no Mesh, and both Simplify overloads
            // pass that null on.
            return a.get_Geometry(new Options()).FirstOrDefault(b => b is Mesh) as Mesh;
        }

        private Dictionary<int, int> GetMergeMap(Mesh mesh, out int count)
        {
            var mapping = new Dictionary<int, int>();
            var rtree = new RTree<IndexedVertex>();
            var vertices = mesh.Vertices;
            count = 0;
            for (int i = 0; i < vertices.Count; i++)
            {
                var vertex = vertices[i];
                var rect = GetPointAsRectangle(vertex);
                // A hit means the new vertex's square overlaps a stored square, i.e. the vertex is
                // within the tolerance of a representative on both X and Y. With tolerance 1, a
                // vertex at (0.8, 0) merges into one at (0, 0), but one at (1.6, 0) starts a new
                // representative. The earlier vertex in mesh order wins.
                var closestPosts = rtree.Intersects(rect).Concat(rtree.Intersects(rect)).ToList();

                if (closestPosts.Any())
                    mapping.Add(i, closestPosts.First().GetIndex());
                else
                {
                    var post = new IndexedVertex(vertex, i);

                    rtree.Add(rect, post);
                    mapping.Add(i, i);
                    ++count;
                }
            }
            return mapping;
        }

        private Rectangle GetPointAsRectangle(XYZ point)
        {
            // X and Y must be within this range (inclusive), in any dimension
            var x1 = (float) (point.X - _tolerance * 0.5);
            var x2 = (float) (point.X + _tolerance * 0.5);
            var y1 = (float) (point.Y - _tolerance * 0.5);
            var y2 = (float) (point.Y + _tolerance * 0.5);
            // The Z range is fixed at 0 to 1 for every point, so the R-tree query compares plan
            // positions only.
            var rect = new Rectangle(x1, y1, x2, y2, 0.0f, 1.0f);

            return rect;
        }

        private IList<GeometryObject> GetVertices(IList<XYZ> vertices, List<TriangleIndices> faces)
        {
            //     create shape
            var tfaces = GetTessalationMeshTriangles(vertices, faces);
            var result = GetVertices(tfaces);
            return result;
        }

        private IList<GeometryObject> GetVertices(IList<TessellatedFace> faces)
        {
            var tsb = new TessellatedShapeBuilder();
            tsb.OpenConnectedFaceSet(true);
            foreach (var face in faces)
                tsb.AddFace(face);
            tsb.CloseConnectedFaceSet();
            // A closed solid is requested, but the Salvage fallback lets Build return whatever
            // geometry it can make when the faces don't close into a solid.
            tsb.Target = TessellatedShapeBuilderTarget.Solid;
            tsb.Fallback = TessellatedShapeBuilderFallback.Salvage;

            tsb.Build();
            var result = tsb.GetBuildResult().GetGeometricalObjects();
            return result;
        }

        private IList<TessellatedFace> GetTessalationMeshTriangles(IList<XYZ> vertices, List<TriangleIndices> faces)
        {
            return faces.Select(face => GetTessalationFace(face, vertices)).ToList();
        }

        private TessellatedFace GetTessalationFace(TriangleIndices face, IList<XYZ> vertices)
        {
            var facets = face.GetFacets().Select(a => vertices[a]).ToList();
            // InvalidElementId leaves the face without a material.
            var tface = new TessellatedFace(facets, ElementId.InvalidElementId);
            return tface;
        }

        private sealed partial class IndexedVertex
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private readonly XYZ pos;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private readonly int index;

            /// <summary>
            /// Pairs a representative's position with its index in the mesh vertex list.
            /// </summary>
            public IndexedVertex(XYZ pos, int index)
            {
                this.pos = pos;
                this.index = index;
            }
        }

        private sealed partial class TriangleIndices
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private readonly IList<int> indexes;

            /// <summary>
            /// Holds the remapped, distinct corner indices of one surviving triangle.
            /// </summary>
            public TriangleIndices(IList<int> indexes)
            {
                this.indexes = indexes;
            }
        }
    }
}
