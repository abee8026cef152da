namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

// The other half of WorkPlaneManager: the work plane indicator's view settings, which Reset puts back.
internal sealed partial class WorkPlaneManager
{
    /// <summary>
    /// Keeps the indicator's overrides for Reset, then makes it see-through in the plan.
    /// </summary>
    public void OverrideSettingsForWorkPlane()
    {
        if (WorkPlaneElement == null)
            return;
        _workPlaneOverrideGraphicSettings = _planView.GetElementOverrides(WorkPlaneElement.Id);
        ServiceLocator.GetFilterService().ApplyTransparency(WorkPlaneElement.Id, _planView);
    }
}
