/*
 * Loads and stores add-line settings for a given Revit document; AddLineInitialSettingsManager
 * implements it by delegating to its storage class.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddLine;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS
{
    internal interface IAddLineInitialSettingsManager
    {
        AddLineInitialSettings Get(Document doc);

        void Save(Document doc, AddLineInitialSettings settings);
    }
}
