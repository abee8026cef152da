/*
 * Removes the data of five storages from curb elements, either for a single element or for every
 * curb in a document whose linked elements include none associated with an opening. The document
 * scan collects curbs with FiltersFactory.CurbFilter, tests each curb's linked ids from
 * RailingToOpeningIdentityStorageV2, and clears each curb that fails the test.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PasteCurb.Common.Filters;
using PasteCurb.Entities.Storages;

namespace PasteCurb.Entities.StoragesClearerNS
{
    public class StoragesClearer : IStoragesClearer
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
            GetRailingsWithoutOpenings(doc).ForEach(ClearRailing);
        }

        private List<Element> GetRailingsWithoutOpenings(Document doc)
        {
            return new FilteredElementCollector(doc)
                .WherePasses(FiltersFactory.CurbFilter)
                .Where(IsNotAssociatedWithOpenings)
                .ToList();
        }

        private bool IsAssociatedWithOpening(Element curb)
        {
            // A curb with no linked ids makes Any return false, so it counts as having no opening
            // and is cleared.
            return RailingToOpeningIdentityStorageV2.GetLinkedElementsId(curb)
                .Select(curb.Document.GetElement).Any(element => element.IsAssociatedWithOpening());
        }

        private bool IsNotAssociatedWithOpenings(Element curb)
        {
            return !IsAssociatedWithOpening(curb);
        }
    }
}
