// Stand-in for the host (Revit API): a rule on a string parameter's value (compared without regard to case, as the host's rules are by default).
using System;

namespace Autodesk.Revit.DB
{
    public class FilterStringRule : FilterRule
    {
        private readonly ElementId _parameterId;
        private readonly Func<string, bool> _matches;

        public FilterStringRule(ParameterValueProvider valueProvider, FilterStringRuleEvaluator evaluator, string ruleString)
            : this(valueProvider.Parameter, actual => evaluator.Evaluate(actual, ruleString))
        {
        }

        internal FilterStringRule(ElementId parameterId, Func<string, bool> matches)
        {
            _parameterId = parameterId;
            _matches = matches;
        }

        internal override bool Matches(Element element)
        {
            string actual = element.get_Parameter((BuiltInParameter)_parameterId.Value)?.AsString();
            return actual != null && _matches(actual);
        }
    }
}
