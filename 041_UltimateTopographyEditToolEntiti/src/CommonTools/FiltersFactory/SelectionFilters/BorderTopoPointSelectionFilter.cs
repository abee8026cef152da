/*
 * Limits an interactive Revit pick to elements that the filters factory reports as border topo
 * points, and rejects every reference pick. Each hover check first runs any pending zoom-to-fit
 * and refreshes the temporary point shapes near the mouse, so the filter also acts as a per-hover
 * update hook.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonTools.JournalListener.CommonBoundingBoxCalculator.ZoomToFitManager;
using UltimateTopographyEditTool.Entities.CommonTools.TemporaryGraphicTools.TemporaryPointsSelectionManager;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonTools.FiltersFactory.SelectionFilters;

internal class BorderTopoPointSelectionFilter : ISelectionFilter
{
    private readonly IFiltersFactory _filtersFactory;
    private readonly ITemporaryPointsSelectionManager _temporaryPointsSelectionManager;
    private readonly IZoomToFitManager _zoomToFitManager;

    public BorderTopoPointSelectionFilter(IFiltersFactory filtersFactory)
    {
        _filtersFactory = filtersFactory;
        _temporaryPointsSelectionManager = IoCContainer.ResolveMain<ITemporaryPointsSelectionManager>();
        _zoomToFitManager = IoCContainer.ResolveMain<IZoomToFitManager>();
    }

    public bool AllowElement(Element elem)
    {
        if(_zoomToFitManager.NeedToBeLaunch())
        {
            _zoomToFitManager.ZoomToFit();
        }

        // This uses the screen cursor and not the element, so the refresh happens even for
        // elements that the next line rejects.
        _temporaryPointsSelectionManager.UpdateDirectShapesInArea(Cursor.Position);
        return _filtersFactory.IsElemBorderPoint(elem);
    }

    public bool AllowReference(Reference reference, XYZ position) => false;
}
