using Autodesk.Revit.UI;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface IScheduleActionRunner
{
    /// <summary>
    /// Runs the schedule action in the requested mode, either creating or rebuilding.
    /// </summary>
    void ShowFinalMessage(UIApplication uiApp, ScheduleMode mode);
}
