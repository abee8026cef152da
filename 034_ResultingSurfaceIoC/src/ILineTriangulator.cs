using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using System.Collections.Generic;

/// <summary>
/// SetSession must be called before Triangulate so that the triangulator works with the current
/// line session.
/// </summary>
internal interface ILineTriangulator
{
  IEnumerable<ITriangle> Triangulate(IRevitLine line, ExcavationOptions options);
  void SetSession(ILineSession session);
}
