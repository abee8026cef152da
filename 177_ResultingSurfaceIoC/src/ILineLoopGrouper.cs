using Autodesk.Revit.DB;

using System.Collections.Generic;

using ResultingSurfaceIoC.Entities.LineNS;

internal interface ILineLoopGrouper
{
    /// <summary>
    /// Groups connected lines into loops. Each inner list of the result is one loop.
    /// </summary>
    IList<IList<IRevitLine>> GroupLoops(Document document, IList<VertexNode> vertices, IList<ConnectedLine> lines);
}
