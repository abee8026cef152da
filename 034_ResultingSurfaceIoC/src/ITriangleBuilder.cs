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
