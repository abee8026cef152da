/*
 * Implements the add-line settings interface by handing each read and write to a new
 * AddLineInitialSettingsStorage, which holds only a fixed GUID, so nothing is cached between
 * calls.
 */
using UltimateTopographyEditTool.Entities.CommonToolsNS.SettingsManagers.AddLine;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddLine
{
    internal class AddLineInitialSettingsManager : IAddLineInitialSettingsManager
    {
        public AddLineInitialSettings Get(Document doc)
        {
            return new AddLineInitialSettingsStorage().Get(doc);
        }

        public void Save(Document doc, AddLineInitialSettings settings)
        {
            new AddLineInitialSettingsStorage().Save(doc, settings);
        }
    }
}
