namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using SoftscapeArea.VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS;

/// <summary>
/// The work plane of a sketch in a plan view (SketchPlaneController is the 3D view's): a level plane
/// just under the top of the view range, or at its bottom, which Reset takes away again.
/// </summary>
internal sealed class PlanSketchFactory : ISketchPlaneFactory
{
    private readonly ViewPlan _view;
    private readonly SketchPlane _initialSketchPlane;
    private bool _isActivated;

    public PlanSketchFactory(ViewPlan view)
    {
        _view = view;
        _initialSketchPlane = view.SketchPlane;
    }

    public bool IsActivated => _isActivated;

    public void Activate(bool updateSketchPlane)
    {
        PlanViewRange range = _view.GetViewRange();
        PlanViewPlane clipPlane = updateSketchPlane ? PlanViewPlane.TopClipPlane : PlanViewPlane.BottomClipPlane;
        Level level = _view.Document.GetElement(range.GetLevelId(clipPlane)) as Level;
        // One unit under the top keeps the plane inside the range, where the view shows what is drawn on it.
        double elevation = level == null ? 0 : level.ProjectElevation + range.GetOffset(clipPlane) - (updateSketchPlane ? 1 : 0);
        _view.SketchPlane = SketchPlane.Create(_view.Document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, elevation)));
        _isActivated = true;
    }

    public void Reset()
    {
        _view.SketchPlane = _initialSketchPlane;
        _view.HideActiveWorkPlane();
        _isActivated = false;
    }

    /// <summary>
    /// A plan shows no work plane grid, so there is nothing to draw see-through.
    /// </summary>
    public void OverrideSettingsForWorkPlane()
    {
    }

    public void Hide()
    {
        _view.HideActiveWorkPlane();
    }

    /// <summary>
    /// A plan's view settings are not changed for the sketch, so there is nothing to put back.
    /// </summary>
    public void ResetViewSettings()
    {
    }
}
