/*
 * Abstract base whose subclasses return curves and project points, sharing a geometry object and
 * division values.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

internal abstract class CurveProjectorBase
{
	private GeometryObject _curveArray;

	private double _divideParameter;

	private int _numberOfDivisions;

	public abstract IList<Curve> GetCurves();

	public abstract XYZ ProjectPoint(XYZ p0);

	protected CurveProjectorBase()
	{
	}
}
