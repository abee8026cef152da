/*
 * Supplies curves from one of two sources: a list pushed in through LoadCurves(IList<Curve>), or,
 * while that list is empty, geometry fetched from a copy-paste listener. LoadCurves(UIApplication)
 * must run first, since it sets the listener, the short-curve tolerance and the empty list the
 * other paths read. Listener geometry is flattened into curves, polylines are split into lines,
 * and each curve is passed through the view projector with nulls dropped. Subscribers added
 * through LoadCurves(Action) are notified each time a non-empty list is pushed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CopyPastemanagerNS.Entities.CopyPasteListenerNS;
using CopyPastemanagerNS.ProviderNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveProvider : ICurveSource
{
	private readonly IViewProjector viewProjector;

	private ICopyPasteListener copyPasteListener;

	private double revitTolerance;

	private IList<Curve> curvesFromClipboard;

	private Action activeDocChanged;

	public CurveProvider(IViewProjector viewProjector)
	{
		this.viewProjector = viewProjector;
	}

	public void LoadCurves(Action value)
	{
		// Lock-free add: combines the handler with the current delegate and retries if another
		// thread swapped the field in between.
		Action action = this.activeDocChanged;
		Action action2;
		do
		{
			action2 = action;
			Action value2 = (Action)Delegate.Combine(action2, value);
			action = Interlocked.CompareExchange(ref this.activeDocChanged, value2, action2);
		}
		while (action != action2);
	}

	public void SetCallback(Action value)
	{
		// Same retry loop as the add, but removes the handler.
		Action action = this.activeDocChanged;
		Action action2;
		do
		{
			action2 = action;
			Action value2 = (Action)Delegate.Remove(action2, value);
			action = Interlocked.CompareExchange(ref this.activeDocChanged, value2, action2);
		}
		while (action != action2);
	}

	public void LoadCurves(UIApplication uIApplication)
	{
		copyPasteListener = CopyListenerProvider.Get();
		revitTolerance = uIApplication.Application.ShortCurveTolerance;
		curvesFromClipboard = new List<Curve>();
	}

	public IList<Curve> LoadCurves()
	{
		// Once a non-empty list has been pushed, it takes precedence over the listener for every
		// later call.
		return GetCurvesFromListenedLine() ?? GrabListenedLine();
	}

	private IList<Curve> GetCurvesFromListenedLine()
	{
		if (!curvesFromClipboard.Any())
		{
			return null;
		}
		return curvesFromClipboard.ToList();
	}

	private IList<Curve> GrabListenedLine()
	{
		IList<GeometryObject> geometryObjects = copyPasteListener.GetGeometryObjects();
		return GetCurvesFromGeometryObject(geometryObjects);
	}

	public void LoadCurves(IList<Curve> curves)
	{
		// An empty list is ignored and the previously pushed curves are kept.
		if (!curves.Any())
		{
			return;
		}
		curvesFromClipboard = curves.ToList();
		Action action = activeDocChanged;
		if (action != null)
		{
			action();
		}
	}

	private IList<Curve> GetCurvesFromGeometryObject(IList<GeometryObject> geometryObjects)
	{
		if (geometryObjects == null)
		{
			return new List<Curve>();
		}
		IList<Curve> source = (from x in geometryObjects.SelectMany(GetCurvesFromGeometryObject)
			where x != null
			select x).ToList();
		// Curves the projector maps to null are dropped.
		IList<Curve> result = (from x in source.Select(viewProjector.Project7)
			where x != null
			select x).ToList();
		return result;
	}

	private IList<Curve> GetCurvesFromGeometryObject(GeometryObject geometryObject)
	{
		switch (geometryObject)
		{
		case Curve curve:
			return new List<Curve> { curve };
		case PolyLine polyLine:
			return GetCurvesFromGeometryObject(polyLine);
		default:
			// Geometry other than curves and polylines yields no curves.
			return new List<Curve>();
		}
	}

	private IList<Curve> GetCurvesFromGeometryObject(PolyLine polyLine)
	{
		IList<XYZ> coordinates = polyLine.GetCoordinates();
		List<Curve> list = new List<Curve>();
		// Each consecutive point pair becomes a line unless it is shorter than the tolerance; for
		// four points the loop tests three segments, and one or zero points yield none.
		for (int i = 0; i < coordinates.Count - 1; i++)
		{
			XYZ val = coordinates[i];
			XYZ val2 = coordinates[i + 1];
			if (!(val.DistanceTo(val2) < revitTolerance))
			{
				list.Add(Line.CreateBound(val, val2));
			}
		}
		return list;
	}
}
