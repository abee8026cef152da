/*
 * Get returns AddLineInitialSettings for a Document, and Save takes a Document together with those
 * settings.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddLine
{
    internal interface IAddLineInitialSettingsManager
    {
        AddLineInitialSettings Get ( Document doc );
        
        void Save( Document doc, AddLineInitialSettings settings);
    }
}
