/*
 * Moves a plan view onto a temporary horizontal work plane for sketching and restores it
 * afterwards. Activate first sets a tilted plane and then a horizontal plane one unit below the
 * top of the view range. It shows the work plane, deletes the planes GetWorkPlanes returns for
 * that elevation, and pushes one dependent element's cut-far parameter far out. Reset restores the
 * original sketch plane, the element's graphic overrides and the saved parameter value. These
 * calls create, delete and change elements, so they need an open Revit transaction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.Revit.DB;
using VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS;

internal sealed partial class ViewSketchPlaneFactory : ISketchPlaneFactory
{
    #region Fields

    private const BuiltInCategory FEM_SolidCategory = (BuiltInCategory)(-2000055);
    /// <summary>
    /// Read and overwritten on the tracked dependent element in Activate, then written back in
    /// Reset.
    /// </summary>
    private const BuiltInParameter CutFarParameter = (BuiltInParameter)(-1013000);

    /// <summary>
    /// Keeps the activation flag out of debugger variable windows; the IsActivated property still
    /// shows it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]

    private bool _isActivated;
    private readonly ViewPlan _viewPlan;
    private readonly Document _document;
    private readonly SketchPlane _sketchPlaneInActiveView;
    /// <summary>
    /// Filled in ActivatePlane; DeleteTempPlanes relies on it, so it must run after GetWorkPlanes.
    /// </summary>
    private IList<ElementId> _elementsToDelete;
    private OverrideGraphicSettings _graphicSettings;
    private readonly Element _femElement;
    /// <summary>
    /// Original parameter value, which stays null until HideElements finds both the element and the
    /// parameter.
    /// </summary>
    private double? _scopeCutFar;

    #endregion
    
    #region Constructors

    public ViewSketchPlaneFactory(ViewPlan viewPlan)
    {
        _viewPlan = viewPlan;

        _document = viewPlan.Document;
        _sketchPlaneInActiveView = viewPlan.SketchPlane;
        _femElement = GetFEM_Element(viewPlan);

        SetIsActivatedToDefault();
    }

    #endregion

    #region Properties

    public bool IsActivated => _isActivated;

    #endregion

    #region Methods

    private void SetIsActivatedToDefault()
    {
        _isActivated = false;
    }

    /// <summary>
    /// Takes the first dependent element of the category, or null when the view has none; later
    /// steps return early on null.
    /// </summary>
    private Element GetFEM_Element(View view)
    {
        var builtinCategory = FEM_SolidCategory;
        return view.GetDependentElements(new ElementCategoryFilter(builtinCategory))
            .Select(_document.GetElement).FirstOrDefault();
    }

    public void Activate()
    {
        CreateTempPlane();
        ActivatePlane();
        HideElements();
        _isActivated = true;
    }

    #region Methods_CreateTempPlane
    
    private void CreateTempPlane()
    {

        // The normal is about (0.995, 0, -0.0998), the X axis tipped 0.1 radian downward, so this
        // plane through the origin stands almost vertical.
        Plane planeVertical = Plane.CreateByNormalAndOrigin(CreateXYZ_PlaneNormal(), XYZ.Zero);
        SketchPlane skPl_forHiddingElements = SketchPlane.Create(_document, planeVertical);
        _viewPlan.SketchPlane = skPl_forHiddingElements;
    }

    private XYZ CreateXYZ_PlaneNormal()
    {
        XYZ normal = new XYZ(Math.Cos(-0.1), 0, Math.Sin(-0.1)).Normalize();
        return normal;
    }
    #endregion

    private void ActivatePlane()
    {
        // The new plane's elevation chooses which planes get deleted, and the view moves onto the
        // new plane before the deletion runs.
        SketchPlane skPl = CreateDisplacedSkPlane();
        _elementsToDelete = GetWorkPlanes(skPl.GetPlane().Origin.Z);
        ShowActiveWorkPlane();

        _viewPlan.SketchPlane = skPl;
        DeleteTempPlanes();
    }

    private SketchPlane CreateDisplacedSkPlane()
    {
        // One unit below the top clip, in Revit internal feet; a top level at 10 with offset 2
        // puts the plane at Z = 11.
        double offset = GetOffset() - 1;
        Plane newPlane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, offset));

        SketchPlane skPl_temp = SketchPlane.Create(_document, newPlane);
        return skPl_temp;
    }

    private void DeleteTempPlanes()
    {
        if (!_elementsToDelete.Any()) return;
        _document.Delete(_elementsToDelete);
    }

    private double GetOffset()
    {
        var viewRange = _viewPlan.GetViewRange();
        var levelTop = _document.GetElement(viewRange.GetLevelId(PlanViewPlane.TopClipPlane)) as Level;
        // When the top clip has no level, the sum is null and falls back to 0, which puts the
        // plane at Z = -1.
        return levelTop?.ProjectElevation + viewRange.GetOffset(PlanViewPlane.TopClipPlane) ?? 0;
    }

    private void ShowActiveWorkPlane()
    {
        _viewPlan.ShowActiveWorkPlane();
    }

    private void HideElements()
    {
        SetIsolationParameter_On(_femElement);
    }

    private void SetIsolationParameter_On(Element element)
    {
        if (element == null) return;
        Parameter parameter = element.get_Parameter(CutFarParameter);
        // Saved before overwriting so that Reset can restore it; a missing parameter leaves both
        // the saved value and the element unchanged.
        _scopeCutFar = parameter?.AsDouble();
        parameter?.Set(10000d);
    }

    public void Reset()
    {
        // Works whether or not Activate ran, because a missing element or an unsaved value makes
        // the matching steps return early.
        _viewPlan.SketchPlane = _sketchPlaneInActiveView;
        TurnOffIsolationParam_ForFemElements();
        _viewPlan.HideActiveWorkPlane();
        RestoreCutFarParameter();
    }
    private void RestoreCutFarParameter()
    {
        if (!_scopeCutFar.HasValue) return;
        
        
        if (_femElement == null)
        {
            return;
        }
        
        var parameter = _femElement.get_Parameter(CutFarParameter);
        if ((_scopeCutFar.HasValue) && (parameter != null))
        {
            parameter.Set(_scopeCutFar.Value);
        }
    }

    private void TurnOffIsolationParam_ForFemElements()
    {
        if (_femElement == null) return;
        if (!_viewPlan.AreGraphicsOverridesAllowed()) return;
        _viewPlan.SetElementOverrides(_femElement.Id, _graphicSettings);
    }

    public void Hide()
    {
        _viewPlan.HideActiveWorkPlane();
    }

    /// <summary>
    /// Hides every visible, hidable element of the category in the view except the tracked
    /// dependent element, and does nothing when none qualify.
    /// </summary>
    public void ResetViewSettings()
    {
        IList<ElementId> hidingElements = GetElementsToHide();
        if (!hidingElements.Any()) return;
        _viewPlan.HideElements(hidingElements);
    }

    private IList<ElementId> GetElementsToHide()
    {
        IList<ElementId> result = new FilteredElementCollector(_document, _viewPlan.Id)
            .OfCategory(FEM_SolidCategory)
            .Where(x => _femElement == null || !x.Id.Equals(_femElement.Id))
            .Where(CanBeHidden)
            .Where(IsVisible)
            .Select(x => x.Id)
            .ToList();
        return result;
    }

    private bool CanBeHidden(Element x)
    {
        return x.CanBeHidden(_viewPlan);
    }

    private bool IsVisible(Element x)
    {
        return !x.IsHidden(_viewPlan);
    }
    #endregion
}
