/*
 * Pairs Prepare, which takes an ITopoElement and a ReferenceGeometry, with a parameterless
 * SetFinalProperties. Since the second call takes no element, whatever it acts on must come from
 * the implementer's own state.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ToposolidFinishPreparerNS
{
    internal interface IToposolidFinishPreparer
    {
        void Prepare ( ITopoElement topoosolid, ReferenceGeometry referenceGeometry );
        void SetFinalProperties ();
    }
}
