/*
 * Floor selection contracts: a selector offers two ways to get floors, and a prototype builds one
 * per UIDocument.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FilledRegionMy.Entities.Selection
{
    public interface IDocumentSelector
    {
        IReadOnlyCollection<Floor> GetSelectedFloors();

        IReadOnlyCollection<Floor> SelectFloors();
    }

    public interface IDocumentSelectorPrototype
    {
        IDocumentSelector Create(UIDocument uidoc);
    }
}
