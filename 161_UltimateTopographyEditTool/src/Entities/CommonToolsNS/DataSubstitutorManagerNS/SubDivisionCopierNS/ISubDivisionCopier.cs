/*
 * Has one Copy call between two elements, plus a version given as a nullable int.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.SubDivisionCopierNS
{
    internal interface ISubDivisionCopier
    {
        void Copy( Element sourceElement , Element destinationElement , int? version );
    }
}
