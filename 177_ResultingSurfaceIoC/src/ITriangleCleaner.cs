using System.Collections.Generic;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Returns the cleaned triangle list.
/// </summary>
internal interface ITriangleCleaner
{
    IList<ITriangle> Clean(IList<ITriangle> triangles);
}
