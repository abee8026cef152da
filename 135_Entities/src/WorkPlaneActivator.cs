/*
 * Temporarily reconfigures a plan view so a work plane can be used, and restores it afterwards.
 * The constructor captures the view's sketch plane and a _referenceLevel element taken from its
 * sketch-grid dependents. Activate assigns a tilted plane, then a horizontal one just below the
 * top clip elevation while temporary control points exist, and enlarges the grid spacing of
 * _referenceLevel. Reset puts back the plane, the overrides saved by OverrideSettingsForWorkPlane
 * and the spacing, each only if it was captured.
 */
using Autodesk.Revit.DB;
using VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS;
using System;
using System.Collections.Generic;
using System.Linq;

internal class WorkPlaneActivator : ISketchPlaneFactory
{
    public bool IsActivated { get; private set; }
    private readonly ViewPlan _viewPlan;
    private readonly Document _document;
    private readonly SketchPlane _defaultPlane;
    private const double TiltAngle = -0.1;
    private IList<ElementId> _controlsIds;
    /// <summary>
    /// Overrides of _referenceLevel saved by OverrideSettingsForWorkPlane; while null, Reset leaves
    /// overrides alone.
    /// </summary>
    private OverrideGraphicSettings? _overrideGraphicSettings;
    /// <summary>
    /// Grid spacing from before ChangeReferenceLevelOffset; null if that never ran or the parameter
    /// was missing, and then nothing is restored.
    /// </summary>
    private double? _defaultRectsOffset;
    private readonly Element? _referenceLevel;
    private const double MaxElementSize = 29999;
    private const double LevelOffsetSize = 10000;

    public WorkPlaneActivator(ViewPlan viewPlan)
    {
        _viewPlan = viewPlan;
        _document = viewPlan.Document;
        _defaultPlane = viewPlan.SketchPlane;
        _referenceLevel = GetLevelByView(viewPlan);
        IsActivated = false;
    }

