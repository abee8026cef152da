/*
 * Lets the user pick a second border topo point from a given set while a path from a fixed first
 * point is previewed. On each hover it runs any pending zoom-to-fit, refreshes the temporary
 * shapes at the cursor, highlights the first point and resets the preliminary path when the shared
 * CurrentState flag is not yet set. An element that passes the set check is mapped back to its
 * topo point through its geometry. When one is found, the cursor position is stored, a path
 * between the two points is built and the document is regenerated.
 */
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonTools.JournalListener.CommonBoundingBoxCalculator.ZoomToFitManager;
using UltimateTopographyEditTool.Entities.CommonTools.TemporaryGraphicTools.TemporaryPointsSelectionManager;
using UltimateTopographyEditTool.Entities.CommonTools.TopoPoint;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonTools.FiltersFactory.SelectionFilters;

internal class BorderTopoPointsSelectionFilterWithinSetSelectionFilter : ISelectionFilter
{
    private readonly IFiltersFactory _filtersFactory;
    private readonly IList<ITopoPoint> _list;
    /// <summary>
    /// The hash copy gives fast membership tests for the factory check, while the original list is
    /// what the path builder receives.
    /// </summary>
    private readonly HashSet<ITopoPoint> _set;
    private readonly ITopoPoint _topoPoint;
    private readonly IList<Curve> _curves;
    private readonly ITemporaryPointsSelectionManager _temporaryPointsSelectionManager;
    private readonly IZoomToFitManager _zoomToFitManager;

    public BorderTopoPointsSelectionFilterWithinSetSelectionFilter(IFiltersFactory filtersFactory, IList<ITopoPoint> set, ITopoPoint topoPoint, IList<Curve> curves)
    {
        _filtersFactory = filtersFactory;
        _list = set;
        _set = new HashSet<ITopoPoint>(set);
        _topoPoint = topoPoint;
        _curves = curves;
        _temporaryPointsSelectionManager = IoCContainer.ResolveMain<ITemporaryPointsSelectionManager>();
        _zoomToFitManager = IoCContainer.ResolveMain<IZoomToFitManager>();
    }

    public bool AllowElement(Element elem)
    {
        if(_zoomToFitManager.NeedToBeLaunch())
        {
            _zoomToFitManager.ZoomToFit();
        }

        _temporaryPointsSelectionManager.UpdateDirectShapesInArea(Cursor.Position);
        _topoPoint.Highlight();
        // Reset runs only while IsReset is false, and this method only ever sets the flag to true.
        if(!IoCContainer.CurrentState.IsReset)
        {
            IoCContainer.PreliminaryPathBuilder.Reset();
            IoCContainer.CurrentState.IsReset = true;
        }

        if(!_filtersFactory.IsElemBorderPointWithinSet(elem, _set, _topoPoint))
        {
            return false;
        }

        var secondTopoPoint = GetTopoPointFromElement(elem);
        // The timer starts whether or not the element's geometry yields a known topo point.
        IoCContainer.Timer.Start();
        if(secondTopoPoint == null)
        {
            return false;
        }

        IoCContainer.CurrentState.LastPoint = Cursor.Position;
        IoCContainer.PreliminaryPathBuilder.Build(_topoPoint, secondTopoPoint, _list, _curves);
        elem.Document.Regenerate();
        return true;
    }

    private ITopoPoint GetTopoPointFromElement(Element elem)
    {
        var forPoints = elem.get_Geometry(new Options());
        var point = forPoints.FirstOrDefault(x => x is Point) as Point;
        var pointXyz = point?.Coord;
        return IoCContainer.TopoPointsCollector.GetTopoPointByPoint(pointXyz);
    }

    public bool AllowReference(Reference reference, XYZ position) => false;
}
