/*
 * Has one ModifyPoints call that takes an ITopoElement and a ReferenceGeometry and returns a bool
 * to the caller.
 */
using Autodesk.Revit.DB.ExtensibleStorage;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.FinishToposolidModifierNS
{
    internal interface IFinishToposolidModifier
    {
        bool ModifyPoints ( ITopoElement topoElement , ReferenceGeometry referenceGeometry );
    }
}
