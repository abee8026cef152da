using Autodesk.Revit.DB;


namespace UltimateTopographyEditTool.Common.Compareres
{
    /// <summary>
    /// Equality is distance-based within a tolerance, so it is not transitive: with tolerance 0.1,
    /// points 0.06 apart chain can match pairwise while the ends do not.
    /// </summary>
    public class XYZComparer :
        System.Collections.Generic.IEqualityComparer<XYZ>
    {
        private readonly double _tolerance;


        public XYZComparer(double tolerance)
        {
            _tolerance = tolerance;
        }


        public bool Equals(XYZ x, XYZ y)
        {
            if (x is null || y is null)
            {
                return false;
            }

            return x.DistanceTo(y) < _tolerance;
        }


        /// <summary>
        /// All points share one hash code, since tolerance-based equality cannot be split into
        /// coordinate cells without separating equal points.
        /// </summary>
        public int GetHashCode(XYZ obj)
        {
            return 0;
        }
    }
}
