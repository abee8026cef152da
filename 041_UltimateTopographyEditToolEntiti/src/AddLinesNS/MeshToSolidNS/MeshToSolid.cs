/*
 * Converts a mesh into solid geometry. A mesh with at least 2000 triangles is first simplified
 * toward that count. If the simplifier returns null, the original mesh is kept. A Solid result is
 * returned as it is, and anything else is passed to the mesh-to-solid creator.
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
    GeometryObject simplifiedMesh;
    // The threshold is inclusive: a 1999-triangle mesh is used unchanged, while a 2000-triangle
    // mesh is simplified.
    if (mesh.NumTriangles >= MeshTriangleCountThreshold)
    {
      simplifiedMesh = _topoSimplifier.Simplify(mesh, MeshTriangleCountThreshold);

      if (simplifiedMesh is null)
        simplifiedMesh = mesh;
    }
    else
    {
      simplifiedMesh = mesh;
    }
    
    // The simplifier may return a Solid directly, in which case no further conversion is needed.
    var solid = simplifiedMesh as Solid;
    if (solid is not null)
      return new List<GeometryObject> { solid };

    return _meshToSolidCreator.Create(simplifiedMesh as Mesh, false).Cast<GeometryObject>().ToList();
  }
}
