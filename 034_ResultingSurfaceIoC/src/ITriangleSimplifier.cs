using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using System.Collections.Generic;

internal interface ITriangleSimplifier
{
  IList<ITriangle> SimplifyTriangles(IList<ITriangle> triangles);
}
