/*
 * Gives the storage-migration tool one pair that maps the isogypsum schema GUID to its 2024
 * counterpart, with both values read from resources.
 */
using ObsoleteStoragesManager.Attributes;
using ObsoleteStoragesManager.Interfaces;
using System;
using System.Collections.Generic;

namespace AI.RevitFloorIsogypsumGenerator.Entities.Model
{
    [GuidUpdaterFor24Revit]
    public class ForStorageUpdate2024 : IGuidUpdaterFor24Revit 
    {
        public List<(Guid oldGuid, Guid newGuid)> GetGuidsForAllStorages()
        {
            var result = new List<(Guid oldGuid, Guid newGuid)>();

            result.Add((new Guid(Properties.Resources.IsogypsumSchemaId), new Guid(Properties.Resources.IsogypsumSchemaId_2024)));

            return result;
        }
    }
}
