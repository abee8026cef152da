using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums
{
    /// <summary>
    /// Points closer than the tolerance are the same point.
    /// </summary>
    public class PointDistanceComparer : IEqualityComparer<XYZ>
    {
        private readonly double _tolerance;

        public PointDistanceComparer(double tolerance)
        {
            _tolerance = tolerance;
        }

        public bool Equals(XYZ x, XYZ y)
        {
            return x.DistanceTo(y) < _tolerance;
        }

        /// <summary>
        /// One hash for all points: nearness has no hash, so every pair is compared.
        /// </summary>
        public int GetHashCode(XYZ obj)
        {
            return 0;
        }
    }
}
