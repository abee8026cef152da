/*
 * Gives a view a temporary sketch plane for topography work and later puts back the sketch plane
 * the view had before. Reset must run first, because it creates the dictionary that Set and
 * RestoreViewsSketchPlanes read. Set records a view's current sketch plane once per view, then
 * builds a new plane. For plan views its origin comes from the view range's top clip plane; for 3D
 * and other views it comes from the bounding boxes of elements near the topography.
 * RestoreViewsSketchPlanes writes each recorded plane back to its view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SketchPlaneCreatorNS;

internal class SketchPlaneCreator : ISketchPlaneCreator
{
    /// <summary>
    /// Supplies the id of the topography whose bounding box limits the element search.
    /// </summary>
    private readonly ITopoManager _topoManager;
    private Document _doc;
    /// <summary>
    /// Holds each view's original sketch plane, keyed by view id; it stays null until Reset runs.
    /// </summary>
    private Dictionary<ElementId, SketchPlane> _viewToSketchPlane;

    public SketchPlaneCreator(ITopoManager topoManager)
    {
        _topoManager = topoManager;
    }

    public void Set(View view)
    {
        _doc = view.Document;
        SetFloorPlanRefPlane(view);
    }

    public void Reset()
    {
        // Replacing the dictionary drops the recorded originals, so a restore after this puts
        // nothing back.
        _viewToSketchPlane = [];
    }

    public void RestoreViewsSketchPlanes()
    {
        foreach (var pair in _viewToSketchPlane)
        {
            var (key, value) = (pair.Key, pair.Value);
            ((View) IoCContainer.CurrentState.Document.GetElement(key)).SketchPlane = value;
        }
    }

    private void SetFloorPlanRefPlane(View view)
    {
        // Only the first Set for a view records its plane, so a later call cannot overwrite the
        // original with the temporary plane.
        if (_viewToSketchPlane.ContainsKey(view.Id))
        {
            return;
        }
        
        // The original is stored before creation, so if creation yields null the view keeps its
        // plane and a restore writes that same plane back.
        _viewToSketchPlane.Add(view.Id, view.SketchPlane);

        var newSketchPlane = CreateSketchPlane(view);
        
        if (newSketchPlane is null)
        {
            return;
        }
        
        view.SketchPlane = newSketchPlane;
    }

    private SketchPlane CreateSketchPlane(View view)
    {
        var normal = GetNormal(view);
        var origin = GetOrigin(view);
        if (origin is null)
        {
            return null;
        }
        
        var plane = Plane.CreateByNormalAndOrigin(normal, origin);
        // SketchPlane.Create adds an element to the document, so Revit needs an open transaction
        // here.
        return SketchPlane.Create(_doc, plane);
    }

    private XYZ GetOrigin(View view)
    {
        var topType = GetTopType(view);
        return topType switch
        {
            TopElevation.ByViewTop => GetTopRangePoint((ViewPlan) view),
            TopElevation.ByElementsTop => GetTopPointFromBB(view),
            _ => throw new ArgumentOutOfRangeException()
        };
    }
    
    private enum TopElevation
    {
        ByViewTop,
        ByElementsTop
    }

    /// <summary>
    /// Plan views take their height from the view range, while 3D views and any other view type
    /// take it from element boxes.
    /// </summary>
    private TopElevation GetTopType(View view)
    {
        if (view is View3D)
        {
            return TopElevation.ByElementsTop;
        }
        
        if (view is ViewPlan)
        {
            return TopElevation.ByViewTop;
        }
        
        return TopElevation.ByElementsTop;
    }
    
    
    private XYZ GetTopRangePoint(ViewPlan viewPlan)
    {
        var viewRange = viewPlan.GetViewRange();
        var levelId = viewRange.GetLevelId(PlanViewPlane.TopClipPlane);
        // A top clip plane whose id names no level (the invalid id, or a sentinel such as
        // Unlimited or Level Above) falls back to the view's generating level elevation.
        if (_doc.GetElement(levelId) is not Level)
        {
            return GetViewLevelPoint(viewPlan);
        }
        var level = (Level) _doc.GetElement(levelId);
        var levelElevation = level.Elevation;
        
        var topOffset = viewRange.GetOffset(PlanViewPlane.TopClipPlane);
        // Example: a level at 10 with a top offset of 4 gives a top of 14 and an origin Z of 13,
        // one unit below the top clip plane.
        var topElevation = levelElevation + topOffset;
        return new XYZ(0, 0, topElevation - 1);
    }
    
    
    private XYZ GetViewLevelPoint(ViewPlan viewPlan)
    {
        var elevation = viewPlan.GenLevel.Elevation;
        return new XYZ(0, 0, elevation);
    }
    
    private XYZ GetTopPointFromBB(View view)
    {
        if (!IsTopoValid())
        {
            return null;
        }

        // A missing topography, or one with no box in this view, yields null, and then no sketch
        // plane is made.
        var bBox = _doc.GetElement(_topoManager.GetTopoId()).get_BoundingBox(view);
        if (bBox == null) return null;
        var maxElevationOnView = GetMaxElevationOnView(view);
        var elementsInside = GetElementsInsideBBox(bBox, view);
        
        var maxPoint = GetMaxPointFromElements(elementsInside, view);
        
        SetMaxElevationToBBox(bBox, maxElevationOnView);

        return maxPoint;
    }

    private bool IsTopoValid()
    {
        var topoId = _topoManager.GetTopoId();
        return !topoId.Equals(ElementId.InvalidElementId) && _doc.GetElement(topoId)?.IsValidObject == true;
    }
    
    private XYZ GetMaxPointFromElements(IList<Element> elementsInside, View view)
    {
        var elementsUnionBBox = elementsInside
            .Select(s => s.get_BoundingBox(view))
            .Where(x => x is not null)
            .Aggregate((x, y) =>
            {
                ExpandToContain(x, y);
                return x;
            });
        // Example: element boxes topping out at 20 and 35 merge to a top of 35, so the origin Z is
        // 40.
        return new XYZ(0, 0, elementsUnionBBox!.Max.Z + 5);
    }
    
    private IList<Element> GetElementsInsideBBox(BoundingBoxXYZ bBox, View view)
    {
        var outline = new BoundingBoxIntersectsFilter(new Outline(bBox.Min, bBox.Max));
        return new FilteredElementCollector(_doc, view.Id)
            .WhereElementIsNotElementType()
            .Where(outline.PassesFilter)
            .ToList();
    }

    private void SetMaxElevationToBBox(BoundingBoxXYZ bBox, double maxElevationOnView)
    {
        var maxXYZ = bBox.Max;
        var newMaxPoint = new XYZ(maxXYZ.X, maxXYZ.Y, maxElevationOnView);
        bBox.Max = newMaxPoint;
    }
    
        
    private double GetMaxElevationOnView(View view)
    {
        var bBox = new FilteredElementCollector(view.Document, view.Id)
            .WhereElementIsNotElementType()
            .Select(s => s.get_BoundingBox(view))
            .Where(x => x is not null)
            .Aggregate((x, y) =>
            {
                ExpandToContain(x, y);
                return x;
            });
        return bBox!.Max.Z + 5;
    }
    
    public void ExpandToContain(BoundingBoxXYZ bb, XYZ p)
    {
        // Example: a box from (0,0,0) to (1,1,1) grown by the point (2,-1,0.5) becomes (0,-1,0) to
        // (2,1,1).
        bb.Min = new XYZ(Math.Min(bb.Min.X, p.X), Math.Min(bb.Min.Y, p.Y), Math.Min(bb.Min.Z, p.Z));
        bb.Max = new XYZ(Math.Max(bb.Max.X, p.X), Math.Max(bb.Max.Y, p.Y), Math.Max(bb.Max.Z, p.Z));
    }
    
    public void ExpandToContain(BoundingBoxXYZ bb, BoundingBoxXYZ other)
    {
        // Growing by the two corners covers the other box on each axis.
        ExpandToContain(bb, other.Min);
        ExpandToContain(bb, other.Max);
    }
    
    

    private static XYZ GetNormal(View view)
    {
        // For plan views the normal is world Z, so the plane is horizontal at the origin's height.
        return view is View3D ? view.ViewDirection : XYZ.BasisZ;
    }
}
