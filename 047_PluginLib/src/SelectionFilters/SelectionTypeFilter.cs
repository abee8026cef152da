/*
 * Pick filter that accepts an element only when its exact runtime type is one of the types listed
 * at construction, resolving references in the given document.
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
        private readonly Document       doc;
        private readonly List<Type>     types;

        public SelectionTypeFilter(Document doc,params Type[] types)
        
        {
            this.doc = doc;
            this.types = types.ToList();
        }

        /// <summary>
        /// Exact match: a listed base class does not admit its derived classes, unlike
        /// SelectionClassFilter; with no types given nothing passes.
        /// </summary>
        public bool AllowElement(Element elem)
        {
            if (types.Contains(elem.GetType()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            var el = reference.GetElement(doc);
            var r = AllowElement(el);
            return r;
        }
    }
}
