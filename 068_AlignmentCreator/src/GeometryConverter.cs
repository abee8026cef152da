using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using g3;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
namespace AlignmentCreator; // the tool's own geometry conversions: other parts hold global names of the same name

/// <summary>
/// Static holder for geometry conversions.
/// </summary>
internal static class GeometryConverter
{
    public static Vector2d ToVector2d(Vector3d point) => new Vector2d(point.x, point.y);

    public static List<Vector2d> RoundPoints(IEnumerable<Vector2d> points, int digits) =>
        points.Select(p => new Vector2d(Math.Round(p.x, digits), Math.Round(p.y, digits))).ToList();

    public static Point2 RoundVertices(Point2 point, int digits) =>
        new Point2(Math.Round(point.X, digits), Math.Round(point.Y, digits), point.Weight, point.IsBreak);

    public static Vector3d RoundVertices(Vector3d point, int digits) =>
        new Vector3d(Math.Round(point.x, digits), Math.Round(point.y, digits), Math.Round(point.z, digits));

    public static XYZ RoundVertices(XYZ point, int digits) =>
        new XYZ(Math.Round(point.X, digits), Math.Round(point.Y, digits), Math.Round(point.Z, digits));

    /// <summary>
    /// The point in plan with the given height.
    /// </summary>
    public static Vector3d RoundVertices(Vector3d point, double z) => new Vector3d(point.x, point.y, z);

    /// <summary>
    /// The point's text in the form XYZ.ToString writes, which string.ToXYZ reads back.
    /// </summary>
    public static string ToPointKey(Vector3d point) => new XYZ(point.x, point.y, point.z).ToString();

    public static Mesh CreateReferenceToTopography(TopographySurface topography) =>
        topography?.get_Geometry(new Options { ComputeReferences = true, IncludeNonVisibleObjects = true })?.OfType<Mesh>().FirstOrDefault();

    /// <summary>
    /// A Delaunay triangulation of the points in plan (the tool's DelaunayTriangulator); each vertex
    /// keeps its height. Points that repeat one in plan are left out. Null for fewer than three points.
    /// </summary>
    public static DMesh3 ToDmesh3OnlyVertices(PointSet pointSet)
    {
        var seen = new HashSet<(double, double)>();
        var points = pointSet.Points.Where(p => seen.Add((Math.Round(p.X, 9), Math.Round(p.Y, 9)))).ToList();
        if (points.Count < 3) return null;
        int[] triangles = new DelaunayTriangulator(points).GetTriangles();
        var mesh = new DMesh3(true, false, false, false);
        foreach (XYZ p in points) mesh.AppendVertex(new Vector3d(p.X, p.Y, p.Z));
        for (int i = 0; i + 2 < triangles.Length; i += 3) mesh.AppendTriangle(new Index3i(triangles[i], triangles[i + 1], triangles[i + 2]));
        return mesh;
    }

    /// <summary>
    /// A topography surface of the mesh's vertices and triangles, made in a transaction of its own
    /// when none is open. Null when the facets are no valid face set.
    /// </summary>
    public static TopographySurface ToTopographySurface(DMesh3 mesh, Document doc)
    {
        var index = new Dictionary<int, int>();
        var points = new List<XYZ>();
        foreach (int vid in mesh.VertexIndices())
        {
            index[vid] = points.Count;
            points.Add(mesh.GetVertex(vid).ToXYZ());
        }
        var facets = mesh.Triangles().Select(t => new PolymeshFacet(index[t.a], index[t.b], index[t.c])).ToList();
        if (points.Count < 3 || !TopographySurface.IsValidFaceSet(facets, points)) return null;
        var transaction = new Transaction(doc);
        if (!doc.IsModifiable) transaction.Start("Create toposolid");
        TopographySurface topography = TopographySurface.Create(doc, points, facets);
        if (transaction.HasStarted()) transaction.Commit();
        return topography;
    }
}
