using System.Collections.Generic;

using Autodesk.Revit.DB;

using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface IElementDisplay
{
    void Execute(UIApplication uiApplication);

    /// <summary>
    /// Shows elements using the given highlight mode.
    /// </summary>
    void ShowElements(IList<ElementId> elementIds, HighlightMode mode);

    void ShowElement(ElementId elementId);
    HashSet<ElementId> GetHighlightedIds();
    HashSet<ElementId> GetHighlightedIdsWithoutCurrent();
    void ClearCurrent();
    ElementId GetCurrentElementId();
    void Refresh();
}
