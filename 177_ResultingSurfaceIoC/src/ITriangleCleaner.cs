using System.Collections.Generic;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

/// <summary>
/// Returns the cleaned triangle list.
/// </summary>
internal interface ITriangleCleaner
{
    IList<ITriangle> Clean(IList<ITriangle> triangles);
}
