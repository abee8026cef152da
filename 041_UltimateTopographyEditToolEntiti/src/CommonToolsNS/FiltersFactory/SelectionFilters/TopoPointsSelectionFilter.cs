/*
 * Lets a pick accept only elements that the filters factory reports as topo points. Each
 * AllowElement call first runs any pending zoom-to-fit. It then has the temporary points selection
 * manager update direct shapes around the cursor, so the temporary graphics follow the cursor
 * while Revit tests hovered elements.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters
{
    internal class TopoPointsSelectionFilter : ISelectionFilter
    {
        private readonly IFiltersFactory _filtersFactory;
        private readonly ITemporaryPointsSelectionManager _temporaryPointsSelectionManager;
        private readonly IZoomToFitManager _zoomToFitManager;

        public TopoPointsSelectionFilter(IFiltersFactory filtersFactory)
        {
            _filtersFactory = filtersFactory;
            _temporaryPointsSelectionManager = IoCContainer.ResolveMain<ITemporaryPointsSelectionManager>();
            _zoomToFitManager = IoCContainer.ResolveMain<IZoomToFitManager>();
        }

        public bool AllowElement(Element elem)
        {
            if (_zoomToFitManager.NeedToBeLaunch())
            {
                _zoomToFitManager.ZoomToFit();
            }
            // Cursor.Position is the Windows Forms screen position in pixels, not a model point.
            _temporaryPointsSelectionManager.UpdateDirectShapesInArea(Cursor.Position);
            return _filtersFactory.IsElemTopoPoint(elem);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // Any reference is accepted.
            return true;
        }
    }
}
