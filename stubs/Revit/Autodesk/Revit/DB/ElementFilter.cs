// Stand-in for the host (Revit API): a filter that an element passes or not.
namespace Autodesk.Revit.DB
{
    public abstract class ElementFilter
    {
        public bool Inverted { get; protected set; }

        public bool IsValidObject => true;

        public bool PassesFilter(Element element) => Passes(element) != Inverted;

        protected abstract bool Passes(Element element);
    }
}
