/*
 * Base HelixToolkit 3D shape that previews Revit curves inside a WPF viewport. It keeps a line
 * model, extra geometry models, a visual list, drag trackers and a preview line, and raises
 * callbacks for mouse leave, model add, remove and click, close, activity and tracker movement.
 * GetShapeElements rebuilds one group from these parts. Camera changes refresh the visuals and
 * redraw any held curves.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using HelixToolkit.Wpf.SharpDX;
using RevitWPFConnector.Model.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

internal partial class CurveShapeBase : RevitWPFConnectorShape
{
	protected readonly LineGeometryModel3D lineModel;

	protected readonly CurveSettings2 curveSettings;

	private readonly IConnectorPreviewHost connectorPreviewHost;

	protected readonly GroupModel3D groupModel;

	protected IList<Curve> curves;

	protected readonly IIconProvider selectionService;

	protected readonly double tolerance;

	protected IList<GeometryModel3D> geometryModels;

	protected readonly UIApplication uiApplication;

	protected readonly IPointConverter lineFactory;

	protected readonly EnvCurveSource envCurves;

	protected readonly IPreviewRenderer viewProvider;

	protected bool isEnabled;

	private readonly Guid shapeId;

	public ElementVisualList viewHelper;

	private Action shapeChanged;

	private Action mouseLeft;

	private Action<GeometryModel3D> modelAdded;

	private Action<GeometryModel3D> modelRemoved;

	private Action<GeometryModel3D> modelClicked;

	private bool isHovered;

	private Action closed;

	private Action<bool> activeChanged;

	private Action<CurveTypeKind, XYZ> trackerMoved;

	private CurveModelCollection curveModels;

	protected int curveCount;

	protected readonly ICurveOffsetter pickerFactory;

	private readonly ICursorProvider cursorProvider;

	protected Type curveType;

	public bool isVisible;

	protected LineGeometryModel3D previewLine;

	private bool isDragging;

	public override void MouseLeave(object sender, MouseEventArgs e)
	{
		mouseLeft?.Invoke();
	}

	public override void ViewportCameraChanged(object sender, RoutedEventArgs e)
	{
		// Visuals refresh first; curves are redrawn only while curveCount is positive, with null
		// as the second argument. For example, a count of 0 leaves the scene unchanged.
		viewHelper.Refresh();
		if (curveCount > 0)
		{
			ShowCurves(curves, null);
		}
	}

	public override GroupModel3D GetShapeElements()
	{
		// Clearing first keeps repeated calls from adding children twice. Children go in order:
		// line, visuals, geometry models, trackers, preview line.
		groupModel.Children.Clear();
		groupModel.Children.Add(lineModel);
		foreach (Element3D element in viewHelper.GetElements())
		{
			groupModel.Children.Add(element);
		}
		foreach (GeometryModel3D geometryModel in geometryModels)
		{
			groupModel.Children.Add(geometryModel);
		}
		foreach (Element3D trackerElement in GetDragTrackers().GetElements())
		{
			groupModel.Children.Add(trackerElement);
		}
		groupModel.Children.Add(previewLine);
		return groupModel;
	}
}
