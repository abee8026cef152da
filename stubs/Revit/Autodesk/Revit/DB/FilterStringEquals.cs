// Stand-in for the host (Revit API): a string rule's test for equal text (without regard to case, as the host's rules are by default).
namespace Autodesk.Revit.DB
{
    public class FilterStringEquals : FilterStringRuleEvaluator
    {
        internal override bool Evaluate(string actual, string ruleString) => string.Equals(actual, ruleString, System.StringComparison.OrdinalIgnoreCase);
    }
}
