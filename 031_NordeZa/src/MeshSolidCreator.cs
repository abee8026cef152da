/*
 * Turns a mesh's triangles into solids. Each triangle becomes a TessellatedFace and degenerate
 * ones are dropped. Each remaining face must rebuild from its own boundary loops into a valid copy
 * that builds alone into a Solid. The flag then chooses between building one solid per face and
 * building the faces in chunks of up to 44000, keeping only results that are solids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NordeZa.GeometryTools.MeshToSolidCreatorNS;
using NordeZa.InnerToolsNS;
using Autodesk.Revit.DB;

internal sealed class MeshSolidCreator : IMeshToSolidCreator
{
    public IList<Solid> Create(Mesh x, bool y)
    {
        if (y)
        {
            return GetCheckedSolids(x);
        }
        return GetUntestedSolids(x);
    }

    private IList<Solid> GetUntestedSolids(Mesh x)
    {
        var faces = GetFaces(x);
        // Each face is built on its own, and null results are dropped.
        return faces.Select(c => TessellatedGeometryBuilder.BuildTessellatedGeometry(new List<TessellatedFace> { c }))
            .Where(c => !(c is null)).Cast<Solid>().ToList();
    }

    private IList<Solid> GetCheckedSolids(Mesh x)
    {
        List<TessellatedFace> faces = GetFaces(x);
        IList<GeometryObject> solids = BuildPartitions(faces);
        // A chunk whose build is not a Solid is dropped whole, along with all of its faces.
        return solids.Where(c => c is Solid).Cast<Solid>().ToList();
    }

    private List<TessellatedFace> GetFaces(Mesh x)
    {
        var numTriangles = x.NumTriangles;
        Func<int, MeshTriangle> getTriangle = x.get_Triangle;
        var triangles = Enumerable.Range(0, numTriangles).Select(getTriangle);
        Func<MeshTriangle, TessellatedFace> toFace = GetTessellatedFace;
        var faces = triangles.Select(toFace);
        Func<TessellatedFace, bool> isNotNull = a => !(a is null);
        var nonNullFaces = faces.Where(isNotNull);
        Func<TessellatedFace, bool> check = Check;
        var checkedFaces = nonNullFaces.Where(check);
        return checkedFaces.ToList();
    }

    private TessellatedFace GetTessellatedFace(MeshTriangle x)
    {
        // Repeated corners, as judged by XYZComparer, collapse here. A triangle left with fewer
        // than three distinct vertices returns null, and GetFaces filters it out.
        var vertices = Enumerable.Range(0, 3).Select(x.get_Vertex).Distinct(new XYZComparer()).ToList();
        if (vertices.Count != 3)
        {
            return null;
        }
        return new TessellatedFace(vertices, ElementId.InvalidElementId);
    }

    private IList<GeometryObject> BuildPartitions(List<TessellatedFace> x)
    {
        var partitions = new List<List<TessellatedFace>>();
        var startIndex = 0;
        var numTriangles = x.Count;
        do
        {
            // For 100000 faces the chunks are 44000, 44000 and 12000. With no faces, the do-while
            // still runs once and adds one empty chunk.
            var take = System.Math.Min(numTriangles - startIndex, 44000);
            partitions.Add(x.GetRange(startIndex, take));
            startIndex += take;
        } while (startIndex != numTriangles);

        Func<List<TessellatedFace>, GeometryObject> build = TessellatedGeometryBuilder.BuildTessellatedGeometry;
        return partitions.Select(build).ToList();
    }

    private bool Check(TessellatedFace x)
    {
        var copy = new TessellatedFace(x.GetBoundaryLoops(), ElementId.InvalidElementId);
        // This adds one extra build per triangle before the final build in either path.
        return copy.IsValidObject && HasSolid(copy);
    }

    private bool HasSolid(TessellatedFace x)
    {
        return TessellatedGeometryBuilder.BuildTessellatedGeometry(new List<TessellatedFace> { x }) is Solid;
    }
}
