using Autodesk.Revit.UI;

internal interface IScheduleActionRunner
{
    /// <summary>
    /// Runs the schedule action in the requested mode, either creating or rebuilding.
    /// </summary>
    void RunScheduleAction(UIApplication uiApp, ScheduleMode mode);
}
