/*
 * Curve index fed by an index source given at construction, with a mutable document field.
 */
using Autodesk.Revit.DB;

internal sealed class CurveIndexer : CurveIndexBase
{
	private readonly IndexSource indexSource;

	private Document document;

	public CurveIndexer(IndexSource indexSource)
	{
		this.indexSource = indexSource;
	}
}
