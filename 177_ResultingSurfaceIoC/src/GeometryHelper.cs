using Autodesk.Revit.DB;
using RTree;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Connects lines and triangles that touch: chains, loops and neighbours.
/// </summary>
internal interface GeometryHelper
{
    void BuildConnections(Document document, IList<SurfaceLoop> loops);
    IList<SurfaceLoop> ResolveConnections(Document document, IList<SurfaceLoop> loops);
}
