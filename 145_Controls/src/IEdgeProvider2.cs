using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

internal interface IEdgeProvider2
{
    /// <summary>
    /// Reads edges from one host object.
    /// </summary>
    IList<Edge> GetEdges(HostObject p0);
}
