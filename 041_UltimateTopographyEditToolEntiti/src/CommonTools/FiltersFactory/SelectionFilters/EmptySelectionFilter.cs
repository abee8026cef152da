/*
 * Accepts every element and every reference, so a pick that uses it is unrestricted. Its only
 * effect is to run a pending zoom-to-fit whenever Revit asks about an element.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonTools.JournalListener.CommonBoundingBoxCalculator.ZoomToFitManager;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonTools.FiltersFactory.SelectionFilters;

internal class EmptySelectionFilter : ISelectionFilter
{
    private readonly IZoomToFitManager _zoomToFitManager;

    public EmptySelectionFilter() => _zoomToFitManager = IoCContainer.ResolveMain<IZoomToFitManager>();

    public bool AllowElement(Element elem)
    {
        if(_zoomToFitManager.NeedToBeLaunch())
        {
            _zoomToFitManager.ZoomToFit();
        }

        return true;
    }

    public bool AllowReference(Reference reference, XYZ position) => true;
}
