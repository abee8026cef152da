/*
 * Holds two points, a plane, a curve source and the last direction used.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal sealed class PlaneProjector
{
	private XYZ lastDirection;
	private readonly XYZ firstPoint;
	private readonly XYZ secondPoint;
	private readonly EnvCurveSource curveSource;
	private readonly Plane plane;
	/// <summary>
	/// Candidate axes: plus and minus X and Y first, then plus and minus Z.
	/// </summary>
	private IList<XYZ> axisDirections = new List<XYZ>()
	{
		XYZ.BasisX,
		XYZ.BasisY,
		XYZ.BasisX.Negate(),
		XYZ.BasisY.Negate(),
		XYZ.BasisZ,
		XYZ.BasisZ.Negate()
	};
}
