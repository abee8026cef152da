/*
 * Subtracts one point sequence from another using a distance tolerance.
 */
using Autodesk.Revit.DB;

using System.Collections.Generic;

namespace CurbRampCreator.Common {
    /// <summary>
    /// There are no such functions in the API
    /// </summary>
    public static class ListXYZComparer {
        /// <summary>
        /// Keeps main-list points in order, repeats included, and drops each one that is within
        /// tolerance of any except-list point. For example, with tolerance 0.01, (0.005,0,0)
        /// removes (0,0,0). Costs main×except comparisons.
        /// </summary>
        public static IEnumerable<XYZ> ExceptWithTolerance(this IEnumerable<XYZ> mainList, IEnumerable<XYZ> exceptList, double tolerance) {
            var resultList = new List<XYZ>();
            foreach (var onePointInMainList in mainList) {
                bool needExclude = false;
                foreach (var onePointInExceptList in exceptList) {
                    var isEqual = onePointInMainList.IsAlmostEqualTo(onePointInExceptList, tolerance);
                    if (isEqual) {
                        needExclude = true;
                        break;
                    }
                }
                if (!needExclude)
                    resultList.Add(onePointInMainList);
            }
            return resultList;
        }
    }
}
