/*
 * Lets a pick accept elements of type T whether they sit in the host document or inside a linked
 * model, and records which document the last checked element came from.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace PluginLib.SelectionFilters
{
    public class ElementInLinkSelectionFilter<T> : ISelectionFilter where T : Element
    {
        private readonly Document _doc;

        public ElementInLinkSelectionFilter(Document doc)
        {
            _doc = doc;
        }

        public Document LinkedDocument { get; private set; }

        public bool LastCheckedWasFromLink => LinkedDocument != null;

        public bool AllowElement(Element e)
        {
            return true;
        }

        public bool AllowReference(Reference r, XYZ p)
        {
            // Cleared on every call, so LinkedDocument and LastCheckedWasFromLink describe only
            // the most recent reference checked.
            LinkedDocument = null;

            var el = _doc.GetElement(r);
            if (el is RevitLinkInstance)
            {
                var rli = el as RevitLinkInstance;
                LinkedDocument = rli.GetLinkDocument();
                el = LinkedDocument.GetElement(r.LinkedElementId);
            }

            return el is T;
        }
    }
}
