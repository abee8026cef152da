/*
 * Compares point lists element by element within Revit's tolerance, and gives a hash built from
 * their exact coordinates.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace FilledRegionMy.Entities.Geometry.CurveFunctions
{
    public class PointListEqualityComparer : IEqualityComparer<List<XYZ>>
    {
        public PointListEqualityComparer()
        {
        }

        /// <summary>
        /// Проверка на равенство для List<XYZ> для сравнения в линейно связных 
        /// </summary>
        public bool Equals(List<XYZ> list1, List<XYZ> list2)
        {
            // Lists of different length are never equal; this check also keeps list2[i] in range
            // in the loop below.
            var list1ContainsAllItemsOfList2AndReverse = list1.Count == list2.Count;
            if (!list1ContainsAllItemsOfList2AndReverse)
            {
                return false;
            }

            // Order matters: [A, B] against [B, A] fails at index 0 when A and B are apart.
            for (int i = 0; i < list1.Count; i++)
            {
                var pointIsNotEven = !list1[i].IsAlmostEqualTo(list2[i]);
                if (pointIsNotEven)
                {
                    return false;
                }
            }
            return true;
        }

        public int GetHashCode(List<XYZ> list)
        {
                // Combines the exact X, Y and Z hashes in sequence with the 17/31 scheme, so the
                // same points in another order usually hash differently.
                int hash = 17;

                foreach (XYZ foo in list)
                {
                    hash = hash * 31 + foo.X.GetHashCode();
                    hash = hash * 31 + foo.Y.GetHashCode();
                    hash = hash * 31 + foo.Z.GetHashCode();
                }
                return hash;
        }
    }
}
