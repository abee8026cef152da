/*
 * Thin entry point over AddLineInitialSettingsStorage: each Get or Save makes a fresh storage
 * object and passes the document straight through, so the settings live only in the document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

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
