/*
 * Gives a Revit view a temporary horizontal-elevation sketch plane and can later put back each
 * view's earlier plane. Reset must run first, because it creates the map that Set relies on. Set
 * then records the view's current plane and creates a new one. For plan views with a bounded top
 * clip plane, the new plane's origin sits just below the top of the view range. For other views it
 * sits above the tallest element bounding box that intersects the topography's box in that view.
 * RestoreViewsSketchPlanes walks the recorded map and reassigns each saved plane.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SketchPlaneCreatorNS;

internal class SketchPlaneCreator(ITopoManager topoManager) : ISketchPlaneCreator
{
    private readonly ITopoManager _topoManager = topoManager;
    /// <summary>
    /// Assigned by Set and used when creating sketch planes and looking up levels and the
    /// topography element.
    /// </summary>
    private Document _doc = null!;
    /// <summary>
    /// Keyed by view id, holding the plane each view had before its first Set since the last Reset;
    /// it stays null until Reset is called.
    /// </summary>
    private Dictionary<ElementId, SketchPlane> _viewToSketchPlane = null!;

    private enum TopElevation
    {
        ByViewTop,
        ByElementsTop
    }
    
    public void Set(View view)
    {
        _doc = view.Document;
        SetFloorPlanRefPlane(view);
    }
    
    public void Reset()
    {
        _viewToSketchPlane = [];
    }
    
    public void RestoreViewsSketchPlanes()
    {
        foreach (KeyValuePair<ElementId, SketchPlane> pair in _viewToSketchPlane)
        {
            View view = (View) IoCContainer.CurrentState.Document.GetElement(pair.Key);
            view.SketchPlane = pair.Value;
        }
    }
    
    private void SetFloorPlanRefPlane(View view)
    {
        // A view already in the map keeps its first saved plane and gets no second new plane, so
        // restoring returns it to its state before the first call.
        if (_viewToSketchPlane.ContainsKey(view.Id)) return;
        _viewToSketchPlane.Add(view.Id, view.SketchPlane);
        SketchPlane? plane = CreateSketchPlane(view);
        // When no origin can be found, the view keeps its current plane, but its entry stays in
        // the map and is still restored.
        if (plane == null) return;
        view.SketchPlane = plane;
    }
    
    private SketchPlane? CreateSketchPlane(View view)
    {
        XYZ normal = GetNormal(view);
        XYZ? origin = GetOrigin(view);
        if (origin == null) return null;
        Plane plane = Plane.CreateByNormalAndOrigin(normal, origin);
        return SketchPlane.Create(_doc, plane);
    }
    
    private XYZ? GetOrigin(View view)
    {
        TopElevation cutType = GetTopType(view);
        return cutType switch
        {
            TopElevation.ByViewTop => GetTopRangePoint((ViewPlan)view),
            TopElevation.ByElementsTop => GetTopPointFromBB(view),
            _ => throw new ArgumentOutOfRangeException()
        };
    }
    
    private TopElevation GetTopType(View view)
    {
        // View3D is tested before ViewPlan, and any other view type also falls back to the
        // element-based height.
        if (view is View3D) return TopElevation.ByElementsTop;
        if (view is ViewPlan) return TopElevation.ByViewTop;
        return TopElevation.ByElementsTop;
    }
    
    private XYZ? GetTopRangePoint(ViewPlan viewPlan)
    {
        PlanViewRange range = viewPlan.GetViewRange();
        ElementId levelId = range.GetLevelId(PlanViewPlane.TopClipPlane);
        // Without a top clip level, or with an unlimited one, the plane sits at the view's own
        // level elevation with no height adjustment.
        if (levelId.Equals(ElementId.InvalidElementId) || levelId.Equals(PlanViewRange.Unlimited)) return GetViewLevelPoint(viewPlan);
        double levelElevation = ((Level)_doc.GetElement(levelId)).Elevation;
        double offset = range.GetOffset(PlanViewPlane.TopClipPlane);
        // For example, a level at 10 with an offset of 4 gives a cut height of 14, and the origin
        // Z becomes 14 minus SketchPlaneHeight.
        double cutHeight = levelElevation + offset;
        return new XYZ(0.0, 0.0, cutHeight - RegionPlaneData.SketchPlaneHeight);
    }
    
    private XYZ GetViewLevelPoint(ViewPlan viewPlan)
    {
        var levelElevation = viewPlan.GenLevel.Elevation;
        return new XYZ(0.0, 0.0, levelElevation);
    }
    
    private XYZ? GetTopPointFromBB(View view)
    {
        if (!IsTopoValid()) return null;
        BoundingBoxXYZ? bBox = _doc.GetElement(_topoManager.GetTopoId()).get_BoundingBox(view);
        if (bBox == null) return null;
        var elementsInside = GetElementsInsideBBox(bBox!, view);
        var maxElevationOnView = GetMaxElevationOnView(view);
        SetMaxElevationToBBox(bBox!, maxElevationOnView);
        return GetMaxPointFromElements(elementsInside, view);
    }
    
    private bool IsTopoValid()
    {
        var topoId = _topoManager.GetTopoId();
        if (topoId.Equals(ElementId.InvalidElementId)) return false;
        var topo = _doc.GetElement(topoId);
        if (topo == null) return false;
        return topo.IsValidObject;
    }
    
    private XYZ GetMaxPointFromElements(IList<Element> elementsInside, View view)
    {
        // Aggregate has no seed, so the first non-null box becomes the accumulator and grows to
        // cover the rest; with no boxes at all, LINQ throws InvalidOperationException.
        var maxBBox = elementsInside
            .Select(s => s.get_BoundingBox(view))
            .Where(x => x != null)
            .Aggregate((x, y) =>
            {
                ExpandToContain(x!, y);
                return x!;
            });
        // For example, boxes with Max Z of 3 and 7 give a plane at 7 plus SketchPlaneHeight.
        return new XYZ(0.0, 0.0, maxBBox!.Max.Z + RegionPlaneData.SketchPlaneHeight);
    }
    
    private IList<Element> GetElementsInsideBBox(BoundingBoxXYZ bBox, View view)
    {
        // This filter matches intersecting boxes, not only contained ones, and the collector is
        // limited to elements visible in the view.
        BoundingBoxIntersectsFilter insideFilter = new(new Outline(bBox.Min, bBox.Max));
        IList<Element> insideElements = new FilteredElementCollector(_doc, view.Id)
            .WhereElementIsNotElementType()
            .Where(insideFilter.PassesFilter)
            .ToList();
        return insideElements;
    }
    
    private void SetMaxElevationToBBox(BoundingBoxXYZ bBox, double maxElevationOnView)
    {
        XYZ max = bBox.Max;
        var newMax = new XYZ(max.X, max.Y, maxElevationOnView);
        bBox.Max = newMax;
    }
    
    private double GetMaxElevationOnView(View view)
    {
        var maxBBox = new FilteredElementCollector(view.Document, view.Id)
            .WhereElementIsNotElementType()
            .Select(s => s.get_BoundingBox(view))
            .Where(x => x != null)
            .Aggregate((x, y) =>
            {
                ExpandToContain(x!, y);
                return x!;
            });
        return maxBBox!.Max.Z + RegionPlaneData.SketchPlaneHeight;
    }
    
    public void ExpandToContain(BoundingBoxXYZ bb, XYZ p)
    {
        // Each axis is widened on its own, so the box stays axis-aligned and always covers the
        // point.
        bb.Min = new XYZ(System.Math.Min(bb.Min.X, p.X),
            System.Math.Min(bb.Min.Y, p.Y),
            System.Math.Min(bb.Min.Z, p.Z));
        bb.Max = new XYZ(System.Math.Max(bb.Max.X, p.X),
            System.Math.Max(bb.Max.Y, p.Y),
            System.Math.Max(bb.Max.Z, p.Z));
    }
    
    public void ExpandToContain(BoundingBoxXYZ bb, BoundingBoxXYZ other)
    {
        // Only the other box's Min and Max corners are merged.
        ExpandToContain(bb, other.Min);
        ExpandToContain(bb, other.Max);
    }

    private static XYZ GetNormal(View view)
    {
        // Non-3D views use their view direction as the normal, while 3D views use a horizontal
        // plane with the world Z axis.
        if (view is not View3D) return view.ViewDirection;
        return XYZ.BasisZ;
    }
}
