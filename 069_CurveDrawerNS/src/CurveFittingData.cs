using System.Collections.Generic;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.Data;

/// <summary>
/// Mutable bag of fitting inputs: an origin, four lines, settings and curves, of which the last two
/// start non-null.
/// </summary>
internal sealed class CurveFittingData
{
	public XYZ origin;
	public Line firstLine;
	public Line secondLine;
	public Line thirdLine;
	public Line fourthLine;
	public CurveSettings curveSettings = new CurveSettings();
	public IList<Curve> curves = new List<Curve>();
}
