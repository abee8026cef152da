/*
 * Creates a document selector bound to one UI document; the facade requests a fresh one each time
 * it selects floors.
 */
using Autodesk.Revit.UI;

namespace FilledRegionMy.Entities.Selection
{
    public interface IDocumentSelectorPrototype
    {
        IDocumentSelector Create(UIDocument uidoc);
    }
}
