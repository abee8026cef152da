// Stand-in for the host (Revit API): a workset, known by its id.
namespace Autodesk.Revit.DB
{
    public class Workset
    {
        public Workset(WorksetId id)
        {
            Id = id;
        }

        public WorksetId Id { get; }
    }
}
