// Stand-in for the host (Revit API): the discipline a view shows its elements for.
namespace Autodesk.Revit.DB
{
    public enum ViewDiscipline
    {
        Architectural = 1,
        Structural = 2,
        Mechanical = 4,
        Electrical = 8,
        Plumbing = 4095,
        Coordination = 4096
    }
}
