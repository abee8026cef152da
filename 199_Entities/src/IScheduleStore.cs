using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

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
    IList<PlantingSettings> GetPlantingInformationsFromDataStorage(Document doc);

    /// <summary>
    /// Writes the records to the document.
    /// </summary>
    void SetPlantingInformationToDataStorage(Document doc, IList<PlantingSettings> records);
}
