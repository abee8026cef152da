/*
 * Implements the add-points settings interface by handing each read and write to a new
 * AddPointsInitialSettingsStorage.
 */
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SettingsManagers.AddLine;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SettingsManagers.AddPoints;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;
using Autodesk.Revit.DB;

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
            // A null settings object is ignored, so nothing is written and no storage element is
            // created; the storage's Save reads each property without a null check.
            if (settings == null)
                return;

            new AddPointsInitialSettingsStorage().Save(doc, settings);
        }
    }
}
