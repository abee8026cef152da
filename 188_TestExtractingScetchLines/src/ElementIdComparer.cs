/*
 * Compares Revit elements by id and hashes by the id's integer value. A null on either side is
 * never equal.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal sealed class ElementIdComparer : IEqualityComparer<Element>
{
    public bool Equals(Element x, Element y)
    {
        if (x == null || y == null) return false;
        return x.Id.Equals(y.Id);
    }

    public int GetHashCode(Element element)
    {
        return element.Id.IntegerValue;
    }
}
