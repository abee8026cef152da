// Stand-in for the host (Revit API): what the host hands an updater: the document and the changed element ids.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class UpdaterData
    {
        private readonly Document _document;
        private readonly ICollection<ElementId> _added;
        private readonly ICollection<ElementId> _deleted;
        private readonly ICollection<ElementId> _modified;
        public UpdaterData(Document document, ICollection<ElementId> added, ICollection<ElementId> modified, ICollection<ElementId> deleted)
        {
            _document = document;
            _added = added ?? new List<ElementId>();
            _modified = modified ?? new List<ElementId>();
            _deleted = deleted ?? new List<ElementId>();
        }
        public ICollection<ElementId> GetAddedElementIds() => _added;
        public ICollection<ElementId> GetDeletedElementIds() => _deleted;
        public Document GetDocument() => _document;
        public ICollection<ElementId> GetModifiedElementIds() => _modified;
    }
}
