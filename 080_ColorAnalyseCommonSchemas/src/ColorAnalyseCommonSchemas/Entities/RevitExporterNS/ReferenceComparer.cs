/*
 * Treats two References as equal when both their element id and their linked element id match, for
 * use in hashed collections.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ColorAnalyseCommonSchemas.Entities.RevitExporterNS
{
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
            return x.ElementId.Equals(y.ElementId) && x.LinkedElementId.Equals(y.LinkedElementId);
        }

        public int GetHashCode(Reference reference)
        {
            // Adds the two ids, so the pairs 5,7 and 7,5 share hash 12 and Equals then tells them
            // apart. Unlike Equals, this method throws on a null reference.
            return (int)(reference.ElementId.Value + reference.LinkedElementId.Value);
        }
    }
}
