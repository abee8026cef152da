/*
 * Tests whether two point lists hold the same points in any order, within XYZ.IsAlmostEqualTo
 * tolerance.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace FilledRegionMy.Common
{
    public static class XYZListComparer
    {
        public static bool Compare(List<XYZ> firstList, List<XYZ> secondList)
        {
            if (firstList.Count != secondList.Count)
            {
                return false;
            }

            // Both directions are checked, but how often a point repeats is not. For example, [A,
            // A, B] against [A, B, B] has equal counts and every point finds a partner, so the
            // result is true.
            foreach (XYZ point in firstList)
            {
                bool isExist = secondList.Any(p => p.IsAlmostEqualTo(point));
                if (!isExist)
                {
                    return false;
                }
            }
            foreach (XYZ point in secondList)
            {
                if (!firstList.Any(p => p.IsAlmostEqualTo(point)))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
