// Stand-in for the host (Revit API): a numeric rule met by an equal value.
namespace Autodesk.Revit.DB
{
    public class FilterNumericEquals : FilterNumericRuleEvaluator
    {
        internal override bool Evaluate(double value, double ruleValue) => value == ruleValue;
    }
}
