/*
 * Pick filter that accepts references to elements of type T, looking through link instances into
 * the linked document and recording that document for the caller.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace PluginLib.SelectionFilters
{
    public class ElementInLinkSelectionFilter<T> : ISelectionFilter where T : Element
    {
        private readonly Document doc;

        public ElementInLinkSelectionFilter(Document doc)
        {
            this.doc = doc;
        }

        public Document LinkedDocument { get; private set; }

        public bool LastCheckedWasFromLink => LinkedDocument != null;

        /// <summary>
        /// Every element passes here; the type test happens in AllowReference.
        /// </summary>
        public bool AllowElement(Element e) => true;

        public bool AllowReference(Reference r, XYZ p)
        {
            // Reset on each call, so LinkedDocument and LastCheckedWasFromLink describe only the
            // most recent reference.
            LinkedDocument = null;
            Element el = doc.GetElement(r);
            if (el is RevitLinkInstance ri)
            {
                LinkedDocument = ri.GetLinkDocument();
                el = LinkedDocument.GetElement(r.LinkedElementId);
            }

            return el is T;
        }
    }
}
