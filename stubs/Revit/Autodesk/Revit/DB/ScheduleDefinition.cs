// Stand-in for the host (Revit API): the fields, filters and sorting of a schedule.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ScheduleDefinition
    {
        private readonly ViewSchedule _schedule;
        private readonly List<ScheduleField> _fields = new List<ScheduleField>();
        private List<ScheduleFilter> _filters = new List<ScheduleFilter>();
        private List<ScheduleSortGroupField> _sortGroupFields = new List<ScheduleSortGroupField>();
        private int _nextFieldId;

        internal ScheduleDefinition(ViewSchedule schedule, ElementId categoryId)
        {
            _schedule = schedule;
            CategoryId = categoryId;
        }

        public ScheduleField AddField(SchedulableField schedulableField) => InsertField(schedulableField, _fields.Count);

        public void AddFilter(ScheduleFilter filter) => _filters.Add(filter);

        public void AddSortGroupField(ScheduleSortGroupField sortGroupField) => _sortGroupFields.Add(sortGroupField);

        public ElementId CategoryId { get; }

        public ScheduleField GetField(ScheduleFieldId fieldId) => _fields.First(f => f.FieldId.Equals(fieldId));

        public IList<ScheduleFieldId> GetFieldOrder() => _fields.Select(f => f.FieldId).ToList();

        public IList<ScheduleFilter> GetFilters() => _filters.ToList();

        /// <summary>The document's shared parameters can be scheduled.</summary>
        public IList<SchedulableField> GetSchedulableFields() =>
            _schedule.Document.Elements.OfType<SharedParameterElement>().Select(p => new SchedulableField(p.Id)).ToList();

        /// <summary>Copies of the sort and group fields: a change reaches the schedule through SetSortGroupFields.</summary>
        public IList<ScheduleSortGroupField> GetSortGroupFields() =>
            _sortGroupFields.Select(f => new ScheduleSortGroupField(f.FieldId) { ShowFooter = f.ShowFooter }).ToList();

        internal int IndexOf(ScheduleField field) => _fields.IndexOf(field);

        public ScheduleField InsertField(SchedulableField schedulableField, int index)
        {
            var name = _schedule.Document.GetElement(schedulableField.ParameterId)?.Name ?? string.Empty;
            var field = new ScheduleField(this, new ScheduleFieldId(_nextFieldId++), schedulableField.ParameterId) { ColumnHeading = name };
            _fields.Insert(index, field);
            return field;
        }

        public bool IsItemized { get; set; } = true;

        public void RemoveField(ScheduleFieldId fieldId)
        {
            _fields.RemoveAll(f => f.FieldId.Equals(fieldId));
            _filters.RemoveAll(f => f.FieldId.Equals(fieldId));
            _sortGroupFields.RemoveAll(f => f.FieldId.Equals(fieldId));
        }

        public void SetFilters(IList<ScheduleFilter> filters) => _filters = filters.ToList();

        public void SetSortGroupFields(IList<ScheduleSortGroupField> sortGroupFields) => _sortGroupFields = sortGroupFields.ToList();

        public bool ShowGrandTotal { get; set; }
    }
}
