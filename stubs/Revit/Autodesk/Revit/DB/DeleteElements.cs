// Stand-in for the host (Revit API): the resolution that deletes the given elements of a document.
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public class DeleteElements : FailureResolution
    {
        private DeleteElements(Document document, IList<ElementId> ids)
        {
            Document = document;
            Ids = ids.ToList();
        }
        public static DeleteElements Create(Document document, IList<ElementId> ids) => new DeleteElements(document, ids);
        public Document Document { get; }
        public IList<ElementId> Ids { get; }
    }
}
