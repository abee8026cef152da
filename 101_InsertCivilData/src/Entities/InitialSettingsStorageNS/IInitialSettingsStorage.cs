/*
 * Reads and writes the initial settings that belong to a Revit document.
 */
using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.InitialSettingsStorageNS
{
    internal interface IInitialSettingsStorage
    {
        InitialSettings Get(Document doc);
        void Set(Document doc, InitialSettings settings);
    }
}
