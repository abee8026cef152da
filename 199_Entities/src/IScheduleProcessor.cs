using Autodesk.Revit.DB;

internal interface IScheduleProcessor
{
    /// <summary>
    /// Processes one schedule view.
    /// </summary>
    void ProcessSchedule(ViewSchedule schedule);
}
