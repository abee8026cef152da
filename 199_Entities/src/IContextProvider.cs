using Autodesk.Revit.UI;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface IContextProvider
{
    /// <summary>
    /// Builds the schedule context from the current application state.
    /// </summary>
    ScheduleOptions ShowSettings(UIApplication uiApp);
}
