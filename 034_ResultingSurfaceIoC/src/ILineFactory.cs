using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using System.Collections.Generic;

internal interface ILineFactory
{
  IList<Line> GetLines(Document doc, IList<ITriangle> triangles);
}
