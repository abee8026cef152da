/*
 * Gives the slope-path settings their read and save entry points, creating a new
 * SlopePathInitialSettingsStorage for each call. Save does nothing for null settings, so an
 * existing stored value stays untouched.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SlopePath
{
    internal class SlopePathInitialSettingsManager : ISlopePathInitialSettingsManager
    {
        public SlopePathInitialSettings GetSlopePathInitialSettings(Document document)
        {
            return new SlopePathInitialSettingsStorage().Get(document);
        }

        public void Save(Document doc, SlopePathInitialSettings slopePathInitialSettings)
        {
            if (slopePathInitialSettings == null) return;

            new SlopePathInitialSettingsStorage().Save(doc, slopePathInitialSettings);
        }
    }
}
