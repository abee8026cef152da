/*
 * Selection filter accepting elements whose runtime type equals one of the given types exactly, so
 * subclasses are rejected; references are resolved in the stored document and then checked the
 * same way as elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using PluginLib.Utils;

namespace PluginLib.SelectionFilters
{
    public class SelectionTypeFilter : ISelectionFilter
    {
        private readonly Document _doc;
        private readonly List<Type> _types;
        public SelectionTypeFilter(Document doc, params Type[] types)
        {
            _doc = doc;
            _types = types.ToList();
        }

        public bool AllowElement(Element elem)
        {
            if (_types.Contains(elem.GetType()))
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
