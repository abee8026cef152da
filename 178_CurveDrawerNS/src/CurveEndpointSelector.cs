/*
 * Edits one picked curve by moving one of its ends or one spline control point, and supplies the
 * preview and marker geometry for that edit. TransformCurves takes the first curve and resolves a
 * Snapping request to the nearer endpoint. It then either rotates and scales the whole curve
 * through CurveTransformer, or rebuilds a Hermite or NURBS spline with one control point replaced.
 * ComputePoint places a dragged end at a given distance from the opposite end. OnApplying marks
 * the opposite end or the neighbouring control points, then regenerates the document.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveEndpointSelector : CurveDrawingTool3
{
	/// <summary>
	/// Preview is on only for StartPoint and EndPoint; any other option, ControlPoint included,
	/// turns it off.
	/// </summary>
	protected override void OnBeforePick(DrawOptions x)
	{
		previewEnabled = x.Equals(DrawOptions.StartPoint) || x.Equals(DrawOptions.EndPoint);
	}

	/// <summary>
	/// The shape is collapsed under the same condition that enables the preview in OnBeforePick.
	/// </summary>
	protected override CurveShape CreateDrawer(DrawOptions x)
	{
		CurveShape curvePreview = new CurveShape(uiApplication);
		bool flag = x.Equals(DrawOptions.StartPoint) || x.Equals(DrawOptions.EndPoint);
		curvePreview.SetCollapsed(flag);
		CurveShape result = curvePreview;
		return result;
	}

	public override IList<Curve> TransformCurves(IList<Curve> x, XYZ y, XYZ z, DrawOptions t, Transform transform)
	{
		Curve curve = x.FirstOrDefault();
		IList<Curve> result;
		// An empty input still yields a one-element list holding null, not an empty list.
		if (curve == null)
		{
			result = new List<Curve>
			{
				null
			};
		}
		else
		{
			// Snapping is turned into StartPoint or EndPoint here, so the switch below never sees
			// it.
			DrawOptions tools = SCurveSnapService(curve, y, t);
			switch (tools)
			{
				case DrawOptions.StartPoint:
				case DrawOptions.EndPoint:
					Curve item = _vChangEndpointSCurveBySCurveEndpoint(curve, y, z);
					result = new List<Curve> { item };
					break;
				case DrawOptions.ControlPoint:
					Curve item2 = _mpChangeSplineEndpoint(curve, y, z);
					result = new List<Curve> { item2 };
					break;
				// Options other than the three handled ones give a single null result.
				default:
					result = new List<Curve> { null };
					break;
			}
		}
		return result;
	}

	private DrawOptions SCurveSnapService(Curve sc, XYZ z, DrawOptions t)
	{
		DrawOptions result;
		if (!t.Equals(DrawOptions.Snapping))
		{
			result = t;
		}
		else
		{
			// Ties go to EndPoint because the comparison is strict: with both distances 2.0,
			// EndPoint is chosen.
			double distanceTo = sc.GetEndPoint(0).DistanceTo(z);
			double distanceTo2 = sc.GetEndPoint(1).DistanceTo(z);
			result = distanceTo < distanceTo2 ? DrawOptions.StartPoint : DrawOptions.EndPoint;
		}
		return result;
	}

	/// <summary>
	/// Curve types other than Hermite or NURBS splines give null.
	/// </summary>
	private Curve _mpChangeSplineEndpoint(Curve sCurve, XYZ curveClickPoint, XYZ toBeChanged)
	{
		Curve result;
		if (sCurve is HermiteSpline hermiteSpline)
		{
			result = _ChangeBasedOnHermiteSpline(hermiteSpline, curveClickPoint, toBeChanged);
		}
		else if (sCurve is NurbSpline nurbSpline)
		{
			result = _ChangeBasedOnNurbs(nurbSpline, curveClickPoint, toBeChanged);
		}
		else
		{
			result = null;
		}
		return result;
	}

	private Curve _ChangeBasedOnNurbs(NurbSpline ns, XYZ curveClickPoint, XYZ toBeChanged)
	{
		Curve result;
		try
		{
			(XYZ nearest, int index) = ns.CtrlPoints
				.Select((point, i) => (point, i))
				.Where(item => item.point != null)
				.OrderBy(item => item.point.DistanceTo(curveClickPoint))
				.FirstOrDefault();
			// FirstOrDefault on a value tuple returns (null, 0) when no non-null control point
			// exists, so nearest, not index, shows whether a match was found.
			if (nearest == null)
			{
				return null;
			}
			List<XYZ> points = ns.CtrlPoints.ToList();
			points[index] = toBeChanged;
			// The original weights are reused in order, so only the position of the replaced
			// control point changes; any exception from the rebuild is swallowed and yields null.
			result = NurbSpline.CreateCurve(points, ns.Weights.Cast<double>().ToList());
		}
		catch
		{
			result = null;
		}
		return result;
	}

	private Curve _ChangeBasedOnHermiteSpline(HermiteSpline hs, XYZ curveClickPoint, XYZ toBeChanged)
	{
		Curve result;
		try
		{
			(XYZ nearest, int index) = hs.ControlPoints
				.Select((point, i) => (point, i))
				.Where(item => item.point != null)
				.OrderBy(item => item.point.DistanceTo(curveClickPoint))
				.FirstOrDefault();
			if (nearest == null)
			{
				return null;
			}
			List<XYZ> points = hs.ControlPoints.ToList();
			points[index] = toBeChanged;
			// The spline is rebuilt as non-periodic from the edited points alone, with no tangents
			// passed in.
			result = HermiteSpline.Create(points, false);
		}
		catch
		{
			result = null;
		}
		return result;
	}

	private Curve _vChangEndpointSCurveBySCurveEndpoint(Curve sCurve, XYZ curveClickEndPoint, XYZ toBeChanged)
	{
		Curve result = new CurveTransformer().RotateAndScaleCurve(sCurve, curveClickEndPoint, toBeChanged);
		return result;
	}

	protected override XYZ ComputePoint(CurveShape x, double y, CurveModifyOptions z, DrawOptions t, XYZ point)
	{
		Curve curve = x.GetCurves().FirstOrDefault();
		XYZ result;
		if (curve == null)
		{
			result = null;
		}
		else
		{
			switch (t)
			{
				case DrawOptions.EndPoint:
					// Example: start (0,0,0), end (10,0,0) and y = 4 give (4,0,0); the start stays
					// fixed and the point lies y along the straight chord toward the end, not
					// along the curve.
					result = curve.GetEndPoint(0) + (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize() * y;
					break;
				case DrawOptions.StartPoint:
					// Mirror of the EndPoint case: the end stays fixed and the point lies y back
					// toward the start.
					result = curve.GetEndPoint(1) + (curve.GetEndPoint(0) - curve.GetEndPoint(1)).Normalize() * y;
					break;
				default:
					result = null;
					break;
			}
		}
		return result;
	}

	protected override void OnApplying(IList<Reference> references, XYZ toGetWithoutReference, DrawOptions tool)
	{
		Curve curve = GetCurves(references).FirstOrDefault();
		if (curve != null)
		{
			IList<XYZ> list = GetPointsToMark(curve, toGetWithoutReference, tool);
			foreach (XYZ item in list)
			{
				drawingContext.AddCurvesAt(uiApplication.ActiveUIDocument, item);
			}
			// Regenerate runs once, after every marker has been added.
			document.Regenerate();
		}
	}

	private IList<XYZ> GetPointsToMark(Curve curve, XYZ toGetWithoutReference, DrawOptions tool)
	{
		IList<XYZ> result;
		switch (tool)
		{
			// Editing the start marks the end point (index 1), and editing the end marks the start
			// (index 0).
			case DrawOptions.StartPoint:
				result = new List<XYZ> { curve.GetEndPoint(1) };
				break;
			case DrawOptions.EndPoint:
				result = new List<XYZ> { curve.GetEndPoint(0) };
				break;
			case DrawOptions.ControlPoint:
				result = GetNeighbourControlPoints(curve, toGetWithoutReference);
				break;
			default:
				result = new List<XYZ>();
				break;
		}
		return result;
	}

	private IList<XYZ> GetNeighbourControlPoints(Curve curve, XYZ toGetWithoutReference)
	{
		IList<XYZ> controlPoints = GetControlPoints(curve);
		XYZ nearest = controlPoints
			.Where(point => point != null)
			.OrderBy(point => point.DistanceTo(toGetWithoutReference))
			.FirstOrDefault();
		IList<XYZ> result;
		if (nearest == null)
		{
			result = new List<XYZ>();
		}
		else
		{
			// Example: with five control points and the nearest at index 0, only index 1 is
			// returned; at index 2, indices 1 and 3 are returned.
			int index = controlPoints.IndexOf(nearest);
			List<XYZ> list = new List<XYZ>();
			if (IsValidIndex(index - 1, controlPoints.Count - 1))
			{
				list.Add(controlPoints[index - 1]);
			}
			if (IsValidIndex(index + 1, controlPoints.Count - 1))
			{
				list.Add(controlPoints[index + 1]);
			}
			result = list;
		}
		return result;
	}

	private bool IsValidIndex(int index, int maxIndex)
	{
		return index >= 0 && index <= maxIndex;
	}

	private IList<XYZ> GetControlPoints(Curve curve)
	{
		IList<XYZ> result;
		if (curve is HermiteSpline hermiteSpline)
		{
			result = hermiteSpline.ControlPoints;
		}
		else if (curve is NurbSpline nurbSpline)
		{
			result = nurbSpline.CtrlPoints;
		}
		else
		{
			// Other curve types give an empty list, so GetNeighbourControlPoints marks nothing for
			// them.
			result = new List<XYZ>();
		}
		return result;
	}
}
