/*
 * Finds a representative point on a toposolid's top surface. Each top face is triangulated, the
 * triangle with the largest area in plan is chosen, and the average of its three vertices is
 * returned. Area ignores Z, so a steep triangle counts only by its footprint.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ToposolidCenterCalculator : ICenterCalculator
{
    public XYZ CalculateCenter(Toposolid toposolid)
    {
        var faces = GetFaces(toposolid);
        var meshTriangles = GetMeshTriangles(faces);
        var largestTriangle = GetLargestTriangle(meshTriangles);
        return GetCenterOfTriangle(largestTriangle);
    }
    
    private XYZ GetCenterOfTriangle(MeshTriangle triangle)
    {
        // Vertex average: for example, (0,0,0), (2,0,0) and (0,2,3) give (2/3, 2/3, 1).
        var points = Enumerable.Range(0, 3).Select(triangle.get_Vertex).ToList();
        return points.Aggregate((p1, p2) => p1 + p2) / points.Count;
    }
    
    private MeshTriangle GetLargestTriangle(IList<MeshTriangle> triangles)
    {
        var trianglesAndArea = triangles.Select(t => (Triangle: t, Area: GetTriangleArea(t)));
        // Aggregate throws when there are no triangles; on equal areas the later triangle wins
        // because > keeps the second.
        return trianglesAndArea.Aggregate((t1,t2) => t1.Area > t2.Area ? t1 : t2).Triangle;
    }
    
    private double GetTriangleArea(MeshTriangle triangle)
    {
        var points = Enumerable.Range(0, 3).Select(triangle.get_Vertex).ToList();
        return GetArea(points);
    }
    
    private double GetArea(IList<XYZ> points)
    {
        var points2 = points.ToList();
        // Repeating the first point closes the ring, so the shoelace sum pairs each point with the
        // next: for (0,0), (2,0), (0,2) the terms are 0, 4 and 0, giving an area of 2.
        points2.Add(points2.First());
        return Math.Abs(points2.Take(points2.Count - 1).Select((t, i) => t.X * points2[i + 1].Y - points2[i + 1].X * t.Y).Sum() / 2);
    }
    
    private IList<MeshTriangle> GetMeshTriangles(IList<Face> faces)
    {
        return faces.SelectMany(GetMeshTriangles).ToList();
    }

    private IEnumerable<MeshTriangle> GetMeshTriangles(Face face)
    {
        // Level of detail 0 is the coarsest triangulation, which gives the fewest triangles per
        // face.
        var mesh = face.Triangulate(0d);
        return Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle).ToList();
    }
    
    private IList<Face> GetFaces(Toposolid toposolid)
    {
        return HostObjectUtils.GetTopFaces(toposolid).Select(toposolid.GetGeometryObjectFromReference)
            .Where(t => t is Face).Cast<Face>().ToList();
    }
}
