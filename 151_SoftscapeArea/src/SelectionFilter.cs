/*
 * Filters pickable elements by category and creates a point-picking filter on request.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal class SelectionFilter : SelectionFilterBase
{
    /// <summary>
    /// The true argument inverts the filter, so it passes every element outside the camera, section
    /// box and volume-of-interest categories.
    /// </summary>
    private ElementFilter categoryFilter = new ElementMulticategoryFilter(
        new List<BuiltInCategory>()
        {
            BuiltInCategory.OST_Cameras,
            BuiltInCategory.OST_SectionBox,
            BuiltInCategory.OST_VolumeOfInterest,
        }, true);

    public PlanePointSelectionFilter CreatePointFilter(UIDocument uiDocument, IPointSink sink)
    {
        return new PlanePointSelectionFilter(uiDocument, sink);
    }

    public bool IsAllowed(Element element)
    {
        // True for elements outside those three categories.
        return this.categoryFilter.PassesFilter(element);
    }
}
