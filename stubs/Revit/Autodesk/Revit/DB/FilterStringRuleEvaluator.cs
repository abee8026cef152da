// Stand-in for the host (Revit API): how a string rule compares a parameter's text with the rule's.
namespace Autodesk.Revit.DB
{
    public abstract class FilterStringRuleEvaluator
    {
        internal abstract bool Evaluate(string actual, string ruleString);
    }
}
