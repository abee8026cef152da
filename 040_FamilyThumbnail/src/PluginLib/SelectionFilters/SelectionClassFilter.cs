/*
 * Selection filter accepting any element assignable to T, including subclasses; references are
 * resolved in the stored document and then checked the same way as elements.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using PluginLib.Utils;

namespace PluginLib.SelectionFilters
{
    public class SelectionClassFilter<T> : ISelectionFilter
    {
        private readonly Document _doc;
        public SelectionClassFilter(Document doc)
        {
            _doc = doc;
        }

        public bool AllowElement(Element elem)
        {
            if (elem is T)
                return true;

            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            Element el = reference.GetElement(_doc);
            return AllowElement(el);
        }
    }
}
