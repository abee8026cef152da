/*
 * Reads and writes points selection startup settings of a document by creating a new
 * PointsSelectionInitialSettingsStorage on every call, so nothing is kept between Get and Save.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.PointsSelection
{
    /// <summary>
    /// Управляет начальными настройками
    /// </summary>
    internal class PointsSelectionInitialSettingsManager : IPointsSelectionInitialSettingsManager
    {
        public PointsSelectionInitialSettings Get(Document doc)
        {
            return new PointsSelectionInitialSettingsStorage().Get(doc);
        }

        public void Save(Document doc, PointsSelectionInitialSettings initialSettings)
        {
            new PointsSelectionInitialSettingsStorage().Save(doc, initialSettings);
        }
    }
}
