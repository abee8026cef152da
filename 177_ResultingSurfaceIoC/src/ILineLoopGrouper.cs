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
}
