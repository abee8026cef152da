/*
 * Has one void Copy call that takes a source and a destination Revit element.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.ExcavationCopierNS
{
    internal interface IExcavationCopier
    {
        void Copy( Element sourceElement , Element destinationElement );
    }
}
