/*
 * Decides which elements and references may be picked as the second curve of a trim or extend, and
 * reports a preview of the resulting curves to subscribers of a curves-changed callback. An
 * element passes when it satisfies the factory's filter and is not the first picked element. A
 * reference passes only when the registry holds a line, arc or ellipse for it; the candidate curve
 * then comes from TrimToReference, and when the flag is set it must also trim against the first
 * pick. Each rejection fires the callback, if subscribed, with an empty list so an earlier preview
 * is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveSelectionFilter6 : ISelectionFilter
{
    /// <summary>
    /// Filter for the curve to trim or extend to, after the first pick; the flag allows only the
    /// drawer's own curves. The document comes from the application, the services from the
    /// drawer's container.
    /// </summary>
    public CurveSelectionFilter6(UIApplication uiApplication, Reference lastReference, bool isPickOnlyRFCurvesAllowed)
    {
        this.uiApplication = uiApplication;
        this.lastReference = lastReference;
        this.isPickOnlyRFCurvesAllowed = isPickOnlyRFCurvesAllowed;
        this.document = uiApplication.ActiveUIDocument.Document;
        this.hasLineOrArc = ServiceLocator.Get<ElementFilterFactory>();
        this.directShapeManager = ServiceLocator.Get<IDirectShapeManager>();
    }

	private readonly UIApplication uiApplication;

	private readonly Reference lastReference;

	private readonly bool isPickOnlyRFCurvesAllowed;

	private readonly ElementFilterFactory hasLineOrArc;

	private readonly Document document;

	private readonly CurveTrimmer curveTrimmer;

	private readonly IDirectShapeManager directShapeManager;

	private Action<IList<Curve>, double?> onCurvesChanged;

	public void AddCurvesChanged(Action<IList<Curve>, double?> value)
	{
		// Lock-free subscribe: retries until the combined delegate replaces the field value it was
		// built from.
		Action<IList<Curve>, double?> action = this.onCurvesChanged;
		Action<IList<Curve>, double?> action2;
		do
		{
			action2 = action;
			Action<IList<Curve>, double?> value2 = (Action<IList<Curve>, double?>)Delegate.Combine(action2, value);
			action = Interlocked.CompareExchange(ref this.onCurvesChanged, value2, action2);
		}
		while (action != action2);
	}

	public void RemoveCurvesChanged(Action<IList<Curve>, double?> value)
	{
		// Same retry loop as the subscribe, but removes the handler.
		Action<IList<Curve>, double?> action = this.onCurvesChanged;
		Action<IList<Curve>, double?> action2;
		do
		{
			action2 = action;
			Action<IList<Curve>, double?> value2 = (Action<IList<Curve>, double?>)Delegate.Remove(action2, value);
			action = Interlocked.CompareExchange(ref this.onCurvesChanged, value2, action2);
		}
		while (action != action2);
	}

	public bool AllowElement(Element element)
	{
		// Comparing against the first pick's id keeps the same element from being chosen twice.
		bool result = this.hasLineOrArc.Filter(element) && !element.Id.Equals(this.lastReference.ElementId);
		if (!result)
		{
			this.onCurvesChanged?.Invoke(new List<Curve>(), null);
		}
		return result;
	}

	public bool AllowReference(Reference reference, XYZ point)
	{
		if (!IsReferenceValid(reference))
		{
			onCurvesChanged?.Invoke(new List<Curve>(), null);
			return false;
		}
		Curve candidateCurve = curveTrimmer.TrimToReference(reference);
		if (!isPickOnlyRFCurvesAllowed)
		{
			Action<IList<Curve>, double?> action = onCurvesChanged;
			if (action != null)
			{
				// A null trim result is filtered out, so subscribers receive an empty list rather
				// than a list holding null.
				List<Curve> pickedCurves = new List<Curve> { candidateCurve }.Where((Curve x) => x != null).ToList();
				action(pickedCurves, null);
			}
			return candidateCurve != null;
		}
		// With the flag set, the candidate must also trim against the first pick; when it does,
		// subscribers receive two curves, the candidate and that second result.
		Curve trimmedCurve = new CurveTrimmer(document, candidateCurve).TrimToReference(lastReference);
		if (trimmedCurve == null)
		{
			onCurvesChanged?.Invoke(new List<Curve>(), null);
			return false;
		}
		List<Curve> curves = new List<Curve> { candidateCurve, trimmedCurve }.ToList();
		onCurvesChanged?.Invoke(curves, null);
		return true;
	}

	private bool IsReferenceValid(Reference reference)
	{
		Curve curve = directShapeManager.FindCurve(reference);
		// A reference the registry does not hold yields null, which fails every type test here.
		return curve is Line || curve is Arc || curve is Ellipse;
	}
}
