/*
 * Has a void Save call that takes a Toposolid and a ReferenceGeometry; no value is returned to the
 * caller.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ToposolidCoordinateSystemAndPointsSaverNS
{
    internal interface IToposolidCoordinateSystemAndPointsSaver
    {
        void Save ( Toposolid toposolid, ReferenceGeometry referenceGeometry );
    }
}
