// Stand-in for the host (Revit API): how an element stands in the phase of a view.
namespace Autodesk.Revit.DB
{
    public enum ElementOnPhaseStatus
    {
        None,
        Past,
        Existing,
        Demolished,
        New,
        Future,
        Temporary
    }
}
