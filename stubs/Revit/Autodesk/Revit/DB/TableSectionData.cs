// Stand-in for the host (Revit API): the body of a schedule's table: a row of column headings, then one row per listed element; one column per shown field.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class TableSectionData
    {
        private readonly ViewSchedule _schedule;
        private readonly IList<ScheduleField> _columns;
        private readonly IList<Element> _rows;

        internal TableSectionData(ViewSchedule schedule)
        {
            _schedule = schedule;
            _columns = schedule.Definition.GetFieldOrder().Select(schedule.Definition.GetField).Where(f => !f.IsHidden).ToList();
            _rows = schedule.Rows();
        }

        public int FirstColumnNumber => 0;

        public int FirstRowNumber => 0;

        public string GetCellText(int row, int column) =>
            row == 0 ? _columns[column].ColumnHeading : _schedule.CellText(_columns[column], _rows[row - 1]);

        /// <summary>The width a column was given, or 100 pixels.</summary>
        public int GetColumnWidthInPixels(int column) => _schedule.BodyColumnWidths.TryGetValue(column, out var width) ? width : 100;

        public TableCellStyle GetTableCellStyle(int row, int column) => new TableCellStyle();

        public int LastColumnNumber => _columns.Count - 1;

        public int LastRowNumber => _rows.Count;

        public void SetColumnWidthInPixels(int column, int widthInPixels) => _schedule.BodyColumnWidths[column] = widthInPixels;
    }
}
