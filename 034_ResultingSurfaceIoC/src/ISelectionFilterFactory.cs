namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;

internal interface ISelectionFilterFactory
{
  /// <summary>
  /// The ids overload limits the selection to the listed elements, while the parameterless overload
  /// uses the general rules.
  /// </summary>
  ISelectionFilter CreateSelectionFilter(IList<ElementId> ids);
  /// <summary>
  /// Checks the element against the allowed levels in addition to the category rules.
  /// </summary>
  bool IsAllowed(Element element, IList<Level> levels);
  bool IsElementAllowed(Element element);
  ISelectionFilter CreateSelectionFilter();
  bool IsExcluded(Element element);
  bool IsIncluded(Element element);
}
