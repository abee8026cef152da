/*
 * Finds and migrates old extensible-storage data in a Revit document using a fixed list of three
 * obsolete storages. The list is built once per manager. Callers can ask whether any storage holds
 * old data and then run the substitution, which touches only the storages that report a need.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ObsoleteStoragesManager;
using ObsoleteStoragesManager.Attributes;
using ObsoleteStoragesManager.Interfaces;
using PasteRailing.Storages.Obsolete;

namespace PasteRailing.StorageSubstituteManagerNS
{
    [ObsoleteStorageManager]
    public class StorageSubstituteManager : IObsoleteStorageManager
    {
        private readonly IList<IObsoleteStorage> _obsoleteStorages;


        public StorageSubstituteManager()
        {
            _obsoleteStorages = GetObsoleteStorages();
        }


        private IList<IObsoleteStorage> GetObsoleteStorages()
        {
            IList<IObsoleteStorage> storages = new List<IObsoleteStorage>
            {
                new OptionsStorage(),
                new RailingIdentityStorage(),
                new RailingJournal()
            };
            return storages;
        }

        public bool DoObsoleteStoragesExist(Document doc) => _obsoleteStorages.Any(storage => storage.IsSubstitutionNeeded(doc));

        public void SubstituteObsoleteStoragesWithNewOnes(Document doc)
        {
            foreach (var storage in _obsoleteStorages)
            {
                var isNotIgnored = !storage.IsSubstitutionNeeded(doc);
                // Storages with no old data in the document are skipped. The others migrate in
                // list order, so options are migrated first.
                if (isNotIgnored) continue;
                storage.SubstituteStorage(doc);
            }
        }
    }
}
