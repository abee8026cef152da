/*
 * Helpers for growing a group of faces across shared edges. They find the candidate faces that
 * share an edge with a face, drop those faces from the candidate set, and push them onto a stack
 * for later processing.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal class FaceAdjacencyFinder : IFaceGrouper
{
    public FaceAdjacencyFinder()
    {
    }

    private void AddFaceToStack(Stack<Face> processingStack, IList<Face> borderingFaces)
    {
        foreach (var face in borderingFaces)
        {
            processingStack.Push(face);
        }
    }

    private void ExcludeBorderingFaces(HashSet<Face> planarFaces, IList<Face> borderingFaces)
    {
        foreach (var face in borderingFaces)
            planarFaces.Remove(face);
    }

    private IList<Face> GetBorderingFacesByPlanarEquation(Face planarFace, HashSet<Face> planarFaces)
    {
        // Each edge yields its two adjoining faces, which can include planarFace itself if it is
        // still a candidate. Distinct removes faces reached through several edges.
        return planarFace.EdgeLoops.Cast<EdgeArray>()
            .SelectMany(x => x.Cast<Edge>())
            .SelectMany(x => new[] { x.GetFace(0), x.GetFace(1) })
            .Where(planarFaces.Contains)
            .Distinct()
            .ToList();
    }
}
