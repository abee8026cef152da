// Stand-in for the host (Revit API): a sweep profile made of curve loops.
namespace Autodesk.Revit.DB
{
    public class CurveLoopsProfile : SweepProfile
    {
        public CurveArrArray Profile { get; set; }
    }
}
