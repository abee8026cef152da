// Stand-in for the host (Revit API): a kind of change an updater trigger listens to.
namespace Autodesk.Revit.DB
{
    public class ChangeType
    {
        internal ChangeType(string kind)
        {
            Kind = kind;
        }

        internal string Kind { get; }
    }
}
