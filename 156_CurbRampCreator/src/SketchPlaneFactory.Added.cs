namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

// The other half of SketchPlaneFactory: the work plane's view settings, which Reset puts back.
internal sealed partial class SketchPlaneFactory
{
    /// <summary>
    /// Keeps the plane element's overrides for Reset, then makes it see-through in the view.
    /// </summary>
    public void OverrideSettingsForWorkPlane()
    {
        if (_planeElement == null)
            return;
        _originalElementOverrideSettings = _view3D.GetElementOverrides(_planeElement.Id);
        ServiceLocator.GetFilterService().ApplyTransparency(_planeElement.Id, _view3D);
    }
}
