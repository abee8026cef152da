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
