namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using System.Collections.Generic;

internal interface IMeshConverter
{
  IList<ITriangle> ToTriangles(Mesh mesh);
  IList<ITriangle> ToGeometryObjects(IList<MeshTriangle> meshTriangles);
  IList<GeometryObject> ToGeometryObjects(IList<ITriangle> triangles);
  /// <summary>
  /// index is passed through so that each produced mesh can be told apart.
  /// </summary>
  Mesh ToMesh(Document doc, IList<ITriangle> triangles, int index);
}
