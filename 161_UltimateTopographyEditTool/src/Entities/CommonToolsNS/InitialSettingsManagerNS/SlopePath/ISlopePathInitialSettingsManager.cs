/*
 * GetSlopePathInitialSettings returns SlopePathInitialSettings for a Document, and Save takes a
 * Document and a value of that type.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SlopePath
{
    internal interface ISlopePathInitialSettingsManager
    {
        SlopePathInitialSettings GetSlopePathInitialSettings ( Document document );
        void Save(Document doc, SlopePathInitialSettings slopePathInitialSettings);
    }
}
