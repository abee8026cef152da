using System;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// The sign test uses a 0.001 dead band, so for example -0.0005 is Flat and 0.002 is Up.
/// </summary>
internal static class SignHelper
{
	public static NormalDirection ToSign(double i)
	{
		if (Math.Abs(i) < 0.001)
		{
			i = 0.0;
		}
		switch (Math.Sign(i))
		{
		case 0:
			return NormalDirection.Flat;
		case 1:
			return NormalDirection.Up;
		case -1:
			return NormalDirection.Down;
		default:
			return NormalDirection.Up;
		}
	}

	/// <summary>
	/// Flat is compatible with every direction; any other value is compatible only with itself.
	/// </summary>
	public static bool IsCompatibleWith(this NormalDirection i, NormalDirection x)
	{
		return i.Equals(x) || x.Equals(NormalDirection.Flat);
	}
}
