/*
 * Keeps the set of topo points currently highlighted and updates it from picked positions,
 * elements or ready point lists. The point manager resolves each position to a topo point, and the
 * point's own selection flag is set or cleared along with the set. After each public AddPoints
 * overload, FinalizePoints hands the binder the elevation shared by the whole set, or null when
 * elevations differ or the set is empty.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class HighlightController : IPolylineBuilder
{
    readonly ITopoPointManager _pointManager;
    readonly IPropertyBinder _propertyBinder;
    readonly IUnitConverter _unitConverter;

    /// <summary>
    /// A new selection replaces this set rather than clearing it.
    /// </summary>
    HashSet<ITopoPoint> _addedTopSurfacePoints = new HashSet<ITopoPoint>();

    public HighlightController(ITopoPointManager pointManager, 
        IPropertyBinder propertyBinder,
        IUnitConverter unitConverter)
    {
        _pointManager = pointManager;
        _propertyBinder = propertyBinder;
        _unitConverter = unitConverter;
    }
    
    public void AddPoints(IList<XYZ> points, HighlightMode operationType)
    {
        // A mode not listed here changes nothing, but the elevation is still refreshed.
        switch (operationType)
        {
            case HighlightMode.Invert:
                Invert(points);
                break;

            case HighlightMode.AddToHighlighted:
                AddToHighlighted(points);
                break;

            case HighlightMode.Unhighlight:
                Unhighlight(points);
                break;

            case HighlightMode.HighlightNew:
                HighlightNew(points);
                break;
        }

        FinalizePoints();
    }        

    void Invert(IList<XYZ> points)
    {
        foreach (XYZ point in points)
        {
            ITopoPoint topSurfacePoint = GetTopSurfacePoint(point);
            // Positions the point manager cannot resolve are skipped.
            if (topSurfacePoint != null)
            {
                // Toggles on the point's own flag, not on membership in the set, so a point
                // flagged elsewhere is cleared here.
                if (topSurfacePoint.IsSelected())
                {
                    RemoveSelection(topSurfacePoint);
                }
                else
                {
                    AddSelection(topSurfacePoint);
                }
            }                    
        }
    }

    ITopoPoint GetTopSurfacePoint(XYZ point)
    {
        return _pointManager.ManagePoints(point);
    }
    
    void RemoveSelection(ITopoPoint topSurfacePoint)
    {
        // The point is cleared even if this set did not add it.
        topSurfacePoint.ClearPoint();
        if (_addedTopSurfacePoints.Contains(topSurfacePoint))
        {
            _addedTopSurfacePoints.Remove(topSurfacePoint);
        }
    }

    void AddSelection(ITopoPoint topSurfacePoint)
    {
        topSurfacePoint.AddSelection();
        // The other modes and the elevation work from set membership.
        _addedTopSurfacePoints.Add(topSurfacePoint);
    }

    void AddToHighlighted(IList<XYZ> points)
    {
        foreach (XYZ point in points)
        {
            ITopoPoint topSurfacePoint = GetTopSurfacePoint(point);

            // A position with no surface point is skipped.
            if (topSurfacePoint != null && !_addedTopSurfacePoints.Contains(topSurfacePoint))
            {
                // Points already in the set are left as they are.
                topSurfacePoint.AddSelection();
                _addedTopSurfacePoints.Add(topSurfacePoint);
            }
        }
    }

    void Unhighlight(IList<XYZ> points)
    {
        foreach (XYZ point in points)
        {
            ITopoPoint topSurfacePoint = GetTopSurfacePoint(point);
            // Only points this controller added are cleared.
            if (_addedTopSurfacePoints.Contains(topSurfacePoint))
            {
                topSurfacePoint.ClearPoint();
                _addedTopSurfacePoints.Remove(topSurfacePoint);
            }
        }
    }

    void HighlightNew(IList<XYZ> points)
    {
        // Clears the flags of the old set before it is replaced.
        UnhighlightAll();

        _addedTopSurfacePoints = new HashSet<ITopoPoint>();

        foreach (XYZ point in points)
        {
            ITopoPoint topSurfacePoint = GetTopSurfacePoint(point);
            if (topSurfacePoint != null)
            {
                topSurfacePoint.AddSelection();
                _addedTopSurfacePoints.Add(topSurfacePoint);
            }
        }
    }

    public void AddPoints(IList<Element> points, HighlightMode operationType)
    {
        IList<XYZ> xYZ = GetXYZs(points);
        AddPoints(xYZ, operationType);
    }

    IList<XYZ> GetXYZs(IList<Element> elements)
    {
        // Elements with no Point geometry are dropped.
        return elements.Select(GetXYZ).Where(xYZ => xYZ != null).ToList();
    }

    XYZ GetXYZ(Element element)
    {
        // Uses the first Point in the element's geometry, read with default options.
        Point point = element.get_Geometry(new Options()).OfType<Point>().FirstOrDefault();
        return point?.Coord;
    }

    public int GetSelectionCount()
    {
        return _addedTopSurfacePoints.Count;
    }

    /// <summary>
    /// Drops the set without clearing the points' flags, so they stay highlighted.
    /// </summary>
    public void ClearSelection()
    {
        _addedTopSurfacePoints = new HashSet<ITopoPoint>();
    }

    public void FinalizePoints()
    {
        double? elevation = GetElevation();
        _propertyBinder.SetElevation(elevation);
    }

    public IList<ITopoPoint> GetTopSurfacePoints()
    {
        // Returns a copy, so callers cannot change the set.
        return _addedTopSurfacePoints.ToList();
    }

    /// <summary>
    /// Replaces the whole selection with the given points, with no null check.
    /// </summary>
    public void AddPoints(List<ITopoPoint> selectedPoints)
    {
        UnhighlightAll();

        _addedTopSurfacePoints = new HashSet<ITopoPoint>();

        foreach (ITopoPoint topSurfacePoint in selectedPoints)
        {
            AddSelection(topSurfacePoint);
        }

        FinalizePoints();
    }

    double? GetElevation()
    {
        // Z values that DoubleComparer judges equal at tolerance 1e-05 count once; a single
        // remaining value is the shared elevation.
        List<double> elevations = _addedTopSurfacePoints.Select(x => x.Point.Z).Distinct(new DoubleComparer(1e-05)).ToList();

        if (!elevations.Any())
        {
            return null;
        }

        if (elevations.Count == 1)
        {
            return elevations.First();
        }
        else
        {
            // Mixed elevations give null, as an empty set does.
            return null;
        }
    }

    void UnhighlightAll()
    {
        foreach (ITopoPoint topSurfacePoint in _addedTopSurfacePoints)
        {
            topSurfacePoint.ClearPoint();
        }
    }
}
