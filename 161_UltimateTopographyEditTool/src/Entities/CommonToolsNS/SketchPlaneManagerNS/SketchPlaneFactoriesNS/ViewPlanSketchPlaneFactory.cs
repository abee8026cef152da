/*
 * Puts a Revit plan view into a horizontal sketch plane, shows it as the active work plane, and
 * later restores the view. Activate first assigns a tilted plane at the origin and then the final
 * horizontal one. Around that second assignment it places temporary point shapes at the plane's
 * extents and deletes them afterwards. It also sets the work-plane element's grid interval to
 * zero. Reset puts back the original sketch plane, the saved graphic overrides and the saved grid
 * interval. The override values are saved only when OverrideSettingsForWorkPlane has run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.SketchPlaneFactoriesNS;

internal class ViewPlanSketchPlaneFactory : ISketchPlaneFactory
{
    private readonly ViewPlan _viewPlan;
    private readonly Document _doc;
    /// <summary>
    /// The view's sketch plane at construction time; Reset reassigns it only when it was not null.
    /// </summary>
    private readonly SketchPlane _iniSketchPlane;
    /// <summary>
    /// Radians; used only to tilt the normal of the temporary plane.
    /// </summary>
    private const double Angle = -0.1;
    private IList<ElementId> _fakeElementIds;
    private OverrideGraphicSettings _savedSettings;
    public bool IsActivated { get; private set; }
    /// <summary>
    /// Stays null until SetNewStep runs, and also when the work-plane element lacks the grid
    /// interval parameter.
    /// </summary>
    private double? _iniStep;
    /// <summary>
    /// May be null; every member that uses it checks for null first.
    /// </summary>
    private readonly Element _workPlane;

    public ViewPlanSketchPlaneFactory(ViewPlan viewPlan)
    {
        _viewPlan = viewPlan;
        _doc = viewPlan.Document;
        _iniSketchPlane = viewPlan.SketchPlane;
        IsActivated = false;
        _workPlane = GetWorkPlane(viewPlan);
    }

    private Element GetWorkPlane(View view)
    {
        // Takes the first element of category OST_CLines that depends on the view, or null when
        // there is none.
        return view.GetDependentElements(
                new ElementCategoryFilter(BuiltInCategory.OST_CLines))
            .Select(_doc.GetElement)
            .FirstOrDefault();
    }

    private const double RevitMaxRadius = 29999;
    private const double WorkPlaneGridStep = 0;



    public void Activate(double elevation)
    {
        // Order matters: the tilted plane is assigned before the final plane, and the grid step is
        // saved only after the final plane is shown.
        SetFakePlane();
        SetFinalPlane(elevation);
        SetNewStep();
        IsActivated = true;
    }

    private void SetFakePlane()
    {
        SketchPlane sketchplane;
        var plane = Plane.CreateByNormalAndOrigin(GetFakeNormal(), XYZ.Zero);
        sketchplane = SketchPlane.Create(_doc, plane);
        _viewPlan.SketchPlane = sketchplane;
    }

    private XYZ GetFakeNormal()
    {
        // With Angle -0.1 this gives about (0.995, 0, -0.0998), so the temporary plane is close to
        // vertical.
        return new XYZ(Math.Cos(Angle), 0, Math.Sin(Angle)).Normalize();
    }

    private void SetFinalPlane(double elevation)
    {
        var sketchPlane = CreateFinalPlane(elevation);
        // The points use the final plane's Z, exist while the plane is assigned and shown, and are
        // deleted right after.
        _fakeElementIds = CreateFakeElements(sketchPlane.GetPlane().Origin.Z);
        _viewPlan.SketchPlane = sketchPlane;
        ShowWorkPlane();
        DeleteFakeElements();
    }

    private SketchPlane CreateFinalPlane(double setElevation)
    {
        var elevation = GetSetElevationOrElevationFromRange(setElevation);
        var plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, elevation));
        var sketchPlane = SketchPlane.Create(_doc, plane);
        return sketchPlane;
    }

    private double GetSetElevationOrElevationFromRange(double setElevation)
    {
        var state = IoCContainer.ResolveMain<ICurrentState>();
        var isEdit = state.MainMode.Equals(MainMode.Edit);
        // In Edit mode the caller's elevation is used; otherwise a top clip level at 10 with
        // offset 2 gives 12 - 0.01 = 11.99.
        var res = isEdit ? setElevation : GetElevationFromRange() - 0.01;
        return res;
    }


    private double GetElevationFromRange()
    {
        var range = _viewPlan.GetViewRange();
        var top = _doc.GetElement(range.GetLevelId(PlanViewPlane.TopClipPlane)) as Level;
        // Falls back to elevation 0 when the top clip plane has no level.
        if (top == null) return 0;
        double elevation = top.ProjectElevation;
        var offset = range.GetOffset(PlanViewPlane.TopClipPlane);
        return elevation + offset;
    }

    private void ShowWorkPlane()
    {
        _viewPlan.ShowActiveWorkPlane();
    }

    private void DeleteFakeElements()
    {
        // Skips the delete call when no points were created.
        if (!_fakeElementIds.Any())
        {
            return;
        }
        _doc.Delete(_fakeElementIds);
    }

    private IList<ElementId> CreateFakeElements(double elevation)
    {
        // Each coordinate becomes a Point geometry passed to the direct-shape creator, and the
        // resulting ids are collected.
        return GetCoords(elevation).Select(Point.Create)
            .Select(geom => IoCContainer.DirectShapeCreator.Create(geom, false)).ToList();
    }

    private IList<XYZ> GetCoords(double elevation)
    {
        return IsViewCrop() ? GetCoordsOfCropBox(elevation) : GetDefaultCoords(elevation);
    }

    private bool IsViewCrop()
    {
        return _viewPlan.get_Parameter(BuiltInParameter.VIEWER_CROP_REGION).AsInteger() == 1;
    }

    private IList<XYZ> GetCoordsOfCropBox(double elevation)
    {
        var box = _viewPlan.CropBox;
        // Multiplying by zero leaves Min and Max unchanged, so the two points are the crop box
        // corners with Z replaced.
        var dir = (box.Max - box.Min).Normalize();
        return new List<XYZ>()
            {
                box.Min + dir * 0,
                box.Max - dir * 0
            }
            .Select(s => new XYZ(s.X, s.Y, elevation)).ToList();
    }

    private IList<XYZ> GetDefaultCoords(double elevation)
    {
        // Four points on the X and Y axes at radius 29999, all at the given elevation.
        return new List<XYZ>()
            {
                new XYZ(-RevitMaxRadius, 0, elevation),
                new XYZ(0, RevitMaxRadius, elevation),
                new XYZ(RevitMaxRadius, 0, elevation),
                new XYZ(0, -RevitMaxRadius, elevation),
            }
            .Select(CutForLength).ToList();
    }


    private XYZ CutForLength(XYZ point)
    {
        // All three coordinates are scaled, so each point ends exactly 29999 from the origin; for
        // elevation 10, fac is about 0.99999994.
        double fac = RevitMaxRadius / point.GetLength();
        return point * fac;
    }

    private void SetNewStep()
    {
        if (_workPlane == null) return;
        var prop = _workPlane.get_Parameter(BuiltInParameter.CLINE_GRID_INTERVAL_PARAM);
        // Saves the current interval before overwriting it, so SetIniStep can restore it.
        _iniStep = prop?.AsDouble();
        prop?.Set(WorkPlaneGridStep);
    }



    public void Reset()
    {
        if (_iniSketchPlane != null)
            _viewPlan.SketchPlane = _iniSketchPlane;
        ResetOvverrideSettings();
        _viewPlan.HideActiveWorkPlane();
        SetIniStep();
    }

    

    private void SetIniStep()
    {
        if (!_iniStep.HasValue) return;
        if (_workPlane == null) return;
        var prop = _workPlane.get_Parameter(BuiltInParameter.CLINE_GRID_INTERVAL_PARAM);
        if (_iniStep != null)
        {
           prop?.Set(_iniStep.Value);
        }
    }

    private void ResetOvverrideSettings()
    {
        if (_workPlane == null) return;
        if (!_viewPlan.AreGraphicsOverridesAllowed()) return;
        // Without an earlier OverrideSettingsForWorkPlane call there is nothing saved, and the
        // overrides are left as they are.
        if (_savedSettings == null) return;
        _viewPlan.SetElementOverrides(_workPlane.Id, _savedSettings);
    }

    public void OverrideSettingsForWorkPlane()
    {
        if (_workPlane == null) return;
       // Saves the element's current overrides before the interface manager applies its own.
       _savedSettings = _viewPlan.GetElementOverrides(_workPlane.Id);
       IoCContainer.InterfaceManager.SetSettingsForWorkPlane(_workPlane.Id,_viewPlan);
    }

    

    public void Hide()
    {
        try
        {
            // Any exception from hiding the work plane is swallowed.
            _viewPlan.HideActiveWorkPlane();
        }
        catch
        {
            return;
        }
    }

    public void ResetViewSettings()
    {
        var elements = GetWorkPlaneElements();
        if (!elements.Any())
        {
            return;
        }
        _viewPlan.HideElements(elements);
    }

    private IList<ElementId> GetWorkPlaneElements()
    {
        const BuiltInCategory cat = BuiltInCategory.OST_CLines;
        // Picks the visible, hideable OST_CLines elements in this view other than the captured
        // work plane; the caller returns early when none are found.
        var res = new FilteredElementCollector(_doc, _viewPlan.Id)
            .OfCategory(cat).Where(x => _workPlane == null || !x.Id.Equals(_workPlane.Id))
            .Where(x => x.CanBeHidden(_viewPlan)).Where(x => !x.IsHidden(_viewPlan))
            .Select(s => s.Id).ToList();

        return res;
    }
}
