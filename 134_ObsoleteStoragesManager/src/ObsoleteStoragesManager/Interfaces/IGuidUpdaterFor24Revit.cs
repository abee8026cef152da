/*
 * Contract returning pairs that map each old storage GUID to its replacement GUID.
 */
using System;
using System.Collections.Generic;

namespace ObsoleteStoragesManager.Interfaces;
public interface IGuidUpdaterFor24Revit
{
    List<(
            Guid oldGuid, 
            Guid newGuid
        )> GetGuidsForAllStorages();
}
