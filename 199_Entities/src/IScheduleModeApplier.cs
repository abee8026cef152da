using Autodesk.Revit.UI;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface IScheduleModeApplier
{
    /// <summary>
    /// Applies the selected mode using a context made earlier.
    /// </summary>
    void Execute(UIApplication uiApp, ScheduleOptions context, ScheduleMode mode);
}
