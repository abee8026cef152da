using Autodesk.Revit.UI;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface IStartupHandler
{
    /// <summary>
    /// Creates the family thumbnails of the planting types.
    /// </summary>
    void Run(UIApplication uiApp);
}
