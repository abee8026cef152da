/*
 * Treats two doubles as equal when they differ by strictly less than the tolerance; with a
 * tolerance of 0.01, 1.0 and 1.005 match but 1.0 and 1.01 don't.
 */
using System.Collections.Generic;

namespace InsertCivilData.Common
{
    internal class DoubleComparer : IEqualityComparer<double>
    {
        private readonly double _tolerance;

        public DoubleComparer(double tolerance)
        {
            _tolerance = tolerance;
        }

        public bool Equals(double x, double y)
            => System.Math.Abs(x - y) < _tolerance;

        public int GetHashCode(double obj)
            => System.Convert.ToInt32(obj);
    }
}
