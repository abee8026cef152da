/*
 * Limits a pick to elements the CAD fake element storage has marked. Before each check it runs any
 * pending zoom-to-fit, so the view is fitted during the pick itself.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadFakeElementStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;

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
        if (_zoomToFitManager.NeedToBeLaunch())
        {
            _zoomToFitManager.ZoomToFit();
        }

        // Acceptance depends only on the storage's mark. Element category and type play no part.
        return _cadFakeElementStorage.IsMarked(elem);
    }

    public bool AllowReference(Reference reference, XYZ position) => true;
}
