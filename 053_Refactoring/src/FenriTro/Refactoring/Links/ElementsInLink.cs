/*
 * Holds a linked model's instance and type ids, the element ids gathered from it, and a map from
 * host-document phase ids to linked-document phase ids, which LinksBL.CheckLinksPhaseMapping
 * reads.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FenriTro.Refactoring.Links
{
    public class ElementsInLink
    {
        public ElementsInLink()
        {
            LinkMembers = new List<ElementId>();
            PhaseMapping = new Dictionary<ElementId, ElementId>();
        }

        public ElementId LinkId { get; set; }
        public ElementId LinkTypeId { get; set; }
        public Dictionary<ElementId, ElementId> PhaseMapping { get; set; }
        public List<ElementId> LinkMembers { get; set; }
    }
}
