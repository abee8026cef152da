// Stand-in for the host (Revit API): a point where two curves meet, with its parameters.
namespace Autodesk.Revit.DB
{
    public class CurveOverlapPoint
    {
        public CurveOverlapPoint(XYZ point, double firstParameter, double secondParameter)
        {
            Point = point;
            FirstParameter = firstParameter;
            SecondParameter = secondParameter;
        }

        public double FirstParameter { get; }

        public XYZ Point { get; }

        public double SecondParameter { get; }
    }
}
