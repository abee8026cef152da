/*
 * Has two void calls that take elements and a CopySettings value. Substitute also takes a nullable
 * int version, so callers may pass null.
 */
using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Entities.DataCopierNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS
{
    internal interface IDataSubstitutorManager
    {
        void SaveEntitiesAndDeleteFromElement ( Element elem ,
                                                CopySettings copySettings );
        void Substitute ( Element sourceElement , Element destinationElement , CopySettings copySettings, int? version );
    }
}
