using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal interface IScheduleFinder
{
    /// <summary>
    /// Looks up schedule views whose names are in the given list.
    /// </summary>
    IList<ViewSchedule> FindSchedules(UIApplication uiApp, IList<string> names);
}
