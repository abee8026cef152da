/*
 * Orders Revit ElementIds. Equal ids give 0, a null id sorts before any other, and otherwise the
 * ElementId greater and less operators decide.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal sealed class ElementIdComparer: IComparer<ElementId>
{
    public int Compare(ElementId x, ElementId y)
    {
        return x == y ? 0 : x == null ? -1 : y == null ? 1 : x > y ? 1 : x < y ? -1 : 0;
    }
}
