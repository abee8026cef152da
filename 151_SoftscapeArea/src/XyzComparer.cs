namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal sealed class XyzComparer : IEqualityComparer<XYZ>
{
	private readonly double tolerance = AppConfig.DefaultTolerance;

	public bool Equals(XYZ first, XYZ second)
	{
		if (first == null && second == null)
		{
			return true;
		}
		if (first == null || second == null)
		{
			return false;
		}
		return first.IsAlmostEqualTo(second, tolerance);
	}

	/// <summary>
	/// Snaps each coordinate to a whole multiple of the tolerance. For example, with a tolerance of
	/// 0.01, X = 1.234 gives 123. Points within tolerance that fall on either side of a step hash
	/// differently.
	/// </summary>
	public int GetHashCode(XYZ point)
	{
		return string.Format(ResourceStrings.ahr(-1037884471), (int)(point.X / tolerance), (int)(point.Y / tolerance), (int)(point.Z / tolerance)).GetHashCode();
	}
}
