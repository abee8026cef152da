// Stand-in for the host (Revit API): a pipe drawn along a curve.
namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : MEPCurve
    {
    }
}
