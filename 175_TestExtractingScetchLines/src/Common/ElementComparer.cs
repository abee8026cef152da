/*
 * Treats two Revit elements as equal when their ElementIds match, so hashing and deduplication go
 * by id rather than object reference.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace TestExtractingScetchLines.Common
{
    internal class ElementComparer : IEqualityComparer<Element>
    {
        public bool Equals(Element x, Element y)
        {
            // A null never equals anything, not even another null.
            if (x == null || y == null) return false;
            return x.Id.Equals(y.Id);
        }

        public int GetHashCode(Element obj)
        {
            return (int)obj.Id.Value;
        }
    }
}
