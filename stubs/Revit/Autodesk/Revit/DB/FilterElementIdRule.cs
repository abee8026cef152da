// Stand-in for the host (Revit API): a rule that an element-id parameter equals a value (ID_PARAM: the element's own id).
namespace Autodesk.Revit.DB
{
    public class FilterElementIdRule : FilterRule
    {
        private readonly ElementId _parameterId;
        private readonly ElementId _value;
        private readonly FilterNumericRuleEvaluator _evaluator;

        public FilterElementIdRule(ParameterValueProvider valueProvider, FilterNumericRuleEvaluator evaluator, ElementId ruleValue)
            : this(valueProvider.Parameter, ruleValue)
        {
            _evaluator = evaluator;
        }

        internal FilterElementIdRule(ElementId parameterId, ElementId value)
        {
            _parameterId = parameterId;
            _value = value;
        }

        internal override bool Matches(Element element)
        {
            ElementId actual = _parameterId.Value == (long)BuiltInParameter.ID_PARAM
                ? element.Id
                : element.get_Parameter((BuiltInParameter)_parameterId.Value)?.AsElementId();
            return actual != null && (_evaluator?.Evaluate(actual.Value, _value.Value) ?? actual.Value == _value.Value);
        }
    }
}
