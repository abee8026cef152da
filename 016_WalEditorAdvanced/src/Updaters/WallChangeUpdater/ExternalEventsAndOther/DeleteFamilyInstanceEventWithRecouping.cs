using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater.ExternalEventsAndOther
{
    /// <summary>
    /// Deletes the given elements themselves (an instance's type, taking its instances with it),
    /// through an external event.
    /// </summary>
    internal class DeleteFamilyInstanceEventWithRecouping : DeleteFamilyInstanceEvent
    {
        private DeleteFamilyInstanceEventWithRecouping(List<Element> elements) : base(elements) { }

        public new static void Run(List<Element> elements) => ExternalEvent.Create(new DeleteFamilyInstanceEventWithRecouping(elements)).Raise();

        protected override IEnumerable<ElementId> ToDelete(IEnumerable<Element> elements) => elements.Select(e => e.Id).Distinct();
    }
}
