/*
 * Supplies pairs of old and replacement storage GUIDs through IGuidUpdaterFor24Revit, and is
 * marked with the matching attribute.
 */
using System;
using System.Collections.Generic;
using ObsoleteStoragesManager.Attributes;
using ObsoleteStoragesManager.Interfaces;

namespace LineScatterIoC.Entities.StoragesNS {
    [GuidUpdaterFor24Revit]
    public class ForStorageUpdate2024 : IGuidUpdaterFor24Revit {
        public List<(Guid obsolete, Guid updated)> GetGuidsForAllStorages() {
            // Each tuple pairs an obsolete GUID with its updated one. A new two-entry list is
            // built on every call.
            var guids = new List<(Guid obsolete, Guid updated)> {
                (new Guid("e531cfee-b92d-4dee-afc3-1ef8c8a75c96"), new Guid("0B954480-5ED1-4067-BC9C-F2C3A45709C5")),
                (new Guid("8d942d86-b2ab-4e9c-8518-db58fa128fff"), new Guid("9ce90917-20c1-4350-a3e0-d7ff16e8f5d1")),
            };
            return guids;
        }
    }
}
