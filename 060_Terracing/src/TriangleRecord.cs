/*
 * Bundles a mesh triangle with an index, its three vertex points read from the triangle, the given
 * edge list (the reference is stored, not copied) and a status that starts as Point.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

sealed class TriangleRecord
{
    public MeshTriangle Triangle;
    public int Index = 0;
    public List<XYZ> Vertices = new List<XYZ>();
    public List<TriangleEdge> Edges = new List<TriangleEdge>();
    public TriangleStatus State = TriangleStatus.Point;

    public TriangleRecord(int indxLvl, MeshTriangle meshTriangle, List<TriangleEdge> terrLines)
    {
        Index = indxLvl;
        Triangle = meshTriangle;
        Edges = terrLines;

        for (int p = 0; p < 3; p++)
        {
            XYZ xyz = meshTriangle.get_Vertex(p);
            Vertices.Add(xyz);
        }
    }
}
