// Stand-in for the host (Revit API): where a piece of a curve runs along it, by the parameters of its ends.
namespace Autodesk.Revit.DB
{
    public struct CurveExtents
    {
        public CurveExtents(double startParameter, double endParameter)
        {
            StartParameter = startParameter;
            EndParameter = endParameter;
        }

        public double EndParameter { get; }

        public double StartParameter { get; }
    }
}
