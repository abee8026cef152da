// Stand-in for the host (Revit API): a field (column) of a schedule.
namespace Autodesk.Revit.DB
{
    public class ScheduleField
    {
        private readonly ScheduleDefinition _definition;

        internal ScheduleField(ScheduleDefinition definition, ScheduleFieldId fieldId, ElementId parameterId)
        {
            _definition = definition;
            FieldId = fieldId;
            ParameterId = parameterId;
        }

        public string ColumnHeading { get; set; }

        public ScheduleFieldDisplayType DisplayType { get; set; } = ScheduleFieldDisplayType.Standard;

        public ScheduleFieldId FieldId { get; }

        /// <summary>The field's place in the schedule's field order.</summary>
        public int FieldIndex => _definition.IndexOf(this);

        public bool IsHidden { get; set; }

        public ElementId ParameterId { get; }
    }
}
