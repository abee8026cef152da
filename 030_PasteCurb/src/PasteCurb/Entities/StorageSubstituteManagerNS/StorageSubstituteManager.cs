/*
 * Finds elements carrying any of four obsolete extensible-storage schemas and migrates their data.
 * The constructor builds the storage list and a single OR filter over their schema Guids.
 * DoObsoleteStoragesExist uses that filter as a quick check, and
 * SubstituteObsoleteStoragesWithNewOnes walks each storage, copying each element's data to its new
 * storage before removing the old entity.
 */
using ObsoleteStoragesManager.Attributes;
using ObsoleteStoragesManager.Interfaces;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using PasteCurb.Entities.Storages.Obsolete;

namespace PasteCurb.Entities.StorageSubstituteManagerNS;

[ObsoleteStorageManager]
public class StorageSubstituteManager : IObsoleteStorageManager
{
    private readonly IList<IObsoleteStorage> _obsoleteStorages;
    private readonly ElementFilter _filter;
    
    public StorageSubstituteManager()
    {
        _obsoleteStorages = GetAllObsoleteStorageGuids();
        _filter = GetFilter();
    }

    private ElementFilter GetFilter()
    {
        return new LogicalOrFilter(_obsoleteStorages.Select(e => e.GetGuid()).Select(g => new ExtensibleStorageFilter(g)).Cast<ElementFilter>().ToList());
    }

    private IList<IObsoleteStorage> GetAllObsoleteStorageGuids()
    {
        return new List<IObsoleteStorage>()
        {
            new RailingToOpeningIdentityStorage(),
            new RailingTypeStorage(),
            new StorageCurbSketchLines(),
            new StorageMarkCurb(),

        };
    }
    public bool DoObsoleteStoragesExist(Document doc)
    {
        return new FilteredElementCollector(doc)
            .WherePasses(_filter)
            .Any();
    }

    public void SubstituteObsoleteStoragesWithNewOnes(Document doc)
    {
        foreach (var storageTool in _obsoleteStorages)
        {
            // The element list is materialized before the loop modifies entities; changing
            // entities requires an open transaction.
            var elems = new FilteredElementCollector(doc).WherePasses(new ExtensibleStorageFilter(storageTool.GetGuid())).ToList();
            foreach (var element in elems)
            {
                // The copy must run before CleanStorage, which deletes the old entity the copy
                // reads from.
                storageTool.CopyToNewStorage(element);
                storageTool.CleanStorage(element);
            }
        }
    }
}
