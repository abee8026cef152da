/*
 * Implements IFromFaceInitialSettingsManager by handing each Get and Save to a new
 * FromFaceInitialSettingsStorage, which reads or writes the settings in the given document.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Interfaces.Entities;
using UltimateTopographyEditTool.Interfaces.Services;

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
