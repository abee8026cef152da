/*
 * Accepts every element and every reference. Its only effect is to run any pending zoom-to-fit
 * while the user hovers during a pick.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;

internal class EmptySelectionFilter : ISelectionFilter
{
    private readonly IZoomToFitManager _zoomToFitManager;

    public EmptySelectionFilter()
    {
        _zoomToFitManager = IoCContainer.ResolveMain<IZoomToFitManager>();
    }

    public bool AllowElement(Element elem)
    {
        if (_zoomToFitManager.NeedToBeLaunch())
        {
            _zoomToFitManager.ZoomToFit();
        }

        // No element is rejected, so any element in the view can be picked.
        return true;
    }

    public bool AllowReference(Reference reference, XYZ position) => true;
}
