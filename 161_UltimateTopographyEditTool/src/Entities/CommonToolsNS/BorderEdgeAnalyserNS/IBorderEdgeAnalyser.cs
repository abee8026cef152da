/*
 * Declares getting a list of Revit Edge objects from a HostObject.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.BorderEdgeAnalyserNS
{
    internal interface IBorderEdgeAnalyser
    {
        IList<Edge> GetEdges(HostObject hostObject);
    }
}