    private Element? GetLevelByView(View viewPlan)
    {
        // Takes the first sketch-grid element that depends on the view, or null if there is none.
        ICollection<ElementId> elementIdsByView =
            viewPlan.GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_IOSSketchGrid));
        Element[]? levelCandidates = elementIdsByView.Select(_document.GetElement).ToArray();
        return levelCandidates.FirstOrDefault();
    }

    public void Activate()
    {
        // The tilted plane is assigned first and MakePlane then replaces it with the horizontal
        // one; IsActivated becomes true only if all three steps return.
        SetTiltedSketchPlane();
        MakePlane();
        ChangeReferenceLevelOffset();
        IsActivated = true;
    }

    private void SetTiltedSketchPlane()
    {
        Plane plane = Plane.CreateByNormalAndOrigin(GetTiltedNormal(), XYZ.Zero);
        SketchPlane sketchPlane = SketchPlane.Create(_document, plane);
        _viewPlan.SketchPlane = sketchPlane;
    }

    private XYZ GetTiltedNormal()
    {
        // With -0.1 rad the normal is about (0.995, 0, -0.0998), already unit length, giving a
        // near-vertical plane through the origin.
        return new XYZ(Math.Cos(TiltAngle), 0, Math.Sin(TiltAngle)).Normalize();
    }

    private void MakePlane()
    {
        // Control points are created at the new plane's height and the work plane is shown before
        // the horizontal plane is assigned; the points are deleted at the end, so they exist only
        // during this step.
        SketchPlane newSketchPlane = GetSketchPlaneByHeight();
        _controlsIds = GetControlsIds(newSketchPlane.GetPlane().Origin.Z);
        GetWorkPlane();
        _viewPlan.SketchPlane = newSketchPlane;
        RemoveLastControlsPoints();
    }

    private SketchPlane GetSketchPlaneByHeight()
    {
        // One unit below the top clip: a level at 10 with a top offset of 2.3 gives a plane at
        // 11.3.
        double sketchPlaneElevation = GetSketchPlaneElevation() - 1;
        Plane newPlane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, sketchPlaneElevation));
        SketchPlane res = SketchPlane.Create(_document, newPlane);
        return res;
    }

    private double GetSketchPlaneElevation()
    {
        PlanViewRange? viewRange = _viewPlan.GetViewRange();
        // If the top clip is not tied to a Level, the elevation is 0 and the plane lands at -1.
        if (_document.GetElement(viewRange.GetLevelId(PlanViewPlane.TopClipPlane)) is not Level levelByView)
            return 0;

        double levelElevation = levelByView.ProjectElevation;
        double topClipPlaneOffset = viewRange.GetOffset(PlanViewPlane.TopClipPlane);
        return levelElevation + topClipPlaneOffset;
    }

    private void GetWorkPlane()
    {
        _viewPlan.ShowActiveWorkPlane();
    }

    private void RemoveLastControlsPoints()
    {
        if (!_controlsIds.Any())
            return;
        _document.Delete(_controlsIds);
    }

    private IList<ElementId> GetControlsIds(double height)
    {
        return GetPointsByPlane(height)
            .Select(Autodesk.Revit.DB.Point.Create)
            .Select(ServiceLocator.Resolve<IDirectShapeCreator>().CreateShape)
            .ToList();
    }

    private IList<XYZ> GetPointsByPlane(double height)
    {
        if (!IsElevationView())
            return GetDefaultViewPoints(height);
        return GetElevationViewPoints(height);
    }

    private bool IsElevationView()
    {
        return _viewPlan.get_Parameter(BuiltInParameter.VIEWER_CROP_REGION).AsInteger() == 1;
    }

    private IList<XYZ> GetElevationViewPoints(double height)
    {
        BoundingBoxXYZ? rect = _viewPlan.CropBox;
        XYZ? normalAdjusted = (rect.Max - rect.Min).Normalize();
        // Min and Max are each moved 0.1 inward along the box diagonal, then given the requested
        // height as Z.
        XYZ[]? min = { rect.Min + normalAdjusted * 0.1, rect.Max - normalAdjusted * 0.1 };
        return min.Select(XYZAdjustingByHeight).ToList();

        XYZ XYZAdjustingByHeight(XYZ xyz)
        {
            return new XYZ(xyz.X, xyz.Y, height);
        }
    }

    private IList<XYZ> GetDefaultViewPoints(double height)
    {
        return new List<XYZ>
        {
            new(-MaxElementSize, 0, height),
            new(0, MaxElementSize, height),
            new(MaxElementSize, 0, height),
            new(0, -MaxElementSize, height)
        }.Select(xyz =>
        {
            // Scales each point so its 3D length is MaxElementSize; at height 0, k is 1, otherwise
            // k is just below 1 and Z shrinks too, e.g. height 11.3 comes out about 0.0000008
            // lower.
            double k = MaxElementSize / xyz.GetLength();
            XYZ res = xyz * k;
            return res;
        }).ToList();
    }

    private void ChangeReferenceLevelOffset()
    {
        if (_referenceLevel == null)
            return;

        Parameter? levelHeightParameter = _referenceLevel.get_Parameter(BuiltInParameter.SKETCH_GRID_SPACING_PARAM);
        // The previous spacing is kept for Reset before being set to LevelOffsetSize; a missing
        // parameter skips both steps.
        _defaultRectsOffset = levelHeightParameter?.AsDouble();
        levelHeightParameter?.Set(LevelOffsetSize);
    }


    public void Reset()
    {
        // Each restore step checks that its value was captured, so Reset after only the
        // constructor just reassigns the original plane and hides the work plane.
        _viewPlan.SketchPlane = _defaultPlane;
        ResetRectsOverrides();
        _viewPlan.HideActiveWorkPlane();
        ResetLevelHeightParameter();
    }

    private void ResetLevelHeightParameter()
    {
        if (!_defaultRectsOffset.HasValue)
            return;
        if (_referenceLevel == null)
            return;

        Parameter? levelHeightParameter = _referenceLevel.get_Parameter(BuiltInParameter.SKETCH_GRID_SPACING_PARAM);
        if (_defaultRectsOffset.HasValue && levelHeightParameter != null)
            levelHeightParameter.Set(_defaultRectsOffset.Value);
    }


    private void ResetRectsOverrides()
    {
        if (_referenceLevel == null || _overrideGraphicSettings == null)
            return;
        if (!_viewPlan.AreGraphicsOverridesAllowed())
            return;
        // Writes back the overrides captured by OverrideSettingsForWorkPlane, if it ran.
        _viewPlan.SetElementOverrides(_referenceLevel.Id, _overrideGraphicSettings);
    }

    public void OverrideSettingsForWorkPlane()
    {
        if (_referenceLevel == null)
            return;
        _overrideGraphicSettings = _viewPlan.GetElementOverrides(_referenceLevel.Id);
        // The current overrides are saved before HideElementInView changes them, so
        // ResetRectsOverrides can write them back.
        ServiceLocator.Resolve<IRampEdgeVisualizer>().HideElementInView(_referenceLevel.Id, _viewPlan);
    }

    public void Hide()
    {
        _viewPlan.HideActiveWorkPlane();
    }

    public void ResetViewSettings()
    {
        IList<ElementId> elementsToHide = GetElementsIdsToHide();
        if (!elementsToHide.Any())
            return;
        _viewPlan.HideElements(elementsToHide);
    }

    private IList<ElementId> GetElementsIdsToHide()
    {
        // Collects visible, hideable sketch-grid elements in this view except the reference level, if any.
        return new FilteredElementCollector(_document, _viewPlan.Id)
            .OfCategory(BuiltInCategory.OST_IOSSketchGrid)
            .Where(element => _referenceLevel == null || !element.Id.Equals(_referenceLevel.Id))
            .Where(element => element.CanBeHidden(_viewPlan))
            .Where(element => !element.IsHidden(_viewPlan))
            .Select(element => element.Id)
            .ToList();
    }
}
