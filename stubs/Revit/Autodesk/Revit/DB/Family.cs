// Stand-in for the host (Revit API): a loaded family, the element its types belong to.
using System.Collections.Generic;
using System.Linq;


namespace Autodesk.Revit.DB
{
    public class Family : Element
    {
        public Category FamilyCategory { get; set; }

        public FamilyPlacementType FamilyPlacementType { get; set; } = FamilyPlacementType.OneLevelBased;

        /// <summary>Stand-in only: the family document that EditFamily opens.</summary>
        internal Document FamilyDocument { get; set; } = new Document { IsFamilyDocument = true };

        public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId>(Document == null ? new List<ElementId>() : Document.Elements.OfType<FamilySymbol>().Where(s => s.Family == this).Select(s => s.Id));

        /// <summary>Whether the family can be opened for editing (a loadable family, set when it is made).</summary>
        public bool IsEditable { get; set; } = true;

        public bool IsInPlace { get; set; }

        public bool IsShared { get; set; }
    }
}
