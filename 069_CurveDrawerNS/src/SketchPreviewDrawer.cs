/*
 * Builds a sketch preview from a 3D line model and two draggable billboard markers for the start
 * and end, plus an element view created with the Revit main window handle. Each part is attached
 * to its host: the line to the model list, the markers to the overlay and the view to the view
 * helper.
 */
using HelixToolkit.Wpf.SharpDX;

using UI = Autodesk.Revit.UI;

internal sealed class SketchPreviewDrawer : CurveShapeBase
{
    private readonly LineGeometryModel3D previewLine;
    private readonly BillboardDragTracker startTracker;
    private readonly BillboardDragTracker endTracker;
    private readonly SketchElementView sketchElementView;

    public SketchPreviewDrawer(UI.UIApplication uiApplication) : base(uiApplication)
    {
        previewLine = new LineGeometryModel3D();
        geometryModels.Add(previewLine);
        viewProvider.Draw(previewLine, ColorScheme.AdditionalGeometry);
        // With hit testing and drop turned off, the preview line takes no mouse hits or
        // drag-and-drop.
        previewLine.IsHitTestVisible = false;
        previewLine.AllowDrop = false;
        startTracker = new BillboardDragTracker(CurveTypeKind.Start);
        endTracker = new BillboardDragTracker(CurveTypeKind.End);
        GetOverlay().Add(startTracker);
        GetOverlay().Add(endTracker);
        sketchElementView = selectionService.CreateView(LineMode.Linear, uiApplication.MainWindowHandle);
        viewHelper.Register(sketchElementView);
    }
}
