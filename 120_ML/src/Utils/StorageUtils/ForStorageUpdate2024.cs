/*
 * Supplies the mapping from old storage GUIDs to their current GUIDs for three data storages:
 * isogypsum elevation text notes, cross line data and reference plane text data.
 */
using System;
using System.Collections.Generic;

using ObsoleteStoragesManager.Attributes;
using ObsoleteStoragesManager.Interfaces;
namespace ML.Utils.StorageUtils
{
    [GuidUpdaterFor24Revit]
    public class ForStorageUpdate2024 : IGuidUpdaterFor24Revit
    {
        public List<(Guid oldGuid, Guid newGuid)> GetGuidsForAllStorages()
        {
            // Each call builds a new list; new Guid throws FormatException if a constant is not a
            // valid GUID string.
            return new List<(Guid oldGuid, Guid newGuid)>
            {
                (new Guid(StorageGuids.IsogypsumElevationTextNote), new Guid(ActualGuids.IsogypsumElevationTextNote)),
                (new Guid(StorageGuids.DataStorageCrossLine), new Guid(ActualGuids.DataStorageCrossLine)),
                (new Guid(StorageGuids.DataStorageForTextForReferencePlane), new Guid(ActualGuids.DataStorageForTextForReferencePlane))
            };
        }
    }
}
