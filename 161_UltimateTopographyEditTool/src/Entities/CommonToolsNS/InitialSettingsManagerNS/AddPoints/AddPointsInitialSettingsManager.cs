/*
 * Passes add-points settings between callers and AddPointsInitialSettingsStorage, creating a new
 * storage object on each call, and Save drops a null settings object.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddPoints
{
    internal class AddPointsInitialSettingsManager : IAddPointsInitialSettingsManager
    {
        public AddPointsInitialSettings Get(Document doc)
        {
            return new AddPointsInitialSettingsStorage().Get(doc);
        }

        public void Save(Document doc, AddPointsInitialSettings settings)
        {
            // Returning early on null leaves the document untouched, because the storage is never
            // called.
            if (settings is null)
            {
                return;
            }

            new AddPointsInitialSettingsStorage().Save(doc, settings);
        }
    }
}
