/*
 * Clean maps an element id list to another; ExportIds also takes curve loops and an optional
 * postfix, and returns a string.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ResultingSurfaceIoC.Entities.TopElementCleanerNS;

public interface ITopElementCleaner
{
  IList<ElementId> Clean(Document doc, IList<ElementId> ids);
  string ExportIds(Document doc, IList<ElementId> ids, IList<CurveLoop> setsOfBoundaries, string postFix="");
}
