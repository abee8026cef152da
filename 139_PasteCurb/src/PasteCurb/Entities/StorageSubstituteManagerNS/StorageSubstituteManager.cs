/*
 * Finds elements in a Revit document that still carry extensible storage entities from four
 * obsolete schemas and migrates each to its newer storage. The four storage objects are created
 * once. Their schema GUIDs form one OR filter that DoObsoleteStoragesExist uses as a quick check.
 * SubstituteObsoleteStoragesWithNewOnes works through the storages one at a time, copying and then
 * removing the old data on each element.
 */
namespace PasteCurb.Entities.StorageSubstituteManagerNS
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.ExtensibleStorage;
    using ObsoleteStoragesManager.Attributes;
    using ObsoleteStoragesManager.Interfaces;
    using Storages.Obsolete;

    [ObsoleteStorageManagerAttribute]
    public class StorageSubstituteManager : IObsoleteStorageManager
    {
        private readonly IList<IObsoleteStorage> _storages;
        private readonly ElementFilter _oldStoragesFilter;

        public StorageSubstituteManager()
        {
            // _storages has to exist before the filter is built, since the filter is made from
            // their GUIDs.
            _storages = CreateStorageList();
            _oldStoragesFilter = CreateOldStoragesFilter();
        }

        private ElementFilter CreateOldStoragesFilter()
        {
            // An element passes if it holds an entity of any one of the obsolete schemas.
            return new LogicalOrFilter(_storages.Select(x => x.GetGuid())
                                                .Select(guid => new ExtensibleStorageFilter(guid))
                                                .Cast<ElementFilter>().ToList());
        }

        private IList<IObsoleteStorage> CreateStorageList()
        {
            return new List<IObsoleteStorage>
            {
                new RailingToOpeningIdentityStorage(),
                new RailingTypeStorage(),
                new StorageCurbSketchLines(),
                new StorageMarkCurb()
            };
        }

        public bool DoObsoleteStoragesExist(Document doc)
        {
            return new FilteredElementCollector(doc).WherePasses(_oldStoragesFilter).Any();
        }

        public void SubstituteObsoleteStoragesWithNewOnes(Document doc)
        {
            foreach (IObsoleteStorage obsoleteStorage in _storages)
            {
                // Matching elements are materialised into a list before entities are deleted, so
                // the loop never iterates a collector over data it is changing.
                ICollection<Element> elements = new FilteredElementCollector(doc)
                                                .WherePasses(new ExtensibleStorageFilter(obsoleteStorage.GetGuid()))
                                                .ToList();

                foreach (Element element in elements)
                {
                    // Copy must come before clean; reversing them would delete the data before it
                    // is migrated.
                    obsoleteStorage.CopyToNewStorage(element);
                    obsoleteStorage.CleanStorage(element);
                }
            }
        }
    }
}
