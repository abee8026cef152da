using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace AlignToSurface.Entities.Common.Comparers
{
    /// <summary>
    /// Points closer than the tolerance are equal.
    /// </summary>
    public class XYZComparer : IEqualityComparer<XYZ>
    {
        private readonly double _tolerance;

        public XYZComparer(double tolerance)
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

        /// <summary>
        /// One bucket for all points: near-equal points on either side of any grid would hash apart.
        /// </summary>
        public int GetHashCode(XYZ obj)
        {
            return 0;
        }
    }
}
