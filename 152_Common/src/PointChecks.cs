using Autodesk.Revit.DB;

internal static class PointChecks
{
	/// <summary>
	/// True when the two points coincide within the host's tolerance for points (1e-9 feet).
	/// </summary>
	public static bool IsAlmostEqualToNormalized(this XYZ point, XYZ other) => point.IsAlmostEqualTo(other);
}
