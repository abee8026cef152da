using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class CategoryIdComparer : IEqualityComparer<Category>
{
    /// <summary>
    /// Two nulls count as equal and a single null as unequal; only the ids are compared.
    /// </summary>
    public bool Equals(Category x, Category y)
    {
        if (x == null && y == null)
        {
            return true;
        }

        if (x == null || y == null)
        {
            return false;
        }

        return x.Id.Equals(y.Id);
    }

    /// <summary>
    /// Hash uses only the id, in line with Equals; a null category is not handled here.
    /// </summary>
    public int GetHashCode(Category category)
    {
        return category.Id.GetHashCode();
    }
}
