// Stand-in for the host (Revit API): a point where two curves meet.
namespace Autodesk.Revit.DB
{
    public class CurveOverlapPoint
    {
        public CurveOverlapPoint(XYZ point)
        {
            Point = point;
        }

        public XYZ Point { get; }
    }
}
