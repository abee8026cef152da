/*
 * Reduces a topography surface's mesh by snapping vertices that lie close together in plan onto
 * one representative, then rebuilding the surface from the triangles that survive. Each Simplify
 * overload takes the first Mesh from the element's geometry. It builds an old-to-new vertex index
 * map with R-tree clustering, drops triangles whose corners merged, and passes the rest to Revit's
 * TessellatedShapeBuilder. Clustering reads the neighbourhood size from _tolerance, so each entry
 * point sets that field before any map is built.
 */
namespace AlignToSurface.Entities.TopoSimplifierNS
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using RTree;
    using Rectangle = RTree.Rectangle;

    public partial class TopoSimplifier : ITopoSimplifier
    {
        /// <summary>
        /// Side length of the square plan neighbourhood built in GetRectangleNeighborhood; each
        /// Simplify call overwrites it, and the point-count search doubles it in place.
        /// </summary>
        private double _tolerance;

        public TopoSimplifier()
        {
        }

        /// <summary>
        /// Returns only the first Mesh among the built objects, or null when the topography has no
        /// mesh geometry or the builder yields no Mesh.
        /// </summary>
        public Mesh Simplify(TopographySurface topo, double tolerance)
        {
            this._tolerance = tolerance;

            var mesh = this.GetMesh(topo);

            if(mesh == null)
            {
                return null;
            }

            var map = this.GetVertexIndexDictionary(mesh, out var count);
            var faces = this.GetFaces(mesh, map);
            var newMesh = this.GetVertices(mesh.Vertices, faces)
                .FirstOrDefault(x => x is Mesh);
            return newMesh as Mesh;
        }

        /// <summary>
        /// Starts from a tolerance of 1 and lets the doubling search find a tolerance that brings
        /// the vertex count under pointsCount, then returns every object the builder produced
        /// rather than just a mesh.
        /// </summary>
        public IList<GeometryObject> Simplify(TopographySurface topo, int pointsCount)
        {
            this._tolerance = 1;
            var mesh = this.GetMesh(topo);

            if(mesh == null)
            {
                return null;
            }

            var map = this.GetVertexIndexDictionary(mesh, pointsCount);
            var faces = this.GetFaces(mesh, map);
            var geomObjs = this.GetVertices(mesh.Vertices, faces);
            return geomObjs;
        }

        /// <summary>
        /// Example: with pointsCount 100, tolerances 1, 2 and 4 give 400, 150 and then 80
        /// representatives, so the search stops at 4 and _tolerance stays at 4 afterwards.
        /// </summary>
        private Dictionary<int, int> GetVertexIndexDictionary(Mesh mesh,int pointsCount)
        {
            Dictionary<int, int> map;
            // Repeats the whole clustering with a doubled tolerance until fewer than pointsCount
            // vertices remain, or at most one, since the count cannot drop further than that.
            while (true)
            {
                map = this.GetVertexIndexDictionary(mesh, out var vertexCount);
                if(vertexCount < pointsCount || vertexCount <= 1)
                {
                    break;
                }

                this._tolerance *= 2;
            }

            return map;
        }

        /// <summary>
        /// Rewrites each triangle onto representative indices and keeps it only if its three
        /// corners are still distinct; corners 5, 6, 7 mapped to 5, 5, 7 leave two distinct
        /// indices, so that collapsed triangle is dropped. Triangle order is kept.
        /// </summary>
        private List<TriangleIndices> GetFaces(Mesh mesh,Dictionary<int, int> map)
        {
            var triangles = new List<TriangleIndices>();
            for(int i = 0; i < mesh.NumTriangles; i++)
            {
                var triangle = mesh.get_Triangle(i);
                var indices = Enumerable.Range(0, 3)
                    .Select(x => (int)triangle.get_Index(x))
                    .Select(x => map[x])
                    .Distinct()
                    .ToList();
                if(indices.Count() == 3)
                {
                    triangles.Add(new TriangleIndices(indices));
                }
            }
            return triangles;
        }

        private Mesh GetMesh(TopographySurface topo)
        {
            var geomObj = topo.get_Geometry(new Options())
                .FirstOrDefault(x => x is Mesh);
            return geomObj as Mesh;
        }

        /// <summary>
        /// Walks the vertices in mesh order. The first vertex in an empty area becomes a
        /// representative, maps to its own index and is the only kind stored in the tree. A later
        /// vertex whose neighbourhood overlaps a stored one maps to that entry's index.
        /// countOfVertex counts representatives only.
        /// </summary>
        private Dictionary<int, int> GetVertexIndexDictionary(Mesh mesh, out int countOfVertex) // Key - old index, Value - new index
        {
            var map = new Dictionary<int, int>();
            var tree = new RTree<RTreeEntry>();
            var points = mesh.Vertices;
            countOfVertex = 0;
            for(int i = 0; i < points.Count; i++)
            {
                var v = points[i];
                var rect = this.GetRectangleNeighborhood(v);
                var list = tree.Intersects(rect)
                    .Concat(tree.Intersects(rect))
                    .ToList();
                if(list.Any())
                {
                    map.Add(i, list.First().GetNewIndex());
                }
                else
                {
                    var newMeshVertex = new RTreeEntry(v, i);
                    tree.Add(rect, newMeshVertex);
                    map.Add(i, i);
                    countOfVertex++;
                }
            }
            return map;
        }

        /// <summary>
        /// Builds a square one tolerance wide, centred on the vertex in X and Y, with a fixed 0 to
        /// 1 third extent so Z never affects matching; with tolerance 2, (10, 4) gets 9..11 by
        /// 3..5, which the box around (10.8, 4.5) overlaps.
        /// </summary>
        private Rectangle GetRectangleNeighborhood(XYZ v)
        {
            float left = (float)(v.X - _tolerance * 0.5);
            float right = (float)(v.X + _tolerance * 0.5);
            float bottom = (float)(v.Y - _tolerance * 0.5);
            float top = (float)(v.Y + _tolerance * 0.5);
            var rect = new Rectangle(left, bottom, right, top, 0f, 1f);

            return rect;
        }

        private IList<GeometryObject> GetVertices(IList<XYZ> vertices, List<TriangleIndices> faces)
        {
            var tessellatedFaces = this.GetTessellatedFaces(vertices, faces);
            return this.GetGeometryObject(tessellatedFaces);
        }

        /// <summary>
        /// Adds all faces to one connected face set opened as a solid, asks for a mesh, and falls
        /// back to a mesh if that target cannot be built.
        /// </summary>
        private IList<GeometryObject> GetGeometryObject(IList<TessellatedFace> tessellatedFaces)
        {
            var builder = new TessellatedShapeBuilder();
            builder.OpenConnectedFaceSet(true);
            foreach(var face in tessellatedFaces)
            {
                builder.AddFace(face);
            }

            builder.CloseConnectedFaceSet();
            builder.Target = TessellatedShapeBuilderTarget.Mesh;
            builder.Fallback = TessellatedShapeBuilderFallback.Mesh;
            builder.Build();
            var vertices = builder.GetBuildResult().GetGeometricalObjects();
            return vertices;
        }

        private IList<TessellatedFace> GetTessellatedFaces(IList<XYZ> vertices, List<TriangleIndices> faces)
        {
            return faces
                .Select(x => this.GetTessellatedFace(x, vertices))
                .ToList();
        }

        /// <summary>
        /// Resolves indices against the full original vertex list, so map values must index into
        /// that list; each face carries InvalidElementId as its material.
        /// </summary>
        private TessellatedFace GetTessellatedFace(TriangleIndices triangleFace, IList<XYZ> vertices)
        {
            var vertList = triangleFace.GetIndices()
                .Select(x => vertices[x])
                .ToList();
            return new TessellatedFace(vertList, ElementId.InvalidElementId);
        }

        private sealed partial class TriangleIndices
        {
            private readonly IList<int> _indices;

            public TriangleIndices(IList<int> indices)
            {
                this._indices = indices;
            }
        }

        private sealed partial class RTreeEntry
        {
            private readonly XYZ _point;
            private readonly int _index;

            public RTreeEntry(XYZ point, int index)
            {
                this._point = point;
                this._index = index;
            }
        }
    }
}
