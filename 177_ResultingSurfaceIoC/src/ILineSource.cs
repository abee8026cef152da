using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The lines that triangles share.
/// </summary>
internal interface ILineSource
{
    /// <summary>The outline edges of the triangles (no other triangle has the same edge), each with its triangle.</summary>
    IList<(IRevitLine VerticalLine, ITriangle Triangle)> GetEdgeTrianglePairs(IList<ITriangle> triangles);

    /// <summary>The outline edges of the triangles.</summary>
    IList<IRevitLine> GetEdgeLines(IList<ITriangle> triangles);
}
