// Stand-in for the host (Revit API): a rule that an integer parameter equals a value.
namespace Autodesk.Revit.DB
{
    public class FilterIntegerRule : FilterRule
    {
        private readonly ElementId _parameterId;
        private readonly int _value;

        internal FilterIntegerRule(ElementId parameterId, int value)
        {
            _parameterId = parameterId;
            _value = value;
        }

        internal override bool Matches(Element element)
        {
            var parameter = element.get_Parameter((BuiltInParameter)_parameterId.Value);
            return parameter != null && parameter.HasValue && parameter.AsInteger() == _value;
        }
    }
}
