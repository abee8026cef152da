/*
 * Turns a Revit mesh into solid geometry. Meshes of 2000 or more triangles are first simplified
 * toward a 2000 target. The code then returns the simplifier's result when it is a solid, or
 * otherwise builds solids from the resulting mesh.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MeshToSolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSimplifierNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class MeshGeometryConverter
    : IMeshGeometryProvider
{
    private readonly ITopoSimplifier _topoSimplifier;
    private readonly IMeshToSolidCreator _meshToSolidCreator;

    public MeshGeometryConverter(
        ITopoSimplifier topoSimplifier,
        IMeshToSolidCreator meshToSolidCreator)
    {
        _topoSimplifier = topoSimplifier;
        _meshToSolidCreator = meshToSolidCreator;
    }

    public IList<GeometryObject> GetMeshGeometry(Mesh mesh)
    {
        // A mesh with 1999 triangles is used as is. At 2000 or more the simplifier runs, and a
        // null result falls back to the original mesh.
        var smoothMesh = mesh.NumTriangles >= 2000 ? (_topoSimplifier.Simplify(mesh, 2000) ?? mesh) : mesh;

        if (smoothMesh is Solid solid)
            return new List<GeometryObject> { solid };

        return _meshToSolidCreator.Create(smoothMesh as Mesh, false).Cast<GeometryObject>().ToList();
    }
}
