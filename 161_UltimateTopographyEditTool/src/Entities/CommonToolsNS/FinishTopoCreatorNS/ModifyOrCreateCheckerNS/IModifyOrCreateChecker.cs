/*
 * IsModify returns a bool computed from a Document and a ReferenceGeometry.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ModifyOrCreateCheckerNS
{
    internal interface IModifyOrCreateChecker
    {
        bool IsModify ( Document doc , ReferenceGeometry referenceGeometry );
    }
}
