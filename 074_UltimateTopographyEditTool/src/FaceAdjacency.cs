/*
 * Helpers for grouping faces that share edges: they push and remove batches of faces on a working
 * stack and set, and find the faces joined to a given face.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

sealed class FaceAdjacency : IFaceGroupBuilder {

    private void Push(Stack<Face> stack, IList<Face> linkedFaces) {
        foreach (var face in linkedFaces) {
            stack.Push(face);
        }
    }

    private void Remove(HashSet<Face> faces, IList<Face> linkedFaces) {
        foreach (var face in linkedFaces) {
            faces.Remove(face);
        }
    }

    /// <summary>
    /// Both faces of each edge are collected, so the face itself is included while it is still in
    /// the set. Distinct drops the repeats that come from faces sharing several edges.
    /// </summary>
    private IList<Face> GetGeomLinkedFaces(Face face, HashSet<Face> faces) {
        return face.EdgeLoops
            .Cast<EdgeArray>()
            .SelectMany(x => x.Cast<Edge>())
            .SelectMany(x => new[] { x.GetFace(0), x.GetFace(1) })
            .Where(faces.Contains)
            .Distinct()
            .ToList();
    }
}
