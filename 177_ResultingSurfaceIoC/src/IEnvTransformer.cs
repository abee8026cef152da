using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Transforms or scales triangles and lines. Each overload returns a list rather than taking one to
/// fill.
/// </summary>
internal interface IEnvTransformer
{
    IList<ITriangle> Transform(IList<ITriangle> triangles, EnvTransform transform);

    IList<ITriangle> Scale(IList<ITriangle> triangles, double scale);

    IList<IRevitLine> Transform(IList<IRevitLine> lines, EnvTransform transform);

    IList<IRevitLine> Scale(IList<IRevitLine> lines, double scale);

    IList<Line> Scale(IList<Line> lines, double scale);
}
