// The schedule's copy of the reference comparer that 103_ColorAnalyseCommonSchemas (and 041, 080, 089, 109) hold in their own namespaces;
// in the schedule's namespace, as a global delegate of the same name (052) would hide it.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PlantingAreaSchedule
{
    /// <summary>
    /// Treats two references as equal when both the host element id and the linked element id
    /// match. This lets a linked element be told apart from a host element with the same id.
    /// </summary>
    public class ReferenceComparer : IEqualityComparer<Reference>
    {
        public bool Equals(Reference x, Reference y)
        {
            if (x == null && y == null)
            {
                return true;
            }
            else if (x == null || y == null)
            {
                return false;
            }
            else if (x.ElementId.Equals(y.ElementId)
                && x.LinkedElementId.Equals(y.LinkedElementId))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public int GetHashCode(Reference reference)
        {
            // The hash is built from the same two ids that Equals compares, so equal references
            // always get equal hashes.
            return reference.ElementId.IntegerValue
                + reference.LinkedElementId.IntegerValue;
        }
    }
}
