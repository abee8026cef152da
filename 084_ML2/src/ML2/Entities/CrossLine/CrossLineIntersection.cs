using Autodesk.Revit.DB;

namespace ML2.Entities.CrossLine
{
    /// <summary>
    /// One crossing of a contour model curve with the section line. Elevation is the Z of Point,
    /// and Parameter is the position on the contour curve.
    /// </summary>
    public class CrossLineIntersection
    {
        public CrossLineIntersection(ModelCurve isogypsum, double elevation, double parameter, XYZ point)
        {
            Isogypsum = isogypsum;
            Elevation = elevation;
            Parameter = parameter;
            Point = point;
        }

        public ModelCurve Isogypsum { get; set; }
        public double Elevation { get; set; }
        public double Parameter { get; set; }
        public XYZ Point { get; set; }
    }
}
