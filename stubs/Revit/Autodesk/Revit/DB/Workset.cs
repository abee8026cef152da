// Stand-in for the host (Revit API): a workset of a workshared document, with its id, name and kind.
namespace Autodesk.Revit.DB
{
    public class Workset
    {
        public Workset(WorksetId id, string name, WorksetKind kind)
        {
            Id = id;
            Name = name;
            Kind = kind;
        }

        public WorksetId Id { get; }

        public WorksetKind Kind { get; }

        public string Name { get; }
    }
}
