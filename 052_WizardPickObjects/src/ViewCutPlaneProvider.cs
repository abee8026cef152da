/*
 * Builds and caches, per view id, the planes that bound what a view shows: the six faces of an
 * active 3D section box, or one horizontal plane near a plan view's cut height. GetClipPlanes adds
 * a plane through the current zoom corner of that view's open UI window, taken from the list that
 * ActiveViewTracker refreshes on each activation. Initialize must run first, since it creates the
 * cache and the open-view list. EnsureCached then fills entries ahead of use and redraws open
 * views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class ViewCutPlaneProvider
{
    /// <summary>
    /// Keyed by view ElementId and replaced only by Initialize, so a view's planes are computed
    /// once; an empty list is cached too and is not rebuilt.
    /// </summary>
    private Dictionary<ElementId, IList<PlanarCurveProjector>> _cache;
    private UIDocument _uiDocument;
    private IList<UIView> _views;
    public ViewCutPlaneProvider()
    {
    }
    public void Initialize(UIDocument uiDocument)
    {
        _uiDocument = uiDocument;
        _views = _uiDocument.GetOpenUIViews();
        _cache = new Dictionary<ElementId, IList<PlanarCurveProjector>>();
        EnsureCached(uiDocument.ActiveGraphicalView);
    }
    public IList<PlanarCurveProjector> GetClipPlanes(View view)
    {
        // TryGetViewPlanes returns null only on a cache miss, which routes to creation; the
        // zoom-corner plane is not cached and is rebuilt on every call.
        var viewPlanes = TryGetViewPlanes(view) ?? CreateViewPlanesWithCache(view);
        var viewPlanesWithActiveUiViewPlanes = viewPlanes
            .Concat(GetActiveUiViewPlanes(view))
            .ToList();
        return viewPlanesWithActiveUiViewPlanes;
    }
    private IList<PlanarCurveProjector> CreateViewPlanesWithCache(View view)
    {
        var viewPlanes = CreateViewPlanes(view);
        _cache[view.Id] = viewPlanes;
        return viewPlanes;
    }
    private IList<PlanarCurveProjector> CreateViewPlanes(View view)
    {
        // A 3D view goes to GetViewPlanes, which gives six section box faces or none. A plan goes
        // to the ViewPlan overload, and any other view type yields an empty list.
        var viewPlanes = view switch
        {
            View3D view3D => GetViewPlanes(view3D),
            ViewPlan viewPlan => CreateViewPlanes(viewPlan),
            _ => new List<PlanarCurveProjector>()
        };
        return viewPlanes;
    }
    private IList<PlanarCurveProjector> GetActiveUiViewPlanes(View view)
    {
        // Matching is by view id against the last open-view list, so a view not open in a window
        // adds nothing. A failure reading the zoom corners also yields an empty list instead of an
        // exception.
        var view3D = _views.FirstOrDefault(x => x.ViewId == view.Id);
        if (view3D is null)
            return new List<PlanarCurveProjector>();
        try
        {
            var zoomCorners = view3D.GetZoomCorners();
            var plane = Plane.CreateByNormalAndOrigin(view.ViewDirection, zoomCorners[0]);
            var result = new List<PlanarCurveProjector>()
            {
                new PlanarCurveProjector(plane, new List<Line>(), true)
            };
            return result;
        }
        catch
        {
            return new List<PlanarCurveProjector>();
        }
    }
    private IList<PlanarCurveProjector> CreateViewPlanes(ViewPlan viewPlan)
    {
        var plane = GetPlane(viewPlan);
        // GetPlane returns null for plan types that GetViewPlanCuttingElevation does not list.
        var result = new List<PlanarCurveProjector>() { new PlanarCurveProjector(plane, new List<Line>(), false) };
        return result;
    }
    private IList<PlanarCurveProjector> CreateViewPlanes(View3D view3D)
    {
        var viewPlanes = GetViewPlanes(view3D);
        var anyViewPlane = viewPlanes.Any();
        var result = anyViewPlane
            ? viewPlanes
            : GetActiveUiViewPlanes(view3D);
        return result;
    }
    private Plane GetPlane(View view)
    {
        var viewPlan = ViewPlanElevation(view);
        if (viewPlan is null)
            return null;
        var viewPlanCuttingElevation = GetViewPlanCuttingElevation(viewPlan.Value, view);
        if (viewPlanCuttingElevation is null)
            return null;
        var normal = XYZ.BasisZ;
        var origin = new XYZ(0, 0, viewPlanCuttingElevation.Value);
        return Plane.CreateByNormalAndOrigin(normal, origin);
    }
    private double? ViewPlanElevation(View view)
    {
        var viewPlan = view as ViewPlan;
        if (!(viewPlan is not null))
            return null;
        var viewRange = viewPlan.GetViewRange();
        var topLevelId = viewRange.GetLevelId(PlanViewPlane.CutPlane);
        var topLevel = view.Document.GetElement(topLevelId) as Level;
        // A missing cut level counts as elevation 0, so the offset alone sets the height.
        double levelElevation = topLevel?.ProjectElevation ?? 0.0;
        double planeOffset = viewRange.GetOffset(PlanViewPlane.CutPlane);
        return levelElevation + planeOffset;
    }
    private double? GetViewPlanCuttingElevation(double viewPlanElevation, View view)
    {
        var viewType = view.ViewType;
        switch (viewType)
        {
            case ViewType.FloorPlan:
                return viewPlanElevation - 0.1;
            case ViewType.EngineeringPlan:
                return viewPlanElevation - 0.1;
            case ViewType.AreaPlan:
                return viewPlanElevation - 0.1;
            case ViewType.CeilingPlan:
                return viewPlanElevation + 0.1;
            default:
                return null;
        }
    }
    private IList<PlanarCurveProjector> GetViewPlanes(View view)
    {
        var view3D = view as View3D;
        if (!(view3D is not null))
            return new List<PlanarCurveProjector>();
        bool sectionBoxIsNotActive = !view3D.IsSectionBoxActive;
        if (sectionBoxIsNotActive)
            return new List<PlanarCurveProjector>();
        var sectionBox = view3D.GetSectionBox();
        if (sectionBox is null)
            return new List<PlanarCurveProjector>();
        var currentViewPlanes = GetViewPlanes(sectionBox);
        return currentViewPlanes;
    }
    /// <summary>
    /// Returns six planes, one per box face, built in the box's local coordinates and then
    /// moved into model space by the box Transform.
    /// </summary>
    private IList<PlanarCurveProjector> GetViewPlanes(BoundingBoxXYZ sectionBox)
    {
        var min = sectionBox.Min;
        var max = sectionBox.Max;
        var transform = sectionBox.Transform;
        // Each face lists its four corners in order around its edge, wound so that the cross
        // product in GetViewPlane points out of the box. Faces 0 to 3 are the min-Y, max-X, max-Y
        // and min-X sides, followed by the bottom and the top.
        var faces = new List<List<XYZ>>()
        {
            new List<XYZ>() { min, new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, min.Y, max.Z), new XYZ(min.X, min.Y, max.Z) },
            new List<XYZ>() { new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, max.Y, min.Z), new XYZ(max.X, max.Y, max.Z), new XYZ(max.X, min.Y, max.Z) },
            new List<XYZ>() { new XYZ(max.X, max.Y, min.Z), new XYZ(min.X, max.Y, min.Z), new XYZ(min.X, max.Y, max.Z), new XYZ(max.X, max.Y, max.Z) },
            new List<XYZ>() { new XYZ(min.X, max.Y, min.Z), new XYZ(min.X, min.Y, min.Z), new XYZ(min.X, min.Y, max.Z), new XYZ(min.X, max.Y, max.Z) },
            new List<XYZ>() { min, new XYZ(min.X, max.Y, min.Z), new XYZ(max.X, max.Y, min.Z), new XYZ(max.X, min.Y, min.Z) },
            new List<XYZ>() { new XYZ(min.X, min.Y, max.Z), new XYZ(max.X, min.Y, max.Z), new XYZ(max.X, max.Y, max.Z), new XYZ(min.X, max.Y, max.Z) }
        };
        var viewPlanes = faces
            .Select(x => GetViewPlane(x.Select(p => transform.OfPoint(p)).ToList()))
            .ToList();
        return viewPlanes;
    }
    private PlanarCurveProjector GetViewPlane(IList<XYZ> face)
    {
        var origin = face[0];
        var faceNormal = face[1];
        var faceDirection = face[2];
        // Example for the min-Y face of an axis-aligned box: the first edge runs along +X and the
        // diagonal to face[2] along +X+Z. Their cross product normalizes to -Y, the outward
        // normal; face[2] is the opposite corner, which still spans the face.
        var current = (faceNormal - origin).Normalize();
        var next = (faceDirection - origin).Normalize();
        var normal = current.CrossProduct(next).Normalize();
        var plane = Plane.CreateByNormalAndOrigin(normal, origin);
        var curveLoop = new List<Line>();
        for (int i = 0; i < face.Count; i++)
        {
            var pointStart = face[i];
            var pointEndIndex = i == face.Count - 1 ? 0 : i + 1;
            var pointEnd = face[pointEndIndex];
            // Edges shorter than 1/304.8 internal units are dropped, since Line.CreateBound
            // rejects end points that are too close together.
            bool linesEqual = pointStart.DistanceTo(pointEnd) < 1.0 / 304.8;
            if (linesEqual)
                continue;
            curveLoop.Add(Line.CreateBound(pointStart, pointEnd));
        }
        var currentViewPlane = new PlanarCurveProjector(plane, curveLoop, false);
        return currentViewPlane;
    }
    private IList<PlanarCurveProjector> TryGetViewPlanes(View view)
    {
        var exist = _cache.TryGetValue(view.Id, out var viewPlanes);
        var result = exist ? viewPlanes : null;
        return result;
    }
    public void EnsureCached(View view)
    {
        // Only a view with no cache entry is computed, and then all open views are redrawn;
        // repeating the call for the same view does nothing.
        var exist = _cache.ContainsKey(view.Id);
        if (exist)
            return;
        CreateViewPlanesWithCache(view);
        _uiDocument.UpdateAllOpenViews();
    }
    /// <summary>
    /// Replaces the list that GetActiveUiViewPlanes searches; ActiveViewTracker calls this before
    /// it announces a new active view.
    /// </summary>
    public void RefreshOpenUiViews(IList<UIView> uiViews) => _views = uiViews;
}
