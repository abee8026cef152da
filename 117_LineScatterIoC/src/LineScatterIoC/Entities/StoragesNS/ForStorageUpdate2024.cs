/*
 * Gives the ObsoleteStoragesManager updater, found through the GuidUpdaterFor24Revit attribute, a
 * fixed table of storage GUID pairs. Each pair maps an old GUID to the GUID that replaces it. The
 * list is built anew on every call and holds four pairs, each written out in code.
 */
using System;
using System.Collections.Generic;
using ObsoleteStoragesManager.Attributes;
using ObsoleteStoragesManager.Interfaces;

namespace LineScatterIoC.Entities.StoragesNS
{
    [GuidUpdaterFor24Revit]
    public class ForStorageUpdate2024 : IGuidUpdaterFor24Revit
    {
        public List<(Guid oldGuid, Guid newGuid)> GetGuidsForAllStorages()
        {

            return new List<(Guid oldGuid, Guid newGuid)>()
            {
                (new Guid("9262d8ac-9ff7-4e9c-a403-dbb39a6ed008"), new Guid("cc68997d-3b53-41a6-a7eb-3297c7f8819e")),
                (new Guid("7aaa872d-ace1-4350-8754-3a254f2ed3d0"), new Guid("9096cc85-3373-4db8-9663-0c599f0a3e72")),
                (new Guid("e531cfee-b92d-4dee-afc3-1ef8c8a75c96"), new Guid("0B954480-5ED1-4067-BC9C-F2C3A45709C5")), // 181's pairs
                (new Guid("8d942d86-b2ab-4e9c-8518-db58fa128fff"), new Guid("9ce90917-20c1-4350-a3e0-d7ff16e8f5d1")),
            };
        }
    }
}
