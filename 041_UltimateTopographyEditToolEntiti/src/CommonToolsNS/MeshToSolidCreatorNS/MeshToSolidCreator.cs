/*
 * Turns a mesh into Revit solids built from its triangles, either one solid per triangle or a few
 * solids from batches of triangles. A triangle becomes a TessellatedFace only if its three corners
 * stay distinct under XYZComparer's tolerance and that face alone builds into a Solid. The
 * surviving faces are grouped according to the isSingle flag and passed to GeometryCreationTools,
 * and only results that are Solids are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.Compareres;
using UltimateTopographyEditTool.Common.GeometryCreationToolsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MeshToSolidCreatorNS;

internal class MeshToSolidCreator : IMeshToSolidCreator
{
    /// <summary>
    /// Upper bound on the faces handed to one GeometryObjectFromFaces call in the single-solid
    /// path.
    /// </summary>
    private const int MaxFacesCount = 44000;

    /// <inheritdoc />
    public IList<Solid> Create(Mesh mesh, bool isSingle)
    {
        return isSingle ? CreateSingle(mesh) : CreateList(mesh);
    }

    private IList<Solid> CreateList(Mesh mesh)
    {
        var faces = GetFaces(mesh);

        var result = faces
            .Select(s => GeometryCreationTools.GeometryObjectFromFaces(new List<TessellatedFace> {s}))
            .Where(x => x is Solid)
            .Cast<Solid>()
            .ToList();

        return result;
    }

    private IList<Solid> CreateSingle(Mesh mesh)
    {
        var faces = GetFaces(mesh);
        var solids = SortFacesByMaxCount(faces);

        return solids
            .Where(x => x is Solid)
            .Cast<Solid>()
            .ToList();
    }

    private List<TessellatedFace> GetFaces(Mesh mesh)
    {
        var result = Enumerable.Range(0, mesh.NumTriangles)
            .Select(mesh.get_Triangle)
            .Select(GetTessellatedFaceFromTriangle)
            .Where(x => x != null)
            .Where(FaceIsValid)
            .ToList();

        return result;
    }

    private TessellatedFace GetTessellatedFaceFromTriangle(MeshTriangle meshTriangle)
    {
        var verts = Enumerable.Range(0, 3)
            .Select(meshTriangle.get_Vertex)
            .Distinct(new XYZComparer(XYZComparer.Tolerance))
            .ToList();

        if (verts.Count != 3)
        {
            return null!;
        }

        var tessellatedFace = new TessellatedFace(verts, ElementId.InvalidElementId);

        return tessellatedFace;
    }

    private IList<GeometryObject> SortFacesByMaxCount(List<TessellatedFace> facesList)
    {
        var faceList = new List<List<TessellatedFace>>();

        var indexLower = 0;
        var count = facesList.Count;

        // Splits the faces into consecutive chunks of at most MaxFacesCount: 100000 faces give
        // 44000, 44000 and 12000, after which indexLower equals count. With no faces the loop does
        // not run and the result is empty.
        while (indexLower != count)
        {
            var numElements = Math.Min(indexLower + MaxFacesCount, count) - indexLower;
            var result = facesList.GetRange(indexLower, numElements);

            faceList.Add(result);

            indexLower += numElements;
        }

        var solidsList = faceList.Select(GeometryCreationTools.GeometryObjectFromFaces).ToList();

        return solidsList;
    }

    /// <summary>
    /// общая проверка
    /// </summary>
    private bool FaceIsValid(TessellatedFace face)
    {
        var tessellatedFace = new TessellatedFace(face.GetBoundaryLoops(), ElementId.InvalidElementId);
        // The face is rebuilt from its own boundary loops and must be a valid object, and on its
        // own it must build into a Solid.
        return tessellatedFace?.IsValidObject == true && IsValidGeometry(face);
    }

    private bool IsValidGeometry(TessellatedFace face)
    {
        var newSolid = GeometryCreationTools.GeometryObjectFromFaces(new List<TessellatedFace> {face});
        return newSolid is Solid;
    }
}
