/*
 * Returns one element to work on. When the current selection is exactly one element whose
 * top-level geometry includes a Mesh, that element is used; otherwise the user picks one
 * interactively. The result is null when the pick is cancelled or fails.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace EnvTopo.Entities.SelectorNS
{
    public class Selector : ISelector
    {
        private UIDocument _uiDoc;
        private Document _doc;

        public Element Get(UIDocument uiDoc)
        {
            // Both fields are replaced on every call, so one Selector can serve different
            // documents in turn.
            Initialise(uiDoc);
            var element = GetSelected();
            if (element == null) element = SelectNew();

            return element;
        }

        private Element SelectNew()
        {
            try
            {
                // PickObject throws when the user cancels, and the catch turns that into null.
                var reference = _uiDoc.Selection.PickObject(ObjectType.Element);
                var selected = _doc.GetElement(reference);
                return selected;
            }
            catch
            {
                return null;
            }
        }

        private Element GetSelected()
        {
            var elements = _uiDoc.Selection.GetElementIds().Select(_doc.GetElement)
                .ToList();
            // Zero or several selected elements fall through to interactive picking.
            if (elements.Count() != 1) return null;

            var selectedElementGeometry = elements.First().get_Geometry(new Options());
            // Only the direct children of the geometry are checked, so a mesh nested inside a
            // geometry instance does not count.
            if (!selectedElementGeometry.Any(x => x is Mesh)) return null;
            return elements.First();
        }

        private void Initialise(UIDocument uiDoc)
        {
            _uiDoc = uiDoc;
            _doc = uiDoc.Document;
        }
    }
}
