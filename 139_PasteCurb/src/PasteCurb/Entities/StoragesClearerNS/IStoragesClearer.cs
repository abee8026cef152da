using Autodesk.Revit.DB;

namespace PasteCurb.Entities.StoragesClearerNS
{
    public interface IStoragesClearer
    {
        void ClearRailing(Element elem);

        void ClearAllRailingsWithoutOpeningsInDocument(Document doc);
    }
}
