/*
 * Stores three sketch points and curve settings, fixed at construction, plus one mutable current
 * point that stays null until something assigns it.
 */
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.Data;

internal sealed class CurveSketchData
{
	private readonly XYZ _firstPoint;

	private readonly XYZ _secondPoint;

	private readonly XYZ _thirdPoint;

	private readonly CurveSettings _curveSettings;

	private XYZ _currentPoint;

	public CurveSketchData(XYZ firstPoint, XYZ secondPoint, XYZ thirdPoint, CurveSettings curveSettings)
	{
		_firstPoint = firstPoint;
		_secondPoint = secondPoint;
		_thirdPoint = thirdPoint;
		_curveSettings = curveSettings;
	}
}
