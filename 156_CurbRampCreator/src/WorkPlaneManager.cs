/*
 * Manages the sketch plane and work-plane grid of one plan view around an operation. The
 * constructor remembers the view's current sketch plane and its existing work-plane indicator.
 * Activate installs a tilted sketch plane, then a horizontal one below the top of the view range,
 * shows the active work plane and changes the indicator's grid spacing. Reset restores the
 * remembered sketch plane, overrides and spacing and hides the work plane, and ResetViewSettings
 * hides other visible sketch grids. Spacing is restored only if Activate saved it first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

internal sealed partial class WorkPlaneManager : ISketchPlaneFactory
{
    #region ISketchPlaneFactory Members

    public bool IsActivated { get; private set; }

    private void SetIsActivated( bool value ) => IsActivated = value;

    /// <summary>
    /// Returns the first sketch-grid element dependent on the view, or null when there is none;
    /// _doc must already be set.
    /// </summary>
    private Element GetExistingWorkingPlaneIndicator( View view ) =>
        view
            .GetDependentElements( new ElementCategoryFilter( BuiltInCategory.OST_IOSSketchGrid ) )
            .Select( _doc.GetElement)
            .FirstOrDefault();

    public void Activate()
    {
        // Order matters: the tilted plane is set first, then replaced by a horizontal one, and
        // only then is the indicator's spacing changed.
        CreateSketchPlane();
        ToggleVisibilityOfSketchPlane();
        WorkPlaneApplySettings();

        SetIsActivated( true );
    }

    private void CreateSketchPlane()
    {
        var normal = GetNormal();

        var plane = Plane.CreateByNormalAndOrigin( normal, XYZ.Zero );
        var sketchPlane = SketchPlane.Create( _doc, plane );
        _planView.SketchPlane = sketchPlane;
    }

    /// <summary>
    /// A unit vector tilted 0.1 radians below the X axis, about (0.995, 0, -0.0998). Since cos²
    /// plus sin² is already 1, Normalize changes nothing, and the plane through the origin is near
    /// vertical.
    /// </summary>
    private XYZ GetNormal() => new XYZ( Math.Cos( -.1 ), 0, Math.Sin( -.1 ) ).Normalize();


    private void ToggleVisibilityOfSketchPlane()
    {
        // main is a horizontal plane one unit below the view's top clip elevation. The planes
        // returned by the elevation overload are deleted after main becomes the view's sketch
        // plane.
        var main = CreateAndSelectSketchPlaneForWorkingPlaneIndicator();

        _targetPlaneIds = CreateAndSelectSketchPlaneForWorkingPlaneIndicator( main.GetPlane().Origin.Z );

        ShowWorkPlaneIndicator();

        _planView.SketchPlane = main;

        DeleteSketchPlane();
    }

    private SketchPlane CreateAndSelectSketchPlaneForWorkingPlaneIndicator()
    {
        var targetPlaneElevation = GetPlanElevation() - 1;
        var plane = Plane.CreateByNormalAndOrigin( XYZ.BasisZ, new XYZ( 0, 0, targetPlaneElevation ) );
        var tmpSketchPlane = SketchPlane.Create( _doc, plane );
        return tmpSketchPlane;
    }

    private double GetPlanElevation()
    {
        var range = _planView.GetViewRange();
        var topLevel = _doc.GetElement( range.GetLevelId( PlanViewPlane.TopClipPlane ) ) as Level;
        // Top level elevation plus top clip offset: a level at 10 with offset 4 gives 14, so the
        // plane above sits at 13. With no top level, the base is 0.
        return topLevel == null ? 0 : topLevel.ProjectElevation + range.GetOffset( PlanViewPlane.TopClipPlane );
    }

    private void ShowWorkPlaneIndicator() => _planView.ShowActiveWorkPlane();

    private void DeleteSketchPlane()
    {
        if( !_targetPlaneIds.Any() )
            return;
        _doc.Delete( _targetPlaneIds );
    }

    private void WorkPlaneApplySettings()
    {
        if( WorkPlaneElement == null )
            return;
        var param = WorkPlaneElement.get_Parameter( BuiltInParameter.SKETCH_GRID_SPACING_PARAM );
        // The old spacing is saved before it is overwritten so Reset can restore it. It stays null
        // when the parameter is absent, and restoration is then skipped.
        _oldWorkPlaneVisibility = param?.AsDouble();
        if( param != null )
            param.Set( 10000 );
    }

    public void Reset()
    {
        // Restores the sketch plane remembered at construction, then the overrides, then hides the
        // active work plane and finally restores the spacing.
        _planView.SketchPlane = _previousSketchPlane;
        RestoreWorkPlaneOverrides();
        _planView.HideActiveWorkPlane();
        WorkPlaneApplyDefaultVisibility();
    }

    private void WorkPlaneApplyDefaultVisibility()
    {
        if( !_oldWorkPlaneVisibility.HasValue )
            return;
        if( WorkPlaneElement == null )
            return;
        var param = WorkPlaneElement.get_Parameter( BuiltInParameter.SKETCH_GRID_SPACING_PARAM );
        if( _oldWorkPlaneVisibility.HasValue && param != null )
            param.Set( _oldWorkPlaneVisibility.Value );
    }

    private void RestoreWorkPlaneOverrides()
    {
        // Returns without change unless both an indicator and saved overrides exist and the view
        // permits graphics overrides.
        if( WorkPlaneElement == null || _workPlaneOverrideGraphicSettings == null )
            return;
        if( !_planView.AreGraphicsOverridesAllowed() )
            return;
        _planView.SetElementOverrides( WorkPlaneElement.Id, _workPlaneOverrideGraphicSettings );
    }

    public void Hide()
    {
        _planView.HideActiveWorkPlane();
    }

    public void ResetViewSettings()
    {
        var result = GetSketchPlaneIds();
        if( !result.Any() )
            return;
        // Hides visible, hideable sketch-grid elements other than the indicator; when there are
        // none, HideElements is not called.
        _planView.HideElements( result );
    }

    /// <summary>
    /// The indicator, if the view has one, is left out.
    /// </summary>
    private IList<ElementId> GetSketchPlaneIds() =>
        new FilteredElementCollector( _doc, _planView.Id )
            .OfCategory( BuiltInCategory.OST_IOSSketchGrid )
            .Where( WhereNotWorkPlaneInds )
            .Where( WhereAvailableForHide )
            .Where( WhereVisible )
            .Select( info => info.Id )
            .ToList();

    /// <summary>
    /// With no indicator, no element is excluded.
    /// </summary>
    private bool WhereNotWorkPlaneInds( Element x ) => WorkPlaneElement == null || !x.Id.Equals( WorkPlaneElement.Id );
    private bool WhereAvailableForHide( Element x ) => x.CanBeHidden( _planView );
    private bool WhereVisible( Element x ) => !x.IsHidden( _planView );

    #endregion

    #region Fields

    private readonly ViewPlan _planView;
    private readonly Document _doc;
    private readonly SketchPlane _previousSketchPlane;
    private IList<ElementId> _targetPlaneIds;
    private readonly Element WorkPlaneElement;
    private OverrideGraphicSettings _workPlaneOverrideGraphicSettings;
    private double? _oldWorkPlaneVisibility;

    #endregion

    #region Constructor

    public WorkPlaneManager( ViewPlan planView )
    {
        _planView = planView;
        // _doc is set before the indicator lookup below, which depends on it.
        _doc = planView.Document;
        // Remembered so Reset can put the view's original sketch plane back.
        _previousSketchPlane = planView.SketchPlane;
        WorkPlaneElement = GetExistingWorkingPlaneIndicator( planView );

        SetIsActivated( false );
    }

    #endregion
}
