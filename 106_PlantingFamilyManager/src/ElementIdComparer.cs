namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal sealed class ElementIdComparer : IComparer<ElementId>
{
/// <summary>
/// Nulls sort first; two nulls, or equal ids, compare as 0 before any CompareTo call.
/// </summary>
public int Compare(ElementId x, ElementId y)
{
	if (object.Equals(x, y))
	{
		return 0;
	}
	if (x == (ElementId)null)
	{
		return -1;
	}
	if (y == (ElementId)null)
	{
		return 1;
	}
	if (x.CompareTo(y) > 0)
	{
		return 1;
	}
	if (x.CompareTo(y) < 0)
	{
		return -1;
	}
	return 0;
}
}
