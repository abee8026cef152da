/*
 * Builds clipping regions (PlanarCurveClipper objects) for Revit views so curves can be cut to
 * what each view shows. The UIDocument overload of Activate must run first: it creates the cache,
 * records the open UI views and pre-fills the active view's entry. GetCropRegions combines two
 * sources. Regions derived from the view itself (the six faces of an active 3D section box, or one
 * horizontal plane near a plan's cut plane) are cached per view. A zoom-based plane for a view
 * open in the UI is rebuilt on every call.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class ViewCropBuilder : IViewActivator
{
    /// <summary>
    /// Keyed by view id; holds only the view-derived regions, never the zoom-based ones, so a
    /// view's entry is computed once until Activate(UIDocument) replaces the dictionary.
    /// </summary>
    private Dictionary<ElementId, IList<PlanarCurveClipper>> cache;

    private UIDocument document;

    /// <summary>
    /// Replaced by the IList overload of Activate; a view missing from this list gets no zoom-based
    /// region.
    /// </summary>
    private IList<UIView> openedViews;

    public void Activate(UIDocument activeUIDocument)
    {
        // Order matters: the cache and open views must be set before GetCropRegions reads them.
        document = activeUIDocument;
        openedViews = document.GetOpenUIViews();
        cache = new Dictionary<ElementId, IList<PlanarCurveClipper>>();
        GetCropRegions(activeUIDocument.ActiveGraphicalView);
    }

    public IList<PlanarCurveClipper> GetCropRegions(View view)
    {
        // An empty cached list still counts as a hit, because TryGetIfCached returns null only
        // when the key is missing.
        IList<PlanarCurveClipper> collecting = TryGetIfCached(view) ?? CollectForViewAndCache(view);
        IList<PlanarCurveClipper> result =
            collecting.Concat(CollectForOpenUIViewIfNeeded(view)).ToList();
        return result;
    }

    private IList<PlanarCurveClipper> CollectForViewAndCache(View view)
    {
        IList<PlanarCurveClipper> bounds = CollectForView(view);
        cache[view.Id] = bounds;
        return bounds;
    }

    private IList<PlanarCurveClipper> CollectForView(View view)
    {
        switch (view)
        {
            case View3D view3D: return CollectForSectionBox(view3D);
            // Binds to the ViewPlan overload, which builds one plane with no boundary lines. Other
            // view types, including sections, get an empty list.
            case ViewPlan viewPlan1: return CollectForView(viewPlan1);
            default: return new List<PlanarCurveClipper>();
        }
    }

    private IList<PlanarCurveClipper> CollectForOpenUIViewIfNeeded(View view)
    {
        UIView openView = openedViews.FirstOrDefault(a => a.ViewId == view.Id);
        if (openView == null)
            return new List<PlanarCurveClipper>();
        try
        {
            var corners = openView.GetZoomCorners();
            Plane plane = Plane.CreateByNormalAndOrigin(view.ViewDirection, corners[0]);
            // The plane passes through the first zoom corner and faces the view direction; it has
            // no lines and is the only region built with the flag set to true.
            return new List<PlanarCurveClipper> { new PlanarCurveClipper(plane, new List<Line>(), true) };
        }
        catch
        {
            // Any failure from the UI view or the plane construction yields no zoom region instead
            // of propagating.
            return new List<PlanarCurveClipper>();
        }
    }

    private IList<PlanarCurveClipper> CollectForView(ViewPlan view)
    {
        Plane plane = CreatePlane(view);
        IList<PlanarCurveClipper> result = new List<PlanarCurveClipper> { new PlanarCurveClipper(plane, new List<Line>(), false) };
        return result;
    }

    private IList<PlanarCurveClipper> CollectForView(View3D view)
    {
        // Yields the section-box faces when the box is active, otherwise falls back to the
        // zoom-based plane.
        var planes = CollectForSectionBox(view);

        if (planes.Any())
            return planes;
        return CollectForOpenUIViewIfNeeded(view);
    }

    private Plane CreatePlane(View view)
    {
        double? elevetion = GetLevelElevation(view);
        if (elevetion == null)
            return null;
        double? planeHeight = getDepth(elevetion.Value, view);
        if (planeHeight == null)
            return null;
        // The result is a horizontal plane through the origin's vertical line; null from either
        // helper makes this null.
        return Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, planeHeight.Value));
    }

    private double? GetLevelElevation(View view)
    {
        ViewPlan viewPlan = view as ViewPlan;
        if (viewPlan == null)
            return null;
        PlanViewRange viewRange = viewPlan.GetViewRange();
        ElementId id = viewRange.GetLevelId(PlanViewPlane.CutPlane);
        // A missing cut-plane level counts as elevation 0, so level 10 with offset 4 gives 14,
        // while no level with offset 4 gives 4.
        return ((viewPlan.Document.GetElement(id) as Level)?.ProjectElevation ?? 0) +
               viewRange.GetOffset(PlanViewPlane.CutPlane);
    }

    private double? getDepth(double elevetion, View view)
    {
        switch (view.ViewType)
        {
            // Floor, engineering and area plans sit 0.1 feet below the cut plane, so 14 becomes
            // 13.9. Ceiling plans sit 0.1 above it.
            case ViewType.FloorPlan: return elevetion - 0.1;
            case ViewType.EngineeringPlan: return elevetion - 0.1;
            case ViewType.AreaPlan: return elevetion - 0.1;
            case ViewType.CeilingPlan: return elevetion + 0.1;
            default: return null;
        }
    }

    private IList<PlanarCurveClipper> CollectForSectionBox(View view)
    {
        View3D view3D = view as View3D;
        if (view3D == null)
            return new List<PlanarCurveClipper>();
        if (!view3D.IsSectionBoxActive)
            return new List<PlanarCurveClipper>();
        BoundingBoxXYZ box = view3D.GetSectionBox();
        if (box == null)
            return new List<PlanarCurveClipper>();
        return CollectForBox(box);
    }

    private IList<PlanarCurveClipper> CollectForBox(BoundingBoxXYZ box)
    {
        XYZ min = box.Min;
        XYZ max = box.Max;
        Transform transform = box.Transform;
        // Six faces, each with four corners in box-local coordinates, are mapped to model space by
        // the box transform. The corner order makes each normal point out of the box for positive
        // extents. For example, the min-Y face takes (dx,0,0)×(dx,0,dz), which gives (0,−dx·dz,0).
        IList<PlanarCurveClipper> result = new List<List<XYZ>>
        {
            new List<XYZ>
                { min, new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, min.Y, max.Z), new XYZ(min.X, min.Y, max.Z) },
            new List<XYZ>
                { new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, max.Y, min.Z), new XYZ(max.X, max.Y, max.Z), new XYZ(max.X, min.Y, max.Z) },
            new List<XYZ>
                { new XYZ(max.X, max.Y, min.Z), new XYZ(min.X, max.Y, min.Z), new XYZ(min.X, max.Y, max.Z), new XYZ(max.X, max.Y, max.Z) },
            new List<XYZ>
                { new XYZ(min.X, max.Y, min.Z), new XYZ(min.X, min.Y, min.Z), new XYZ(min.X, min.Y, max.Z), new XYZ(min.X, max.Y, max.Z) },
            new List<XYZ>
                { min, new XYZ(min.X, max.Y, min.Z), new XYZ(max.X, max.Y, min.Z), new XYZ(max.X, min.Y, min.Z) },
            new List<XYZ>
                { new XYZ(min.X, min.Y, max.Z), new XYZ(max.X, min.Y, max.Z), new XYZ(max.X, max.Y, max.Z), new XYZ(min.X, max.Y, max.Z) }
        }.Select(corners => CreatePlane(corners.Select(transform.OfPoint).ToList())).ToList();
        return result;
    }

    private PlanarCurveClipper CreatePlane(IList<XYZ> corners)
    {
        XYZ start = corners[0];
        var lines = new List<Line>();

        XYZ tmpVector0 = corners[1] - start;
        XYZ xx = tmpVector0.Normalize();
        XYZ tmpVector1 = corners[2] - start;
        XYZ yy = tmpVector1.Normalize();
        // Uses corners 1 and 2 relative to corner 0, so the face's winding decides which way the
        // normal faces.
        XYZ tmpVector2 = xx.CrossProduct(yy);
        XYZ normal = tmpVector2.Normalize();
        Plane plane = Plane.CreateByNormalAndOrigin(normal, start);
        for (int i = 0; i < corners.Count; i++)
        {
            XYZ p0 = corners[i];
            // Wraps the last corner back to the first to close the loop.
            int indexTo = i == corners.Count - 1 ? 0 : i + 1;
            XYZ p1 = corners[indexTo];
            // 0.001 metres converted to feet; an edge shorter than 1 mm (a flat box) is skipped,
            // so the face may end up with fewer than four lines.
            if (p0.DistanceTo(p1) < 0.001 / 0.30480000000000002)
                continue;
            lines.Add(Line.CreateBound(p0, p1));
        }

        PlanarCurveClipper result = new PlanarCurveClipper(plane, lines, false);
        return result;
    }
    private IList<PlanarCurveClipper> TryGetIfCached(View view)
    {
        IList<PlanarCurveClipper> result;
        bool success = cache.TryGetValue(view.Id, out result);
        return success ? result : null;
    }

    public void On(View view)
    {
        // Already-cached views return early and trigger no redraw.
        bool hasChache = cache.ContainsKey(view.Id);
        if (hasChache)
            return;
        CollectForViewAndCache(view);
        // Refreshes every open view only after a new entry is cached.
        document.UpdateAllOpenViews();
    }

    public void Activate(IList<UIView> views)
    {
        // Replaces the list without touching the cache.
        openedViews = views;
    }
}
