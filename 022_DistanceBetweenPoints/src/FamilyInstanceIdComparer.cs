/*
 * Equality comparer that treats family instances as equal when their element ids match. Two nulls
 * are equal, and any exception gives false from Equals or a hash of -1.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

internal sealed class FamilyInstanceIdComparer : IEqualityComparer<FamilyInstance>
{
	public bool Equals(FamilyInstance x, FamilyInstance y)
	{
		try
		{
			if (x == null && y != null)
			{
				return false;
			}
			if (x != null && y == null)
			{
				return false;
			}
			if (x == null && y == null)
			{
				return true;
			}
			if (x.Id.IntegerValue == y.Id.IntegerValue)
			{
				return true;
			}
			return false;
		}
		catch
		{
			return false;
		}
	}

	public int GetHashCode(FamilyInstance obj)
	{
		try
		{
			return obj.Id.IntegerValue;
		}
		catch
		{
			return -1;
		}
	}
}
