// Stand-in for the host (Revit API): the systems of units a project's units start from.
namespace Autodesk.Revit.DB
{
    public enum UnitSystem
    {
        Imperial,
        Metric
    }
}
