namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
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
