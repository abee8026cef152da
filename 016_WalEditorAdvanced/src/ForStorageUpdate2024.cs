/*
 * Gives the obsolete-storage cleaner interface three schema GUIDs to clear: FI, Wall and FO.
 */
using System.Collections.Generic;
using ObsoleteStoragesManager.Attributes;
using ObsoleteStoragesManager.Interfaces;

[CleanerForObsoleteStorages]
public partial class ForStorageUpdate2024: ICleanerForObsoleteStorages
{
    public List<System.Guid> GetGuidsForCleaner()
    {
        return new List<System.Guid>
        {
            FI,
            Wall,
            FO,
        };
    }
}
