/*
 * Read-only 2D segment from P to Q with an index.
 */
using g3;

namespace DisperseElementsNew.Common.Geometry
{
    public interface IEdge
    {
        Vector2d P { get; }
        Vector2d Q { get; }
        int Index { get; }
    }
}
