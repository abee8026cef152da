// Stand-in for the host (Revit API): the planes of a plan view's range.
namespace Autodesk.Revit.DB
{
    public enum PlanViewPlane
    {
        TopClipPlane = 0,
        CutPlane = 1,
        BottomClipPlane = 2,
        UnderlayBottom = 3,
        ViewDepthPlane = 4
    }
}
