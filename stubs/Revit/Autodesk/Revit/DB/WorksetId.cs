// Stand-in for the host (Revit API): the id of a workset (a document without worksharing has none: InvalidWorksetId).
namespace Autodesk.Revit.DB
{
    public class WorksetId
    {
        public WorksetId(int id)
        {
            IntegerValue = id;
        }

        public override bool Equals(object obj) => obj is WorksetId other && other.IntegerValue == IntegerValue;

        public override int GetHashCode() => IntegerValue;

        public int IntegerValue { get; }

        public static WorksetId InvalidWorksetId { get; } = new WorksetId(-1);
    }
}
