/*
 * Get returns SplitLineInitialSettings for a Document, and Save takes a Document with those
 * settings.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SplitLine
{
    internal interface ISplitLineInitialSettingsManager
    {
        SplitLineInitialSettings Get ( Document doc );
        void Save ( Document doc , SplitLineInitialSettings settings );
    }
}
