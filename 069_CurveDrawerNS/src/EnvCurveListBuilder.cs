/*
 * Stores a point list and a curve type passed at construction. The list reference is kept, not
 * copied.
 */
using Autodesk.Revit.DB;
using CurveDrawerNS.Misc;
using System.Collections.Generic;

internal sealed class EnvCurveListBuilder
{
	private readonly IList<XYZ> points;

	private readonly EnvCurveType curveType;

	public EnvCurveListBuilder(IList<XYZ> points, EnvCurveType curveType)
	{
		this.points = points;
		this.curveType = curveType;
	}
}
