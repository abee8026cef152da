// Stand-in for the host (Revit API): a point found on a curve, with its parameter and distance.
namespace Autodesk.Revit.DB
{
    public class IntersectionResult
    {
        public double Distance { get; set; }

        public double Parameter { get; set; }

        public UV UVPoint { get; set; }

        public XYZ XYZPoint { get; set; }
    }
}
