/*
 * Get returns AddPointsInitialSettings for a Document, and Save takes a Document together with
 * those settings.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddPoints
{
    internal interface IAddPointsInitialSettingsManager
    {
        AddPointsInitialSettings Get ( Document doc );

        void Save ( Document doc , AddPointsInitialSettings settings );
    }
}
