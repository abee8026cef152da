/*
 * Equality comparer that treats two lines as equal when their endpoints match in the same or
 * reversed order, checked with GeometryHelpers.AreEqualIn3D and the argument 5.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ShapeByTopography
{
    public class LineComparer : IEqualityComparer<Line>
    {
        public bool Equals(Line l1, Line l2)
        {
            bool res;

            if (GeometryHelpers.AreEqualIn3D(l1.GetEndPoint(0), l2.GetEndPoint(0), 5) &&
                GeometryHelpers.AreEqualIn3D(l1.GetEndPoint(1), l2.GetEndPoint(1), 5))
            {
                res = true;
            }
            else if (
                GeometryHelpers.AreEqualIn3D(l1.GetEndPoint(0), l2.GetEndPoint(1), 5) &&
                GeometryHelpers.AreEqualIn3D(l1.GetEndPoint(1), l2.GetEndPoint(0), 5))
            {
                res = true;
            }
            else
            {
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Every line hashes to 0, so hashed collections fall back on Equals for every pair, which
        /// lets reversed lines still match.
        /// </summary>
        public int GetHashCode(Line product)
        {
            return 0;
        }
    }
}
