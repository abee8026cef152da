/*
 * Implements the from-edge settings interface by creating a new storage object on each call and
 * forwarding Get and Save to it. The storage keeps no state besides its GUID, so nothing carries
 * over between calls.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromEdge;

internal class FromEdgeInitialSettingsManager : IFromEdgeInitialSettingsManager
{
    public FromEdgeInitialSettings Get(Document doc)
    {
        return new FromEdgeInitialSettingsStorage().Get(doc);
    }

    public void Save(Document doc, FromEdgeInitialSettings settings)
    {
        new FromEdgeInitialSettingsStorage().Save(doc, settings);
    }
}
