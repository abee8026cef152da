/*
 * Has one void Reset call that takes a source and a destination element.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.RailingHostReseterNS
{
    internal interface IRailingHostReSetter
    {
        void Reset ( Element sourceElement , Element destinationElement );
    }
}
