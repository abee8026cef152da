// Stand-in for the host (Revit API): makes filter rules on parameter values.
namespace Autodesk.Revit.DB
{
    public static class ParameterFilterRuleFactory
    {
        public static FilterRule CreateBeginsWithRule(ElementId parameter, string value) =>
            new FilterStringRule(parameter, actual => actual.StartsWith(value, System.StringComparison.OrdinalIgnoreCase));

        public static FilterRule CreateBeginsWithRule(ElementId parameter, string value, bool caseSensitive) =>
            new FilterStringRule(parameter, actual => actual.StartsWith(value, caseSensitive ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase));

        public static FilterRule CreateContainsRule(ElementId parameter, string value) =>
            new FilterStringRule(parameter, actual => actual.IndexOf(value, System.StringComparison.OrdinalIgnoreCase) >= 0);

        public static FilterRule CreateEqualsRule(ElementId parameter, ElementId value) => new FilterElementIdRule(parameter, value);

        public static FilterRule CreateEqualsRule(ElementId parameter, int value) => new FilterIntegerRule(new ParameterValueProvider(parameter), new FilterNumericEquals(), value);

        public static FilterRule CreateEqualsRule(ElementId parameter, string value) =>
            new FilterStringRule(parameter, actual => string.Equals(actual, value, System.StringComparison.OrdinalIgnoreCase));
    }
}
