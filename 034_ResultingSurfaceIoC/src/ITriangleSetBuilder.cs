/*
 * Declares a single operation, BuildTriangleSets, overloaded nine times. Every overload takes the
 * Document first and works on triangles, ground lines, surfaces or lines. Depending on the
 * overload, the result is a list of triangle lists, a flat triangle list or a ground-line list.
 */
namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using System.Collections.Generic;

internal interface ITriangleSetBuilder
{
  IList<IList<ITriangle>> BuildTriangleSets(Document doc, IList<SurfaceData> surfaces, IList<IRevitLine> lines);
  IList<IList<ITriangle>> BuildTriangleSets(Document doc, IList<ITriangle> triangles);
  /// <summary>
  /// This overload and the one that takes the other triangle list before the EnvLine list differ
  /// only in parameter order, so swapping those two arguments calls the other overload.
  /// </summary>
  IList<IList<ITriangle>> BuildTriangleSets(Document doc, IList<ITriangle> triangles, IList<EnvLine> lines, IList<ITriangle> otherTriangles, bool firstFlag, bool secondFlag, bool thirdFlag);
  IList<ITriangle> BuildTriangleSets(Document doc, ITriangle triangle);
  IList<GroundLine> BuildTriangleSets(Document doc, IList<GroundLine> groundLines, IList<GroundLine> otherGroundLines);
  IList<GroundLine> BuildTriangleSets(Document doc, IList<GroundLine> groundLines);
  IList<ITriangle> BuildTriangleSets(Document doc, IList<ITriangle> triangles, IList<ITriangle> otherTriangles, bool flag, ElementId elementId);
  IList<IList<ITriangle>> BuildTriangleSets(Document doc, IList<ITriangle> triangles, IList<ITriangle> otherTriangles, IList<EnvLine> lines, bool firstFlag, bool secondFlag, bool thirdFlag);
  IList<IList<ITriangle>> BuildTriangleSets(Document doc, IList<ITriangle> triangles, IList<ITriangle> otherTriangles, bool flag);
}
