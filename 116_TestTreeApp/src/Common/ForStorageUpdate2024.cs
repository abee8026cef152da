using ObsoleteStoragesManager.Attributes;
using ObsoleteStoragesManager.Interfaces;
using System;
using System.Collections.Generic;

namespace TestTreeApp.Common
{
    [GuidUpdaterFor24Revit]
    public class ForStorageUpdate2024 : IGuidUpdaterFor24Revit
    {
        /// <summary>
        /// This method must return a list of old storages GUIDs and new storages GUIDs.
        /// This information will be used for the update.
        /// </summary>
        public List<(Guid oldGuid, Guid newGuid)> GetGuidsForAllStorages()
        {
            // Each pair maps one old storage Guid to its new one; new Guid throws on a malformed
            // string.
            var guids = new List<(Guid, Guid)>()
            {
                (new Guid(StringTable.fc(299043567)),new Guid(StringTable.fc(299043642))),
                (new Guid(StringTable.fc(299043605)),new Guid(StringTable.fc(299043680))),
            };

            return guids;
        }
    }
}
