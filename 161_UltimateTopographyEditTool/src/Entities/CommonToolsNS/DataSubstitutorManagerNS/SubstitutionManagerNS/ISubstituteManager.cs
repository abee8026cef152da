/*
 * Declares three void operations. SubstituteData and SubstituteDataDirectly each take a source
 * element, a destination element and CopySettings. SaveEntitiesAndDeleteFromElement takes one
 * element and a list of Guids. In SubstituteData the CopySettings argument is named
 * exceptbuiltInParameters.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Entities.DataCopierNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.SubstitutionManagerNS
{
    internal interface ISubstituteManager
    {
        void SubstituteData ( Element sourceElement , Element destinationElement ,
                              CopySettings exceptbuiltInParameters );
        void SubstituteDataDirectly ( Element sourceElement , Element destinationElement , CopySettings copySettings );
        void SaveEntitiesAndDeleteFromElement ( Element elem , IList<Guid> guidToIgnoreToCopy );
    }
}
