/*
 * Curve loop source that caches curve lists by string key and holds a curve projector, a curve
 * filter and the Revit document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;

internal sealed class CurveLoopBuilder : CurveLoopBase
{
	private UIApplication uiApplication;

	private Document document;

	private Dictionary<string, IList<Curve>> curvesByKey;

	private UIDocument uiDocument;

	private ICurveProjector curveProjector;

	private ICurveFilter curveFilter;

	public CurveLoopBuilder()
	{
	}
}
