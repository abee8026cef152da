/*
 * Has one void Copy call that takes a source and a destination element.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.OverridePropertiesCopierNS
{
    internal interface IOverridePropertiesCopier
    {
        void Copy( Element sourceElem , Element destinationElem );
    }
}
