using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

/// <summary>
/// selection filter that rejects cameras, section boxes and viewers
/// </summary>
internal sealed class MulticategorySelectionFilter : SelectionFilterBase
{
    /// <summary>
    /// The trailing true inverts the filter, so elements pass only when they are not in these
    /// categories.
    /// </summary>
    private ElementFilter _excludedCategoriesFilter = new ElementMulticategoryFilter(
        new List<BuiltInCategory>
        {
            BuiltInCategory.OST_Cameras,
            BuiltInCategory.OST_SectionBox,
            BuiltInCategory.OST_Viewers
        }, true);

    public ISelectionFilter CreateSelectionFilter(UIDocument uiDocument, RampDataProvider rampDataProvider)
    {
        ISelectionFilter selectionFilter = new RampSelectionFilter(uiDocument, rampDataProvider);

        return selectionFilter;
    }

    /// <summary>
    /// This returns true for every element outside the excluded categories.
    /// </summary>
    public bool AllowElement(Element element)
    {
        var passes = _excludedCategoriesFilter.PassesFilter(element);

        return passes;
    }
}
