/*
 * Turns a Revit Mesh into a list of Solids through FaceShapeFactory. Each mesh triangle becomes a
 * TessellatedFace. A triangle is dropped when its corners collapse to fewer than three distinct
 * points or when it fails a one-face shape test. The remaining faces are built either one shape
 * per triangle or in batches of up to 44000 faces, and only results that are Solids are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MeshToSolidCreatorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class MeshToSolidConverter : IMeshToSolidCreator
{

    /// <summary>
    /// The flag picks the builder: true sends the faces in large groups to FaceShapeFactory, while
    /// false builds each triangle as its own shape, so the number of Solids returned differs
    /// between the two paths.
    /// </summary>
    public IList<Autodesk.Revit.DB.Solid> Create(Autodesk.Revit.DB.Mesh mesh, bool useNewBoundaryGenerator)
    {
        if (useNewBoundaryGenerator)
        {
            return CreateUsingNewBoundaryGenerator(mesh);
        }

        return CreateUsingOldCreator(mesh);
    }

    private IList<Autodesk.Revit.DB.Solid> CreateUsingNewBoundaryGenerator(Autodesk.Revit.DB.Mesh mesh)
    {
        var tesFaces = CreateTessellatedFaces(mesh);

        return CreateUsingTessellatedFaces(tesFaces)
            .Where(x => x is Autodesk.Revit.DB.Solid)
            .Cast<Autodesk.Revit.DB.Solid>()
            .ToList();
    }


    private IList<Autodesk.Revit.DB.Solid> CreateUsingOldCreator(Autodesk.Revit.DB.Mesh mesh)
    {
        return CreateTessellatedFaces(mesh)
            .Select(x => FaceShapeFactory.CreateShape(new List<Autodesk.Revit.DB.TessellatedFace> { x }))
            .Where(x => x is Autodesk.Revit.DB.Solid)
            .Cast<Autodesk.Revit.DB.Solid>()
            .ToList();
    }

    private List<Autodesk.Revit.DB.TessellatedFace> CreateTessellatedFaces(Autodesk.Revit.DB.Mesh mesh)
    {
        // Because of the TrySolidCreation filter, only faces that form a Solid on their own reach
        // either builder.
        return Enumerable.Range(0, mesh.NumTriangles)
            .Select(mesh.get_Triangle)
            .Select(ConvertMeshTriangleToTessellatedFace)
            .Where(x => x != null)
            .Where(TrySolidCreation)
            .ToList();
    }

    private Autodesk.Revit.DB.TessellatedFace ConvertMeshTriangleToTessellatedFace(Autodesk.Revit.DB.MeshTriangle x)
    {
        // XYZComparer merges vertices within 1e-5 of each other, so a triangle with two coincident
        // corners leaves fewer than three points and yields null, which CreateTessellatedFaces
        // filters out.
        var points = Enumerable.Range(0, 3).Select(x.get_Vertex)
            .Distinct(new UltimateTopographyEditTool.Common.Compareres.XYZComparer(1e-5))
            .ToList();

        if (points.Count != 3)
        {
            return null;
        }

        return new Autodesk.Revit.DB.TessellatedFace(points, ElementId.InvalidElementId);
    }

    private IList<GeometryObject> CreateUsingTessellatedFaces(List<Autodesk.Revit.DB.TessellatedFace> tessellatedFaces)
    {
        var faceGroups = new List<List<Autodesk.Revit.DB.TessellatedFace>>();

        int from = 0;
        var count = tessellatedFaces.Count;

        // Cuts the list into consecutive ranges of at most 44000 faces, e.g. 100000 faces give
        // groups of 44000, 44000 and 12000. An empty list still adds one empty group, because the
        // body runs once before from equals count.
        do
        {
            var topCount = Math.Min(count - from, 44000);

            faceGroups.Add(tessellatedFaces.GetRange(from, topCount));

            from += topCount;
        } while (from != count);

        // Each group becomes one shape, and CreateUsingNewBoundaryGenerator discards any result
        // that is not a Solid.
        return faceGroups
            .Select(FaceShapeFactory.CreateShape)
            .ToList();
    }

    private bool TrySolidCreation(Autodesk.Revit.DB.TessellatedFace tessellatedFace)
    {
        // Rebuilds the face from its own boundary loops and checks that the copy is valid before
        // running the shape test.
        var face = new Autodesk.Revit.DB.TessellatedFace(tessellatedFace.GetBoundaryLoops(),
            ElementId.InvalidElementId);

        return face.IsValidObject && CanCreateSolid(face);
    }

    private bool CanCreateSolid(Autodesk.Revit.DB.TessellatedFace tessellatedFace)
    {
        return FaceShapeFactory.CreateShape(new List<Autodesk.Revit.DB.TessellatedFace>
        {
            tessellatedFace,
        }) is Autodesk.Revit.DB.Solid;
    }
}
