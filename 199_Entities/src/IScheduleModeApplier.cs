using Autodesk.Revit.UI;

internal interface IScheduleModeApplier
{
    /// <summary>
    /// Applies the selected mode using a context made earlier.
    /// </summary>
    void ApplyScheduleMode(UIApplication uiApp, ScheduleContext context, ScheduleMode mode);
}
