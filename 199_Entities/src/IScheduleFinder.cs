using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface IScheduleFinder
{
    /// <summary>
    /// Creates one schedule per listed mix.
    /// </summary>
    IList<ViewSchedule> CreateSchedules(UIApplication uiApp, IList<string> names);
}
