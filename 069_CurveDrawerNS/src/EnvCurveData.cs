/*
 * Holds three points, a transform and a curve type in readonly fields set by the constructor.
 */
using Autodesk.Revit.DB;
using CurveDrawerNS.Misc;

internal sealed class EnvCurveData
{
	private readonly XYZ firstPoint;

	private readonly XYZ secondPoint;

	private readonly XYZ thirdPoint;

	private readonly Transform transform;

	private readonly EnvCurveType curveType;

	/// <summary>
	/// Arguments are stored as given, with no checks for null or coincident points.
	/// </summary>
	public EnvCurveData(XYZ firstPoint, XYZ secondPoint, XYZ thirdPoint, Transform transform, EnvCurveType curveType)
	{
		this.firstPoint = firstPoint;
		this.secondPoint = secondPoint;
		this.thirdPoint = thirdPoint;
		this.transform = transform;
		this.curveType = curveType;
	}
}
