/*
 * Draws a dimension-style overlay in a 3D viewport: an origin handle attached to the view helper,
 * a draggable billboard at the origin, two black lines and two dimension lines. A LineSnapper
 * built from the given line ends is kept alongside. When the viewport camera changes, the start
 * point, end point and dimension at the stored offset are redrawn from the fields, then the rest,
 * so the overlay follows the new view.
 */
using System;
using Autodesk.Revit.DB;
using HelixToolkit.Wpf.SharpDX;

internal sealed partial class ViewportCurveOverlay : CurveShapeBase
{
	private readonly SketchElementView originHandle;

	private readonly LineSnapper lineSnapper;

	private readonly BillboardDragTracker dragTracker;

	private readonly LineGeometryModel3D firstLine;

	private readonly LineGeometryModel3D secondLine;

	/// <summary>
	/// The origin given to the constructor, also used to place the origin handle and the drag
	/// tracker.
	/// </summary>
	private XYZ origin;

	private readonly LineGeometryModel3D firstDimensionLine;

	private readonly LineGeometryModel3D secondDimensionLine;

	private double offset;

	private XYZ startPoint;

	private XYZ endPoint;

	[Serializable]
	private sealed class OverlayFilterCache
	{
		public static readonly OverlayFilterCache Instance = new OverlayFilterCache();

		public static Func<Autodesk.Revit.DB.Curve, bool> Filter;
	}

	public ViewportCurveOverlay(Autodesk.Revit.UI.UIApplication uiApplication, XYZ lineStart, XYZ lineEnd, XYZ originPoint)
		: base(uiApplication)
	{
		origin = originPoint;
		originHandle = new OriginHandle(originPoint, uiApplication.MainWindowHandle);
		// The handle is attached to the view helper as soon as it is created.
		viewHelper.Attach(originHandle);
		dragTracker = new BillboardDragTracker(CurveTypeKind.Dimension);
		// The tracker is placed at the origin, converted to a vector and made visible before it
		// joins the billboard layer.
		dragTracker.Update(GeometryUtils.ToVector3(originPoint));
		dragTracker.Update(System.Windows.Visibility.Visible);
		GetBillboardLayer().Add(dragTracker);
		lineSnapper = new LineSnapper(lineStart, lineEnd);
		firstLine = new LineGeometryModel3D();
		// Each line model gets its colour before it is added to geometryModels: the first pair use
		// BlackLine and the dimension pair use Dimension.
		viewProvider.Draw(firstLine, ColorScheme.BlackLine);
		geometryModels.Add(firstLine);
		secondLine = new LineGeometryModel3D();
		viewProvider.Draw(secondLine, ColorScheme.BlackLine);
		geometryModels.Add(secondLine);
		firstDimensionLine = new LineGeometryModel3D();
		viewProvider.Draw(firstDimensionLine, ColorScheme.Dimension);
		geometryModels.Add(firstDimensionLine);
		Redraw();
		secondDimensionLine = new LineGeometryModel3D();
		viewProvider.Draw(secondDimensionLine, ColorScheme.Dimension);
		geometryModels.Add(secondDimensionLine);
		offset = 0.0;
	}

	public override void ViewportCameraChanged(object sender, System.Windows.RoutedEventArgs e)
	{
		// Replays the stored start point, end point and offset in that order, then runs the
		// general Redraw.
		Redraw(startPoint);
		RedrawEnd(endPoint);
		RedrawDimension(offset);
		Redraw();
	}
}
