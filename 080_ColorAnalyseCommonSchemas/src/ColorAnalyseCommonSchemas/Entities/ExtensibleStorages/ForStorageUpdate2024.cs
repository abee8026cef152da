/*
 * Lists five storage schemas, each as its earlier GUID paired with the 2024 GUID that replaces it,
 * as the IGuidUpdaterFor24Revit interface requires.
 */
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS;
using ObsoleteStoragesManager.Attributes;
using ObsoleteStoragesManager.Interfaces;
using System;
using System.Collections.Generic;

namespace ColorAnalyseCommonSchemas.Entities.ExtensibleStorages
{
    [GuidUpdaterFor24Revit]
    public class ForStorageUpdate2024 : IGuidUpdaterFor24Revit
    {
        public List<(Guid oldGuid, Guid newGuid)> GetGuidsForAllStorages()
        {
            // Builds a fresh list on each call. The color identity pair comes from
            // ColorIdentityStorage, and the other four parse ProjectGuid strings, where a
            // malformed string would throw FormatException.
            var list = new List<(Guid, Guid)>();
            list.Add((ColorIdentityStorage.Guid, ColorIdentityStorage.Guid2024));
            list.Add((new Guid(ProjectGuid.FullSlopeRangeStorageGuid), new Guid(ProjectGuid.FullSlopeRangeStorageGuid_2024)));
            list.Add((new Guid(ProjectGuid.MultiTypesRangeStorage), new Guid(ProjectGuid.MultiTypesRangeStorage_2024)));
            list.Add((new Guid(ProjectGuid.RangeLegendSettingsStorageGuid), new Guid(ProjectGuid.RangeLegendSettingsStorageGuid_2024)));
            list.Add((new Guid(ProjectGuid.SimpleSlopeRangeStorageGuid), new Guid(ProjectGuid.SimpleSlopeRangeStorageGuid_2024)));
            return list;
        }
    }
}
