// Stand-in for the host (Revit API): a filter on a schedule's field; HasParameter keeps the elements that have the parameter, Equal those whose value is the given text.
namespace Autodesk.Revit.DB
{
    public class ScheduleFilter
    {
        private readonly string _value;

        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType)
        {
            FieldId = fieldId;
            FilterType = filterType;
        }

        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, string value)
            : this(fieldId, filterType)
        {
            _value = value;
        }

        public ScheduleFieldId FieldId { get; }

        public ScheduleFilterType FilterType { get; }

        /// <summary>Stand-in only: whether the schedule lists the element under this filter.</summary>
        internal bool Passes(ViewSchedule schedule, Element element)
        {
            var field = schedule.Definition.GetField(FieldId);
            var shared = schedule.Document.GetElement(field.ParameterId) as SharedParameterElement;
            var parameter = shared == null ? null : element.get_Parameter(shared.GuidValue);
            return FilterType == ScheduleFilterType.HasParameter ? parameter != null : schedule.CellText(field, element) == _value;
        }
    }
}
