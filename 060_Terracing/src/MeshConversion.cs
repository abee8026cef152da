/*
 * Converts meshes between Revit and the g3 library. ToDMesh copies Revit vertices and triangle
 * index triples in their original order, so each triangle still points at the same vertices in the
 * new mesh. ToGeometryObjects goes the other way, building a tessellated Revit mesh from the g3
 * triangles and adding a bound line for each triangle edge, and CreateDirectShape places such
 * geometry in the document as a topography DirectShape. Small nested classes cache delegates in
 * static fields so each is created once on first use.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using Terracing.Entities;

/// <summary>
/// new dynamic mesh
/// </summary>
internal static partial class MeshConversion
{
    /// <summary>
    /// convert to 3Sharp format
    /// </summary>
    public static g3.DMesh3 ToDMesh(Mesh mesh)
    {
        var vertices = GetVertices(mesh);
        var triangles = GetTriangles(mesh);
        var result = g3.DMesh3Builder.Build<g3.Vector3d, g3.Index3i, g3.Vector3d>(vertices, triangles);
        return result;
    }
    static IList<g3.Vector3d> GetVertices(Mesh mesh)
    {
        return mesh.Vertices.Select(DelegateCache2.VertexToVector ?? (DelegateCache2.VertexToVector = new Func<XYZ, g3.Vector3d>(ToVector3d))).ToList();
    }
    static IList<g3.Index3i> GetTriangles(Mesh mesh)
    {
        var triangles = Enumerable.Range(0, mesh.NumTriangles).Select(new Func<int, MeshTriangle>(mesh.get_Triangle));
        return triangles.Select(DelegateCache2.TriangleToIndex3i ?? (DelegateCache2.TriangleToIndex3i = new Func<MeshTriangle, g3.Index3i>(ToIndex3i))).ToList();
    }
    public static g3.Index3i ToIndex3i(MeshTriangle triangle)
    {
        // Reads corners 0, 1 and 2 in order, so the winding is kept; each uint index is cast to
        // int for g3.
        var indices = Enumerable.Range(0, 3).Select(new Func<int, uint>(triangle.get_Index)).ToList();
        var result = new g3.Index3i((int)indices[0], (int)indices[1], (int)indices[2]);
        return result;
    }
    public static g3.Vector3d ToVector3d(XYZ point)
    {
        return new g3.Vector3d(point.X, point.Y, point.Z);
    }
    public static XYZ ToXYZ(g3.Vector3d vector)
    {
        return new XYZ(vector.x, vector.y, vector.z);
    }

    /// <summary>
    /// convert back to Revit format
    /// </summary>
    public static List<GeometryObject> ToGeometryObjects(Document document, g3.DMesh3 mesh)
    {
        var holder = new DMeshHolder();
        holder.Mesh = mesh;
        // With no triangles the builder is never opened and an empty list is returned.
        if (holder.Mesh.TriangleCount.Equals(0))
        {
            return new List<GeometryObject>();
        }

        // The Salvage fallback lets Build return what it can when the faces do not form a valid
        // mesh, instead of failing the whole set.
        var builder = new TessellatedShapeBuilder()
        {
            Target = TessellatedShapeBuilderTarget.Mesh,
            Fallback = TessellatedShapeBuilderFallback.Salvage,
        };

        builder.OpenConnectedFaceSet(true);
        var triangles = holder.Mesh.TriangleIndices().Select(new Func<int, g3.Index3i>(holder.GetTriangle)).ToList();
        foreach (var triangle in triangles)
        {
            var v0 = holder.Mesh.GetVertex(triangle.a);
            var v1 = holder.Mesh.GetVertex(triangle.b);
            var v2 = holder.Mesh.GetVertex(triangle.c);
            var p0 = new XYZ(v0.x, v0.y, v0.z);
            var p1 = new XYZ(v1.x, v1.y, v1.z);
            var p2 = new XYZ(v2.x, v2.y, v2.z);
            var face = new TessellatedFace(new List<XYZ> { p0, p1, p2 }, Autodesk.Revit.DB.ElementId.InvalidElementId);
            // Faces that fail the builder's loop and vertex check are skipped, so one bad triangle
            // does not stop the others.
            var isValid = builder.DoesFaceHaveEnoughLoopsAndVertices(face);
            if (isValid)
            {
                builder.AddFace(face);
            }
        }
        builder.CloseConnectedFaceSet();

        builder.Build();

        var geometry = new List<GeometryObject>();
        var buildResult = builder.GetBuildResult();
        // If reading the build result throws, the list stays empty and only the edge lines below
        // are returned.
        try
        {
            geometry = buildResult.GetGeometricalObjects().ToList();
        }
        catch { }

        // Each triangle adds its own edges, so an edge shared by two triangles is added twice,
        // once from each.
        foreach (var triangle in triangles)
        {
            // transform
            var indices = triangle.array;
            var vertexGetter = holder.VertexGetter;
            if (vertexGetter == null)
            {
                // The vertex getter delegate is built on the first triangle and stored on the
                // holder for the remaining ones.
                vertexGetter = holder.VertexGetter = new Func<int, g3.Vector3d>(holder.GetVertex);
            }
            var corners = indices.Select(vertexGetter).Select(PointConverter.ToXYZCache ?? (PointConverter.ToXYZCache = new Func<g3.Vector3d, XYZ>(PointConverter.Instance.ToPoint))).ToList();

            // edges
            var hasFirstEdge = corners[0].DistanceTo(corners[1]) >= RevitContext.Tolerance;
            if (hasFirstEdge)
            {
                var firstEdge = Autodesk.Revit.DB.Line.CreateBound(corners[0], corners[1]);
                geometry.Add(firstEdge);
            }

            var hasSecondEdge = corners[1].DistanceTo(corners[2]) >= RevitContext.Tolerance;
            if (hasSecondEdge)
            {
                var secondEdge = Autodesk.Revit.DB.Line.CreateBound(corners[1], corners[2]);
                geometry.Add(secondEdge);
            }

            var hasThirdEdge = corners[2].DistanceTo(corners[0]) >= RevitContext.Tolerance;
            if (hasThirdEdge)
            {
                var thirdEdge = Autodesk.Revit.DB.Line.CreateBound(corners[2], corners[0]);
                geometry.Add(thirdEdge);
            }
        }
        return geometry;
    }
    public static Element CreateDirectShape(Document document, List<GeometryObject> geometry)
    {
        try
        {
            // Any failure while creating the element or setting its shape returns null, so callers
            // must check the result.
            var ds = Autodesk.Revit.DB.DirectShape.CreateElement(document, new ElementId(BuiltInCategory.OST_Topography));
            ds.SetShape(geometry);
            return ds;
        }
        catch (Exception)
        {
        }
        return null;
    }
    sealed partial class DMeshHolder
    {
        /// <summary>
        /// Mesh is set before any triangle or vertex is read through the holder's methods.
        /// </summary>
        public g3.DMesh3 Mesh;
        public Func<int, g3.Vector3d> VertexGetter;
    }
    sealed partial class PointConverter
    {
        public static Func<g3.Vector3d, XYZ> ToXYZCache;
        public static readonly PointConverter Instance = new PointConverter();
    }
    static class DelegateCache2
    {
        public static Func<XYZ, g3.Vector3d> VertexToVector;
        public static Func<MeshTriangle, g3.Index3i> TriangleToIndex3i;
    }
}
