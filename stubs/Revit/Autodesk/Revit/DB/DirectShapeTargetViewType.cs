// Stand-in for the host (Revit API): the kinds of view a direct shape's geometry is for.
namespace Autodesk.Revit.DB
{
    public enum DirectShapeTargetViewType
    {
        Default,
        Plan
    }
}
