// Stand-in for the host (Revit API): passes the elements of any of several classes (or their subclasses).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementMulticlassFilter : ElementFilter
    {
        private readonly List<Type> _types;

        public ElementMulticlassFilter(IList<Type> types)
        {
            _types = types.ToList();
        }

        /// <summary>An inverted filter passes the elements of none of the classes.</summary>
        public ElementMulticlassFilter(IList<Type> types, bool inverted) : this(types)
        {
            Inverted = inverted;
        }

        protected override bool Passes(Element element) => _types.Any(t => t.IsInstanceOfType(element));
    }
}
