/*
 * Decides whether two point lists hold the same points within Revit's default tolerance, ignoring
 * order: the counts must match and every point of each list needs an almost-equal point in the
 * other.
 */
using Autodesk.Revit.DB;


using System.Collections.Generic;
using System.Linq;

namespace FilledRegionMy.Common
{
    /// <summary>
    /// Сравнение списков XYZ друг с другом
    /// </summary>
    public static class XYZListComparer
    {
        public static bool Compare(List<XYZ> firstList, List<XYZ> secondList)
        {
            if(firstList.Count != secondList.Count)
            {
                return false;
            }

            foreach (var point in firstList)
            {
                var has = secondList.Any(x => x.IsAlmostEqualTo(point));
                if(has == false)
                {

                    return false;
                }
            }

            // Points are not paired one to one, so [A, A, B] and [A, B, B] compare equal.
            foreach (var point in secondList)
            {
                if(firstList.Any(x => x.IsAlmostEqualTo(point)) == false)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
