// Stand-in for the host (Revit API): the kind of view a direct shape's geometry is meant for.
namespace Autodesk.Revit.DB
{
    public enum DirectShapeTargetViewType
    {
        Default = 0,
        PlanOrSection = 1,
        AnalyticalOnly = 2
    }
}
