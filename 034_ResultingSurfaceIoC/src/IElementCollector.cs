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
