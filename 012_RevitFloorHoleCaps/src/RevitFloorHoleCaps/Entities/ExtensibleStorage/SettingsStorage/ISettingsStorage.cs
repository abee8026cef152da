/*
 * Contract persisting FloorHoleCapsSettings per Document: Save writes them, GetSettings reads them
 * back, and GetOptions returns creation options with visualization for that document.
 */
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Entities.Holes;

namespace RevitFloorHoleCaps.Entities.ExtensibleStorage.SettingsStorage
{
    public interface ISettingsStorage
    {
        void Save(Document doc, FloorHoleCapsSettings settings);
        FloorHoleCapsSettings GetSettings(Document doc);
        FloorHoleCapsCreationOptionsWithVisualization GetOptions(Document doc);
    }
}
