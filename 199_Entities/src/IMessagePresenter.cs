using System.Collections.Generic;
using Autodesk.Revit.UI;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface IMessagePresenter
{
    /// <summary>
    /// Brings the schedules of the listed mixes into line with the mixes.
    /// </summary>
    void UpdateSchedules(UIApplication uiApp, IList<string> messages);
}
