/*
 * Get returns FromEdgeInitialSettings for a Document, and Save takes a Document together with
 * those settings.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromEdge
{
    internal interface IFromEdgeInitialSettingsManager
    {
        FromEdgeInitialSettings Get(Document doc);
        
        void Save(Document doc, FromEdgeInitialSettings settings);
    }
}
