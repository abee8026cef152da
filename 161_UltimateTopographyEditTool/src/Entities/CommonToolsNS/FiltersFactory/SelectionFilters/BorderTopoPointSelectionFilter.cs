/*
 * Restricts a Revit pick to elements that the filters factory reports as border topo points. Each
 * candidate check first runs any pending zoom-to-fit. It then refreshes the temporary direct
 * shapes around the cursor's screen position, so the preview follows the mouse while the user
 * hovers.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;

internal class BorderTopoPointSelectionFilter : ISelectionFilter
{
    private readonly IFiltersFactory _filtersFactory;
    private readonly ITemporaryPointsSelectionManager _temporaryPointsSelectionManager;
    private readonly IZoomToFitManager _zoomToFitManager;

    public BorderTopoPointSelectionFilter(IFiltersFactory filtersFactory)
    {
        _filtersFactory = filtersFactory;
        // Both helpers come from the main IoC container, and only the factory is passed in by the
        // caller.
        _temporaryPointsSelectionManager = IoCContainer.ResolveMain<ITemporaryPointsSelectionManager>();
        _zoomToFitManager = IoCContainer.ResolveMain<IZoomToFitManager>();
    }

    public bool AllowElement(Element elem)
    {
        if (_zoomToFitManager.NeedToBeLaunch())
        {
            _zoomToFitManager.ZoomToFit();
        }

        _temporaryPointsSelectionManager.UpdateDirectShapesInArea(Cursor.Position);

        return _filtersFactory.IsElemBorderPoint(elem);
    }

    /// <summary>
    /// References are always accepted, so the element check alone limits what can be picked.
    /// </summary>
    public bool AllowReference(Reference reference, XYZ position) => true;
}
