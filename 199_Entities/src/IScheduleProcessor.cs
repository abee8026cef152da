using Autodesk.Revit.DB;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface IScheduleProcessor
{
    /// <summary>
    /// Processes one schedule view.
    /// </summary>
    void RefreshSchedule(ViewSchedule schedule);
}
