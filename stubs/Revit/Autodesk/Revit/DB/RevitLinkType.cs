// Stand-in for the host (Revit API): the type of a linked model, held as an element, with its phase map.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class RevitLinkType : ElementType
    {
        /// <summary>Each phase of the linked model mapped to the phase of the host model it is shown in.</summary>
        public IDictionary<ElementId, ElementId> GetPhaseMap() => new Dictionary<ElementId, ElementId>(PhaseMap);

        /// <summary>Stand-in only: the phase map that GetPhaseMap hands out.</summary>
        public Dictionary<ElementId, ElementId> PhaseMap { get; } = new Dictionary<ElementId, ElementId>();
    }
}
