// Stand-in for the host (Revit API): a loaded family with its types.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Family : Element
    {
        public Category FamilyCategory { get; set; }

        public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId>(Document == null ? new List<ElementId>() : Document.Elements.OfType<FamilySymbol>().Where(s => s.Family == this).Select(s => s.Id));

        public bool IsShared { get; set; }
    }
}
