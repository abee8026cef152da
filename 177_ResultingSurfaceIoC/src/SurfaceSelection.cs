/*
 * Holds the state for one surface operation: the Revit document, the selected elements, the
 * settings, the target topography surface and its points, and upper and lower Z bounds. The
 * constructor resolves element ids in the active document and, if asked, reads the surface's
 * points. The bounds stay zero until UpdateBounds, ApplyUpperBound or ApplyLowerBound sets them.
 * Without a UI application the element list is empty and HasElements is false, which is how
 * CreateEmpty builds a blank instance.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class SurfaceSelection
{
    private Document _doc;
    private readonly SlopeConnectionSettings _settings;
    /// <summary>
    /// This stays null when the constructor is called with loadPoints false, until Clone assigns
    /// it.
    /// </summary>
    private IList<EnvPoint> _envPoints;
    private IList<Element> _elements;
    private readonly UIApplication _uiApp;
    private double _upperBound;
    private double _lowerBound;
    private ElementId _surfaceId;

    public SurfaceSelection(UIApplication uiApp, SlopeConnectionSettings settings, IList<ElementId> elementIds, ElementId surfaceId, bool loadPoints = true)
    {
        _uiApp = uiApp;
        _doc = uiApp?.ActiveUIDocument.Document;
        _settings = settings;
        // Ids that do not resolve give null entries, and those stay in the list.
        SetElements(_doc != null
            ? elementIds.Select(id => _doc.GetElement(id)).ToList()
            : new List<Element>());
        SetSurfaceId(surfaceId);
        if (loadPoints)
        {
            LoadEnvPoints();
        }
    }

    public IList<Element> GetElements()
    {
        return _elements;
    }

    private void SetElements(IList<Element> elements)
    {
        _elements = elements;
    }

    public UIApplication GetUiApplication()
    {
        return _uiApp;
    }

    public bool HasElements()
    {
        return _doc != null && GetElements().Any();
    }

    public double GetUpperBound()
    {
        return _upperBound;
    }

    private void SetUpperBound(double value)
    {
        _upperBound = value;
    }

    /// <summary>The point on the surface's plane (the level of the upper bound) above or below it.</summary>
    public EnvPoint OnPlane(EnvPoint point) => new EnvPoint(point.X, point.Y, GetUpperBound());

    public double GetLowerBound()
    {
        return _lowerBound;
    }

    private void SetLowerBound(double value)
    {
        _lowerBound = value;
    }

    public ElementId GetSurfaceId()
    {
        return _surfaceId;
    }

    private void SetSurfaceId(ElementId surfaceId)
    {
        _surfaceId = surfaceId;
    }

    public IList<EnvPoint> GetEnvPoints()
    {
        return _envPoints;
    }

    public SelectionMode GetDefaultMode()
    {
        return SelectionMode.Default;
    }

    public void AssignElements(IList<Element> elements)
    {
        SetElements(elements);
    }

    public static SurfaceSelection CreateEmpty()
    {
        // Asking to load points does not touch the null document here: the invalid surface id
        // makes LoadEnvPoints return an empty list before any lookup.
        return new SurfaceSelection(null, null, new List<ElementId>(), ElementId.InvalidElementId, true);
    }

    public SlopeConnectionSettings GetSettings()
    {
        return _settings;
    }

    /// <summary>
    /// The upper bound is one above the elements' highest point, the lower bound one below their lowest. For example,
    /// elements from 4 to 10 give 3 and 11.
    /// </summary>
    public void UpdateBounds()
    {
        SetUpperBound(new GeometryHelpers().GetMaxZ(GetElements()) + 1d);
        SetLowerBound(new GeometryHelpers().GetMinZ(GetElements()) - 1d);
    }

    public void ApplyUpperBound(double value)
    {
        SetUpperBound(value);
    }

    public void ApplyLowerBound(double value)
    {
        SetLowerBound(value);
    }

    public SurfaceSelection Clone()
    {
        var settings = GetSettings().CloneWithoutOffsets();
        // The clone gets settings without offsets, no elements and zero bounds. It shares this
        // instance's point list by reference rather than copying it.
        var clone = new SurfaceSelection(GetUiApplication(), settings, new List<ElementId>(), GetSurfaceId(), false);
        clone._envPoints = _envPoints;
        return clone;
    }

    public void SetCreationMode(Model.CreationMode mode)
    {
        // This writes into the settings object passed to the constructor, so any other holder of
        // that object sees the new mode.
        _settings.CreationMode = mode;
    }

    private void LoadEnvPoints()
    {
        if (GetSurfaceId() == ElementId.InvalidElementId)
        {
            _envPoints = new List<EnvPoint>();
            return;
        }

        _envPoints = ReadSurfacePoints();
    }

    private IList<EnvPoint> ReadSurfacePoints()
    {
        // An id that resolves to no element, or to something other than a TopographySurface, gives
        // an empty point list.
        var surface = _doc.GetElement(GetSurfaceId()) as TopographySurface;
        if (surface != null)
        {
            return ToEnvPoints(surface);
        }

        return new List<EnvPoint>();
    }

    private IList<EnvPoint> ToEnvPoints(TopographySurface surface)
    {
        return surface.GetPoints()
            .Select(point => point.ToEnvPoint())
            .ToList();
    }
}
