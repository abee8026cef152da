/*
 * Simplifies a triangulated topography mesh by merging vertices that lie close in X and Y.
 * Vertices are visited in order and snapped, through an R-tree of square boxes, to an overlapping
 * representative. Triangles are remapped to representatives, collapsed ones are dropped, and
 * TessellatedShapeBuilder rebuilds a Mesh from the representatives' original coordinates. One
 * overload takes a fixed box size; the point-count overloads start at 1 and double it until fewer
 * points than asked remain.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RTree;

namespace DorleLin.Entities.TopoSimplifierNS
{
    public partial class TopoSimplifier : ITopoSimplifier
    {
        /// <summary>
        /// Box side length read by GetBoundingBox. Each public Simplify sets it first, and the
        /// point-count search leaves it at the last doubled value.
        /// </summary>
        private double _tolerance;

        public TopoSimplifier()
        {
        }

        /// <summary>
        /// Returns null when the surface has no Mesh geometry.
        /// </summary>
        public Mesh Simplify( TopographySurface topo, double tolerance )
        {
            _tolerance = tolerance;
            var mesh = GetMesh( topo );
            if (mesh == null)
                return null;

            var uniquePoints = GetUniquePoints( mesh, out var _ );
            var uniqueFaces = GetUniqueFaces( mesh, uniquePoints );
            return GetMeshFromUniqueData( mesh.Vertices, uniqueFaces );
        }

        public Mesh Simplify( Mesh mesh, int pointsCount )
        {
            _tolerance = 1;
            var uniquePoints = GetUniquePoints( mesh, pointsCount );
            var uniqueFacets = GetUniqueFaces( mesh, uniquePoints );
            return GetMeshFromUniqueData( mesh.Vertices, uniqueFacets );
        }

        public Mesh Simplify( TopographySurface topo, int pointsCount )
        {
            _tolerance = 1;

            var mesh = GetMesh( topo );
            if (mesh == null)
                return null;

            return Simplify( mesh, pointsCount );
        }

        private Dictionary<int, int> GetUniquePoints( Mesh mesh, int pointsCount )
        {
            Dictionary<int, int> points;
            // Example: asking for 100 points, tolerance 1 leaves 250, 2 leaves 140 and 4 leaves
            // 90, so the map built at 4 is returned.
            while (true)
            {
                points = GetUniquePoints( mesh, out var uniquePointsCount );

                if (uniquePointsCount < pointsCount)
                    break;

                _tolerance *= 2;
            }

            return points;
        }

        private List<TriangleIndices> GetUniqueFaces( Mesh mesh, Dictionary<int, int> uniquePoints )
        {
            var uniqueFaces = new List<TriangleIndices>();

            // Each triangle's corner indices are mapped to representatives, and Distinct keeps
            // first occurrences in order. So (5,6,7) with 6 mapped to 5 becomes (5,7) and is
            // skipped as degenerate.
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                var triangle = mesh.get_Triangle( i );
                var ids = Enumerable.Range( 0, 3 ).Select( triangle.get_Index )
                    .Select( j => uniquePoints[(int)j] ).Distinct().ToList();
                if (ids.Count() != 3)
                    continue;

                uniqueFaces.Add( new TriangleIndices( ids ) );
            }

            return uniqueFaces;
        }

        public Mesh GetMesh( TopographySurface topo )
        {
            return topo.get_Geometry( new Options() ).FirstOrDefault( g => g is Mesh ) as Mesh;
        }

        /// <summary>
        /// Maps every vertex index to its representative index and counts representatives; a
        /// representative maps to itself. Only representatives enter the tree, so a vertex merges
        /// with a representative, not with another merged vertex.
        /// </summary>
        private Dictionary<int, int> GetUniquePoints( Mesh mesh, out int uniquePointsCount )
        {
            var points = new Dictionary<int, int>();
            var pointsTree = new RTree.RTree<IndexedVertex>();

            var meshPoints = mesh.Vertices;
            uniquePointsCount = 0;

            for (int i = 0; i < meshPoints.Count; i++)
            {
                var meshPoint = meshPoints[i];
                var box = GetBoundingBox( meshPoint );
                var foundPoints = pointsTree.Intersects( box ).ToList()
                    .Concat( pointsTree.Intersects( box ) ).ToList();

                // With several overlapping representatives, the one the R-tree returns first wins.
                if (foundPoints.Any())
                {
                    points.Add( i, foundPoints.First().Id );
                    continue;
                }

                var uniquePoint = new IndexedVertex( meshPoint, i );
                pointsTree.Add( box, uniquePoint );
                points.Add( i, i );
                uniquePointsCount++;
            }

            return points;
        }

        /// <summary>
        /// Square of side _tolerance centered on the point in X and Y; Z is fixed to 0..1 so height
        /// never matters. Two boxes overlap when their centers differ by at most the tolerance on
        /// both axes: with tolerance 1, points at x 0 and 0.9 merge.
        /// </summary>
        private RTree.Rectangle GetBoundingBox( XYZ point )
        {
            var left = (float)( point.X - _tolerance * 0.5 );
            var right = (float)( point.X + _tolerance * 0.5 );
            var top = (float)( point.Y - _tolerance * 0.5 );
            var bottom = (float)( point.Y + _tolerance * 0.5 );
            return new RTree.Rectangle( left, top, right, bottom, 0f, 1f );
        }

        private Mesh GetMeshFromUniqueData( IList<XYZ> points, List<TriangleIndices> facets )
        {
            var tessellatedFaces = GetTessellatedFaces( points, facets );
            return GetMeshFromTessellatedFaces( tessellatedFaces );
        }

        /// <summary>
        /// Builds all faces as one connected set and returns the first Mesh in the build result, or
        /// null if none.
        /// </summary>
        private Mesh GetMeshFromTessellatedFaces( IList<TessellatedFace> tessellatedFaces )
        {
            var builder = new TessellatedShapeBuilder();
            builder.OpenConnectedFaceSet( true );
            foreach (var tessellatedFace in tessellatedFaces)
            {
                builder.AddFace( tessellatedFace );
            }

            builder.CloseConnectedFaceSet();
            builder.Target = TessellatedShapeBuilderTarget.Mesh;
            builder.Fallback = TessellatedShapeBuilderFallback.Abort;
            builder.Build();

            return builder.GetBuildResult().GetGeometricalObjects().FirstOrDefault( g => g is Mesh ) as Mesh;
        }

        private IList<TessellatedFace> GetTessellatedFaces( IList<XYZ> points, List<TriangleIndices> facets )
        {
            return facets.Select( f => GetTessellatedFace( f, points ) ).ToList();
        }

        private TessellatedFace GetTessellatedFace( TriangleIndices f, IList<XYZ> points )
        {
            // Corners are taken from the original vertex list by representative index, in stored
            // order, with no material.
            var tesselFace = new TessellatedFace( f.Indexes.Select( i => points[i] ).ToList(),
                ElementId.InvalidElementId );
            return tesselFace;
        }

        private sealed partial class TriangleIndices
        {
            private readonly IList<int> _indexes;

            public TriangleIndices( IList<int> indexes )
            {
                _indexes = indexes;
            }
        }

        private sealed partial class IndexedVertex
        {
            private readonly XYZ _point;
            /// <summary>
            /// Original vertex index, read back as Id when a later vertex matches this
            /// representative.
            /// </summary>
            private readonly int _id;

            public IndexedVertex( XYZ point, int id )
            {
                _point = point;
                _id = id;
            }
        }
    }
}
