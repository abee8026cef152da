using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Contract for deciding which elements a user may pick, and for building the Revit selection
/// filter that enforces it.
/// </summary>
internal interface IElementSelectionFilter
{
    /// <summary>
    /// Builds a filter limited to the given element ids.
    /// </summary>
    ISelectionFilter CreateFilter(IList<ElementId> elementIds);

    /// <summary>
    /// Checks the element against the given levels as well as the general rule.
    /// </summary>
    bool AllowsElementOnLevels(Element element, IList<Level> levels);

    bool AllowsElement(Element element);

    ISelectionFilter CreateDefaultFilter();

    bool IsElementValid(Element element);
}
