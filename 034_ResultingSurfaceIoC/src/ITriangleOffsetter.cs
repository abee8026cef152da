namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using System.Collections.Generic;

internal interface ITriangleOffsetter
{
  IList<ITriangle> OffsetTriangles(Document doc, IList<ITriangle> triangles, double offset);
}
