/*
 * Sets up a horizontal work plane in a 3D view and later undoes the changes. Activate first swaps
 * in a vertical sketch plane while the view is turned to look straight down. It then builds the
 * horizontal plane at an elevation clamped first to the section box and then to the view's
 * volume-of-interest element, shows the work plane, restores the saved orientation and deletes the
 * helper elements. It also raises the spacing parameter of the view's sketch grid element. Reset
 * restores the saved sketch plane, the element overrides and that parameter, and hides the work
 * plane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

/// <summary>
/// factory for a horizontal sketch plane in a 3D view, placed at an elevation
/// that lies within the view's section box and scope box
/// </summary>
internal sealed partial class SketchPlaneFactory : ISketchPlaneFactory
{
    #region attributes

    /// <summary>
    /// Set true only at the end of Activate; the constructor leaves it false.
    /// </summary>
    private bool _isActivated;

    private readonly View3D _view3D;
    private readonly Document _activeDoc;

    /// <summary>
    /// Saved by ResetViewForPlane and put back by CreateSketchPlane, so ResetViewForPlane must run
    /// first.
    /// </summary>
    private ViewOrientation3D _viewingOrientation;

    /// <summary>
    /// Ids of the helper elements, set in CreateSketchPlane and deleted by DeleteTempElements.
    /// </summary>
    private IList<ElementId> _elementIds;

    /// <summary>
    /// Sketch plane the view had when this factory was built; Reset puts it back.
    /// </summary>
    private readonly SketchPlane _originalSketchPlane;

    private OverrideGraphicSettings _originalElementOverrideSettings;
    /// <summary>
    /// Null when the view has no sketch grid element or that element lacks the spacing parameter;
    /// ResetPlaneOffset then changes nothing.
    /// </summary>
    private double? _originalPlaneOffset;

    /// <summary>
    /// First dependent sketch grid element of the view, or null when there is none.
    /// </summary>
    private readonly Element _planeElement;

    #endregion

    #region constructor

    public SketchPlaneFactory(View3D view)
    {
        _view3D = view;
        _activeDoc = view.Document;

        _originalSketchPlane = view.SketchPlane;

        _planeElement = GetPlaneElement(view);
        this.SetIsActivated(false);
    }

    #endregion

    private Element GetPlaneElement(View view)
    {
        // Dependent elements are filtered to the sketch grid category and resolved through the
        // document; only the first is kept.
        var environment = view.GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_IOSSketchGrid))
            .Select(_activeDoc.GetElement)
            .FirstOrDefault();

        return environment;
    }

    public void Activate()
    {
        // Order matters: this step records the view orientation that CreateSketchPlane later
        // restores.
        ActivateElementsVisibility();
        CreateSketchPlane();
        ToggleClippingRegion();
        SetIsActivated(true);
    }

    private void ActivateElementsVisibility()
    {
        // Vertical plane through the origin.
        var plane = Plane.CreateByNormalAndOrigin(GetPlaneNormal(), XYZ.Zero);
        var sketchPlane = SketchPlane.Create(_activeDoc, plane);

        ResetViewForPlane();

        _view3D.SketchPlane = sketchPlane;
    }

    private XYZ GetPlaneNormal()
    {
        var viewDirection = _view3D.ViewDirection.Normalize();

        // A view direction equal to (1,0,0) or (-1,0,0) gives BasisY; every other direction gives
        // BasisX.
        var normal = !viewDirection.Equals(XYZ.BasisX) && !viewDirection.Equals(XYZ.BasisX.Negate())
            ? XYZ.BasisX
            : XYZ.BasisY;

        return normal;
    }

    /// <summary>
    ///  stores the current orientation and turns the view to look down from above
    /// </summary>
    private void ResetViewForPlane()
    {
        _viewingOrientation = _view3D.GetOrientation();

        // Keeps the eye position but sets up to +Y and forward to -Z, so the view looks straight
        // down.
        var orientation = new ViewOrientation3D(_viewingOrientation.EyePosition, XYZ.BasisY, XYZ.BasisZ.Negate());
        _view3D.SetOrientation(orientation);
    }

    private void CreateSketchPlane()
    {
        var sketchPlane = GetSketchPlane();
        _elementIds = CreateHelperElements();

        // The work plane is shown while the view still looks down, before the saved orientation is
        // restored.
        MakeTempElementsVisible();

        _view3D.SketchPlane = sketchPlane;
        _view3D.SetOrientation(_viewingOrientation);

        // Helpers are removed only after the new plane is assigned and the orientation restored.
        DeleteTempElements();
    }

    private void MakeTempElementsVisible()
    {
        _view3D.ShowActiveWorkPlane();
    }

    private SketchPlane GetSketchPlane()
    {
        Plane plane = null;

        var offset = GetPlaneOffset();

        // Normal is +Z, so the plane is horizontal at the height given by offset.
        plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, offset));

        var sketchPlane = SketchPlane.Create(_activeDoc, plane);
        return sketchPlane;
    }

    private double GetPlaneOffset()
    {
        var originalOffset = GetOriginalPlaneOffset();
        var offset = ComparePlaneToElement(originalOffset);

        return offset;
    }

    /// <summary>
    /// Clamps against the section box, then clamps that result against the volume-of-interest
    /// element, so the second bound wins when both apply.
    /// </summary>
    private double ComparePlaneToElement(double originalPlaneOffset)
    {
        var sectionBoxOffset = GetValidPlaneOffset(originalPlaneOffset);
        var offset = IsValidPlaneOffset(sectionBoxOffset);

        return offset;
    }

    private double IsValidPlaneOffset(double originalPlaneOffset)
    {
        double bound;

        if (!HasPlaneElement())
        {
            bound = originalPlaneOffset;
        }
        else
        {
            // Reads the view's volume-of-interest parameter; HasPlaneElement has already checked
            // that it holds a valid id.
            var topLevelParameter = _view3D.get_Parameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP);
            var id = topLevelParameter.AsElementId();

            var topLevel = _activeDoc.GetElement(id);
            var topBox = topLevel.get_BoundingBox(_view3D);

            if (topBox == null)
            {
                bound = originalPlaneOffset;
            }
            else
            {
                var planeOffset = topBox.Min.Z;
                var boundLimit = topBox.Max.Z;

                // Only an offset strictly between the box bottom and top is kept; anything else,
                // even one below the bottom, moves to 0.01 under the top. Example: box Z from 0 to
                // 20 and offset 25 or -3 gives 19.99; offset 12 stays 12.
                bound = originalPlaneOffset > planeOffset && originalPlaneOffset < boundLimit
                    ? originalPlaneOffset
                    : boundLimit - .01;
            }
        }

        return bound;
    }

    private bool HasPlaneElement()
    {
        var hasPlaneElement = !_view3D.get_Parameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP).AsElementId()
            .Equals(ElementId.InvalidElementId);

        return hasPlaneElement;
    }

    private double GetValidPlaneOffset(double originalPlaneOffset)
    {
        double bound;

        if (!IsSectionBoxActive())
        {
            bound = originalPlaneOffset;
        }
        else
        {
            var boundingBox = GetBoundingBox();

            if (boundingBox == null)
            {
                bound = originalPlaneOffset;
            }
            else
            {
                var planeOffset = boundingBox.Min.Z;
                var boundLimit = boundingBox.Max.Z;

                // Same rule as for the volume-of-interest box: an offset strictly inside (min,
                // max) stays, otherwise it becomes top minus 0.01.
                bound = originalPlaneOffset > planeOffset && originalPlaneOffset < boundLimit
                    ? originalPlaneOffset
                    : boundLimit - .01;
            }
        }

        return bound;
    }

    private BoundingBoxXYZ GetBoundingBox()
    {
        // First looks for a section box element visible in this view.
        var elementWithBoundBox = new FilteredElementCollector(_activeDoc, _view3D.Id)
            .OfCategory(BuiltInCategory.OST_SectionBox)
            .FirstOrDefault();

        if (elementWithBoundBox == null)
        {
            // Falls back to the first section box element in the document that is hidden in this
            // view; null when there is none.
            elementWithBoundBox = new FilteredElementCollector(_activeDoc)
                .OfCategory(BuiltInCategory.OST_SectionBox)
                .Where(IsHiddenInView)
                .FirstOrDefault();

            if (elementWithBoundBox == null)
                return null;

            // The element is unhidden and the document regenerated before its box is read, then
            // hidden and regenerated again so the view is left as it was.
            _view3D.UnhideElements(new List<ElementId> { elementWithBoundBox.Id });

            elementWithBoundBox.Document.Regenerate();

            var box = elementWithBoundBox.get_BoundingBox(_view3D);

            _view3D.HideElements(new List<ElementId> {elementWithBoundBox.Id});
            elementWithBoundBox.Document.Regenerate();

            return box;
        }

        var boundingBox = elementWithBoundBox.get_BoundingBox(_view3D);

        return boundingBox;
    }

    private bool IsSectionBoxActive()
    {
        var isible = _view3D.IsSectionBoxActive;

        return isible;
    }

    private double GetOriginalPlaneOffset()
    {
        var offset = GetPlaneElevationOffset();

        return offset;
    }

    /// <summary>
    /// Grows the box in place, one coordinate at a time, so that it contains the point; a point
    /// already inside changes nothing.
    /// </summary>
    public void ExpandToIncludePoint(BoundingBoxXYZ boundingBox, XYZ point)
    {
        boundingBox.Min = new XYZ(Math.Min(boundingBox.Min.X, point.X), Math.Min(boundingBox.Min.Y, point.Y),
            Math.Min(boundingBox.Min.Z, point.Z));

        boundingBox.Max = new XYZ(Math.Max(boundingBox.Max.X, point.X), Math.Max(boundingBox.Max.Y, point.Y),
            Math.Max(boundingBox.Max.Z, point.Z));
    }

    public void ExpandToIncludeBox(BoundingBoxXYZ boundingBox, BoundingBoxXYZ elementBox)
    {
        ExpandToIncludePoint(boundingBox, elementBox.Min);
        ExpandToIncludePoint(boundingBox, elementBox.Max);
    }

    //if the section box is active, use it, otherwise use the default coordinates
    private IList<XYZ> GetClipPoints()
    {
        var useSectionBox = IsSectionBoxActive();

        var sectionBox = useSectionBox
            ? GetHelperClipPoints()
            : GetDefaultClipPoints();

        return sectionBox;
    }

    //get clip box based on section box
    private IList<XYZ> GetHelperClipPoints()
    {
        var sectionBox = GetBoundingBox();
        // Without a section box element the default points are used even though the section box is
        // active.
        if (sectionBox == null)
            return GetDefaultClipPoints();
        // Unit vector along the box diagonal; each corner is pulled 0.1 inward along it. Example:
        // min (0,0,0) and max (10,0,0) give (0.1,0,0) and (9.9,0,0).
        var dif = (sectionBox.Max - sectionBox.Min).Normalize();

        var clipPoints = new List<XYZ>
        {
            sectionBox.Min + dif * .1,
            sectionBox.Max - dif * .1
        };

        return clipPoints;
    }

    //get clip box based on default 3d view extents
    private IList<XYZ> GetDefaultClipPoints()
    {
        // Six points, one per axis direction, each 1 inside plus or minus 30000.
        var clipPoints = new List<XYZ>
        {
            new XYZ(0, 0, -30000+1),
            new XYZ(-30000+1, 0, 0),
            new XYZ(0, 30000-1, 0),
            new XYZ(30000-1, 0, 0),
            new XYZ(0, -30000+1, 0),
            new XYZ(0, 0, 30000-1)
        };

        return clipPoints;
    }

    private void ToggleClippingRegion()
    {
        if (_planeElement == null)
            return;

        var topOffsetParameter = _planeElement.get_Parameter(BuiltInParameter.SKETCH_GRID_SPACING_PARAM);
        // Saves the current value so ResetPlaneOffset can restore it; the null-conditional calls
        // leave it null when the parameter is missing.
        _originalPlaneOffset = topOffsetParameter?.AsDouble();

        // Replaced by a very large value while the plane is active; skipped when the parameter is
        // missing.
        topOffsetParameter?.Set(10000000000);
    }

    /// <summary>
    /// deactivation logic
    /// </summary>
    public void Reset()
    {
        // Puts the sketch plane back first, then the overrides, hides the work plane and finally
        // restores the spacing parameter.
        ResetVisibility();
        ResetOverrideSettings();
        _view3D.HideActiveWorkPlane();
        ResetPlaneOffset();
    }

    private void ResetVisibility()
    {
        _view3D.SketchPlane = _originalSketchPlane;
    }

    private void ResetPlaneOffset()
    {
        if (!_originalPlaneOffset.HasValue)
            return;

        if (_planeElement == null)
            return;

        var topOffsetParameter = _planeElement.get_Parameter(BuiltInParameter.SKETCH_GRID_SPACING_PARAM);

        if (_originalPlaneOffset.HasValue && topOffsetParameter!=null)
        {
            topOffsetParameter.Set(_originalPlaneOffset.Value);
        }
    }

    private void ResetOverrideSettings()
    {
        if (_planeElement == null)
            return;

        // Overrides are written only when the view allows graphics overrides.
        if (!_view3D.AreGraphicsOverridesAllowed())
            return;

        _view3D.SetElementOverrides(_planeElement.Id, _originalElementOverrideSettings);
    }

    public void Hide()
    {
        _view3D.HideActiveWorkPlane();
    }

    public void ResetViewSettings()
    {
        var fadedElements = GetCategoryElements();

        // Nothing to hide, so HideElements is not called.
        if (!fadedElements.Any())
            return;

        _view3D.HideElements(fadedElements);
    }

    //get all other visible elements of the plane element's category that can be hidden
    private IList<ElementId> GetCategoryElements()
    {
        // Other sketch grid elements in this view that can be hidden and are currently visible.
        var elements = new FilteredElementCollector(_activeDoc, _view3D.Id)
            .OfCategory(BuiltInCategory.OST_IOSSketchGrid)
            .Where(IsOtherThanPlaneElement)
            .Where(CanBeHidden)
            .Where(IsVisible)
            .Select(e => e.Id)
            .ToList();

        return elements;
    }

    private bool IsElementIsolatedOrHidden(Element element)
    {
        // True in temporary hide/isolate mode whatever the element's state; otherwise true only
        // when the element is not hidden.
        return _view3D.IsInTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate) || !element.IsHidden(_view3D);
    }

    private BoundingBoxXYZ GetElementBoudingBox(Element element)
    {
        return element.get_BoundingBox(_view3D);
    }

    private BoundingBoxXYZ AddElementBboxExtnents(BoundingBoxXYZ box, BoundingBoxXYZ elementBox)
    {
        // Expands box itself and returns that same instance.
        ExpandToIncludeBox(box, elementBox);

        return box;
    }

    private bool IsHiddenInView(Element e)
    {
        return e.IsHidden(_view3D);
    }

    private bool IsOtherThanPlaneElement(Element e)
    {
        // Every element counts as other than the plane element when the view owns no work plane grid.
        return _planeElement == null || e.Id != _planeElement.Id;
    }

    private bool CanBeHidden(Element e)
    {
        return e.CanBeHidden(_view3D);
    }

    private bool IsVisible(Element e)
    {
        return !e.IsHidden(_view3D);
    }

    /// <summary>
    ///  deletes the temporary helper elements
    /// </summary>
    public void DeleteTempElements()
    {
        // Must run after CreateSketchPlane has set _elementIds; with no ids nothing is deleted.
        if (!_elementIds.Any())
            return;

        _activeDoc.Delete(_elementIds);
    }

    #region activation state

    public bool IsActivated => _isActivated;

    private void SetIsActivated(bool isActivated)
    {
        _isActivated = isActivated;
    }

    #endregion
}
