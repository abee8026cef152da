/*
 * Declares void operations on Revit elements. SubstituteInStoragesWithRefrenceToElement pairs a
 * source element with a destination element. The others take a single element, and SaveEntities
 * also takes a list of Guids named as ones to ignore.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.ExtensibleStorageSubstitutorNS
{
    internal interface IExtensibleStorageSubstitutor
    {
        void SubstituteInStoragesWithRefrenceToElement ( Element sourceElement , Element destinationElement );
        void DeleteAllEntities ( Element elem );
        void SetSavedEntities ( Element destinationElement );
        void SaveEntities ( Element elem , IList<Guid> guidToIgnoreToCopy );
    }
}
