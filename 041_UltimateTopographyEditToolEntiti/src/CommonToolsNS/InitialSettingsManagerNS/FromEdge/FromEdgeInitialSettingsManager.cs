/*
 * Implements IFromEdgeInitialSettingsManager by passing each Get and Save to a new
 * FromEdgeInitialSettingsStorage. The storage keeps no per-call state, so nothing is shared
 * between calls.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Interfaces.Entities;
using UltimateTopographyEditTool.Interfaces.Services;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromEdge;

internal class FromEdgeInitialSettingsManager : IFromEdgeInitialSettingsManager
{
    #region Public Methods

    public FromEdgeInitialSettings Get(Document doc)
    {
        return new FromEdgeInitialSettingsStorage().Get(doc);
    }

    public void Save(Document doc, FromEdgeInitialSettings settings)
    {
        new FromEdgeInitialSettingsStorage().Save(doc, settings);
    }

    #endregion
}
