// Stand-in for the host (Revit API): the kinds of schedule filters.
namespace Autodesk.Revit.DB
{
    public enum ScheduleFilterType
    {
        Equal = 2,
        HasParameter = 14,
    }
}
