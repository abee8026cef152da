/*
 * Swaps a 3D view's active work plane for a horizontal sketch plane at a chosen elevation, and
 * later puts back the view's original plane, graphic overrides and grid parameter. Activate runs a
 * fixed sequence: it sets a vertical placeholder plane while the view is turned to look straight
 * down, creates temporary point elements, assigns the horizontal plane, restores the orientation
 * and deletes the points. For the InsertMidPoints and SlopePath modes the caller's elevation is
 * used; otherwise it is derived from bounding boxes of visible elements around the target
 * topography, then clamped into the section box and view range. Reset undoes these changes using
 * the values the constructor, Activate and OverrideSettingsForWorkPlane captured in fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using ToolStep = UltimateTopographyEditTool.Common.EnumsNS.MainMode; // ToolStep is 161's MainMode under another name
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.SketchPlaneFactoriesNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographySketchPlaneFactory : ISketchPlaneFactory
{
    private readonly View3D _view3D;
    private readonly Document _document;
    private ViewOrientation3D _orientation;
    /// <summary>
    /// Ids of the temporary point elements. Only StoreOriginalSketchPlaneElevation sets this, so
    /// DeleteTemporaryElements needs Activate to have run first.
    /// </summary>
    private IList<ElementId> _geometryKeyPointIds;
    /// <summary>
    /// The view's plane at construction. Reset assigns it back unless it was null.
    /// </summary>
    private readonly SketchPlane _startingViewSketchPlane;
    /// <summary>
    /// Overrides read by OverrideSettingsForWorkPlane before it applies the tool's settings. If
    /// that method never ran, this stays null and Reset leaves the overrides alone.
    /// </summary>
    private OverrideGraphicSettings _sketchPlaneGraphicOverrides;
    /// <summary>
    /// Grid spacing value read by HideSketchPlane. It stays null when there is no dependent element
    /// or no parameter, and then the restore step is skipped.
    /// </summary>
    private double? _sketchPlaneElevationCache;
    /// <summary>
    /// First sketch-grid element that depends on the view, or null. Every method that uses it
    /// returns early on null.
    /// </summary>
    private readonly Element _sketchPlane;
    private bool _isActivated;

    /// <summary>
    /// Only reads state from the view and does not change the document, so it can run outside a
    /// transaction.
    /// </summary>
    public TopographySketchPlaneFactory(View3D view)
    {
        _view3D = view;
        _document = view.Document;
        _startingViewSketchPlane = view.SketchPlane;
        _sketchPlane = GetDependentSketchPlane(view);

        RecordIsActivated(false);
    }

    /// <summary>
    /// Creates and deletes elements and sets parameters, so it must run inside an open Revit
    /// transaction. The placeholder step saves the view orientation that
    /// StoreOriginalSketchPlaneElevation later reapplies, so the order of these calls matters.
    /// </summary>
    public void Activate(double elevation)
    {
        CreatePlaceholderSketchPlane();
        StoreOriginalSketchPlaneElevation(elevation);
        HideSketchPlane();
        RecordIsActivated(true);
    }

    private void CreatePlaceholderSketchPlane()
    {
        // The normal is a horizontal axis, so the placeholder plane through the origin is
        // vertical.
        var viewPlane = GetViewPlane();
        var tempPlane = Plane.CreateByNormalAndOrigin(viewPlane, XYZ.Zero);

        var tempSketchPlane = SketchPlane.Create(_document, tempPlane);

        // Despite its name, this call first saves the current orientation into _orientation and
        // then, for unlocked views, turns the view to look straight down.
        RestoreViewOrientation();

        _view3D.SketchPlane = tempSketchPlane;
    }

    private XYZ GetViewPlane()
    {
        // If the view looks along +X or -X, BasisY is used as the normal; otherwise BasisX is. For
        // example, a view direction of (0,0,-1) gives BasisX.
        var viewDirection = _view3D.ViewDirection.Normalize();

        return !viewDirection.Equals(XYZ.BasisX) && !viewDirection.Equals(XYZ.BasisX.Negate())
            ? XYZ.BasisX
            : XYZ.BasisY;
    }

    private void RestoreViewOrientation()
    {
        _orientation = _view3D.GetOrientation();

        // Locked views keep their orientation. _orientation is saved before this check, so the
        // later restore step has a value either way.
        if(_view3D.IsLocked) return;

        var upDirectioin = XYZ.BasisY;
        var viewDirection = XYZ.BasisZ.Negate();

        // Keeps the eye position and points the view down -Z with +Y up.
        var newOrientation = new ViewOrientation3D(_orientation.EyePosition, upDirectioin, viewDirection);

        _view3D.SetOrientation(newOrientation);
    }

    private void StoreOriginalSketchPlaneElevation(double elevation)
    {
        var sketchPlane = CreateSketchPlaneWithElevation(elevation);

        // The points are created after the horizontal plane exists but before it is assigned to
        // the view.
        _geometryKeyPointIds = GetAddedKeyPointsIds();

        BringUpSketchPlane();

        _view3D.SketchPlane = sketchPlane;

        // Reapplies the orientation saved in RestoreViewOrientation. Locked views are skipped here
        // as well.
        if (!_view3D.IsLocked) _view3D.SetOrientation(_orientation);

        // Removes the point elements created above, so they do not remain in the model.
        DeleteTemporaryElements();
    }

    private void BringUpSketchPlane()
    {
        _view3D.ShowActiveWorkPlane();
    }

    private SketchPlane CreateSketchPlaneWithElevation(double elevation)
    {
        // The caller's elevation is used only in the InsertMidPoints and SlopePath modes; every
        // other mode computes the elevation from the model.
        var requiredElevation = !ServiceLocator.GetToolsController().MainMode.Equals(ToolStep.InsertMidPoints)
                                && !ServiceLocator.GetToolsController().MainMode.Equals(ToolStep.SlopePath)
                ? GetIdealWorkPlaneElevationOfKeyPoints()
                : elevation;

        var normal = XYZ.BasisZ;
        // A +Z normal through (0,0,e) gives a horizontal plane at elevation e.
        var origin = new XYZ(0, 0, requiredElevation);

        var plane = Plane.CreateByNormalAndOrigin(normal, origin);
        
        return SketchPlane.Create(_document, plane);
    }
    
    private double GetIdealWorkPlaneElevationOfKeyPoints()
    {
        var targetTopographyElevation = GetElevationOfKeyPointWithHighestElevation();

        return GetIdealWorkPlaneElevation(targetTopographyElevation);
    }
    
    /// <summary>
    /// The section box clamp runs first and the view range clamp second, so the view range wins.
    /// Example: 50 with a section box spanning Z 0..40 becomes 39.99; if the view range spans
    /// 0..30, it then becomes 29.99.
    /// </summary>
    private double GetIdealWorkPlaneElevation(double elevation)
    {
        var elevationInsideSectionBox = GetWorkPlaneElevationInsideSectionBoxElevationRange(elevation);
        var elevationInsideViewRange = GetWorkPlaneElevationInsideViewRange(elevationInsideSectionBox);

        return elevationInsideViewRange;
    }

    private double GetWorkPlaneElevationInsideViewRange(double elevation)
    {
        // The view-range crop is stored as an element id. InvalidElementId means no crop is
        // applied.
        if (!IsViewRangePartiallyApplied()) return elevation;

        var viewRangeId = _view3D.get_Parameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP).AsElementId();

        var viewRange = _document.GetElement(viewRangeId);

        var viewRangeBounds = viewRange.get_BoundingBox(_view3D);

        if (viewRangeBounds == null) return elevation;

        var originalMin = viewRangeBounds.Min.Z;
        var originalMax = viewRangeBounds.Max.Z;

        // The bounds are strict: a value equal to min or max, or below min, is moved to just under
        // the top (max minus 0.01), not to the bottom.
        if (elevation > originalMin && elevation < originalMax)
        {
            return elevation;
        }

        return originalMax - 0.01;
    }

    private bool IsViewRangePartiallyApplied()
    {
        return !_view3D.get_Parameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP).AsElementId().Equals(ElementId.InvalidElementId);
    }

    private double GetWorkPlaneElevationInsideSectionBoxElevationRange(double elevation)
    {
        if (!IsSectionBoxActive()) return elevation;

        var boundingBox = GetSectionBoxBoundingBox();

        if (boundingBox == null) return elevation;

        // Min and Max are in the box's local coordinates. Transform.OfPoint converts them to model
        // Z before comparing.
        var originalMin = boundingBox.Transform.OfPoint(boundingBox.Min).Z;
        var originalMax = boundingBox.Transform.OfPoint(boundingBox.Max).Z;

        if (elevation > originalMin && elevation < originalMax)
        {
            return elevation;
        }

        return originalMax - 0.01;
    }

    private BoundingBoxXYZ GetSectionBoxBoundingBox()
    {
        return _view3D.GetSectionBox();
    }

    private bool IsSectionBoxActive()
    {
        return _view3D.IsSectionBoxActive;
    }

    private double GetElevationOfKeyPointWithHighestElevation()
    {
        // Without a usable target topography, the result is the highest top of any visible element
        // plus 1.
        if (!OriginalTargetTopographyIsValid())
        {
            return GetHighestElevationOfKeyPoint();
        }

        return GetElevationOfKeyPointWithHighestElevationThatIsPreferablyBelowTarget();

    }

    private bool OriginalTargetTopographyIsValid()
    {
        // An invalid id, a missing element or a deleted element all count as not valid.
        var originalTargetTopographyId = ServiceLocator.GetGeometryStore().GetOriginalTarget();

        if (!originalTargetTopographyId.Equals(ElementId.InvalidElementId))
        {
            return _document.GetElement(originalTargetTopographyId)?.IsValidObject ?? false;
        }

        return false;
    }
    
    /// <summary>
    /// Example: the union of the target's boxes spans Z 0..10, and the highest visible top is 19,
    /// giving 20. The union's top is set to 20, and visible elements inside it have bottoms at 0, 5
    /// and 12, so the result is 12 + 1 = 13. If no element has a box, the result is 0 + 1 = 1.
    /// </summary>
    private double GetElevationOfKeyPointWithHighestElevationThatIsPreferablyBelowTarget()
    {
        var allTargetBounds = GetTopographiesBounds();
        var highestElevation = GetHighestElevationOfKeyPoint();

        if(allTargetBounds == null) return highestElevation;

        // Replaces the union's Max.Z with the given value, whether that is higher or lower than
        // the current top.
        MergeZElevation(allTargetBounds, highestElevation);

        var wallsBounds = GetWallBounds(allTargetBounds);

        var highestElevationAboveOrEqualToSelectedTopographiesBounds = MaxThresholdOrDefault(wallsBounds);

        return highestElevationAboveOrEqualToSelectedTopographiesBounds + 1;
    }

    private BoundingBoxXYZ GetTopographiesBounds()
    {
        var originalTargetTopographyId = ServiceLocator.GetGeometryStore().GetOriginalTarget();

        // Called only after OriginalTargetTopographyIsValid has confirmed that the id resolves to
        // a live element.
        var originalTargetTopography = _document.GetElement(originalTargetTopographyId) as TopographySurface;

        var originalTargetTopographyRegionsBounds = originalTargetTopography.get_BoundingBox(_view3D);

        var splitBoundaryBounds = GetSplitBoundaryBounds(originalTargetTopography, _view3D);

        var holeBounds = GetTopographyHoleBounds(originalTargetTopography, _view3D);

        var bounds = new List<BoundingBoxXYZ>{originalTargetTopographyRegionsBounds}
                    .Concat(splitBoundaryBounds)
                    .Concat(holeBounds);

        var boundsList = bounds.Where(b => b != null).ToList();

        // Aggregate without a seed uses the first box as the accumulator and grows it in place
        // through UnionBoxes. Returns null when every box was null.
        return CollectionHelper.HasItems(boundsList) ? boundsList.Aggregate(UnionBoxes) : null;
    }

    private IList<BoundingBoxXYZ> GetSplitBoundaryBounds(TopographySurface topographySurface, View3D view)
    {
        // Collects the building pads whose host is this topography.
        var padRelevantToTopography = 
            new FilteredElementCollector(_document).OfClass(typeof(BuildingPad)).Cast<BuildingPad>()
                .Where(p => p.HostId.Equals(topographySurface.Id)).ToList();

        var padIds = padRelevantToTopography.Select(p => p.Id);

        var elements = padIds.Select(_document.GetElement).ToList();

        var bounds = padRelevantToTopography.Concat(elements).Select(b => b.get_BoundingBox(view));

        return bounds.ToList();
    }

    private IList<BoundingBoxXYZ> GetTopographyHoleBounds(TopographySurface topographySurface, View view)
    {
        // Boxes of the topography's hosted subregions. Null boxes are removed by
        // GetTopographiesBounds.
        return topographySurface.GetHostedSubRegionIds().Select(_document.GetElement).Select(b => b.get_BoundingBox(view)).ToList();
    }

    /// <summary>
    /// Takes each element's lowest point and returns the highest of those. Returns 0 when no
    /// element has a box in this view.
    /// </summary>
    private double MaxThresholdOrDefault(IList<Element> topographySurfaceBounds)
    {
        var elementBounds = topographySurfaceBounds.Select(GetElementBounds).Where(b => b != null).ToList();

        if (!CollectionHelper.HasItems(elementBounds)) return 0;

        return elementBounds.Max(b => b.Min.Z);

    }

    private IList<Element> GetWallBounds(BoundingBoxXYZ bounds)
    {
        // Keeps non-type elements in the view that pass the shared view filter, are visible or
        // revealed, and have bounds intersecting the given box.
        var bbfilter = new BoundingBoxIntersectsFilter(new Outline(bounds.Min, bounds.Max));

        return new FilteredElementCollector(_document, _view3D.Id)
                .WhereElementIsNotElementType()
                .Where(ServiceLocator.GetViewElementFilter().PassesFilter)
                .Where(IsVisibleOrRevealed)
                .Where(bbfilter.PassesFilter).ToList();
    }

    private void MergeZElevation(BoundingBoxXYZ bounds, double elevation)
    {
        var prevMaxAsXyz = bounds.Max;
        var newMaxAsXyz = new XYZ(prevMaxAsXyz.X,prevMaxAsXyz.Y, elevation);
        bounds.Max = newMaxAsXyz;
    }

    /// <summary>
    /// Looks at every visible non-type element in the view, not only walls, and returns the highest
    /// Max.Z plus 1. Returns 0 when none has a box.
    /// </summary>
    private double GetHighestElevationOfKeyPoint()
    {
        var visibleWalls = new FilteredElementCollector(_document, _view3D.Id)
            .WhereElementIsNotElementType()
            .Where(ServiceLocator.GetViewElementFilter().PassesFilter)
            .Where(IsVisibleOrRevealed)
            .Select(GetElementBounds)
            .Where(b => b != null).ToList();

        if (!CollectionHelper.HasItems(visibleWalls)) return 0;

        return visibleWalls.Max(x => x.Max.Z) + 1;
    }

    private bool IsVisibleOrRevealed(Element element)
    {
        // In Reveal Hidden Elements mode, hidden elements also count.
        if (_view3D.IsInTemporaryViewMode(TemporaryViewMode.RevealHiddenElements)) return true;

        return !element.IsHidden(_view3D);
    }
    
    /// <summary>
    /// Grows the box in place so it contains the point, replacing Min and Max with new XYZ values.
    /// </summary>
    public void ExpandBox(BoundingBoxXYZ box, XYZ point)
    {
        box.Min = new XYZ(
            Math.Min(box.Min.X, point.X),
            Math.Min(box.Min.Y, point.Y),
            Math.Min(box.Min.Z, point.Z));

        box.Max = new XYZ(
            Math.Max(box.Max.X, point.X),
            Math.Max(box.Max.Y, point.Y),
            Math.Max(box.Max.Z, point.Z));
    }

    /// <summary>
    /// Example: the result spans (0,0,0) to (1,1,1) and the box spans (-1,0,2) to (0.5,3,4), giving
    /// (-1,0,0) to (1,3,4).
    /// </summary>
    public BoundingBoxXYZ UnionBoxes(BoundingBoxXYZ result, BoundingBoxXYZ box)
    {
        ExpandBox(result, box.Min);
        ExpandBox(result, box.Max);
        return result;
    }

    private BoundingBoxXYZ GetElementBounds(Element element)
    {
        return element.get_BoundingBox(_view3D);
    }

    private IList<ElementId> GetAddedKeyPointsIds()
    {
        var keyPoints = GetKeyPoints();

        // Each coordinate becomes Point geometry and then a temporary element through the shared
        // point factory. The returned ids are kept for deletion.
        return keyPoints.Select(Point.Create).Select(ServiceLocator.GetTemporaryPointFactory().CreatePointElement).ToList();

    }

    private IList<XYZ> GetKeyPoints()
    {
        // With a section box active, this gives two points just inside its diagonal corners;
        // otherwise, six fixed points.
        return IsSectionBoxActive() ? GetOutlineOfSectionBox() : GetTopographyResetKeyPoints();
    }

    private IList<XYZ> GetOutlineOfSectionBox()
    {
        var curSectionBox = GetSectionBoxBoundingBox();

        // Each corner moves 0.1 along the diagonal toward the other in the box's local space, then
        // both are transformed to model coordinates.
        var direction = (curSectionBox.Max - curSectionBox.Min).Normalize();

        var modifiedKeyPoints = new List<XYZ>
        {
            curSectionBox.Min + direction * 0.1,
            curSectionBox.Max - direction * 0.1
        };

        return modifiedKeyPoints.Select(curSectionBox.Transform.OfPoint).ToList();
    }

    private IList<XYZ> GetTopographyResetKeyPoints()
    {
        // One point on each side of the origin along each of the three axes.
        return new List<XYZ>{
            new XYZ(0, 0, -29999),
            new XYZ(-29999, 0, 0),
            new XYZ(0, 29999, 0),
            new XYZ(29999, 0, 0),
            new XYZ(0, -29999, 0),
            new XYZ(0, 0, 29999),
        };
    }

    private void HideSketchPlane()
    {
        if (_sketchPlane == null) return;

        // The grid spacing value is cached before it is overwritten.
        // RestoreOriginalSketchPlaneElevation writes the cached value back.
        var sketchPlaneElevationParameter = _sketchPlane.get_Parameter(BuiltInParameter.SKETCH_GRID_SPACING_PARAM);

        _sketchPlaneElevationCache = sketchPlaneElevationParameter?.AsDouble();

        sketchPlaneElevationParameter?.Set(10000000000);
    }

    /// <summary>
    /// The four restore steps run in this order. IsActivated stays unchanged.
    /// </summary>
    public void Reset()
    {
        RestoreSketchPlane();
        RestorePreviousSketchPlaneGraphicOverrides();
        _view3D.HideActiveWorkPlane();
        RestoreOriginalSketchPlaneElevation();
    }

    private void RestoreSketchPlane()
    {
        if(_startingViewSketchPlane == null) return;

        _view3D.SketchPlane = _startingViewSketchPlane;
    }

    private void RestoreOriginalSketchPlaneElevation()
    {
        if(!_sketchPlaneElevationCache.HasValue) return;
        if (_sketchPlane == null) return;

        var sketchPlaneElevationParameter = _sketchPlane.get_Parameter(BuiltInParameter.SKETCH_GRID_SPACING_PARAM);

        // Writes back the value cached by HideSketchPlane.
        if (_sketchPlaneElevationCache.HasValue) sketchPlaneElevationParameter?.Set(_sketchPlaneElevationCache.Value);

    }

    private void RestorePreviousSketchPlaneGraphicOverrides()
    {

        if (_sketchPlane == null) return;

        if (!_view3D.AreGraphicsOverridesAllowed()) return;

        if(_sketchPlaneGraphicOverrides == null) return;

        // Reapplies the overrides captured before the tool's work-plane settings were set.
        _view3D.SetElementOverrides(_sketchPlane.Id, _sketchPlaneGraphicOverrides);
    }

    /// <summary>
    /// Must run before Reset for Reset to restore the prior overrides. It captures the current
    /// overrides, then applies the tool's settings through the shared work-plane override service.
    /// </summary>
    public void OverrideSettingsForWorkPlane()
    {
        if (_sketchPlane == null) return;

        _sketchPlaneGraphicOverrides = _view3D.GetElementOverrides(_sketchPlane.Id);

        ServiceLocator.GetWorkPlaneOverrides().SetSettingsForWorkPlane(_sketchPlane.Id, _view3D);
    }

    public void Hide()
    {
        // A failure to hide the work plane is ignored, so callers never see an exception from
        // here.
        try
        {
            _view3D.HideActiveWorkPlane();
        }
        catch
        {
            //hiding fail
        }
    }

    public void ResetViewSettings()
    {
        var idsToHide = GetIdsOfElementsToEnsureViewsAreHidden();
        // HideElements is not called when nothing qualifies.
        if(!idsToHide.Any()) return;

        _view3D.HideElements(idsToHide);
    }

    private IList<ElementId> GetIdsOfElementsToEnsureViewsAreHidden()
    {
        // Picks other sketch-grid elements in the view that are currently visible and can be
        // hidden. The dependent plane is left out.
        return new FilteredElementCollector(_document, _view3D.Id)
            .OfCategory(BuiltInCategory.OST_IOSSketchGrid)
            .Where(IsNotSketchPlane)
            .Where(CanBeHidden)
            .Where(IsVisible).Select(s => s.Id).ToList();
    }

    /// <summary>
    /// False from construction and set true only by Activate. Nothing here sets it back to false.
    /// </summary>
    public bool IsActivated => _isActivated;

    private void RecordIsActivated(bool isActivated)
    {
        _isActivated = isActivated;
    }

    private Element GetDependentSketchPlane(View view)
    {
        // Takes the first sketch-grid element that depends on the view; null if there are none.
        var dependentElementIds = view.GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_IOSSketchGrid));
        var dependentElementsToThisView = dependentElementIds.Select(_document.GetElement);

        return dependentElementsToThisView.FirstOrDefault();
    }
    
    public void DeleteTemporaryElements()
    {
        // Returns without deleting when no points were created.
        if(!_geometryKeyPointIds.Any()) return;

        _document.Delete(_geometryKeyPointIds);
    }

    private bool IsNotSketchPlane(Element element)
    {
        // When there is no dependent plane, every element passes.
        return _sketchPlane == null || !element.Id.Equals(_sketchPlane.Id);
    }

    private bool CanBeHidden(Element element)
    {
        return element.CanBeHidden(_view3D);
    }

    private bool IsVisible(Element element)
    {
        return !element.IsHidden(_view3D);
    }
}
