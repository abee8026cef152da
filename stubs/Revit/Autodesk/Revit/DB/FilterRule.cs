// Stand-in for the host (Revit API): a rule that an element's parameter value must meet.
namespace Autodesk.Revit.DB
{
    public abstract class FilterRule
    {
        /// <summary>Stand-in only: whether the element meets the rule.</summary>
        internal abstract bool Matches(Element element);
    }
}
