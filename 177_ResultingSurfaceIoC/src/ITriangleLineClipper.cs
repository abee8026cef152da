using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Clips triangles against the given lines.
/// </summary>
internal interface ITriangleLineClipper
{
    IList<ITriangle> ExcludeTrianglesInterceptedBy(Document document, IList<ITriangle> triangles, IList<EnvLine> lines);
}
