/*
 * Collects outline curves of a toposolid's top faces. Every edge of every loop on those faces goes
 * into one list, edges listed more than once are dropped, and each remaining edge is turned into a
 * curve.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

internal sealed class ToposolidCurveExtractor : GeometryCombiner
{
    public IList<Curve> GetCurves(Toposolid toposolid)
    {
        var faces = GetFaces(toposolid);
        var edgeOutlines = GetEdgeOutlines(faces);
        var edges = GetEdgesThatIsNotShared(edgeOutlines);
        return edges.Select(t => t.AsCurve()).ToList();
    }
    
    private IList<Edge> GetEdgesThatIsNotShared(IList<Edge> edges)
    {
        // Grouping uses Edge's own equality and keeps only groups of exactly one, so an edge that
        // two top faces yield as equal appears in neither result.
        return edges
            .GroupBy(t => t)
            .Where(t => t.Count() == 1)
            .Select(t => t.Key)
            .ToList();
    }

    private IList<Edge> GetEdgeOutlines(IList<Face> faces)
    {
        return faces.SelectMany(GetEdges).ToList();
    }

    private IEnumerable<Edge> GetEdges(Face face)
    {
        // Inner loops are included as well as outer ones, so holes contribute their edges too.
        return face.EdgeLoops.Cast<EdgeArray>()
            .SelectMany(t => t.Cast<Edge>())
            .ToList();
    }
    
    private IList<Face> GetFaces(Toposolid toposolid)
    {
        return HostObjectUtils
            .GetTopFaces(toposolid)
            .Select(toposolid.GetGeometryObjectFromReference)
            .Where(t => t is Face)
            .Cast<Face>()
            .ToList();
    }
}
