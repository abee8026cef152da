using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using System.Collections.Generic;

internal interface ITriangleOffsetter
{
  IList<ITriangle> OffsetTriangles(Document doc, IList<ITriangle> triangles, double offset);
}
