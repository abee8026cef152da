// Stand-in for the host (Revit API): how a numeric rule compares a parameter's value with its own.
namespace Autodesk.Revit.DB
{
    public abstract class FilterNumericRuleEvaluator
    {
        /// <summary>Stand-in only: whether the value meets the rule's value.</summary>
        internal abstract bool Evaluate(double value, double ruleValue);
    }
}
