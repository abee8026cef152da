/*
 * Reads and writes slope path startup settings of a document through a new
 * SlopePathInitialSettingsStorage per call, keeping no state between calls.
 */
using Autodesk.Revit.DB;
using Document = Autodesk.Revit.DB.Document;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SlopePath
{
    /// <summary>
    /// Управляет начальными настройками для кривой уклона
    /// </summary>
    internal class SlopePathInitialSettingsManager : ISlopePathInitialSettingsManager
    {
        public SlopePathInitialSettings GetSlopePathInitialSettings(Document document)
        {
            return new SlopePathInitialSettingsStorage().Get(document);
        }

        public void Save(Document doc, SlopePathInitialSettings slopePathInitialSettings)
        {
            // A null settings object is ignored, so nothing is written and any settings stored
            // earlier stay as they were.
            if (slopePathInitialSettings == null) return;
            new SlopePathInitialSettingsStorage().Save(doc, slopePathInitialSettings);
        }
    }
}
