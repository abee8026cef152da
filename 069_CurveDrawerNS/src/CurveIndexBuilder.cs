/*
 * Curve tree that keeps an R-tree of Revit curves, with a curve provider and index source.
 */
using Autodesk.Revit.DB;

internal sealed class CurveIndexBuilder : CurveTreeBase
{
	private readonly CurveProvider curveProvider;

	private RTree.RTree<Curve> curveIndexHolder;

	private readonly IndexSource indexSource;
}
