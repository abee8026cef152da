namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using System.Collections.Generic;

internal interface IElementCollector
{
  /// <summary>
  /// lineSets is nested three levels deep, as groups of loops of lines.
  /// </summary>
  IList<Element> CollectElements(Document doc, View view, IList<IList<IList<EnvLine>>> lineSets);
}
