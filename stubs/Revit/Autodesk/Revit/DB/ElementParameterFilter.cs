// Stand-in for the host (Revit API): passes the elements that meet a parameter rule.
namespace Autodesk.Revit.DB
{
    public class ElementParameterFilter : ElementFilter
    {
        private readonly FilterRule _rule;

        public ElementParameterFilter(FilterRule rule)
        {
            _rule = rule;
        }

        protected override bool Passes(Element element) => _rule.Matches(element);
    }
}
