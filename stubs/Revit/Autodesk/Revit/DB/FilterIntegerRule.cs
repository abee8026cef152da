// Stand-in for the host (Revit API): a rule on an integer parameter's value.
namespace Autodesk.Revit.DB
{
    public class FilterIntegerRule : FilterRule
    {
        private readonly FilterNumericRuleEvaluator _evaluator;
        private readonly ParameterValueProvider _valueProvider;
        private readonly int _ruleValue;

        public FilterIntegerRule(ParameterValueProvider valueProvider, FilterNumericRuleEvaluator evaluator, int ruleValue)
        {
            _valueProvider = valueProvider;
            _evaluator = evaluator;
            _ruleValue = ruleValue;
        }

        internal override bool Matches(Element element)
        {
            var parameter = element.get_Parameter((BuiltInParameter)_valueProvider.Parameter.Value);
            return parameter != null && _evaluator.Evaluate(parameter.AsInteger(), _ruleValue);
        }
    }
}
