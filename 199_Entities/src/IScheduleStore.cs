using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

internal interface IScheduleStore
{
    /// <summary>
    /// Initialize takes the ControlledApplication, so it runs at application level before any
    /// document is handled.
    /// </summary>
    void Initialize(ControlledApplication application);

    /// <summary>
    /// Loads planting area settings records stored in the document.
    /// </summary>
    IList<PlantingAreaSettings> LoadRecords(Document doc);

    /// <summary>
    /// Writes the records to the document.
    /// </summary>
    void SaveRecords(Document doc, IList<PlantingAreaSettings> records);
}
