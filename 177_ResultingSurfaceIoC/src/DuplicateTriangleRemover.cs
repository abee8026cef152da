/*
 * Removes repeated triangles from a list. An R-tree built over all triangles limits each equality
 * check to already kept triangles whose rectangles intersect, so the first triangle of each equal
 * group is the one kept.
 */
using RTree;
using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class DuplicateTriangleRemover(ISpatialIndexBuilder spatialIndexBuilder, IReleasable releasable) : ITriangleCleaner
{
    #region Public Methods

    public IList<ITriangle> Clean(IList<ITriangle> triangles)
    {
        RTree<ITriangle> tree = BuildIndex(triangles);
        HashSet<ITriangle> kept = [];

        foreach(ITriangle triangle in triangles)
        {
            // This is checked once per triangle, and a release request abandons the work with an
            // empty list rather than a partial one.
            if(IsReleased())
            {
                return [];
            }
            // Only candidates already in kept count, so for equal triangles A then B, A is kept
            // when reached and B is then rejected.
            if(!tree.Intersects(triangle.Rectangle).Where(kept.Contains).ToList().Any(other => triangle.Equals(other)))
            {
                kept.Add(triangle);
            }
        }

        return kept.ToList();
    }

    #endregion

    #region private methods

    private bool IsReleased()
    {
        return releasable.IsReleased();
    }

    private RTree<ITriangle> BuildIndex(IList<ITriangle> triangles)
    {
        return spatialIndexBuilder.BuildIndex(triangles, 0.001);
    }

    #endregion

}
