/*
 * Reduces a topography mesh by snapping vertices that lie close together in plan onto one
 * representative vertex, then rebuilding the surface from the triangles that survive. One Simplify
 * overload takes a caller tolerance; the others start at 1 and double it until fewer
 * representatives remain than requested. CreateSubstituteDictionary maps every vertex index to its
 * representative using an R-tree of square boxes sized from the _tolerance field, so that field
 * must be set before it runs. ReArangeFacets remaps each triangle and drops the ones that
 * collapse, and CreateMesh passes the rest to a TessellatedShapeBuilder.
 */
using System.Collections.Generic;
using System.Linq;
using RTree;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace NordeZa.TopographyTools.TopoAnalyseToolsNS.TopoSimplifierNS
{
    internal class TopoSimplifier : ITopoSimplifier
    {
        /// <summary>
        /// Side length of the square plan box around each vertex. GetRectangle reads it, and every
        /// Simplify overload writes it before any boxes are built.
        /// </summary>
        private double _tolerance;

        public GeometryObject Simplify(TopographySurface topo, double tolerance)
        {
            _tolerance = tolerance;
            var mesh = GetMesh(topo);
            // A topography whose geometry holds no Mesh yields null rather than an empty result.
            if (mesh == null) return null;
            var substituteDictionary = CreateSubstituteDictionary(mesh, out _);
            var facets = ReArangeFacets(mesh, substituteDictionary);
            return CreateMesh(mesh.Vertices, facets);
        }

        public GeometryObject Simplify(TopographySurface topo, int pointsCount)
        {
            _tolerance = 1;
            var mesh = GetMesh(topo);
            // If GetMesh finds no mesh, the null is passed on and the overload below returns null
            // for it.
            return Simplify(mesh, pointsCount);
        }

        public GeometryObject Simplify(Mesh mesh, int pointsCount)
        {
            _tolerance = 1;
            if (mesh == null) return null;
            var substituteDictionary = GetDictionaryForMinPoints(mesh, pointsCount);
            var facets = ReArangeFacets(mesh, substituteDictionary);
            return CreateMesh(mesh.Vertices, facets);
        }

        /// <summary>
        /// Doubles the tolerance from 1 (2, 4, 8, ...) and rebuilds the whole mapping on each pass,
        /// stopping once the number of representatives is strictly below pointsCount. The mapping
        /// from that last pass is returned.
        /// </summary>
        private Dictionary<int, int> GetDictionaryForMinPoints(Mesh mesh, int pointsCount)
        {
            Dictionary<int, int> substituteDictionary;
            while (true)
            {
                substituteDictionary = CreateSubstituteDictionary(mesh, out var count);
                if (count < pointsCount) break;
                _tolerance *= 2;
            }

            return substituteDictionary;
        }

        /// <summary>
        /// A triangle whose corners map to fewer than three distinct representatives has collapsed
        /// to a line or a point, so it is left out. Surviving triangles keep their corner order.
        /// </summary>
        private List<RevitFacet> ReArangeFacets(Mesh mesh, Dictionary<int, int> substituteDictionary)
        {
            var facets = new List<RevitFacet>();
            for (var i = 0; i < mesh.NumTriangles; i++)
            {
                var meshTriangle = mesh.get_Triangle(i);
                var points = Enumerable.Range(0, 3).Select(x => meshTriangle.get_Index(x))
                    .Select(s => substituteDictionary[(int)s])
                    .Distinct().ToList();
                if (points.Count() == 3) facets.Add(new RevitFacet(points));
            }

            return facets;
        }

        private Mesh GetMesh(TopographySurface topo)
        {
            return topo.get_Geometry(new Options()).FirstOrDefault(x => x is Mesh) as Mesh;
        }

        /// <summary>
        /// Vertices are visited in list order, so the first vertex of a cluster becomes its
        /// representative, and i counts only representatives. A later vertex whose box touches a
        /// stored box maps to a stored hit. Two boxes of side t touch when their centres differ by
        /// at most t in both X and Y: with t = 1, vertices at (0,0) and (0.8,0.9) merge, but (0,0)
        /// and (1.2,0) do not.
        /// </summary>
        private Dictionary<int, int> CreateSubstituteDictionary(Mesh mesh, out int i)
        {
            var outDictionary = new Dictionary<int, int>();
            var points = mesh.Vertices;
            var rTree = new RTree<PointWithNumber>();
            i = 0;
            for (var j = 0; j < points.Count; j++)
            {
                var point = points[j];
                var rectangle = GetRectangle(point);
                var intersections = rTree.Intersects(rectangle)
                    .Concat(rTree.Intersects(rectangle))
                    .ToList();
                if (intersections.Any())
                {
                    outDictionary.Add(j, intersections.First().Position);
                }
                else
                {
                    var pointWithNumber = new PointWithNumber(j);
                    rTree.Add(rectangle, pointWithNumber);
                    outDictionary.Add(j, j);
                    i++;
                }
            }

            return outDictionary;
        }

        /// <summary>
        /// Z is ignored, so vertices are merged on plan position alone, and the coordinates are
        /// narrowed to float for the R-tree. With _tolerance 2, a vertex at (10,5) gets the box
        /// [9,11] by [4,6].
        /// </summary>
        private Rectangle GetRectangle(XYZ point)
        {
            var minX = (float)(point.X - _tolerance * 0.5);
            var maxX = (float)(point.X + _tolerance * 0.5);
            var minY = (float)(point.Y - _tolerance * 0.5);
            var maxY = (float)(point.Y + _tolerance * 0.5);
            return new Rectangle(minX, minY, maxX, maxY, 0, 1);
        }

        /// <summary>
        /// The original vertex list is kept as it is; vertices that were merged away are simply no
        /// longer referenced by any face.
        /// </summary>
        private GeometryObject CreateMesh(IList<XYZ> points, List<RevitFacet> facets)
        {
            var faces = CreateFaces(points, facets);
            return CreateMeshFromFaces(faces);
        }

        private GeometryObject CreateMeshFromFaces(IList<TessellatedFace> faces)
        {
            var builder = new TessellatedShapeBuilder();
            builder.OpenConnectedFaceSet(true);
            foreach (var tf in faces) builder.AddFace(tf);
            builder.CloseConnectedFaceSet();
            // Asks for a solid but salvages whatever the builder can make instead. Only the first
            // resulting geometry object is returned, or null if there is none.
            builder.Target = TessellatedShapeBuilderTarget.Solid;
            builder.Fallback = TessellatedShapeBuilderFallback.Salvage;
            builder.Build();
            return builder.GetBuildResult().GetGeometricalObjects().FirstOrDefault();
        }

        private IList<TessellatedFace> CreateFaces(IList<XYZ> points, List<RevitFacet> facets)
        {
            return facets.Select(s => FaceFromFacet(s, points)).ToList();
        }

        private TessellatedFace FaceFromFacet(RevitFacet facet, IList<XYZ> points)
        {
            return new TessellatedFace(facet.Positions.Select(s => points[s]).ToList(), ElementId.InvalidElementId);
        }

        /// <summary>
        /// R-tree payload holding the index of a representative vertex in mesh.Vertices.
        /// </summary>
        private class PointWithNumber
        {
            public PointWithNumber(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        private class RevitFacet
        {
            public RevitFacet(IList<int> positions)
            {
                Positions = positions;
            }

            public IList<int> Positions { get; }
        }
    }
}
