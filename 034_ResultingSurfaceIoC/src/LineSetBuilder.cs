/*
 * Defines an IMeshLineExtractor that keeps a spatial index factory, and a nested key that
 * identifies one edge of a mesh triangle by the vertex indices found for it, so a shared edge of
 * neighbouring triangles compares equal.
 */
namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

/// <inheritdoc />
internal sealed partial class LineSetBuilder : IMeshLineExtractor
{
    #region Fields

    private readonly ISpatialIndexFactory _spatialIndexFactory;
    private Document? _doc;

    #endregion

    #region Constructors

    /// <inheritdoc />
    public LineSetBuilder(ISpatialIndexFactory spatialIndexFactory)
    {
        _spatialIndexFactory = spatialIndexFactory;
    }

    #endregion

    #region Nested Types

    public sealed partial class MeshTriangleKey
    {
        private readonly IList<EnvPoint> _points;
        private readonly IList<uint> _indices;

        public MeshTriangleKey(MeshTriangle triangle, int vertexIndex)
        {
            // Vertex 2 wraps back to 0, so vertex indices 0, 1 and 2 give the edges 0-1, 1-2 and
            // 2-0.
            int nextVertexIndex = vertexIndex == 2 ? 0 : vertexIndex + 1;

            _points = GetEdgePoints(triangle, vertexIndex, nextVertexIndex);
            _indices = GetEdgeIndices(triangle, vertexIndex, nextVertexIndex);
        }

        public override bool Equals(object? obj)
        {
            if (obj is not MeshTriangleKey other)
            {
                return false;
            }

            // Order is ignored: an edge stored as 3,7 equals one stored as 7,3, because each index
            // is only looked up in the other list.
            return _indices.All(index => other._indices.Contains(index));
        }

        public override int GetHashCode()
        {
            // XOR does not depend on order, so 3,7 and 7,3 both hash to 4, which keeps hashes
            // consistent with Equals.
            return (int)_indices.Aggregate((first, second) => first ^ second);
        }
    }

    #endregion
}
