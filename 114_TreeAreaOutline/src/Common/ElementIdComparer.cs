/*
 * Equality comparer for ElementId that treats two ids as equal when Compare returns zero and
 * hashes each with its own GetHashCode.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace TreeAreaOutline.Common
{
    public class ElementIdComparer : IEqualityComparer<ElementId>
    {
        public ElementIdComparer() { }

        public bool Equals(ElementId x, ElementId y)
        {
            bool res = x.Compare(y) == 0;
            return res;
        }

        public int GetHashCode(ElementId obj)
        {
            int res = obj.GetHashCode();
            return res;
        }
    }
}
