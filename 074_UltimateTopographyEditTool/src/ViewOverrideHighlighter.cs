/*
 * Highlights one selected element across open views and shows point markers for it. The
 * constructor saves the element's current graphic overrides in each valid open view, keyed by view
 * id. SetPreselectedProperties applies the highlight settings, creates and inserts the markers,
 * and turns highlighting on. StartConsumer restores the saved overrides, deletes the markers and
 * turns highlighting off. ResetConsumer deletes the markers and rebuilds the list, but does not
 * insert the new markers.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ViewOverrideHighlighter : IConsumerActions
{
    private Dictionary<ElementId, OverrideGraphicSettings> _dictElementOverrider;
    private IList<ITopoPoint> _sketchMarkers;
    private readonly IList<Curve> _listCurves;
    private bool _highlight;
    private readonly Reference _ref;

    public ViewOverrideHighlighter(Reference reference)
    {
        _ref = reference;
        SetHighlightingEnabled(false);
        _dictElementOverrider = AllViewsOverrider();
        _listCurves = GetCurvesFromElement();
        _sketchMarkers = new List<ITopoPoint>();
    }

    private IList<Curve> GetCurvesFromElement(Element element)
    {
        // Only top-level curves and polylines are kept; solids, nested instances and other
        // geometry are dropped.
        return element.get_Geometry(new Options()).Where(x => x is Curve || x is PolyLine).SelectMany(GetCurvesFromGeometryObject).ToList();
    }

    private IList<Curve> GetCurvesFromGeometryObject(GeometryObject geometryObject)
    {
        if (geometryObject is Curve curve)
        {
            return new List<Curve> { curve };
        }
        if (geometryObject is PolyLine polyLine) return GetCurvesFromPolyLine(polyLine);
        return new List<Curve>();
    }

    private IList<Curve> GetCurvesFromPolyLine(PolyLine polyLine)
    {
        var distanceToDeleteDuplicates = 0.0032808398950131233;
        var curves = new List<Curve>();
        var points = polyLine.GetCoordinates();

        // Consecutive points form segments, so n points give at most n−1 lines, and fewer than two
        // points give none.
        for (int i = 0; i < points.Count - 1; i++)
        {
            var topPoint = points[i];
            var currentPoint = points[i + 1];
            // Segments shorter than the threshold are skipped; for points A, B and C with B within
            // it of A, only B–C becomes a line.
            if (topPoint.DistanceTo(currentPoint) >= distanceToDeleteDuplicates)
            {
                curves.Add(Line.CreateBound(topPoint, currentPoint));
            }
        }
        return curves;
    }

    private void DeleteMarkers(List<ITopoPoint> listMarkers)
    {
        var listIds = listMarkers.Select(x => x.GetElementId()).ToList();
        if (CollectionHelper.IsNotNullAndNotEmpty(listIds))
        {
            ServiceLocator.GetVersionHandler().Document.Delete(listIds);
        }
    }

    private Dictionary<ElementId, OverrideGraphicSettings> AllViewsOverrider()
    {
        // Invalid views are left out, so DeleteOverrider later skips them.
        return ServiceLocator.GetVersionHandler().OpenViews
            .Where(view => view.IsValidObject)
            .ToDictionary(view => view.Id, GetOverrideGraphicSettings);
    }

    #region IConsumerActions Members

    public void SetPreselectedProperties()
    {
        // The settings are applied before the markers are created and inserted, and the flag turns
        // on only after both steps.
        ServiceLocator.GetHighlightManager().SetHighlightingSettings(SelectedReference.ElementId);
        _sketchMarkers = CreateMarkersInformation();
        DrawMarkers();
        SetHighlightingEnabled(true);
    }

    private void DrawMarkers()
    {
        foreach (var marker in _sketchMarkers)
        {
            marker.Insert();
        }
    }

    public void StartConsumer()
    {
        DeleteOverrider();
        DeleteMarkers();
        SetHighlightingEnabled(false);
    }

    public double? GetDefaultOffset()
    {
        return 0;
    }

    public ElementId GetElementId()
    {
        return SelectedReference.ElementId;
    }

    #endregion

    private void DeleteMarkers()
    {
        // Invalid ids are filtered out, and Delete is called only when some ids remain.
        var listIds = _sketchMarkers.Select(x => x.GetElementId()).Where(x => !x.Equals(ElementId.InvalidElementId)).ToList();
        if (CollectionHelper.IsNotNullAndNotEmpty(listIds))
        {
            ServiceLocator.GetVersionHandler().Document.Delete(listIds);
        }
    }

    private void DeleteOverrider()
    {
        foreach (var currentView in ServiceLocator.GetVersionHandler().OpenViews)
        {
            // Only views saved at construction are restored; views opened later keep their current
            // overrides.
            if (_dictElementOverrider.ContainsKey(currentView.Id))
            {
                var overrideSettings = _dictElementOverrider[currentView.Id];
                currentView.SetElementOverrides(SelectedReference.ElementId, overrideSettings);
            }
        }
    }

    #region Properties

    public bool HighlightingEnabled => _highlight;

    private void SetHighlightingEnabled(bool enabled)
    {
        _highlight = enabled;
    }

    public Reference SelectedReference => _ref;

    #endregion

    public void StopConsumer()
    {
        // Applies the pre-highlight overrides for the element and leaves the saved overrides and
        // markers in place.
        ServiceLocator.GetHighlightManager().SetPreHighlightOverrides(SelectedReference.ElementId);
    }

    public void ResetConsumer()
    {
        DeleteMarkers();
        _sketchMarkers = CreateMarkersInformation();
    }

    public IList<ITopoPoint> GetHighlights()
    {
        return _sketchMarkers;
    }

    private OverrideGraphicSettings GetOverrideGraphicSettings(View view)
    {
        return view.GetElementOverrides(SelectedReference.ElementId);
    }
}
