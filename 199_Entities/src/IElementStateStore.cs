using Autodesk.Revit.DB;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface IElementStateStore
{
    /// <summary>
    /// Saves a snapshot of element state into the document.
    /// </summary>
    void SaveSettings(Document doc, ScheduleSettings snapshot);

    /// <summary>
    /// Reads back the snapshot that SaveSettings stored in the document.
    /// </summary>
    ScheduleSettings LoadSettings(Document doc);
}
