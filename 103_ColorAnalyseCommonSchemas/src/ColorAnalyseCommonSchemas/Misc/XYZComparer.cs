/*
 * Treats two Revit points as equal when their distance is below a tolerance (0.00001 by default);
 * a null on either side never matches.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ColorAnalyseCommonSchemas.Misc
{
    public class XYZComparer : IEqualityComparer<XYZ>
    {
        private readonly double _tolerance;

        public XYZComparer(double tolerance = 0.00001)
        {
            _tolerance = tolerance;
        }

        public bool Equals(XYZ x, XYZ y)
        {
            if (x == null || y == null)
            {
                return false;
            }

            return x.DistanceTo(y) < _tolerance;
        }

        public int GetHashCode(XYZ obj)
        {
            // A constant hash makes hashed collections compare every pair through Equals, since
            // points within tolerance could otherwise land in different buckets.
            return 1;
        }
    }
}
