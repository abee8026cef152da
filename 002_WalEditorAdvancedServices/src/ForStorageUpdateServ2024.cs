/*
 * Supplies a cleaner marked with the obsolete-storage attribute; GetGuidsForCleaner returns a new
 * list of three Guids each time, built from cached strings.
 */
using System;
using ObsoleteStoragesManager.Attributes;
using ObsoleteStoragesManager.Interfaces;
using System.Collections.Generic;

[CleanerForObsoleteStorages]
public class ForStorageUpdateServ2024 : ICleanerForObsoleteStorages
{
    public List<Guid> GetGuidsForCleaner()
    {
        return new List<Guid>() {
            new Guid(StringCache.ai(-1430554871)),new Guid(StringCache.ai(-1430554846)),new Guid(StringCache.ai(-1430554793))
        };
    }
}
