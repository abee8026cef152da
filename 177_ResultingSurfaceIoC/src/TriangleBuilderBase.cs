using System.Collections.Generic;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Makes the triangles along one boundary line; SetSink hands it the session that keeps them by line.
/// </summary>
internal interface TriangleBuilderBase
{
    IEnumerable<ITriangle> GenerateTriangles(IRevitLine line, SurfaceSelection selection);

    void SetSink(IElementSession sink);
}
