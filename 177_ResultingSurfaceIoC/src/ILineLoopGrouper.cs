using Autodesk.Revit.DB;

using System.Collections.Generic;

using ResultingSurfaceIoC.Entities.LineNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ILineLoopGrouper
{
    /// <summary>
    /// Groups connected lines into loops. Each inner list of the result is one loop.
    /// </summary>
    IList<IList<IRevitLine>> GroupLoops(Document document, IList<VertexNode> vertices, IList<ConnectedLine> lines);

    /// <summary>The loops of the vertices' lines, as surface loops.</summary>
    IList<SurfaceLoop> getEfDM(Document document, IList<VertexNode> vertices);

    /// <summary>The loops of the vertices' lines.</summary>
    IList<IList<IRevitLine>> getEiDMFR(Document document, IList<VertexNode> vertices);
}
