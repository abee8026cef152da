/*
 * Simplifies a topography mesh by merging vertices that lie close together in plan onto the first
 * such vertex found, dropping triangles that collapse, and rebuilding the rest with
 * `TessellatedShapeBuilder`. One mode uses a fixed tolerance. The point-count mode starts at a
 * tolerance of 1 and doubles it until fewer representative vertices than requested remain. The
 * tolerance lives in the `_tolerance` field: each public `Simplify` sets it before `GetRectangle`
 * reads it during the merge pass, so one instance must not run two simplifications at the same
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using RTree;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSimplifierNS
{
    internal class TopoSimplifier : ITopoSimplifier
    {
        /// <summary>
        /// Half-width of the square search window around each vertex, in the mesh's own units.
        /// </summary>
        private double _tolerance;

        public GeometryObject Simplify(TopographySurface topo, double tolerance)
        {
            _tolerance = tolerance;
            var mesh = GetMesh(topo);
            if (mesh is null)
                return null;

            // The count of remaining vertices is only needed by the point-count mode, so it is
            // discarded here.
            var substituteDictionary = CreateSubstituteDictionary(mesh, out _);
            var newFacets = ReArangeFacets(mesh, substituteDictionary);
            return CreateMesh(mesh.Vertices, newFacets);
        }

        public GeometryObject Simplify(TopographySurface topo, int pointsCount)
        {
            // Starting tolerance for the doubling search, which evaluates to 1.
            _tolerance = 10 * 0.1;
            var mesh = GetMesh(topo);
            return Simplify(mesh, pointsCount);
        }

        public GeometryObject Simplify(Mesh mesh, int pointsCount)
        {
            _tolerance = 10 * 0.1;

            if (mesh is null)
                return null;

            var substituteDictionary = GetDictionaryForMinPoints(mesh, pointsCount);

            var newFacets = ReArangeFacets(mesh, substituteDictionary);

            // If every triangle collapsed, return null instead of asking the builder for an empty
            // shape.
            if (!newFacets.Any())
                return null;

            return CreateMesh(mesh.Vertices, newFacets);
        }

        private Dictionary<int, int> GetDictionaryForMinPoints(Mesh mesh, int pointsCount)
        {
            var substituteDictionary = CreateSubstituteDictionary(mesh, out var i);
            // Keeps doubling the tolerance until the representative count drops strictly below the
            // target. Example: target 100, 150 representatives at tolerance 1, 80 at tolerance 2,
            // so the loop stops at 2.
            while (i >= pointsCount)
            {
                _tolerance *= 2;
                substituteDictionary = CreateSubstituteDictionary(mesh, out i);
            }
            return substituteDictionary;
        }

        private List<RevitFacet> ReArangeFacets(Mesh mesh, Dictionary<int, int> substituteDictionary)
        {
            var newFacets = new List<RevitFacet>();
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                var triangle = mesh.get_Triangle(i);
                // Replaces each corner index with its representative's index.
                var oldFacet = Enumerable.Range(0, 3).Select(s => (int)triangle.get_Index(s))
                    .Select(s => substituteDictionary[s]);
                // A triangle with two merged corners has fewer than three distinct indices and is
                // dropped. Example: corners 4, 7, 9 with 7 mapped to 4 give {4, 9}, so the
                // triangle is dropped.
                var points = oldFacet.Distinct().ToList();
                if (points.Count() == 3)
                    newFacets.Add(new RevitFacet(points));
            }
            return newFacets;
        }

        private Mesh GetMesh(TopographySurface topo)
        {
            var elements = topo.get_Geometry(new Options());
            // Takes the first `Mesh` in the element's geometry, or null if there is none.
            var mesh = elements.FirstOrDefault(x => x is Mesh) as Mesh;
            return mesh;
        }

        private Dictionary<int, int> CreateSubstituteDictionary(Mesh mesh, out int i)
        {
            var result = new Dictionary<int, int>();
            var tree = new RTree<PointWithNumber>();
            var oldPoints = mesh.Vertices;
            i = 0;
            for (int j = 0; j < oldPoints.Count; j++)
            {
                var oldPoint = oldPoints[j];
                var rectangle = GetRectangle(oldPoint);
                var intersects = tree.Intersects(rectangle).Concat(tree.Intersects(rectangle)).ToList();
                // Both windows have half-width `_tolerance`, so a vertex merges when it is within
                // up to twice the tolerance of a stored representative in both X and Y. Example:
                // at tolerance 1, (1.5, 1.9) merges into (0, 0).
                if (intersects.Any())
                    result.Add(j, intersects.First().Position);
                else
                {
                    // A vertex with no nearby representative becomes one. It maps to itself, and
                    // `i` counts it.
                    var pointWithPosition = new PointWithNumber(j);
                    tree.Add(rectangle, pointWithPosition);
                    result.Add(j, j);
                    i++;
                }
            }
            return result;
        }

        private Rectangle GetRectangle(XYZ point)
        {
            var left = (float)(point.X - _tolerance * 1);
            var right = (float)(point.X + _tolerance * 1);
            var top = (float)(point.Y - _tolerance * 1);
            var bottom = (float)(point.Y + _tolerance * 1);
            // Z extent is 0, so elevation never affects merging; only plan position does.
            var rectangle = new Rectangle(left, top, right, bottom, 0f, 0f);
            return rectangle;
        }

        private GeometryObject CreateMesh(IList<XYZ> points, List<RevitFacet> facets)
        {
            var faces = CreateFaces(points, facets);
            return CreateMeshFromFaces(faces);
        }

        private GeometryObject CreateMeshFromFaces(IList<TessellatedFace> faces)
        {
            var tessellatedShapeBuilder = new TessellatedShapeBuilder();
            tessellatedShapeBuilder.OpenConnectedFaceSet(true);
            foreach (var face in faces)
                tessellatedShapeBuilder.AddFace(face);

            tessellatedShapeBuilder.CloseConnectedFaceSet();
            tessellatedShapeBuilder.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            // With `Abort`, the builder produces no fallback geometry when it cannot build the
            // requested result.
            tessellatedShapeBuilder.Fallback = TessellatedShapeBuilderFallback.Abort;
            tessellatedShapeBuilder.Build();
            // Null when the build produced no geometric objects.
            var mesh = tessellatedShapeBuilder.GetBuildResult().GetGeometricalObjects().FirstOrDefault();
            return mesh;
        }

        private IList<TessellatedFace> CreateFaces(IList<XYZ> points, List<RevitFacet> facets)
        {
            return facets.Select(s => FaceFromFacet(s, points)).ToList();
        }

        private TessellatedFace FaceFromFacet(RevitFacet facet, IList<XYZ> points)
        {
            // Faces use the representatives' original coordinates, so surviving vertices keep
            // their positions and merged vertices simply disappear.
            return new TessellatedFace(facet.Positions.Select(s => points[s]).ToList(), ElementId.InvalidElementId);
        }


        /// <summary>
        /// Tree payload that records the original vertex index of a representative.
        /// </summary>
        private class PointWithNumber
        {
            public PointWithNumber(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        /// <summary>
        /// Holds exactly three distinct representative vertex indices, as guaranteed by
        /// `ReArangeFacets`.
        /// </summary>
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
