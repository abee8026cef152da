/*
 * Turns a free-form mesh into geometry objects. A mesh of 2000 or more triangles is first reduced
 * by the simplifier, a Solid result is returned as the only item, and a mesh is handed to the
 * mesh-to-solid creator.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MeshToSolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSimplifierNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class MeshSimplifier : IMeshGeometryReader
{
    private const int MaximalTriangleCount = 2000;

    private readonly ITopoSimplifier _simplifier;
    private readonly IMeshToSolidCreator _meshToSolidCreator;

    public MeshSimplifier(ITopoSimplifier simplifier, IMeshToSolidCreator meshToSolidCreator)
    {
        _simplifier = simplifier;
        _meshToSolidCreator = meshToSolidCreator;
    }

    public IList<GeometryObject> Convert(Mesh freeFormMesh)
    {
        var source = freeFormMesh.NumTriangles >= MaximalTriangleCount
            ? _simplifier.Simplify(freeFormMesh, MaximalTriangleCount)
            : (GeometryObject) freeFormMesh;
        // Only a mesh goes to the creator, called with false: either the original mesh, which has
        // fewer than 2000 triangles, or the one the simplifier returned.
        if (source is Solid) return new List<GeometryObject> {source};
        return _meshToSolidCreator.Create(source as Mesh, false).Cast<GeometryObject>().ToList();
    }
}
