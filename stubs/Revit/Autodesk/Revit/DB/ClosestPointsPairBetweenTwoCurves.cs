// Stand-in for the host (Revit API): one pair of closest points between two curves.
namespace Autodesk.Revit.DB
{
    public class ClosestPointsPairBetweenTwoCurves
    {
        /// <summary>The distance between the two points.</summary>
        public double Distance { get; set; }

        public XYZ XYZPointOnFirstCurve { get; set; }

        public XYZ XYZPointOnSecondCurve { get; set; }
    }
}
