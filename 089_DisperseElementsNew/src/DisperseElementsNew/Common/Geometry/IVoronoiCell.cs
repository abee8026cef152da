/*
 * Read-only polygon given as g3 2D points, plus index.
 */
using g3;

namespace DisperseElementsNew.Common.Geometry
{
    public interface IVoronoiCell
    {
        Vector2d[] Points { get; }
        int Index { get; }
    }
}
