using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on ViewVisibilityManager, its implementation.
/// </summary>
internal interface ICategoryFilter
{
    void HideCategories(Document currentDoc, IList<View> views, IList<ElementId> bundleCategories, ElementId elementId);
    void HideCategory(BuiltInCategory category);
    void HideCategory(ElementId elementId);
    void ShowCategory(ElementId elementId);
    void HideCategory(ElementId elementId, View view);
}
