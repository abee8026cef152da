/*
 * Implements IPointsSelectionInitialSettingsManager as a pass-through: each call creates a
 * PointsSelectionInitialSettingsStorage and forwards the document, so reading and saving behave
 * exactly as that storage does.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Interfaces.Entities;
using UltimateTopographyEditTool.Interfaces.Services;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.PointsSelection;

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
