using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Stitches triangles using the host sets and selection, taking a separate result list as well.
/// </summary>
internal interface ITriangleStitcher
{
    IList<ITriangle> Stitch(Document document, IList<ITriangle> triangles, IList<HostedTriangleSet> triangleSets, SurfaceSelection selection, List<ITriangle> result);
}
