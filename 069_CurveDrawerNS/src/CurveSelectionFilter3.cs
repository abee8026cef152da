/*
 * Revit selection filter that admits curve elements and, for curve geometry, only references the
 * pick resolver can match at the provider's current parameter and cursor position. Each path that
 * rejects or resolves also reports to an optional highlight callback, where an empty list means
 * nothing to highlight.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

internal sealed class CurveSelectionFilter3: ISelectionFilter
{
	private readonly Document _doc;

	private readonly CurveElementChecker _curveElementChecker;

	private readonly IPickResolver _pickResolver;

	private readonly UIDocument _uiDocument;

	private readonly CurveProvider2 _curveProvider;

	private Action<IList<Curve>, double?> _highlightAction;

	public bool AllowElement(Element x)
	{
		// Elements the checker does not accept clear the highlight before being rejected.
		if (_curveElementChecker.IsCurveElement(x)) { return true; }
		_highlightAction?.Invoke([ ], default(double?));
		return false;
	}

	public bool AllowReference(Reference x, XYZ y)
	{
		// References whose geometry is not a Curve pass without any further check.
		if (_doc.GetElement(x).GetGeometryObjectFromReference(x) is not Curve) { return true; }
		double? uValue = _curveProvider.GetUValue();
		// With no parameter from the provider nothing can be resolved, so the highlight is cleared
		// and the reference rejected.
		if (uValue is null) { _highlightAction?.Invoke([ ], default(double?)); return false; }
		// Cursor.Position is the screen position of the mouse at the time of this call.
		var curve = _pickResolver.Pick(_uiDocument, x, (double)uValue, Cursor.Position);
		_highlightAction?.Invoke([ curve ], default(double?));
		return curve is not null;
	}
}
