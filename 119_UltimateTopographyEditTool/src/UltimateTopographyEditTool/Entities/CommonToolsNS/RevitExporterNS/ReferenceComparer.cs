/*
 * Treats references as equal when both their element id and linked element id match, whatever
 * geometry inside the element they point to; two nulls count as equal. The hash sums the two id
 * values, so equal references always hash alike; for example, ids 10 and 5 give 15, the same as 5
 * and 10.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS
{
    public class ReferenceComparer
        : IEqualityComparer<Reference>
    {
        public ReferenceComparer()
        {
        }


        public bool Equals(Reference x, Reference y)
        {
            if (x is null &&
                y is null)
            {
                return true;
            }

            if (x is null ||
                y is null)
            {
                return false;
            }

            return x.ElementId.Equals(y.ElementId) &&
                   x.LinkedElementId.Equals(y.LinkedElementId);
        }


        public int GetHashCode(Reference reference)
        {
            return (int)(reference.ElementId.Value +
                         reference.LinkedElementId.Value);
        }
    }
}
