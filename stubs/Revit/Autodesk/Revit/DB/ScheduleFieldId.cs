// Stand-in for the host (Revit API): the id of a field within its schedule.
namespace Autodesk.Revit.DB
{
    public class ScheduleFieldId
    {
        public ScheduleFieldId(int id)
        {
            IntegerValue = id;
        }

        public override bool Equals(object obj) => obj is ScheduleFieldId other && other.IntegerValue == IntegerValue;

        public override int GetHashCode() => IntegerValue;

        public int IntegerValue { get; }
    }
}
