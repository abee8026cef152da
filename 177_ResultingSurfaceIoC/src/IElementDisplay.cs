using System.Collections.Generic;

using Autodesk.Revit.DB;

using Autodesk.Revit.UI;

internal interface IElementDisplay
{
    void Execute(UIApplication uiApplication);

    /// <summary>
    /// Shows elements using the given highlight mode.
    /// </summary>
    void ShowElements(IList<ElementId> elementIds, HighlightMode mode);

    void ShowElement(ElementId elementId);
}
