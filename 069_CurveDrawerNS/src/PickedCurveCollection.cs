/*
 * Three lists, each starting empty, pair prototype elements with curves before and after a split
 * and record the ids of curve elements used for splitting.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal sealed class PickedCurveCollection
{
	private readonly IList<(Element Prototype, Curve CurveBeforeSplit)> _curvesBeforeSplit = [ ];

	private readonly IList<(Element Prototype, Curve CurveAfterSplit)> _curvesAfterSplit = [ ];

	private readonly IList<ElementId> _curveElementIdCurveElementsUsedForSplit = [ ];
}
