/*
 * Temporarily replaces a 3D view's work plane with a horizontal sketch plane and restores the view
 * afterwards. The plane's Z height is checked against the section box and against the view's
 * top-level element. Activate runs in a fixed order: it turns the camera to look straight down and
 * assigns a temporary plane, then builds the horizontal plane and preview entities. Next it
 * restores the camera, deletes those entities and sets the cut-plane height of the sketch-grid
 * element found at construction to 0. Reset undoes this using the saved sketch plane, the saved
 * cut height and that element. These steps create, hide or change elements, so an open transaction
 * is needed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS;

sealed partial class ViewSketchPlaneFactory : ISketchPlaneFactory
{

    #region Properties

    /// <summary>
    /// Set false by the constructor and true at the end of Activate.
    /// </summary>
    bool isActivated;
    public bool IsActivated { get => isActivated; }

    private readonly View3D View;
    private readonly Document doc;
    /// <summary>
    /// Camera orientation saved by Align3DViewForCreatingPreview and restored in
    /// CreatePreviewEntities.
    /// </summary>
    private ViewOrientation3D baseOrientation;


    /// <summary>
    /// Elements gathered in CreatePreviewEntities and deleted by DeleteTemporaryElements.
    /// </summary>
    private IList<ElementId> PreviewEntities;

    //View Parameters
    private readonly SketchPlane baseSketchPlane;
    private OverrideGraphicSettings sectionBoxOverride;
    /// <summary>
    /// Cut-plane height saved by RemoveTemporaryMaxRange before it is set to 0, and restored by
    /// ResetRangeValue. It stays null when there is no view-range element or no such parameter.
    /// </summary>
    private double? minimumViewRange;


    #endregion


    #region Constructor

    private readonly Element viewRange;
    public ViewSketchPlaneFactory(View3D view)
    {
        View = view;
        doc = view.Document;
        // Kept so ResetSketchPlane can give the view back its original work plane.
        baseSketchPlane = view.SketchPlane;
        // May be null when the view has no dependent sketch-grid element; every later use of
        // viewRange checks for null.
        viewRange = GetViewRange(view);
        SetIsActivated(false);

    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Order matters: the first step saves the camera orientation that CreatePreviewEntities later
    /// restores.
    /// </summary>
    public void Activate()
    {
        CreateSketchPlaneForActivation();

        CreatePreviewEntities();

        RemoveTemporaryMaxRange();

        SetIsActivated(true);
    }

    private void CreateSketchPlaneForActivation()
    {
        // The plane passes through the origin with the normal from GetPlaneNormal, and it is
        // assigned only after the camera has been turned.
        var plane = Plane.CreateByNormalAndOrigin(GetPlaneNormal(), XYZ.Zero);
        var sketchPlane = SketchPlane.Create(doc, plane);

        Align3DViewForCreatingPreview();

        View.SketchPlane = sketchPlane;
    }

    private XYZ GetPlaneNormal()
    {
        var viewDirection = View.ViewDirection.Normalize();
        // The normal is BasisX unless the normalised view direction equals +X or -X, in which case
        // BasisY is used.
        var directionIsVertical = !viewDirection.Equals(XYZ.BasisX) && !viewDirection.Equals(XYZ.BasisX.Negate());
        var normal = directionIsVertical ? XYZ.BasisX : XYZ.BasisY;
        return normal;
    }

    private void Align3DViewForCreatingPreview()
    {
        baseOrientation = View.GetOrientation();

        // Keeps the eye position but looks straight down (forward -Z) with +Y as up.
        var orientation = new ViewOrientation3D(baseOrientation.EyePosition,
                                                   XYZ.BasisY,
                                                   XYZ.BasisZ.Negate());
        View.SetOrientation(orientation);
    }
    private void CreatePreviewEntities()
    {
        // The entities are gathered while the camera still looks down, and the saved orientation
        // is restored before they are deleted.
        var viewSketchPlane = RecreateBaseSketchPlane();

        PreviewEntities = GetEntities();
        HideViewRange();

        View.SketchPlane = viewSketchPlane;
        View.SetOrientation(baseOrientation);


        DeleteTemporaryElements();
    }

    private void HideViewRange()
    {
        // Makes the active work plane visible in the view.
        View.ShowActiveWorkPlane();
    }

    private SketchPlane RecreateBaseSketchPlane()
    {
        Plane plane = null;

        double z = GetValidViewPlaneZ();
        // The new plane is horizontal, with normal +Z, at the validated Z.
        plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0d, 0d, z));

        SketchPlane p = SketchPlane.Create(doc, plane);
        return p;
    }

    private double GetValidViewPlaneZ()
    {
        // Z comes from GetTransformedMinimalRangePosition. It is clamped into the section box
        // first, then into the top-level element's box.
        double earliestElementRangeValue = GetEarliestSizeOfElementRange();
        double existingZ = GetMinimalValidZ(earliestElementRangeValue);
        return existingZ;
    }

    private double GetMinimalValidZ(double earliestElementRangeValue)
    {
        double correctRangeValue = CorrectRangeValue(earliestElementRangeValue);
        double ensuredRangeValue = EnsureCorrectZ(correctRangeValue);
        return ensuredRangeValue;
    }

    double EnsureCorrectZ(double existingZ)
    {
        double output;

        if (!IsExistingHardRange())
            output = existingZ;
        else
        {
            // Reached only when the top-level parameter holds a valid id. A null bounding box in
            // this view leaves Z unchanged.
            ElementId rangeOwnerId = View.get_Parameter(BuiltInParameter.VIEW_RANGE_TOP_LEVEL_PARAM).AsElementId();
            var element_range = doc.GetElement(rangeOwnerId).get_BoundingBox(View);
            if (element_range == null)
                output = existingZ;
            else
            {
                double element_startRange = element_range.Min.Z;
                double element_endRange = element_range.Max.Z;

                // Both bounds are strict, so a Z equal to either end is replaced. For a box
                // spanning Z 0 to 12, a Z of 15 or 12 becomes 11.99, while 5 stays.
                bool isCorrectZ = existingZ > element_startRange && existingZ < element_endRange;

                if (isCorrectZ)
                    output = existingZ;
                else
                    output = element_endRange - 0.01;
            }
        }

        return output;
    }



    private bool IsExistingHardRange()
    {
        return !View.get_Parameter(BuiltInParameter.VIEW_RANGE_TOP_LEVEL_PARAM).AsElementId()
                                   .Equals(ElementId.InvalidElementId);
    }

    private double CorrectRangeValue(double earliestElementRangeValue)
    {
        double existingZ;
        if (!IsSectionBoxActive())
            existingZ = earliestElementRangeValue;
        else
        {
            BoundingBoxXYZ earliestSectionBoxRangeValue = GetSectionBoxBoundingBox();
            if (earliestSectionBoxRangeValue == null)
                existingZ = earliestElementRangeValue;
            else
            {
                // The section box's Min and Max are mapped through its Transform and only their Z
                // values are compared. A Z outside or on the range becomes 0.01 below the
                // transformed top.
                double transformedRange_min = earliestSectionBoxRangeValue.Transform.OfPoint(earliestSectionBoxRangeValue.Min).Z;
                double transformedRange_max = earliestSectionBoxRangeValue.Transform.OfPoint(earliestSectionBoxRangeValue.Max).Z;
                bool isCorrectRange = earliestElementRangeValue > transformedRange_min && earliestElementRangeValue < transformedRange_max;

                if (isCorrectRange) existingZ = earliestElementRangeValue;
                else existingZ = transformedRange_max - 0.01;
            }
        }
        return existingZ;
    }


    BoundingBoxXYZ GetSectionBoxBoundingBox()
    {
        // A section-box element visible in this view is used directly.
        Element section_box = new FilteredElementCollector(doc, View.Id)
                             .OfCategory(BuiltInCategory.OST_SectionBox).FirstOrDefault();

        if (section_box == null)
        {
            // When the view shows no section box element, a hidden one is briefly unhidden so its
            // bounding box can be read, then hidden again; null if none is hidden.
            section_box = new FilteredElementCollector(doc)
                         .OfCategory(BuiltInCategory.OST_SectionBox)
                         .Where(IsHided).FirstOrDefault();
            if (section_box == null)
                return null;
            View.UnhideElements(new List<ElementId>() { section_box.Id });
            section_box.Document.Regenerate();
            var boundingBox = section_box.get_BoundingBox(View);
            View.HideElements(new List<ElementId>() { section_box.Id });
            section_box.Document.Regenerate();
            return boundingBox;
        }
        var box = section_box.get_BoundingBox(View);
        return box;
    }

    bool IsSectionBoxActive()
    {
        bool value = View.IsSectionBoxActive;
        return value;
    }

    double GetEarliestSizeOfElementRange()
    {
        double earliestElementRangeValue = GetTransformedMinimalRangePosition();
        return earliestElementRangeValue;
    }

    bool IsViewRangeVisible(Element viewRange)
    {
        // Counts as visible in Reveal Hidden Elements mode even when the element is hidden.
        bool value = View.IsInTemporaryViewMode(TemporaryViewMode.RevealHiddenElements) || !viewRange.IsHidden(View);
        return value;
    }








    public void Hide()
    {
        // Hides only the active work plane; Reset also restores the sketch plane and cut height.
        View.HideActiveWorkPlane();
    }



    #endregion

    #region Shared Private Implementation

    /// <summary> Makes the bounding Box to include the point  </summary>
    /// <param name="boundingBox"></param>
    /// <param name="point"></param>
    public void IncludePoint(BoundingBoxXYZ boundingBox, XYZ point)
    {
        // Grows the box in place, axis by axis. Min (0,0,0) and Max (1,1,1) with point (2,-1,0.5)
        // become Min (0,-1,0) and Max (2,1,1).
        boundingBox.Min = new XYZ(Math.Min(boundingBox.Min.X, point.X),
                                  Math.Min(boundingBox.Min.Y, point.Y),
                                  Math.Min(boundingBox.Min.Z, point.Z));
        boundingBox.Max = new XYZ(Math.Max(boundingBox.Max.X, point.X),
                                  Math.Max(boundingBox.Max.Y, point.Y),
                                  Math.Max(boundingBox.Max.Z, point.Z));
    }

    /// <summary> Makes the bounding Box to include the other BoundingBox  </summary>
    /// <param name="boundingBox"></param>
    /// <param name="other_boundingBox"></param>
    public void IncludeBounds(BoundingBoxXYZ boundingBox, BoundingBoxXYZ other_boundingBox)
    {
        // Including both corners of the other box is enough because each axis is widened
        // separately.
        IncludePoint(boundingBox, other_boundingBox.Min);
        IncludePoint(boundingBox, other_boundingBox.Max);
    }

    IList<XYZ> GetPreviewPoints()
    {
        // Without an active section box, the six fixed axis points are used. With one, points come
        // from its box, falling back to the fixed points when no box is found.
        bool isAnotherBox = !IsSectionBoxActive();

        IList<XYZ> pointList;
        if (isAnotherBox)
            pointList = GetDefaultPointlist();
        else
            pointList = GetPointlistFromSectionBox();
        return pointList;
    }
    IList<XYZ> GetPointlistFromSectionBox()
    {
        var sectionBoxBoundingBox = GetSectionBoxBoundingBox();
        if (sectionBoxBoundingBox == null)
            return GetDefaultPointlist();
        // Both corners move 0.1 inward along the unit diagonal. Min (0,0,0) and Max (3,0,4) give
        // direction (0.6,0,0.8) and points (0.06,0,0.08) and (2.94,0,3.92).
        var direction = (sectionBoxBoundingBox.Max - sectionBoxBoundingBox.Min).Normalize();

        double offset = 0.1;
        var pointList = new List<XYZ>() { sectionBoxBoundingBox.Min + direction * offset,
                                          sectionBoxBoundingBox.Max - direction * offset }.Select(x => x).ToList();
        return pointList;
    }

    IList<XYZ> GetDefaultPointlist()
    {
        // Six points 29999 units from the origin, along -Z, -X, +Y, +X, -Y and +Z.
        IList<XYZ> pointList = new List<XYZ>()
        {   new XYZ(0, 0,-29999),
            new XYZ(-29999, 0, 0)
            , new XYZ(0, 29999, 0)
            , new XYZ(29999, 0, 0)
            , new XYZ(0,-29999,0)
            , new XYZ(0,0,29999)
        };

        return pointList;
    }

    void RemoveTemporaryMaxRange()
    {
        Parameter viewParameter;
        // Without a view-range element nothing is saved or changed, so ResetRangeValue later does
        // nothing.
        if (viewRange == null)
            return;

        viewParameter = viewRange.get_Parameter(BuiltInParameter.PLAN_VIEW_CUT_PLANE_HEIGHT);
        // The current cut height is saved before being set to 0; an absent parameter leaves the
        // saved value null.
        minimumViewRange = viewParameter?.AsDouble() ?? null;
        viewParameter?.Set(0);

    }


    public void ResetViewSettings()
    {
        // This local list shadows the PreviewEntities field, which is left unchanged. It holds the
        // sketch-grid elements in the view, other than the view-range element, that can be hidden
        // and are not hidden yet.
        var PreviewEntities = GetPreviewEntities();
        bool isHiddenAlready = !PreviewEntities.Any();
        if (isHiddenAlready)
            return;
        View.HideElements(PreviewEntities);
    }

    private IList<ElementId> GetPreviewEntities()                 // Get work plane and elements at once
    {
        var List = new FilteredElementCollector(doc, View.Id).OfCategory(BuiltInCategory.OST_IOSSketchGrid)
                                                       .Where(IsNotViewRange)
                                                       .Where(IsHideable)
                                                       .Where(IsNotHidden)
                                                       .Select(x => x.Id)
                                                       .ToList();
        return List;
    }

    #endregion

    void SetIsActivated(bool value)
    {
        isActivated = value;
    }

    public void DeleteTemporaryElements()
    {
        // An empty list deletes nothing.
        if (!PreviewEntities.Any())
            return;

        doc.Delete(PreviewEntities);
    }

    Element GetViewRange(View3D view)
    {
        // The first sketch-grid element that depends on the view becomes the view-range element,
        // or null if there is none.
        var dependentElements = view.GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_IOSSketchGrid));
        var viewRangeElement = dependentElements.Select(view.Document.GetElement).FirstOrDefault();
        return viewRangeElement;
    }

    bool IsNotViewRange(Element el)
    {
        // Every element counts as not the view range when viewRange is null.
        return viewRange == null || !el.Id.Equals(viewRange.Id);
    }

    bool IsHideable(Element el)
    {
        return el.CanBeHidden(View);
    }

    bool IsNotHidden(Element el)
    {
        return !el.IsHidden(View);
    }

    bool IsHided(Element el)
    {
        return el.IsHidden(View);
    }

    BoundingBoxXYZ GetElementBoundingBox(Element el)
    {
        return el.get_BoundingBox(View);
    }

    /// <summary>
    /// Returns the first box itself after growing it, not a new box.
    /// </summary>
    BoundingBoxXYZ MergeBoundingBoxes(BoundingBoxXYZ boundingBox, BoundingBoxXYZ other_boundingBox)
    {
        IncludeBounds(boundingBox, other_boundingBox);
        var merged = boundingBox;
        return merged;
    }

    public void Reset()
    {
        // Restores the original sketch plane, reapplies sectionBoxOverride to the view-range
        // element, hides the work plane and puts back the saved cut height.
        ResetSketchPlane();


        ResetViewSettingsForViewRange();
        View.HideActiveWorkPlane();
        ResetRangeValue();
    }

    private void ResetSketchPlane()
    {
        View.SketchPlane = baseSketchPlane;
    }



    private void ResetRangeValue()
    {
        Parameter viewParameter;
        if (!minimumViewRange.HasValue)
            return;

        if (viewRange == null)
            return;
        viewParameter = viewRange.get_Parameter(BuiltInParameter.PLAN_VIEW_CUT_PLANE_HEIGHT);

        // The saved height is written back only when a value was saved and the parameter exists.
        if (minimumViewRange.HasValue && viewParameter != null)
            viewParameter.Set(minimumViewRange.Value);

    }

    private void ResetViewSettingsForViewRange()
    {
        if (viewRange == null)
            return;
        // Skipped when there is no view-range element or when the view does not allow graphic
        // overrides.
        if (!View.AreGraphicsOverridesAllowed())
            return;
        View.SetElementOverrides(viewRange.Id, sectionBoxOverride);
    }
}
