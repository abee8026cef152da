namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using System.Collections.Generic;

internal interface ITriangleBuilder
{
  /// <summary>
  /// index and count give the position of this border set within the batch, which is used for
  /// progress reporting.
  /// </summary>
  IList<ITriangle> BuildTriangles(Document doc, TriangleBorderSet borderSet, ExcavationOptions options, int index, int count);
}
