/*
 * Reports whether two points lie farther apart than a tolerance, taken either from the
 * application's short-curve tolerance or given directly.
 */
using Autodesk.Revit.DB;

internal sealed class DistanceChecks
{
	public static bool IsBeyondTolerance(Document document, XYZ first, XYZ second)
	{
		bool result;
		if (first.DistanceTo(second) > document.Application.ShortCurveTolerance)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	public static bool IsBeyondTolerance(double tolerance, XYZ first, XYZ second)
	{
		bool result;
		if (first.DistanceTo(second) > tolerance)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}
}
