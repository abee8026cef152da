/*
 * Revit selection filter that turns hovering over a reference into a curve preview. Elements the
 * checker marks as curve elements are rejected. For a reference, curves come from the loop source,
 * are offset when the provider's offset is non-zero, and go with the offset to a callback. The
 * last accepted reference is cached, so hovering it again raises nothing new.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using Cursor = System.Windows.Forms.Cursor;
using Point = System.Drawing.Point;

internal sealed partial class CurveHoverFilter : ISelectionFilter
{
	private readonly UIApplication uiApplication;

	private readonly CurveLoopBase curveLoopSource;

	private readonly UIDocument uiDocument;

	private readonly Document document;

	private Point lastCursorPosition;

	private bool isHovering;

	private Reference _lastItemHolder;

	private readonly XYZ offsetOrigin;

	private readonly CurveProvider2 curveProvider;

	private readonly CurveElementChecker curveElementChecker;

	private Action<IList<Curve>, double?> hoveredCurvesChanged;

	public bool AllowElement(Element element)
	{
		return !curveElementChecker.IsCurveElement(element);
	}

	public bool AllowReference(Reference selectedObjectHolder, XYZ point)
	{
		Point cursorPosition = Cursor.Position;
		if (IsSameReference(selectedObjectHolder, _lastItemHolder))
		{
			return true;
		}
		IList<Curve> curves = curveLoopSource.GetCurvesFromReference(selectedObjectHolder);
		// No curves: the preview is cleared with an empty list and null offset, but only if the
		// cursor moved; the cache resets so the next hover is handled afresh.
		if (!curves.Any())
		{
			if (HasCursorMoved(cursorPosition, lastCursorPosition))
			{
				hoveredCurvesChanged?.Invoke(new List<Curve>(), null);
			}
			isHovering = false;
			_lastItemHolder = null;
			return false;
		}
		lastCursorPosition = cursorPosition;
		// A missing offset counts as 0. Magnitudes under 1e-05 use the curves as they are; for
		// example 0.5 goes through OffsetCurves around offsetOrigin.
		double offset = curveProvider.GetOffset().GetValueOrDefault();
		IList<Curve> hoveredCurves = Math.Abs(offset) < 1e-05 ? curves : OffsetCurves(curves, offset, offsetOrigin);
		hoveredCurvesChanged?.Invoke(hoveredCurves, offset);
		isHovering = true;
		_lastItemHolder = selectedObjectHolder;
		return true;
	}
}
