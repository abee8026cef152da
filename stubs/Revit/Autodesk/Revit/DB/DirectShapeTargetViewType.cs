// Stand-in for the host (Revit API): the views a direct shape is shown in.
namespace Autodesk.Revit.DB
{
    public enum DirectShapeTargetViewType
    {
        Default,
        Plan,
        DraftingView,
        PlanOrSection,
        AnalyticalOnly,
        Elevation
    }
}
