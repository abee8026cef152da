/*
 * Temporarily replaces a plan view's work plane with a horizontal plane at a chosen height and
 * later restores the view. Activate swaps in the new sketch plane and shows it. It also zeroes the
 * offset parameter of the first reference-line element found in the view, saving the old offset.
 * OverrideSettingsForWorkPlane saves that element's graphic overrides before new ones are applied.
 * Reset puts back the original sketch plane, the saved overrides and the offset, and hides the
 * work plane, so it restores only what was saved beforehand. These calls change the document and
 * so need an open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.SketchPlaneFactoriesNS;
using POINT = Autodesk.Revit.DB.Point;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Фабрика на план плоскости
/// </summary>
internal sealed partial class ViewPlanSketchPlaneFactory :
    ISketchPlaneFactory
{
    private readonly ViewPlan viewPlan;
    private readonly Document document;
    /// <summary>
    /// Captured at construction so Reset can return the view to the plane it had before any
    /// Activate.
    /// </summary>
    private readonly SketchPlane originalSketchPlane;
    private IList<ElementId> _needDeletePointIds;
    private OverrideGraphicSettings _overrideGraphicSettings;
    private double? valueOffset;
    /// <summary>
    /// The first OST_CLines element depending on the view, or null; every step that touches its
    /// offset or overrides is skipped when it is null.
    /// </summary>
    private readonly Element plane;
    private bool isActivated;

    public ViewPlanSketchPlaneFactory(ViewPlan viewPlan)
    {
        this.viewPlan = viewPlan;
        document = viewPlan.Document;
        originalSketchPlane = viewPlan.SketchPlane;
        plane = FindPlaneFromView(viewPlan);
        SetIsActivated(false);
    }
    
    public bool IsActivated => isActivated;

    private void SetIsActivated(bool value)
    {
        isActivated = value;
    }

    private Element FindPlaneFromView(View viewPlan)
    {
        var result = viewPlan.GetDependentElements(
                new ElementCategoryFilter(BuiltInCategory.OST_CLines))
            .Select(document.GetElement)
            .FirstOrDefault();
        return result;
    }

    public void Activate(double value)
    {
        ResetPlaneInElevationAndParallelToTopoSurfaceYZ();
        SetNewSketchPlane(value);
        ResetOffsetSettings();
        SetIsActivated(true);
    }

    private void ResetPlaneInElevationAndParallelToTopoSurfaceYZ()
    {
        var plane = Plane.CreateByNormalAndOrigin(FetchNormalPlaneInElevation(), XYZ.Zero);
        var sketchPlane = SketchPlane.Create(document, plane);
        viewPlan.SketchPlane = sketchPlane;
    }

    private XYZ FetchNormalPlaneInElevation()
    {
        // An angle of -0.1 rad gives a normal of about (0.995, 0, -0.0998), already unit length,
        // so the plane through the origin is nearly vertical.
        var angleInRadians = -0.1;
        var xyz = new XYZ(Math.Cos(angleInRadians), 0, Math.Sin(angleInRadians));
        return xyz.Normalize();
    }

    private void SetNewSketchPlane(double value)
    {
        var newSketchPlane = CreateSketchPlaneByValue(value);
        // Temporary points are placed at the new plane's height. They exist while the work plane
        // is shown and assigned, and are deleted in the same call; their ids are kept in a field
        // until then.
        _needDeletePointIds = CreatePointsFromSketchPlane(newSketchPlane.GetPlane().Origin.Z);
        ShowActiveWorkPlaneIfCan();
        viewPlan.SketchPlane = newSketchPlane;
        DeletePoints();
    }

    private SketchPlane CreateSketchPlaneByValue(double value)
    {
        var valueZ = CalculateSketchPlaneZ(value);
        var plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, valueZ));
        var sketchPlane = SketchPlane.Create(document, plane);
        return sketchPlane;
    }

    private double FetchLevelZ()
    {
        var viewRange = viewPlan.GetViewRange();
        // Uses the level and offset of the view range's top clip plane; with no such level the
        // height is 0, not the offset alone.
        var level = document.GetElement(viewRange.GetLevelId(PlanViewPlane.TopClipPlane)) as Level;
        if (level is null)
        {
            return 0;
        }

        var levelZ = level.ProjectElevation;
        var offset = viewRange.GetOffset(PlanViewPlane.TopClipPlane);
        return levelZ + offset;
    }

    private void ShowActiveWorkPlaneIfCan()
    {
        viewPlan.ShowActiveWorkPlane();
    }

    private void DeletePoints()
    {
        if (!_needDeletePointIds.Any())
        {
            return;
        }

        document.Delete(_needDeletePointIds);
    }

    private IList<ElementId> CreatePointsFromSketchPlane(double value)
    {
        return CreatePointPositions(value)
            .Select(POINT.Create)
            .Select(a => a.Id)
            .ToList();
    }

    private IList<XYZ> CreatePointPositions(double value)
    {
        if (!IsViewPlanCropBoxActive())
        {
            return CreatePointPositionsFromLongValue(value);
        }
        
        return CreatePointPositionsFromCropBoxes(value);
    }

    private bool IsViewPlanCropBoxActive()
    {
        // The crop-region parameter reads 1 when cropping is on.
        var result = viewPlan.get_Parameter(BuiltInParameter.VIEWER_CROP_REGION).AsInteger();
        return result == 1;
    }

    private IList<XYZ> CreatePointPositionsFromCropBoxes(double value)
    {
        var cropBox = viewPlan.CropBox;
        // Both points are pulled 0.1 inward along the min-to-max diagonal direction of the box,
        // then moved to the requested Z.
        var normalCropBox = (cropBox.Max - cropBox.Min).Normalize();
        return new List<XYZ>
        {
            cropBox.Min + normalCropBox * 0.1,
            cropBox.Max - normalCropBox * 0.1,
        }.Select(a => new XYZ(a.X, a.Y, value)).ToList();
    }

    private IList<XYZ> CreatePointPositionsFromLongValue(double value)
    {
        return new List<XYZ>
        {
            new XYZ(-29999, 0, value),
            new XYZ(0, 29999, value),
            new XYZ(29999, 0, value),
            new XYZ(0, -29999, value),
        }.Select(ReplaceValueForPointOff).ToList();
    }

    /// <summary>
    /// Scales the vector to length 29999 including Z, so Z drifts slightly. For example, (29999, 0,
    /// 10) is scaled by 29999/29999.0017, which leaves Z just under 10.
    /// </summary>
    private XYZ ReplaceValueForPointOff(XYZ a)
    {
        var len = a.GetLength();
        var newLen = 29999 / len;
        return a * newLen;
    }

    private void ResetOffsetSettings()
    {
        if (plane is null)
        {
            return;
        }

        var parameter = plane.get_Parameter(BuiltInParameter.OFFSET_VALUE);
        // The old value is saved before zeroing so ResetOffset can restore it; if the parameter is
        // missing, the saved value is null and nothing is restored later.
        valueOffset = parameter?.AsDouble();
        parameter?.Set(0.0);
    }

    public void Reset()
    {
        // If the view had no sketch plane at construction, it keeps the current one.
        if (!(originalSketchPlane is null))
        {
            viewPlan.SketchPlane = originalSketchPlane;
        }
        ResetPlaneInElevation();
        viewPlan.HideActiveWorkPlane();
        ResetOffset();
    }

    private void ResetOffset()
    {
        if (!valueOffset.HasValue)
        {
            return;
        }

        if (plane is null)
        {
            return;
        }

        var parameter = plane.get_Parameter(BuiltInParameter.OFFSET_VALUE);
        if (valueOffset.HasValue)
        {
            parameter?.Set(valueOffset.Value);
        }
    }

    private void ResetPlaneInElevation()
    {
        if (plane is null)
        {
            return;
        }

        if (!viewPlan.AreGraphicsOverridesAllowed())
        {
            return;
        }

        if (_overrideGraphicSettings is null)
        {
            return;
        }
        
        viewPlan.SetElementOverrides(plane.Id, _overrideGraphicSettings);
    }

    public void OverrideSettingsForWorkPlane()
    {
        if (plane is null)
        {
            return;
        }

        // The view's current overrides for the element are saved first so ResetPlaneInElevation
        // can put them back; the new settings come from ServiceContainer.mkm().
        _overrideGraphicSettings = viewPlan.GetElementOverrides(plane.Id);
        ServiceContainer
            .mkm()
            .SetSettingsForWorkPlane(plane.Id, viewPlan);
    }

    public void Hide()
    {
        // Any exception from hiding the work plane is swallowed, so this call never fails.
        try
        {
            viewPlan.HideActiveWorkPlane();
        }
        catch
        {
        }
    }

    public void ResetViewSettings()
    {
        var idsToHide = FetchIdsToHide();
        // When nothing qualifies, the HideElements call is skipped.
        if (!idsToHide.Any())
        {
            return;
        }
        viewPlan.HideElements(idsToHide);
    }

    private IList<ElementId> FetchIdsToHide()
    {
        // Selects every OST_CLines element visible in this view except the tracked plane element,
        // keeping only those the view allows to be hidden.
        return new FilteredElementCollector(document, viewPlan.Id)
            .OfCategory(BuiltInCategory.OST_CLines)
            .Where(a => plane is null || !a.Id.Equals(plane.Id))
            .Where(a => a.CanBeHidden(viewPlan))
            .Where(a => !a.IsHidden(viewPlan))
            .Select(a => a.Id)
            .ToList();
    }
}
