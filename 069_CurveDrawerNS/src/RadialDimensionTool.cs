/*
 * Radial dimension shape whose constructor creates a radial view for the main window and shows it.
 * It then makes three drag trackers, for centre, start and end, and adds each to the tracker host.
 * Finally it draws the preview line in the dimension colour scheme.
 */
#region Namespaces

using Autodesk.Revit.UI;

#endregion

internal sealed class RadialDimensionTool : CurveShapeBase
{
   private readonly SketchElementView _radiusView;
   private readonly BillboardDragTracker _centerTracker;
   private readonly BillboardDragTracker _startTracker;
   private readonly BillboardDragTracker _endTracker;

   public RadialDimensionTool( UIApplication uiApplication ) : base(uiApplication)
   {
      _radiusView = selectionService.CreateView(LineMode.Radial, uiApplication.MainWindowHandle);
      viewHelper.Show(_radiusView);
      _centerTracker = new BillboardDragTracker(CurveTypeKind.Center);
      _startTracker = new BillboardDragTracker(CurveTypeKind.Start);
      _endTracker = new BillboardDragTracker(CurveTypeKind.End);
      GetTrackerHost().Add(_centerTracker);
      GetTrackerHost().Add(_startTracker);
      GetTrackerHost().Add(_endTracker);
      viewProvider.Draw(previewLine, ColorScheme.Dimension);
   }
}
