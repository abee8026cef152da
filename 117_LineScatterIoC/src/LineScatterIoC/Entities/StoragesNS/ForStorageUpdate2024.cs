using System;
using System.Collections.Generic;
using ObsoleteStoragesManager.Attributes;
using ObsoleteStoragesManager.Interfaces;

namespace LineScatterIoC.Entities.StoragesNS
{
    [GuidUpdaterFor24Revit]
    public class ForStorageUpdate2024 : IGuidUpdaterFor24Revit
    {
        /// <summary>
        /// Each tuple maps a storage Guid used before to the Guid that replaces it for the 2024
        /// host.
        /// </summary>
        public List<(Guid oldGuid, Guid newGuid)> GetGuidsForAllStorages()
        {

            return new List<(Guid oldGuid, Guid newGuid)>()
            {
                (new Guid("9262d8ac-9ff7-4e9c-a403-dbb39a6ed008"), new Guid("cc68997d-3b53-41a6-a7eb-3297c7f8819e")),
                (new Guid("7aaa872d-ace1-4350-8754-3a254f2ed3d0"), new Guid("9096cc85-3373-4db8-9663-0c599f0a3e72")),
            };
        }
    }
}
