/*
 * Finds the outer border edges of a host object's top surface. It gathers every edge from the
 * loops of all top faces, removes duplicates, and drops each edge whose two adjacent faces are
 * both top faces. A null host object yields an empty list.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.BorderEdgeAnalyserNS;

internal class BorderEdgeAnalyser : IBorderEdgeAnalyser
{
    public IList<Edge> GetEdges(HostObject hostObject)
    {
        if (hostObject == null)
            return [];

        var topFaces = HostObjectUtils.GetTopFaces(hostObject)
            .Select(hostObject.GetGeometryObjectFromReference)
            .Where(x => x is Autodesk.Revit.DB.Face)
            .Cast<Autodesk.Revit.DB.Face>()
            .ToHashSet();

        // An edge shared by two top faces shows up once per face, so the set removes the repeat
        // before the border filter runs.
        return topFaces
            .Select(s => s.EdgeLoops)
            .SelectMany(s => s.Cast<EdgeArray>())
            .SelectMany(s => s.Cast<Edge>())
            .ToHashSet()
            .Where(x => !IsInnerEdge(x, topFaces))
            .ToList();
    }

    private bool IsInnerEdge(Edge edge, HashSet<Autodesk.Revit.DB.Face> topFaces)
    {
        // Indices 0 and 1 ask for the faces on each side of the edge. Only when both sides belong
        // to the top faces does the edge count as inner.
        return Enumerable.Range(0, 2).Select(edge.GetFace).All(topFaces.Contains);
    }
}
