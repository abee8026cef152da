using RTree;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Groups triangles into connected loops.
/// </summary>
internal interface LoopBuilder
{
    IList<IList<ITriangle>> GroupConnected(IList<ITriangle> triangles);
}
