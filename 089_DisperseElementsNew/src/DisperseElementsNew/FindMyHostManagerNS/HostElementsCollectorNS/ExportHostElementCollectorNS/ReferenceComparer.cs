/*
 * Treats references as equal when both element id and linked element id match; two nulls are
 * equal.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace DisperseElementsNew.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS
{
    public class ReferenceComparer : IEqualityComparer<Reference>
    {
        public bool Equals(Reference x, Reference y)
        {
            if (x == null && y == null)
                return true;

            if (x == null || y == null)
                return false;

            return x.ElementId.Equals(y.ElementId) && x.LinkedElementId.Equals(y.LinkedElementId);
        }

        public int GetHashCode(Reference reference)
        {
            // Equal pairs give equal sums. For example, (10, 5) and (5, 10) both hash to 15 but
            // compare unequal.
            var hashCode = reference.ElementId.IntegerValue + reference.LinkedElementId.IntegerValue;
            return hashCode;
        }
    }
}
