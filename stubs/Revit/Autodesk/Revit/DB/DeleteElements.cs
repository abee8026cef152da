// Stand-in for the host (Revit API): resolves a failure by deleting elements.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class DeleteElements : FailureResolution
    {
        private readonly Document _document;
        private readonly IList<ElementId> _ids;

        private DeleteElements(Document document, IList<ElementId> ids)
        {
            _document = document;
            _ids = ids;
        }

        internal override void Apply() => _document.Delete(_ids);

        public static DeleteElements Create(Document document, ElementId elementId) => new DeleteElements(document, new List<ElementId> { elementId });

        public static DeleteElements Create(Document document, IList<ElementId> elementIds) => new DeleteElements(document, elementIds.ToList());
    }
}
