// Stand-in for the host (Revit API): the 3D path of a sweep, as loops of curves.
namespace Autodesk.Revit.DB
{
    public class Path3d : Element
    {
        public CurveArrArray AllCurveLoops { get; } = new CurveArrArray();
    }
}
