/*
 * Implements IReferenceSink using a Revit document, a curve provider, element and curve stores,
 * and a curve list holder.
 */
using Autodesk.Revit.DB;

internal sealed class CurveDrawingService: IReferenceSink
{
	private readonly Document _document;

	private readonly CurveProvider _curveProvider;

	private readonly ICurveElementStore _curveElementStore;

	private readonly ICurveListHolder _curveListHolder;

	private readonly CurveStore _curveStore;
}
