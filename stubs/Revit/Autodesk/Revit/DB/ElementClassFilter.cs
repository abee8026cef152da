// Stand-in for the host (Revit API): passes the elements of one class (or its subclasses).
using System;

namespace Autodesk.Revit.DB
{
    public class ElementClassFilter : ElementFilter
    {
        private readonly Type _type;

        public ElementClassFilter(Type type) : this(type, false) { }

        public ElementClassFilter(Type type, bool inverted)
        {
            _type = type;
            Inverted = inverted;
        }

        protected override bool Passes(Element element) => _type.IsInstanceOfType(element);
    }
}
