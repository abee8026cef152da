using Autodesk.Revit.DB;
using Storage;

namespace RampArrowSettings
{
    /// <summary>
    /// The ramp arrow's settings in the document: named fields kept as text on the document's
    /// storage element (ClDataStorage).
    /// </summary>
    public class ClRampArrowDataStorage : ClDataStorage
    {
        public ClRampArrowDataStorage(Document doc) : base(doc)
        {
        }
    }
}
