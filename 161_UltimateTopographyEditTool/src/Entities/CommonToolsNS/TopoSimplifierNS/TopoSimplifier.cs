/*
 * Simplifies a topography mesh by merging vertices that lie close together in plan and rebuilding
 * a mesh from the triangles that survive. CreateSubstituteDictionary maps each vertex index to a
 * kept vertex index, using an R-tree of plan-view squares sized from the shared _tolerance field.
 * ReArangeFacets rewrites each triangle through that map and drops collapsed ones. CreateMesh then
 * passes the remaining triangles to a TessellatedShapeBuilder. One overload uses a given
 * tolerance, while the point-count overloads start at 0.001 and keep tripling it until the kept
 * count falls below the target.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using Rectangle = RTree.Rectangle;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSimplifierNS
{
    class TopoSimplifier : ITopoSimplifier
    {
        /// <summary>
        /// Every public Simplify call sets this before any dictionary is built, and GetRectangle
        /// reads it to size each square.
        /// </summary>
        private double _tolerance;
        private class RevitFacet
        {
            public RevitFacet(IList<int> positions)
            {
                Positions = positions;
            }

            public IList<int> Positions { get; }
        }

        private class PointWithNumber
        {
            public PointWithNumber(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public GeometryObject Simplify(TopographySurface topo, double tolerance)
        {
            _tolerance = tolerance;
            var mesh = GetMesh(topo);
            // A topography whose geometry holds no Mesh gives null.
            if (mesh == null)
            {
                return null;
            }

            var subsDictionary = CreateSubstituteDictionary(mesh, out var counter);
            var facets = ReArangeFacets(mesh, subsDictionary);
            // The original vertex list is passed unchanged; facets reference only kept indices, so
            // merged vertices are simply left unused.
            return CreateMesh(mesh.Vertices, facets);
        }

        public GeometryObject Simplify(TopographySurface topo, int pointsCount)
        {
            _tolerance = 0.001;
            var mesh = GetMesh(topo);
            return Simplify(mesh, pointsCount);
        }

        public GeometryObject Simplify(Mesh mesh, int pointsCount)
        {
            _tolerance = 0.001;
            if (mesh == null)
            {
                return null;
            }

            var substituteDictionary = GetDictionaryForMinPoints(mesh, pointsCount);
            var facets = ReArangeFacets(mesh, substituteDictionary);
            if (!facets.Any())
            {
                return null;
            }

            return CreateMesh(mesh.Vertices, facets);
        }

        private Dictionary<int, int> GetDictionaryForMinPoints(Mesh mesh, int pointsCount)
        {
            int n;
            Dictionary<int, int> substituteDictionary;
            // Repeats until fewer than pointsCount points survive, or until at most one point
            // survives, since the count cannot drop further than that.
            do
            {
                // Example with pointsCount 100: the first pass merges at 0.001, and if 250 points
                // remain the next pass uses 0.003, then 0.009, and so on. The tripling runs after
                // each pass, so _tolerance ends at three times the last value used.
                substituteDictionary = CreateSubstituteDictionary(mesh, out var counter);
                n = counter;
                _tolerance *= 3;
            } while (n >= pointsCount && n > 1);

            return substituteDictionary;
        }

        private List<RevitFacet> ReArangeFacets(Mesh mesh, Dictionary<int, int> substituteDictionary)
        {
            List<RevitFacet> facets = new List<RevitFacet>();
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                var element = mesh.get_Triangle(i);
                var start = Enumerable.Range(0, 3).Select(element.get_Index);
                // Each corner is replaced by its kept vertex. For example, triangle (5,7,9) with 7
                // mapped to 5 becomes (5,5,9), which Distinct reduces to two indices, so the
                // degenerate triangle is dropped.
                var f = start.Select(s => substituteDictionary[(int)s]).Distinct().ToList();
                if (f.Count() == 3)
                {
                    facets.Add(new RevitFacet(f));
                }
            }

            return facets;
        }

        private Mesh GetMesh(TopographySurface topo)
        {
            return topo.get_Geometry(new Options()).FirstOrDefault(x => x is Mesh) as Mesh;
        }

        private Dictionary<int, int> CreateSubstituteDictionary(Mesh mesh, out int counter)
        {
            var dict = new Dictionary<int, int>();
            counter = 0;
            var points = mesh.Vertices;
            var tree = new RTree<PointWithNumber>();
            for (int i = 0; i < points.Count; i++)
            {
                var point = points[i];
                var rectangle = GetRectangle(point);
                // A kept point whose square overlaps this one absorbs the vertex, so points up to
                // about 4 × tolerance apart in both X and Y are merged. The first match is used.
                var list = tree.Intersects(rectangle).Concat(tree.Intersects(rectangle)).ToList();
                if (list.Any())
                {
                    dict.Add(i, list.First().Position);
                }
                else
                {
                    var number = new PointWithNumber(i);
                    tree.Add(rectangle, number);
                    // A kept vertex maps to itself and enters the tree, which makes it a merge
                    // target for later vertices; counter counts these kept vertices.
                    dict.Add(i, i);
                    counter++;
                }
            }

            return dict;
        }

        private Rectangle GetRectangle(XYZ point)
        {
            var minX = (float)(point.X - (_tolerance * 2));
            var maxX = (float)(point.X + (_tolerance * 2));
            var minY = (float)(point.Y - (_tolerance * 2));
            var maxY = (float)(point.Y + (_tolerance * 2));
            // Both Z bounds are 0, so heights are ignored and merging happens purely in plan; the
            // float casts also limit coordinate precision.
            return new Rectangle(minX, minY, maxX, maxY, 0, 0);
        }

        private GeometryObject CreateMesh(IList<XYZ> points, List<RevitFacet> facets)
        {
            var faces = CreateFaces(points, facets);
            return CreateMeshFromFaces(faces);
        }

        private GeometryObject CreateMeshFromFaces(IList<TessellatedFace> faces)
        {
            TessellatedShapeBuilder builder = new TessellatedShapeBuilder();
            builder.OpenConnectedFaceSet(true);
            foreach (var face in faces)
            {
                builder.AddFace(face);
            }

            builder.CloseConnectedFaceSet();
            // Target and fallback are both Mesh, so the result is requested as a mesh rather than
            // a solid.
            builder.Target = TessellatedShapeBuilderTarget.Mesh;
            builder.Fallback = TessellatedShapeBuilderFallback.Mesh;
            builder.Build();
            // FirstOrDefault gives null if the builder produced no geometry.
            return builder.GetBuildResult().GetGeometricalObjects().FirstOrDefault();
        }

        private IList<TessellatedFace> CreateFaces(IList<XYZ> points, List<RevitFacet> facets)
        {
            return facets.Select(s => FaceFromFacet(s, points)).ToList();
        }

        private TessellatedFace FaceFromFacet(RevitFacet facet, IList<XYZ> points)
        {
            // InvalidElementId leaves the face without a material.
            return new TessellatedFace(facet.Positions.Select(s => points[s]).ToList(), ElementId.InvalidElementId);
        }
    }
}
