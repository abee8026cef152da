/*
 * Get returns FromFaceInitialSettings for a Document, and Save takes a Document together with
 * those settings.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromFace
{
    internal interface IFromFaceInitialSettingsManager
    {
        FromFaceInitialSettings Get(Document doc);
        
        void Save(Document doc, FromFaceInitialSettings settings);
    }
}
