using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IEdgeProvider2
{
    /// <summary>
    /// Reads edges from one host object.
    /// </summary>
    IList<Edge> GetEdges(HostObject p0);
}
