/*
 * Turns a Revit mesh into solids by rebuilding each triangle as a tessellated face and passing the
 * faces to FaceSetBuilder2.BuildSolid. Without topology correction each triangle becomes its own
 * solid. With it, all kept faces are built together in chunks, and only solids with faces are
 * returned. In both paths, degenerate triangles and faces that fail a trial build are dropped
 * first.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.Compareres;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MeshToSolidCreatorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TessellatedSolidCreator : IMeshToSolidCreator
{
    public IList<Solid> Create(Mesh mesh, Boolean fixIncorrectTopology)
    {
        if (fixIncorrectTopology)
            return PerformExtendedTopologyCorrection(mesh);

        return PerformShortTopologyCorrection(mesh);
    }

    private IList<Solid> PerformShortTopologyCorrection(Mesh mesh)
    {
        // One BuildSolid call per face, so the output can hold one solid per triangle.
        return GenerateTessellatedFaces(mesh)
            .Select(x => FaceSetBuilder2.BuildSolid(new List<TessellatedFace> { x }))
            .Select(x => x as Solid)
            .Where(x => x != null)
            .ToList();
    }

    private IList<Solid> PerformExtendedTopologyCorrection(Mesh mesh)
    {
        var tessellatedFaces = GenerateTessellatedFaces(mesh);

        // Non-solid results and solids without faces are filtered out.
        return GroupFaces(tessellatedFaces)
            .Where(x => x is Solid solid && solid.Faces.Size > 0)
            .Cast<Solid>()
            .ToList();
    }

    private List<TessellatedFace> GenerateTessellatedFaces(Mesh mesh)
    {
        IList<MeshTriangle> triangles = Enumerable.Range(0, mesh.NumTriangles)
            .Select(mesh.get_Triangle)
            .ToList();

        return triangles
            .Select(ConvertToTessellatedFace)
            .Where(x => x != null)
            .Where(IsValidGeometryObject)
            .ToList();
    }

    private TessellatedFace ConvertToTessellatedFace(MeshTriangle triangle)
    {
        // Vertices within 1e-05 of each other merge, so a triangle with two coincident corners
        // ends with fewer than three and is discarded.
        List<XYZ> triangleVertices = Enumerable.Range(0, 3)
            .Select(triangle.get_Vertex)
            .Distinct(new XYZComparer(1e-05))
            .ToList();

        if (triangleVertices.Count != 3)
            return null;

        return new TessellatedFace(triangleVertices, ElementId.InvalidElementId);
    }

    private Boolean IsValidGeometryObject(TessellatedFace tesseliatedFace)
    {
        // The face is rebuilt from its own boundary loops, and it is kept only if it is a valid
        // object and builds a solid on its own.
        var buildingTessellatedFace = new TessellatedFace(tesseliatedFace.GetBoundaryLoops(),
            ElementId.InvalidElementId);

        return buildingTessellatedFace.IsValidObject && TryCreateSolid(buildingTessellatedFace);
    }

    private Boolean TryCreateSolid(TessellatedFace tessellatedFace)
    {
        var resultedGeometry = FaceSetBuilder2.BuildSolid(new List<TessellatedFace> { tessellatedFace });

        return resultedGeometry is Solid;
    }

    private IList<GeometryObject> GroupFaces(List<TessellatedFace> tesseliatedFaces)
    {
        var slicerList = new List<List<TessellatedFace>>();

        int firstElementindex = 0;
        int count = tesseliatedFaces.Count;

        do
        {
            // Chunks hold at most 44000 faces, so 100000 faces split into 44000, 44000 and 12000,
            // each built separately.
            int amount = Math.Min(count - firstElementindex, 44000);

            slicerList.Add(tesseliatedFaces.GetRange(firstElementindex, amount));
            firstElementindex += amount;
        } while (firstElementindex != count);

        return slicerList
            .Select(FaceSetBuilder2.BuildSolid)
            .ToList();
    }
}
