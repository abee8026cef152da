/*
 * Contract for supplying the GUIDs that a storage cleaner should process.
 */
using System;
using System.Collections.Generic;

namespace ObsoleteStoragesManager.Interfaces;
public interface ICleanerForObsoleteStorages
{
    public List<Guid> GetGuidsForCleaner();
}
