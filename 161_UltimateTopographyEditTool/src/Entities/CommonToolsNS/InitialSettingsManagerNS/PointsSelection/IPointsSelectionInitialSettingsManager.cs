/*
 * Get returns PointsSelectionInitialSettings for a Document, and Save takes a Document and a
 * settings value of the same type.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.PointsSelection
{
    internal interface IPointsSelectionInitialSettingsManager
    {
        PointsSelectionInitialSettings Get ( Document doc);

        void Save ( Document doc , PointsSelectionInitialSettings initialSettings );
    }
}
