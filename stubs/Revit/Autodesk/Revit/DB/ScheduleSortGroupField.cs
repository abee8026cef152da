// Stand-in for the host (Revit API): a field that a schedule sorts and groups by.
namespace Autodesk.Revit.DB
{
    public class ScheduleSortGroupField
    {
        public ScheduleSortGroupField(ScheduleFieldId fieldId)
        {
            FieldId = fieldId;
        }

        public ScheduleFieldId FieldId { get; set; }

        public bool ShowFooter { get; set; }
    }
}
