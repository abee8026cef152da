/*
 * Linear-mode curve shape. Its constructor adds a linear sketch icon, created against the main
 * window handle, to the visual list. It then registers start and end drag trackers and draws the
 * preview line in the dimension colour.
 */
using Autodesk.Revit.UI;

internal sealed class LinearModeController : CurveShapeBase
{
	private readonly SketchElementView sketchView;

	private readonly BillboardDragTracker startTracker;

	private readonly BillboardDragTracker endTracker;

	public LinearModeController(UIApplication uiapp)
		: base(uiapp)
	{
		sketchView = selectionService.GetIcon(LineMode.Linear, uiapp.MainWindowHandle);
		viewHelper.Add(sketchView);
		startTracker = new BillboardDragTracker(CurveTypeKind.Start);
		endTracker = new BillboardDragTracker(CurveTypeKind.End);
		GetDragTrackers().Add(startTracker);
		GetDragTrackers().Add(endTracker);
		viewProvider.Draw(previewLine, ColorScheme.Dimension);
	}
}
