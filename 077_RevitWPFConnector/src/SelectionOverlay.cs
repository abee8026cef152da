/*
 * Holds the state of a selection overlay tied to a Revit UI document and the window's view model.
 * This includes the view rectangle, the last element and snapped elevation seen, the pending
 * highlight dispatch and a press timestamp. Dispose runs Dispose(true) and then suppresses
 * finalization.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitWPFConnector.Common.Extensions;
using RevitWPFConnector.IntermediateModel.UI.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows.Threading;
using Rect = System.Windows.Rect;

internal sealed partial class SelectionOverlay : IDisposable
{
	public SelectionOverlay(UIDocument uiDocument, IntermediateWindowViewModel intermediateWindowViewModel)
	{
		this.uiDocument = uiDocument;
		this.intermediateWindowViewModel = intermediateWindowViewModel;
	}

	/// <summary>
	/// Defaults to the points of a unit box from (0,0,0) to (1,1,1).
	/// </summary>
	private IEnumerable<XYZ> SecondCornerPoints { get; set; } = new BoundingBoxXYZ
	{
		Min = new XYZ(0.0, 0.0, 0.0),
		Max = new XYZ(1.0, 1.0, 1.0)
	}.GetPoints(true);

	private double Tolerance { get; set; } = 1E-05;

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Ticks per second of Stopwatch, for turning tick counts into time.
	/// </summary>
	private static readonly long Frequency = Stopwatch.Frequency;

	/// <summary>
	/// Static, so all instances share it.
	/// </summary>
	public static double Scale = 1.0;

	public static Autodesk.Revit.DB.Rectangle SelectionRectangle;

	private readonly object _lockObject = new object();

	private UIDocument uiDocument;

	private IntermediateWindowViewModel intermediateWindowViewModel;

	private Action callback;

	private Rect viewRectangle;

	/// <summary>
	/// Starts as the invalid id, so no element counts as seen yet.
	/// </summary>
	private ElementId previousElementId = ElementId.InvalidElementId;

	private bool anchorElementCenter;

	private double previousSnappedPointElevation = -1.0;

	private DispatcherOperation previousHighlightOperation;

	private long lastPressCheck;

	private RectangleGeometry rectangleGeometry;
}
