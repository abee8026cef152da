/*
 * Command helper that works from a curve provider and a settable document field.
 */
using Autodesk.Revit.DB;

internal sealed class DirectShapeBuilder2 : CommandHelper
{
	private readonly CurveProvider curveProvider;

	private Document document;

	public DirectShapeBuilder2(CurveProvider curveProvider)
	{
		this.curveProvider = curveProvider;
	}
}
