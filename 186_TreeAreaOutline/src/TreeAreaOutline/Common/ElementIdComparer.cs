/*
 * Equality comparer for ElementId that treats two ids as equal when Compare returns zero and
 * hashes each id with its own hash code.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace TreeAreaOutline.Common
{
    public class ElementIdComparer : IEqualityComparer<ElementId>
    {
        public bool Equals(ElementId x, ElementId y)
        {
            bool result = x.Compare(y) == 0;
            return result;
        }

        public int GetHashCode(ElementId obj)
        {
            int hashCode = obj.GetHashCode();
            return hashCode;
        }
    }
}
