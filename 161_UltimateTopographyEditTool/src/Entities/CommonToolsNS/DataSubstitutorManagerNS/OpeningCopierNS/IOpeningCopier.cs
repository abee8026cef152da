/*
 * Has a single void Copy from a source element to a destination element.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.OpeningCopierNS
{
    internal interface IOpeningCopier
    {
        void Copy ( Element sourceElement , Element destinationElement );
    }
}
