// Stand-in for the host (Revit API): the table of a table view, by section.
namespace Autodesk.Revit.DB
{
    public class TableData
    {
        private readonly ViewSchedule _schedule;

        internal TableData(ViewSchedule schedule)
        {
            _schedule = schedule;
        }

        public TableSectionData GetSectionData(SectionType sectionType) => new TableSectionData(_schedule);
    }
}
