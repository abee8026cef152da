// Stand-in for the host (Revit API): a schedule view; its table lists the elements of its category that pass its filters.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ViewSchedule : TableView
    {
        /// <summary>Stand-in only: the widths set on the body's columns, by column number.</summary>
        internal readonly Dictionary<int, int> BodyColumnWidths = new Dictionary<int, int>();

        public static ViewSchedule CreateSchedule(Document document, ElementId categoryId)
        {
            var category = Category.GetCategory(document, categoryId);
            var schedule = new ViewSchedule { Name = category == null ? "Multi-Category Schedule" : category.Name + " Schedule" };
            schedule.Definition = new ScheduleDefinition(schedule, categoryId);
            return document.AddElement(schedule);
        }

        public ScheduleDefinition Definition { get; private set; }

        public TableData GetTableData() => new TableData(this);

        /// <summary>The table is read anew from the document each time; nothing is kept to refresh.</summary>
        public void RefreshData()
        {
        }

        /// <summary>Stand-in only: the elements the table lists.</summary>
        internal IList<Element> Rows() => Document.Elements
            .Where(e => !(e is ElementType) && e.Category != null)
            .Where(e => Definition.CategoryId.Equals(ElementId.InvalidElementId) ? e.Category.AllowsBoundParameters : e.Category.Id.Equals(Definition.CategoryId))
            .Where(e => Definition.GetFilters().All(f => f.Passes(this, e)))
            .ToList();

        /// <summary>Stand-in only: an element's value in a field, as the table shows it.</summary>
        internal string CellText(ScheduleField field, Element element)
        {
            var shared = Document.GetElement(field.ParameterId) as SharedParameterElement;
            var parameter = shared == null ? null : element.get_Parameter(shared.GuidValue);
            return parameter?.AsString() ?? parameter?.AsValueString() ?? string.Empty;
        }
    }
}
