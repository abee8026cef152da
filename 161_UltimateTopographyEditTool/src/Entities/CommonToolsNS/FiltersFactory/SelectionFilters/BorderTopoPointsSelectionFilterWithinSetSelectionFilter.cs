/*
 * Lets the user pick a second border point to pair with a fixed start point, and shows a preview
 * path between them while hovering. For each candidate, the filter runs any pending zoom-to-fit,
 * refreshes the temporary shapes near the cursor and re-highlights the start point. It then clears
 * the preliminary path once, guarded by the shared IoCContainer.CurrentState flag. If the factory
 * accepts the element against the set, the filter maps the element back to a topo point, builds
 * the preview path, regenerates the document, starts the shared timer and records the cursor
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;

internal class BorderTopoPointsSelectionFilterWithinSetSelectionFilter : ISelectionFilter
{
    private readonly IFiltersFactory _filtersFactory;
    private readonly IList<ITopoPoint> _list;
    private readonly HashSet<ITopoPoint> _set;
    private readonly ITopoPoint _topoPoint;
    private readonly IList<Curve> _curves;
    private readonly ITemporaryPointsSelectionManager _temporaryPointsSelectionManager;
    private readonly IZoomToFitManager _zoomToFitManager;

    public BorderTopoPointsSelectionFilterWithinSetSelectionFilter(IFiltersFactory filtersFactory,
        IList<ITopoPoint> set,
        ITopoPoint topoPoint,
        IList<Curve> curves)
    {
        _filtersFactory = filtersFactory;
        // The set copy gives fast membership tests for the factory check. _list keeps the caller's
        // list as passed, and that list goes to the path builder.
        _set = [..set];
        _zoomToFitManager = IoCContainer.ResolveMain<IZoomToFitManager>();
        _list = set;
        _topoPoint = topoPoint;
        _temporaryPointsSelectionManager = IoCContainer.ResolveMain<ITemporaryPointsSelectionManager>();
        _curves = curves;
    }

    public bool AllowElement(Element elem)
    {
        if (_zoomToFitManager.NeedToBeLaunch())
        {
            _zoomToFitManager.ZoomToFit();
        }

        _temporaryPointsSelectionManager.UpdateDirectShapesInArea(Cursor.Position);
        _topoPoint.Highlight();
        // The reset runs only while IsReset is false and then sets the flag. Later hovers skip it
        // until other code clears the flag.
        if (!IoCContainer.CurrentState.IsReset)
        {
            IoCContainer.PreliminaryPathBuilder.Reset();
            IoCContainer.CurrentState.IsReset = true;
        }

        var result = _filtersFactory.IsElemBorderPointWithinSet(elem, _set, _topoPoint);
        if (!result)
        {
            return false;
        }

        var topoPoint2 = GetTopoPointFromElement(elem);
        if (topoPoint2 is null)
        {
            return false;
        }

        IoCContainer.PreliminaryPathBuilder.Build(_topoPoint, topoPoint2, _list, _curves);
        // Regeneration lets the document reflect the geometry just built by the path builder.
        elem.Document.Regenerate();

        IoCContainer.Timer.Start();
        IoCContainer.CurrentState.LastPoint = Cursor.Position;

        return true;
    }

    private ITopoPoint? GetTopoPointFromElement(Element elem)
    {
        var geometryElement = elem.get_Geometry(new Options());
        // Only the first Point in the element's geometry is used. If there is none, xyz stays null
        // and is still passed to the collector.
        var point0 = geometryElement.FirstOrDefault(x => x is Point) as Point;
        var xyz = point0?.Coord;
        var topoPoint = IoCContainer.TopoPointsCollector.GetTopoPointByPoint(xyz);

        return topoPoint;
    }

    public bool AllowReference(Reference reference, XYZ position) => true;
}
