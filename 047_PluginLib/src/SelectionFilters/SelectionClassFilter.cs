/*
 * Pick filter that accepts elements assignable to T, subclasses included, resolving picked
 * references through the document given to the constructor.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using PluginLib.Utils;

namespace PluginLib.SelectionFilters
{
    public class SelectionClassFilter<T> : ISelectionFilter
    {
        private readonly Document doc;

        public SelectionClassFilter(Document doc)
        {
            this.doc = doc;
        }

        public bool AllowElement(Element elem)
        {
            if (elem is T)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Resolves the reference in doc and applies the same type test as AllowElement.
        /// </summary>
        public bool AllowReference(Reference reference, XYZ position)
        {
            var el = reference.GetElement(doc);
            var r = AllowElement(el);
            return r;
        }
    }
}
