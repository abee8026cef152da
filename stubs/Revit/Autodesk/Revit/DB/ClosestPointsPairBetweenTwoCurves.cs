// Stand-in for the host (Revit API): one pair of closest points between two curves.
namespace Autodesk.Revit.DB
{
    public class ClosestPointsPairBetweenTwoCurves
    {
        public XYZ XYZPointOnFirstCurve { get; set; }
    }
}
