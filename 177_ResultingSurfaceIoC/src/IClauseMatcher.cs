using System.Collections.Generic;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Tests whether a triangle satisfies a clause against a set of triangles.
/// </summary>
internal interface IClauseMatcher
{
    bool Matches(ITriangle triangle, IList<SurfaceTriangle2> triangles);
}
