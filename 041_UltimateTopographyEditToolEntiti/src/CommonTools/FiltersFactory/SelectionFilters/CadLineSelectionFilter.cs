/*
 * Limits a Revit pick to elements that the CAD fake element storage has marked. A pending
 * zoom-to-fit is run on every hover, and reference picks are always rejected.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.AddLines.CadFakeElementStorage;
using UltimateTopographyEditTool.Entities.CommonTools.JournalListener.CommonBoundingBoxCalculator.ZoomToFitManager;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonTools.FiltersFactory.SelectionFilters;

internal class CadLineSelectionFilter : ISelectionFilter
{
    private readonly ICadFakeElementStorage _cadFakeElementStorage;
    private readonly IZoomToFitManager _zoomToFitManager;

    public CadLineSelectionFilter(ICadFakeElementStorage cadFakeElementStorage)
    {
        _cadFakeElementStorage = cadFakeElementStorage;
        _zoomToFitManager = IoCContainer.ResolveMain<IZoomToFitManager>();
    }

    public bool AllowElement(Element elem)
    {
        // The zoom check comes first, so a pending zoom-to-fit runs even when the hovered element
        // is then rejected.
        if(_zoomToFitManager.NeedToBeLaunch())
        {
            _zoomToFitManager.ZoomToFit();
        }

        return _cadFakeElementStorage.IsMarked(elem);
    }

    public bool AllowReference(Reference reference, XYZ position) => false;
}
