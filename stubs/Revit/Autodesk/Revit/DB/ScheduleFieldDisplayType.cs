// Stand-in for the host (Revit API): how a schedule field shows its values.
namespace Autodesk.Revit.DB
{
    public enum ScheduleFieldDisplayType
    {
        Standard = 0,
        Totals = 1,
    }
}
