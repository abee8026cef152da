/*
 * Converts a mesh into solid geometry. A mesh with 2000 or more triangles is first reduced by the
 * topo simplifier toward that count, and the original is kept if the simplifier returns null. A
 * Solid result is returned as is, while a mesh goes to the solid creator.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MeshToSolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSimplifierNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.MeshToSolidNS;

internal class MeshToSolid : IMeshToSolid
{
    private readonly ITopoSimplifier _topoSimplifier;
    private readonly IMeshToSolidCreator _meshToSolidCreator;
    private const int MeshTriangleCountThreshold = 2000;

    public MeshToSolid(ITopoSimplifier topoSimplifier, IMeshToSolidCreator meshToSolidCreator)
    {
        _topoSimplifier = topoSimplifier;
        _meshToSolidCreator = meshToSolidCreator;
    }

    public IList<GeometryObject> Convert(Mesh mesh)
    {
        // For example, a 1999-triangle mesh is used unchanged, while one with exactly 2000
        // triangles goes to the simplifier.
        var simplifiedObject = mesh.NumTriangles < MeshTriangleCountThreshold
            ? mesh
            : _topoSimplifier.Simplify(mesh, MeshTriangleCountThreshold) ?? mesh;

        if (simplifiedObject is Solid)
            return new List<GeometryObject> { simplifiedObject };

        return _meshToSolidCreator.Create(simplifiedObject as Mesh).Cast<GeometryObject>().ToList();
    }
}
