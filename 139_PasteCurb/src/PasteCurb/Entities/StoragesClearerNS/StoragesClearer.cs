/*
 * Removes railing-related extensible storage entries from elements. The whole-document pass
 * collects elements that pass the curb filter and keeps those whose linked ids no longer resolve
 * to any element. It then clears all five storages on each one.
 */
using Autodesk.Revit.DB;
using PasteCurb.Common.Filters;
using PasteCurb.Entities.Storages;
using System.Collections.Generic;
using System.Linq;

namespace PasteCurb.Entities.StoragesClearerNS;

public class StoragesClearer :
    IStoragesClearer
{
    public void ClearRailing(Element elem)
    {
        RailingProfileStorage.Clear(elem);
        RailingToOpeningIdentityStorageV2.Clear(elem);
        StorageCurbSketchLinesV2.Clear(elem);
        StorageMarkCurbV2.Clear(elem);
        StorageRailingTypeIdToCurb.Clear(elem);
    }

    public void ClearAllRailingsWithoutOpeningsInDocument(Document doc)
    {
        var railings = GetRailings(doc);
        railings.ForEach(ClearRailing);
    }

    private List<Element> GetRailings(Document doc)
    {
        return new FilteredElementCollector(doc)
           .WherePasses(FiltersFactory.CurbFilter)
           .Where(r => !IsRailingHasOpenings(r))
           .ToList();
    }

    /// <summary>
    /// Returns true if at least one linked id still resolves to an element. Ids of deleted elements
    /// give null and are ignored.
    /// </summary>
    private bool IsRailingHasOpenings(Element curbOrRailing)
    {
        return RailingToOpeningIdentityStorageV2.GetLinkedElementsId(curbOrRailing)
           .Select(curbOrRailing.Document.GetElement)
           .Any(e => e != null);
    }
}
