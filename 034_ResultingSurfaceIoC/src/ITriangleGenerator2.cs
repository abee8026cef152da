using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using System.Collections.Generic;

internal interface ITriangleGenerator2
{
  IList<ITriangle> GenerateTriangles(Document doc, IList<GroundLine> groundLines);
}
