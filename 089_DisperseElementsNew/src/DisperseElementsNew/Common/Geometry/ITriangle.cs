/*
 * Read-only 2D triangle exposing g3 points and an index.
 */
using System.Collections.Generic;
using g3;

namespace DisperseElementsNew.Common.Geometry
{
    public interface ITriangle
    {
        IEnumerable<Vector2d> Points { get; }
        int Index { get; }
    }
}
