namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using System.Collections.Generic;

internal interface ICurveLoopBuilder
{
  /// <summary>
  /// Flattens the nested line sets into one list, for use by ToCurveLoop.
  /// </summary>
  IList<EnvLine> BuildEnvLines(Document doc, IList<IList<IList<EnvLine>>> lineSets, bool flag);
  /// <summary>
  /// A CurveLoop needs the lines to be contiguous and connected end to end, otherwise Revit throws.
  /// </summary>
  CurveLoop ToCurveLoop(IList<EnvLine> lines);
}
