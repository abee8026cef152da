using Autodesk.Revit.DB;

namespace Storage
{
    /// <summary>
    /// The base of the services that keep their state for one document.
    /// </summary>
    public class ClDataStorage
    {
        protected readonly Document _doc;

        public ClDataStorage(Document doc)
        {
            _doc = doc;
        }
    }
}
