using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater.ExternalEventsAndOther
{
    /// <summary>
    /// Deletes the cutting instances of the given walls later, through an external event, since an
    /// updater may not delete them from inside its own change.
    /// </summary>
    internal class DeleteFamilyInstanceEvent : IExternalEventHandler
    {
        private readonly List<Element> elements;

        protected DeleteFamilyInstanceEvent(List<Element> elements) => this.elements = elements;

        public static void Run(List<Element> elements) => ExternalEvent.Create(new DeleteFamilyInstanceEvent(elements)).Raise();

        public void Execute(UIApplication app)
        {
            var doc = app.ActiveUIDocument.Document;
            var ids = ToDelete(elements.Where(e => e != null && e.Document == doc)).Where(id => doc.GetElement(id) != null).ToList();
            if (ids.Count == 0) return;
            using var transaction = new Transaction(doc, GetName());
            transaction.Start();
            doc.Delete(ids);
            transaction.Commit();
        }

        /// <summary>The family instances that depend on each wall.</summary>
        protected virtual IEnumerable<ElementId> ToDelete(IEnumerable<Element> walls) =>
            walls.SelectMany(w => w.GetDependentElements(new ElementClassFilter(typeof(FamilyInstance)))).Distinct();

        public string GetName() => GetType().Name;
    }
}
