/*
 * Equality comparer for (point, double) tuples. Two tuples count as equal when their doubles
 * differ by less than the tolerance given to the constructor. The points are ignored.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS
{
    /// <summary>
    /// Класс для сближения значений double до заданной степени точности delta
    /// </summary>
    internal class ClosenessComparer : IEqualityComparer<(XYZ, double)>
    {
        private readonly double _delta;

        public ClosenessComparer(double delta)
        {
            _delta = delta;
        }

        public bool Equals((XYZ, double) x, (XYZ, double) y)
        {
            var delta = Math.Abs(x.Item2 - y.Item2);
            var complies = delta < _delta;

            return complies;
        }

        public int GetHashCode((XYZ, double) obj)
        {
            const double decryptor = 1e-4;

            // Hashes the double in steps of 1e-4, so 0.12345 gives 1234.
            return (int) (obj.Item2 / decryptor);
        }
    }
}
