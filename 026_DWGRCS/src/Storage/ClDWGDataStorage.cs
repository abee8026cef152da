using Autodesk.Revit.DB;

namespace Storage
{
    /// <summary>
    /// The DWG conversion's settings in the document: named fields kept as text on the document's
    /// storage element (ClDataStorage).
    /// </summary>
    public class ClDWGDataStorage : ClDataStorage
    {
        public ClDWGDataStorage(Document doc) : base(doc)
        {
        }
    }
}
