/*
 * Finds the boundary edges of a triangle set. Edges are grouped with RevitLineComparer and kept
 * only when a single triangle has them. An edge two triangles share is interior and dropped.
 */
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class SharedEdgeFinder : ILineSource
{
    /// <summary>
    /// Same test, but each edge keeps the triangle it came from.
    /// </summary>
    public IList<(IRevitLine VerticalLine, ITriangle Triangle)> GetEdgeTrianglePairs(IList<ITriangle> triangles)
    {
        return triangles.SelectMany(x => x.Borders.Select(edge => (edge, x)))
            .GroupBy(x => x.edge, new RevitLineComparer())
            .Where(x => x.Count() == 1)
            .SelectMany(x=>x)
            .ToList();
    }

    public IList<IRevitLine> GetEdgeLines(IList<ITriangle> triangles) =>
        triangles.SelectMany(x => x.Borders)
            .GroupBy(x => x, new RevitLineComparer())
            .Where(x => x.Count() == 1)
            .SelectMany(x => x)
            .ToList();
}
