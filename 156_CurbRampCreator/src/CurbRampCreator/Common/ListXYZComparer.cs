using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CurbRampCreator.Common
{
    /// <summary>
    /// Compares and returns two points with a tolerance.
    /// </summary>
    public static class ListXYZComparer
    {
        /// <summary>
        /// Takes two list of points, compares both and returns unique points from the mainList.
        /// </summary>
        /// <param name="mainList">First List of XYZ points.</param>
        /// <param name="exceptList">Second List of XYZ points.</param>
        /// <param name="tolerance">Tolerance value used for the comparison.</param>
        /// <returns>Unique list of points from the first list.</returns>
        public static IEnumerable<XYZ> ExceptWithTolerance(
            this IEnumerable<XYZ> mainList,
            IEnumerable<XYZ> exceptList,
            double tolerance)
        {
            var uniqueList = new List<XYZ>();

            // foreach through main list
            foreach (var item in mainList)
            {
                var anyExists = false;

                // Compares each item against the whole except list, so the cost is the product of
                // the two sizes.
                foreach (var exceptItem in exceptList)
                {
                    // Two points count as the same when they are within tolerance, not only when
                    // exactly equal.
                    if (!item.IsAlmostEqualTo(exceptItem, tolerance)) continue;
                    anyExists = true;
                    break;
                }

                // Duplicates inside mainList itself are kept; only matches in exceptList are
                // removed.
                if (!anyExists)
                    uniqueList.Add(item);
            }

            return uniqueList;
        }
    }
}
