using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface IKeyValueStore
{
    /// <summary>
    /// Stores plain string settings in the project document.
    /// </summary>
    void SaveSettings(Document doc, IDictionary<string, string> settings);

    IDictionary<string, string> LoadSettings(Document doc);
}
