/*
 * GetInitialSettings returns InitialSettings for a Document, and SaveInitialSettings takes a
 * Document and an InitialSettings value.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS
{
    internal interface IInitialSettingsManager
    {
        InitialSettings GetInitialSettings(Document document);
        void SaveInitialSettings ( Document document , InitialSettings initialSettings );
    }
}
