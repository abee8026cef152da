/*
 * Turns a Revit Mesh into Solids with TessellatedGeometryBuilder.BuildGeometry. Each mesh triangle
 * becomes a TessellatedFace, but only if its three vertices stay distinct under a 1e-05 comparer.
 * A face is also dropped if building it alone does not yield a Solid. Without holes, each
 * remaining face is built on its own, giving at most one Solid per triangle. With holes, the faces
 * are built together in batches of up to 44000, and only the Solid results are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using EnvExtractSurfaceContours.Entities.MeshToSolidCreatorNS;

internal sealed class MeshToSolidConverter : IMeshToSolidCreator
{
  public IList<Solid> Create(Mesh mesh, bool createHoles)
  {
    if (createHoles)
    {
      return CreateWithHoles(mesh);
    }
    return Create(mesh);
  }

  private IList<Solid> Create(Mesh mesh)
  {
    var allValidTriangles = GetAllValidTriangles(mesh);
    return allValidTriangles
      .Select(a => TessellatedGeometryBuilder.BuildGeometry(new List<TessellatedFace> { a }))
      .Where(a => a is Solid).Cast<Solid>().ToList();
  }

  private IList<Solid> CreateWithHoles(Mesh mesh)
  {
    var allValidTriangles = GetAllValidTriangles(mesh);
    var allGeoObj = Create(allValidTriangles);
    return allGeoObj.Where(a => a is Solid).Cast<Solid>().ToList();
  }

  private List<TessellatedFace> GetAllValidTriangles(Mesh mesh)
  {
    // Reads triangles at indices 0 to NumTriangles - 1; a null from Create marks a degenerate
    // triangle and is filtered out next.
    var allValidTriangles = Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle).Select(Create);
    var allTrianglesWith3Points = allValidTriangles.Where(a => a != null).ToList();
    var allValidTrianglesWithPos = allTrianglesWith3Points.Where(IsValid).ToList();
    return allValidTrianglesWithPos;
  }

  private TessellatedFace Create(MeshTriangle triangle)
  {
    // Vertices that XYZComparer(1e-05) treats as equal collapse into one. A triangle with two such
    // corners keeps 2 points and returns null.
    var vertices = Enumerable.Range(0, 3).Select(triangle.get_Vertex).Distinct(new XYZComparer(1e-05));
    var allVertices = vertices.ToList();
    if (allVertices.Count != 3)
    {
      return null;
    }

    return new TessellatedFace(allVertices, ElementId.InvalidElementId);
  }

  private IList<GeometryObject> Create(List<TessellatedFace> allValidTriangles)
  {
    var allTessellatedFaceCollections = new List<List<TessellatedFace>>();
    var rangeStart = 0;
    var rangeCount = allValidTriangles.Count;
    do
    {
      // Batches are at most 44000 faces each. For example, 100000 faces give 44000, 44000 and
      // 12000. With 0 faces, a single empty batch is added and the loop stops.
      var rangeEnd = Math.Min(rangeCount - rangeStart, 44000);
      allTessellatedFaceCollections.Add(allValidTriangles.GetRange(rangeStart, rangeEnd));
      rangeStart += rangeEnd;
    } while (rangeStart != rangeCount);

    return allTessellatedFaceCollections
      .Select(TessellatedGeometryBuilder.BuildGeometry).ToList();
  }

  private bool IsValid(TessellatedFace face)
  {
    // Each face is rebuilt from its boundary loops with an invalid element id before it is tested.
    var faceWithoutParameterElementId = new TessellatedFace(face.GetBoundaryLoops(), ElementId.InvalidElementId);
    // Validation builds every face alone, so each triangle costs one extra build before the final
    // geometry is made.
    return faceWithoutParameterElementId.IsValidObject && CanCreateSoild(faceWithoutParameterElementId);
  }

  private bool CanCreateSoild(TessellatedFace faceWithoutParameterElementId)
  {
    return TessellatedGeometryBuilder.BuildGeometry(new List<TessellatedFace> { faceWithoutParameterElementId }) is Solid;
  }
}
