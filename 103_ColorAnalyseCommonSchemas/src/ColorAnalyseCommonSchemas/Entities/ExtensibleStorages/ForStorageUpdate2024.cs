using System;
using System.Collections.Generic;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS;
using ObsoleteStoragesManager.Attributes;
using ObsoleteStoragesManager.Interfaces;

namespace ColorAnalyseCommonSchemas.Entities.ExtensibleStorages
{
    /// <summary>
    /// Обновляет guid для схем, которые используют эти GUID в других плагинах кроме ColorAll.
    /// </summary>
    [GuidUpdaterFor24Revit]
    public class ForStorageUpdate2024 : IGuidUpdaterFor24Revit
    {
        /// <summary>
        /// Указывает списки guid для хранилищ.
        /// </summary>
        /// <returns>Указывает списки guid для хранилищ.</returns>
        public List<(Guid, Guid)> GetGuidsForAllStorages()
        {
            // Each pair is (pre-2024 GUID, 2024 GUID). Guid.Parse throws FormatException if any
            // ProjectGuid string is malformed.
            return new List<(Guid, Guid)>()
            {
                (ColorIdentityStorage.Guid, ColorIdentityStorage.Guid_2024),
                (Guid.Parse(ProjectGuid.FullSlopeRangeStorageGuid), Guid.Parse(ProjectGuid.FullSlopeRangeStorageGuid_2024)),
                (Guid.Parse(ProjectGuid.MultiTypesRangeStorage), Guid.Parse(ProjectGuid.MultiTypesRangeStorage_2024)),
                (Guid.Parse(ProjectGuid.RangeLegendSettingsStorageGuid), Guid.Parse(ProjectGuid.RangeLegendSettingsStorageGuid_2024)),
                (Guid.Parse(ProjectGuid.SimpleSlopeRangeStorageGuid), Guid.Parse(ProjectGuid.SimpleSlopeRangeStorageGuid_2024)),
            };
        }
    }
}
