/*
 * Treats two references as equal when both the element id and the linked element id match, and two
 * nulls as equal. The hash adds both id values and truncates the sum to int, so equal references
 * hash alike.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS
{
    public class ReferenceComparer : IEqualityComparer<Reference>
    {
        public bool Equals(Reference x, Reference y)
        {
            if(x is null && y is null)
                return true;

            if (x is null || y is null)
                return false;

            if (x.ElementId.Equals(y.ElementId))
                return x.LinkedElementId.Equals(y.LinkedElementId);
            return false;
        }
        public int GetHashCode(Reference reference)
        {
            return (int)(reference.ElementId.Value + reference.LinkedElementId.Value);
        }
    }
}
