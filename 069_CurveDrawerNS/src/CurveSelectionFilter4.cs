/*
 * A Revit selection filter that admits every element and reference, and uses each hover to preview
 * a curve through the fixed start point, the hovered point and the fixed end point.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

internal sealed class CurveSelectionFilter4 : ISelectionFilter
{
	private readonly XYZ startPoint;

	private readonly XYZ endPoint;

	private XYZ lastPoint;

	private Action<IList<Autodesk.Revit.DB.Curve>, double?> onPreview;

	public CurveSelectionFilter4(Autodesk.Revit.UI.UIApplication uiApplication, XYZ start, XYZ end)
	{
		startPoint = start;
		endPoint = end;
		lastPoint = null;
	}

	public bool AllowElement(Element element)
	{
		return true;
	}

	public bool AllowReference(Reference reference, XYZ position)
	{
		XYZ point = reference.GlobalPoint;
		// The first call always builds a preview, because lastPoint starts null. After that, a
		// hovered point closer than this distance to the last previewed point returns true without
		// building a new curve.
		if (lastPoint != null && point.DistanceTo(lastPoint) < 0.0032808398950131233)
		{
			return true;
		}
		lastPoint = point;
		Autodesk.Revit.DB.Curve curve = new PointTriple(startPoint, point, endPoint).ToCurve();
		// The callback is copied to a local so that the null test and the call use one reference.
		// The preview gets a single curve and no distance.
		Action<IList<Autodesk.Revit.DB.Curve>, double?> action = onPreview;
		if (action != null)
		{
			action(new List<Autodesk.Revit.DB.Curve> { curve }, null);
		}
		return true;
	}
}
