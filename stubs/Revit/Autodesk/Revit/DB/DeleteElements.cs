// Stand-in for the host (Revit API): a failure resolution that deletes the given elements.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class DeleteElements : FailureResolution
    {
        private readonly List<ElementId> _ids;

        private DeleteElements(ICollection<ElementId> ids)
        {
            _ids = ids.ToList();
        }

        public static DeleteElements Create(Document document, ICollection<ElementId> ids) => new DeleteElements(ids);
    }
}
