/*
 * Implements the from-face settings interface by forwarding Get and Save to a newly created
 * storage object on each call, so no state is shared between calls.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromFace;

internal class FromFaceInitialSettingsManager : IFromFaceInitialSettingsManager
{
    public FromFaceInitialSettings Get(Document doc)
    {
        return new FromFaceInitialSettingsStorage().Get(doc);
    }

    public void Save(Document doc, FromFaceInitialSettings settings)
    {
        new FromFaceInitialSettingsStorage().Save(doc, settings);
    }
}
