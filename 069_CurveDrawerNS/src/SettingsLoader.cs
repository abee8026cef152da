/*
 * Curve shape that adds a single point drag tracker to its base's trackers.
 */
using Autodesk.Revit.UI;

internal sealed class SettingsLoader : CurveShapeBase
{
	private readonly BillboardDragTracker pointTracker;

	public SettingsLoader(UIApplication uiapp)
		: base(uiapp)
	{
		pointTracker = new BillboardDragTracker(CurveTypeKind.Point);
		GetDragTrackers().Add(pointTracker);
	}
}
