/*
 * Treats points as equal when all coordinates match after rounding to 10 decimals, and hashes
 * those same rounded values so equal points share a hash.
 */
using Autodesk.Revit.DB;

using System;
using System.Collections.Generic;

internal sealed class PointEqualityComparer : IEqualityComparer<XYZ>
{
	public bool Equals(XYZ p1, XYZ p2)
	{
		if (ArePointsEqual(p1, p2, 10))
		{
			return true;
		}

		return false;
	}

	public int GetHashCode(XYZ coord)
	{
		int hCode = RoundedHash(coord.X) ^ (RoundedHash(coord.Y) * 397) ^ (RoundedHash(coord.Z) * 31);
		return hCode;
	}

	private static int RoundedHash(double value)
	{
		// Adding 0.0 turns a negative zero into positive zero, so it hashes like the 0 it equals.
		return (Math.Round(value, 10) + 0.0).GetHashCode();
	}

	internal bool ArePointsEqual(XYZ p1, XYZ p2, int digits)
	{
		bool result = Math.Round(p1.X, digits) == Math.Round(p2.X, digits) && Math.Round(p1.Y, digits) == Math.Round(p2.Y, digits) && Math.Round(p1.Z, digits) == Math.Round(p2.Z, digits);
		return result;
	}
}
